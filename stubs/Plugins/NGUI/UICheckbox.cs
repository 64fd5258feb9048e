// Replacement of NGUI's UICheckbox (a Unity plug-in no registry serves): a checked state toggled by clicks, with radio groups and change events.
using UnityEngine;

/// <summary>
/// A checkbox: a click toggles it. On a change it shows or hides checkSprite, unchecks the other
/// boxes of its radioButtonRoot, calls onStateChange and sends functionName ("OnActivate") with the
/// state to eventReceiver (its own object if none), as NGUI 2.x does, also once at Start.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public UISprite checkSprite;
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	[System.NonSerialized] bool mChecked = true;
	[System.NonSerialized] bool mStarted;

	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
	}

	void Awake()
	{
		if (checkSprite != null) checkSprite.alpha = startsChecked ? 1f : 0f;
	}

	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mChecked == state) return;
		if (radioButtonRoot != null && state)
		{
			UICheckbox[] boxes = radioButtonRoot.GetComponentsInChildren<UICheckbox>(true);
			for (int i = 0; i < boxes.Length; i++)
				if (boxes[i] != this && boxes[i].radioButtonRoot == radioButtonRoot) boxes[i].Set(false);
		}
		mChecked = state;
		if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
		if (onStateChange != null) onStateChange(mChecked);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}
