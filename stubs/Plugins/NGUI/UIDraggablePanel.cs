// Replacement of NGUI's UIDraggablePanel (a Unity plug-in no registry serves): scrolls a clipped panel's contents by moving the panel.
using UnityEngine;

/// <summary>
/// Scrolls the contents of the clipped UIPanel on the same object: moving the panel's transform by
/// some amount moves its clipRange back by the same amount, so the clip stays put on screen and the
/// contents move under it. The scroll bars follow the position and move it when they change.
/// Drag amounts are 0 to 1: x 0 shows the left edge of the contents, y 0 the top.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale = Vector3.one;
	public bool restrictWithinPanel = true;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;

	[System.NonSerialized] UIPanel mPanel;
	[System.NonSerialized] bool mPressed;
	[System.NonSerialized] bool mIgnoreCallbacks;

	internal UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	/// <summary>Bounds of the contents in the panel's space.</summary>
	internal Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	void Start()
	{
		if (horizontalScrollBar != null) horizontalScrollBar.onChange += OnScrollBar;
		if (verticalScrollBar != null) verticalScrollBar.onChange += OnScrollBar;
		UpdateScrollbars();
	}

	void OnScrollBar(UIScrollBar sb)
	{
		if (mIgnoreCallbacks) return;
		float x = horizontalScrollBar != null ? horizontalScrollBar.scrollValue : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.scrollValue : 0f;
		SetDragAmount(x, y, false);
	}

	/// <summary>The clipping rectangle's edges in the panel's space, soft edges taken off: x left, y bottom, z right, w top.</summary>
	Vector4 ClipEdges()
	{
		Vector4 cr = panel.clipRange;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			hx -= panel.clipSoftness.x;
			hy -= panel.clipSoftness.y;
		}
		return new Vector4(cr.x - hx, cr.y - hy, cr.x + hx, cr.y + hy);
	}

	/// <summary>Scrolls so that the contents show at the given amounts, 0 to 1 on each axis.</summary>
	internal void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (panel == null || panel.clipping == UIDrawCall.Clipping.None) return;
		Bounds b = bounds;
		Vector4 cr = panel.clipRange, edges = ClipEdges();
		float hx = (edges.z - edges.x) * 0.5f, hy = (edges.w - edges.y) * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx, bottom = b.min.y + hy, top = b.max.y - hy;
		if (right < left) { float mid = (left + right) * 0.5f; left = mid; right = mid; }
		if (top < bottom) { float mid = (top + bottom) * 0.5f; top = mid; bottom = mid; }
		float cx = Mathf.Lerp(left, right, x), cy = Mathf.Lerp(top, bottom, y);
		Vector3 offset = new Vector3(scale.x != 0f ? cr.x - cx : 0f, scale.y != 0f ? cr.y - cy : 0f, 0f);
		MoveRelative(offset, updateScrollbars);
	}

	/// <summary>Scrolls back to relativePositionOnReset.</summary>
	public void ResetPosition()
	{
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
	}

	/// <summary>Moves the contents by relative (in the panel's space), keeping the clip in place.</summary>
	internal void MoveRelative(Vector3 relative)
	{
		MoveRelative(relative, true);
	}

	void MoveRelative(Vector3 relative, bool updateScrollbars)
	{
		if (panel == null) return;
		transform.localPosition += relative;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
		if (updateScrollbars) UpdateScrollbars();
	}

	/// <summary>Sets the scroll bars' sizes and values from the contents' bounds and the clip.</summary>
	internal void UpdateScrollbars()
	{
		if (panel == null || (horizontalScrollBar == null && verticalScrollBar == null)) return;
		Bounds b = bounds;
		Vector4 edges = ClipEdges();
		mIgnoreCallbacks = true;
		if (horizontalScrollBar != null) SetBar(horizontalScrollBar, edges.x - b.min.x, b.max.x - edges.z, b.size.x);
		if (verticalScrollBar != null) SetBar(verticalScrollBar, b.max.y - edges.w, edges.y - b.min.y, b.size.y);
		mIgnoreCallbacks = false;
	}

	static void SetBar(UIScrollBar bar, float before, float after, float length)
	{
		if (length <= 0f) return;
		before = Mathf.Clamp01(before / length);
		after = Mathf.Clamp01(after / length);
		float sum = before + after;
		bar.barSize = 1f - sum;
		bar.scrollValue = sum > 0.001f ? before / sum : 0f;
	}

	/// <summary>A press on the contents starts a drag; the release brings the contents back inside the clip.</summary>
	internal void Press(bool pressed)
	{
		if (!enabled) return;
		mPressed = pressed;
		if (!pressed && restrictWithinPanel) RestrictWithinBounds();
	}

	/// <summary>Drags the contents by delta (UI pixels), scaled per axis by scale.</summary>
	internal void Drag(Vector2 delta)
	{
		if (!enabled || !mPressed) return;
		MoveRelative(new Vector3(delta.x * scale.x, delta.y * scale.y, 0f));
	}

	/// <summary>Moves the contents so that they cover the clip where they can, as NGUI does on release.</summary>
	internal void RestrictWithinBounds()
	{
		if (panel == null || panel.clipping == UIDrawCall.Clipping.None) return;
		Bounds b = bounds;
		Vector4 edges = ClipEdges();
		Vector3 offset = Vector3.zero;
		offset.x = Constrain(b.min.x, b.max.x, edges.x, edges.z, true);
		offset.y = Constrain(b.min.y, b.max.y, edges.y, edges.w, false);
		if (scale.x == 0f) offset.x = 0f;
		if (scale.y == 0f) offset.y = 0f;
		if (offset.x != 0f || offset.y != 0f) MoveRelative(offset);
	}

	/// <summary>How far to move [min,max] so it covers [clipMin,clipMax], or aligns to its start (left, or top) if smaller.</summary>
	static float Constrain(float min, float max, float clipMin, float clipMax, bool alignMin)
	{
		if (max - min < clipMax - clipMin) return alignMin ? clipMin - min : clipMax - max;
		if (min > clipMin) return clipMin - min;
		if (max < clipMax) return clipMax - max;
		return 0f;
	}
}
