// Replacement of NGUI's UIRoot (a Unity plug-in no registry serves): the virtual screen height and the root's scale; draws nothing.
using UnityEngine;

/// <summary>
/// Top of an NGUI hierarchy. Scales its transform so that activeHeight UI pixels span the two units
/// of an orthographic camera of size 1, as NGUI 2.x does.
/// </summary>
public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	[System.NonSerialized] Transform mTrans;

	static bool FixedSize(Scaling style)
	{
		if (style == Scaling.FixedSize) return true;
		return style == Scaling.FixedSizeOnMobiles &&
			(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer);
	}

	/// <summary>The height of the screen in UI pixels.</summary>
	public int activeHeight
	{
		get
		{
			if (FixedSize(scalingStyle)) return manualHeight;
			int height = Mathf.Max(2, Screen.height);
			if (height < minimumHeight) return minimumHeight;
			if (height > maximumHeight) return maximumHeight;
			return height;
		}
	}

	/// <summary>UI pixels per screen pixel.</summary>
	public float pixelSizeAdjustment { get { return GetPixelSizeAdjustment(Screen.height); } }

	float GetPixelSizeAdjustment(int height)
	{
		height = Mathf.Max(2, height);
		if (FixedSize(scalingStyle)) return (float)manualHeight / height;
		if (height < minimumHeight) return (float)minimumHeight / height;
		if (height > maximumHeight) return (float)maximumHeight / height;
		return 1f;
	}

	/// <summary>The pixel size adjustment of the root above go, 1 if there is none.</summary>
	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		return root != null ? root.pixelSizeAdjustment : 1f;
	}

	void Awake() { mTrans = transform; }

	void Start() { UpdateScale(); }

	void Update() { UpdateScale(); }

	void UpdateScale()
	{
		int height = activeHeight;
		if (mTrans == null || height <= 0) return;
		float size = 2f / height;
		Vector3 ls = mTrans.localScale;
		if (ls.x != size || ls.y != size || ls.z != size) mTrans.localScale = new Vector3(size, size, size);
	}
}
