// Replacement of NGUI's UIButton (a Unity plug-in no registry serves): enables or disables the button and tints its widget; draws nothing.
using UnityEngine;

/// <summary>
/// A button enabled while its collider is (without a collider the state is kept here); disabled, its
/// tweenTarget's widget (its own object's if none) takes disabledColor, enabled again its own colour.
/// </summary>
public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color disabledColor = Color.grey;

	[System.NonSerialized] bool mEnabled = true;
	[System.NonSerialized] bool mColorSaved;
	[System.NonSerialized] Color mColor;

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
			if (col != null) col.enabled = value;
			mEnabled = value;
			UIWidget widget = (tweenTarget != null ? tweenTarget : gameObject).GetComponentInChildren<UIWidget>();
			if (widget == null) return;
			if (!mColorSaved) { mColor = widget.color; mColorSaved = true; }
			widget.color = value ? mColor : disabledColor;
		}
	}
}
