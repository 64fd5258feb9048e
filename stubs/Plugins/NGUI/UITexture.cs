// Replacement of NGUI's UITexture (a Unity plug-in no registry serves): keeps the texture; draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	/// <summary>Scales the widget to the texture's pixel size (a blank texture without a size leaves it), then snaps it.</summary>
	public override void MakePixelPerfect()
	{
		Texture tex = mTexture;
		if (tex != null && tex.width > 0 && tex.height > 0)
			cachedTransform.localScale = new Vector3(tex.width, tex.height, 1f);
		base.MakePixelPerfect();
	}
}
