// Replacement of NGUI's UIWidget (a Unity plug-in no registry serves): keeps a widget's colour, depth and pivot; draws nothing.
using UnityEngine;

/// <summary>
/// Base of the visible NGUI elements. As in NGUI 2.x a widget's size is its transform's local scale
/// times <see cref="relativeSize"/>, placed around the transform's origin by <see cref="pivot"/>.
/// </summary>
public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;

	[System.NonSerialized] Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Changing the pivot keeps the widget's bottom-left corner where it was, as NGUI 2.x does.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector2 before = LocalMin();
			mPivot = value;
			Vector2 after = LocalMin();
			Transform t = cachedTransform;
			Vector3 shift = Vector3.Scale(t.localScale, new Vector3(before.x - after.x, before.y - after.y, 0f));
			Vector3 pos = t.localPosition + t.localRotation * shift;
			t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), t.localPosition.z);
		}
	}

	/// <summary>Where the pivot sits inside the widget: x 0 left … 1 right, y 0 bottom … 1 top.</summary>
	internal Vector2 pivotOffset
	{
		get
		{
			float x = (mPivot == Pivot.TopLeft || mPivot == Pivot.Left || mPivot == Pivot.BottomLeft) ? 0f :
				(mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) ? 1f : 0.5f;
			float y = (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) ? 0f :
				(mPivot == Pivot.TopLeft || mPivot == Pivot.Top || mPivot == Pivot.TopRight) ? 1f : 0.5f;
			return new Vector2(x, y);
		}
	}

	/// <summary>Size in units of the transform's scale: one by one for sprites and textures, the printed size for labels.</summary>
	internal virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Bottom-left corner in the widget's own (unscaled) space.</summary>
	internal Vector2 LocalMin()
	{
		Vector2 size = relativeSize, po = pivotOffset;
		return new Vector2(-po.x * size.x, -po.y * size.y);
	}

	/// <summary>NGUI rebuilds the widget's geometry; nothing is drawn here, so there is nothing to rebuild.</summary>
	public void MarkAsChanged() { }

	/// <summary>Rounds the scale to whole pixels and the position to the pixel grid (half pixels for odd centred sizes).</summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 scale = t.localScale;
		int width = Mathf.RoundToInt(scale.x), height = Mathf.RoundToInt(scale.y);
		Vector3 pos = t.localPosition;
		pos.z = Mathf.RoundToInt(pos.z);
		bool centreX = mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom;
		bool centreY = mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right;
		pos.x = (centreX && width % 2 != 0) ? Mathf.Floor(pos.x) + 0.5f : Mathf.Round(pos.x);
		pos.y = (centreY && height % 2 != 0) ? Mathf.Ceil(pos.y) - 0.5f : Mathf.Round(pos.y);
		t.localPosition = pos;
		t.localScale = new Vector3(width, height, 1f);
	}
}
