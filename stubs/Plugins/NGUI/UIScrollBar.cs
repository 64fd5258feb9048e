// Replacement of NGUI's UIScrollBar (a Unity plug-in no registry serves): a scroll value and bar size that place the foreground in the background.
using UnityEngine;

/// <summary>
/// A scroll bar: the foreground sprite is barSize of the background long and slides along it with
/// scrollValue (0 at the left or top). A change calls onChange, which a UIDraggablePanel uses to move
/// its contents.
/// </summary>
public class UIScrollBar : MonoBehaviour
{
	public enum Direction { Horizontal, Vertical }

	internal delegate void OnScrollBarChange(UIScrollBar sb);

	[SerializeField] UISprite mBG;
	[SerializeField] UISprite mFG;
	[SerializeField] Direction mDir = Direction.Horizontal;
	[SerializeField] float mScroll = 0f;
	[SerializeField] float mSize = 1f;

	internal OnScrollBarChange onChange;

	public UISprite background { get { return mBG; } set { mBG = value; ForceUpdate(); } }

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mScroll == val) return;
			mScroll = val;
			ForceUpdate();
			if (onChange != null) onChange(this);
		}
	}

	internal float barSize
	{
		get { return mSize; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mSize == val) return;
			mSize = val;
			ForceUpdate();
			if (onChange != null) onChange(this);
		}
	}

	void Start() { ForceUpdate(); }

	/// <summary>Sizes and places the foreground sprite inside the background sprite (siblings, sized by their scale).</summary>
	void ForceUpdate()
	{
		if (mBG == null || mFG == null) return;
		Transform bg = mBG.cachedTransform, fg = mFG.cachedTransform;
		Vector3 bgScale = bg.localScale, fgScale = fg.localScale, pos = fg.localPosition;
		Vector2 bMin = mBG.LocalMin(), fMin = mFG.LocalMin();
		if (mDir == Direction.Horizontal)
		{
			fgScale.x = bgScale.x * mSize;
			float left = bg.localPosition.x + bMin.x * bgScale.x + (bgScale.x - fgScale.x) * mScroll;
			pos.x = left - fMin.x * fgScale.x;
		}
		else
		{
			fgScale.y = bgScale.y * mSize;
			float top = bg.localPosition.y + (bMin.y + 1f) * bgScale.y - (bgScale.y - fgScale.y) * mScroll;
			pos.y = top - (fMin.y + 1f) * fgScale.y;
		}
		fg.localScale = fgScale;
		fg.localPosition = pos;
	}
}
