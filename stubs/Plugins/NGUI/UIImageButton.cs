// Replacement of NGUI's UIImageButton (a Unity plug-in no registry serves): swaps its sprite's name by state; draws nothing.
using UnityEngine;

/// <summary>
/// A button showing normalSprite, hoverSprite, pressedSprite or disabledSprite on its target sprite.
/// It is enabled while its collider is (so a disabled button takes no clicks); without a collider the
/// state is kept here. A state whose sprite name is empty leaves the target's sprite as it is.
/// </summary>
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	[System.NonSerialized] bool mEnabled = true;
	[System.NonSerialized] bool mHover;

	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			bool was = isEnabled;
			if (col != null) col.enabled = value;
			mEnabled = value;
			if (was != value) UpdateImage();
		}
	}

	void Awake()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
		if (target != null && string.IsNullOrEmpty(normalSprite)) normalSprite = target.spriteName;
	}

	void OnEnable() { UpdateImage(); }

	void UpdateImage()
	{
		if (isEnabled) SetSprite(mHover ? hoverSprite : normalSprite);
		else SetSprite(disabledSprite);
	}

	void SetSprite(string sprite)
	{
		if (target == null || string.IsNullOrEmpty(sprite)) return;
		target.spriteName = sprite;
		target.MakePixelPerfect();
	}

	void OnHover(bool isOver)
	{
		mHover = isOver;
		if (isEnabled) SetSprite(isOver ? hoverSprite : normalSprite);
	}

	void OnPress(bool pressed)
	{
		if (!isEnabled) return;
		if (pressed) SetSprite(pressedSprite);
		else UpdateImage();
	}
}
