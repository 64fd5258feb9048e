/*
 * Shows the reward-received dialog. Its OK button plays the leave clip, and 0.25 seconds later the
 * dialog is hidden and the callback given to init runs. Awake fills the labels, wires the button
 * and adds the enter and leave clips to widget 4. The click field acts as a one-shot guard:
 * onClick runs it and swaps in the empty off, and _onClick restores leave once the dialog has
 * closed, so repeated presses before then do nothing.
 */
using UnityEngine;
using System;

public class StoreGiftPageContentsDialogBox : MonoBehaviour
{
	private GameObject contents;
	public AnimationClip[] contentsAni;
	
	[SerializeField]	private WidgetsCollector widgets;

	private System.Action _clickCallback;
	
	void _onClick()
	{
		gameObject.SetActive(false);
		if (_clickCallback != null) 
			_clickCallback();
		click = this.leave;
	}
	
	private System.Action click;
	
	void onClick()
	{
		click();
		click = this.off;
	}
	
	void off()
	{}
	
	void leave()
	{
		PlayAnimation("leave", "_onClick");
	}
	
	void Awake()
	{
		(widgets.collects[0] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001252);
		(widgets.collects[1] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001260);
		(widgets.collects[3] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001259);
		contents = widgets.collects[4] as GameObject;
		
		GameObject btnOk = widgets.collects[2] as GameObject;
        MainUIGeneral.AddUIButtonMessage(btnOk, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(btnOk, "StoreGiftPageContentsDialogBox", "ok");
		MainUIGeneral.AddUIButtonSoundPlayer(btnOk, MainUIGeneral.SoundAgree);

		KeyBindButton keyBind = btnOk.AddComponent<KeyBindButton>();
		keyBind.Initialize(gameObject, KeyCode.Escape);
		
		SetupAnimations();
		click = this.leave;
	}
	
	/// <summary>
	/// Can be called again to replace the callback; StoreGiftPageContents does so after an inbox
	/// fetch.
	/// </summary>
	public void init(System.Action clickCallback)
	{
		_clickCallback = clickCallback;
	}
	
	private void SetupAnimations()
	{
		// contentsAni needs two clips: index 0 for enter and index 1 for leave.
		if (contents.animation == null) {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(contentsAni[0], "enter");
            contents.animation.AddClip(contentsAni[1], "leave");
		}
	}
	
	public void PlayAnimation(string clipName, string callback)
	{
		contents.animation.Play(clipName);
		if (callback != null) {
			Invoke(callback, 0.25f);
		}
	}
	
	// 釋放資源
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
