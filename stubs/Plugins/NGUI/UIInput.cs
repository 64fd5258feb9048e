// Replacement of NGUI's UIInput (a Unity plug-in no registry serves): a text field that shows its text on its label and submits it.
using UnityEngine;

/// <summary>
/// A text field. Its label shows the text, or defaultText (the label's first text) in the label's
/// first colour while the field is empty and not selected. Typed characters come as NGUI's OnInput
/// event ("\b" deletes, "\n" or "\r" submits; the host types with UICamera.Notify(go, "OnInput", text));
/// submitting sends functionName ("OnSubmit") with the text to eventReceiver (its own object if none).
/// </summary>
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public int maxChars = 0;
	public Color activeColor = Color.white;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	[System.NonSerialized] string mText = "";
	[System.NonSerialized] string mDefaultText = "";
	[System.NonSerialized] Color mDefaultColor = Color.white;
	[System.NonSerialized] bool mDoInit = true;
	[System.NonSerialized] bool mSelected;

	public string text
	{
		get { Init(); return mText; }
		set
		{
			Init();
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
			UpdateLabel();
		}
	}

	/// <summary>What the label shows while the field is empty.</summary>
	public string defaultText
	{
		get { Init(); return mDefaultText; }
		set
		{
			Init();
			if (label != null && label.text == mDefaultText) label.text = value;
			mDefaultText = value ?? "";
		}
	}

	void Init()
	{
		if (!mDoInit) return;
		mDoInit = false;
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label == null) return;
		mDefaultText = label.text;
		mDefaultColor = label.color;
		label.supportEncoding = false;
	}

	void OnSelect(bool isSelected)
	{
		Init();
		mSelected = isSelected;
		UpdateLabel();
	}

	void OnInput(string input)
	{
		if (string.IsNullOrEmpty(input)) return;
		Init();
		for (int i = 0; i < input.Length; i++)
		{
			char c = input[i];
			if (c == '\b')
			{
				if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1);
			}
			else if (c == '\r' || c == '\n')
			{
				UpdateLabel();
				Submit();
				return;
			}
			else if (c >= ' ' && (maxChars <= 0 || mText.Length < maxChars)) mText += c;
		}
		UpdateLabel();
	}

	/// <summary>Sends the text to the receiver, as the return key does, and deselects the field.</summary>
	public void Submit()
	{
		Init();
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName))
			receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		mSelected = false;
		UpdateLabel();
	}

	void UpdateLabel()
	{
		if (label == null) return;
		bool empty = string.IsNullOrEmpty(mText);
		label.text = (empty && !mSelected) ? mDefaultText : mText;
		label.color = (empty && !mSelected) ? mDefaultColor : activeColor;
	}
}
