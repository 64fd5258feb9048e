// Replacement of NGUI's UISprite (a Unity plug-in no registry serves): keeps the atlas, sprite name and fill amount; draws nothing.
using UnityEngine;

/// <summary>
/// A sprite from an atlas. Without art a sprite the atlas lacks is a blank placeholder the size the
/// widget had when it was first measured, so MakePixelPerfect keeps the size the view gave it.
/// </summary>
public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] float mFillAmount = 1f;

	[System.NonSerialized] UIAtlas.Sprite mPlaceholder;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	/// <summary>How much of the sprite is shown, 0 to 1 (the filled-sprite amount).</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public UIAtlas.Sprite GetAtlasSprite()
	{
		if (mAtlas != null)
		{
			UIAtlas.Sprite sp = mAtlas.GetSprite(mSpriteName);
			if (sp != null) return sp;
		}
		if (string.IsNullOrEmpty(mSpriteName)) return null;
		if (mPlaceholder == null)
		{
			Vector3 s = cachedTransform.localScale;
			mPlaceholder = new UIAtlas.Sprite();
			mPlaceholder.outer = new Rect(0f, 0f, Mathf.Abs(s.x), Mathf.Abs(s.y));
			mPlaceholder.inner = mPlaceholder.outer;
		}
		mPlaceholder.name = mSpriteName;
		return mPlaceholder;
	}

	/// <summary>Scales the widget to the sprite's pixel size, then snaps it to the pixel grid.</summary>
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp != null)
		{
			Transform t = cachedTransform;
			t.localScale = new Vector3(Mathf.RoundToInt(sp.outer.width), Mathf.RoundToInt(sp.outer.height), 1f);
		}
		base.MakePixelPerfect();
	}
}
