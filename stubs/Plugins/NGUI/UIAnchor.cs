// Replacement of NGUI's UIAnchor (a Unity plug-in no registry serves): keeps its object at a side of the UI camera's view; draws nothing.
using UnityEngine;

/// <summary>
/// Places its object each frame at the chosen side or corner of the UI camera's screen rectangle,
/// moved by relativeOffset (a share of the rectangle's size), at the depth it already has.
/// Without a uiCamera it uses the first camera that sees its layer.
/// </summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera;
	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;

	void Start()
	{
		if (uiCamera == null) uiCamera = FindCameraForLayer(gameObject.layer);
		Update();
	}

	static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
		{
			Camera cam = (Camera)o;
			if (cam.enabled && (cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}

	void Update()
	{
		if (uiCamera == null) return;
		Rect r = uiCamera.rect;
		float width = r.width * Screen.width, height = r.height * Screen.height;
		float xMin = r.x * Screen.width, yMin = r.y * Screen.height;
		float x = xMin + width * 0.5f, y = yMin + height * 0.5f;
		if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) x = xMin;
		else if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight) x = xMin + width;
		if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) y = yMin;
		else if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) y = yMin + height;
		x += relativeOffset.x * width;
		y += relativeOffset.y * height;
		if (uiCamera.orthographic) { x = Mathf.Round(x); y = Mathf.Round(y); }

		Transform t = transform;
		Vector3 v = uiCamera.ScreenToWorldPoint(new Vector3(x, y, uiCamera.WorldToScreenPoint(t.position).z));
		if (float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsInfinity(v.x) || float.IsInfinity(v.y)) return;
		if (t.position != v) t.position = v;
	}
}
