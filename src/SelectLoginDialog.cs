/*
 * Shows a two-button login dialog, then plays a leave animation, runs the chosen button's callback
 * and destroys itself. Show stores the texts and callbacks. Start resolves the texts, binds both
 * buttons to OnBtnClicked and plays the enter clip. OnBtnClicked chooses the leave path by
 * comparing the clicked object with btnFB and btnGuest.
 */
using UnityEngine;

public class SelectLoginDialog : MonoBehaviour 
{
	public delegate void BtnClicked();
	
	[SerializeField] AnimationClip[] contentsAni;
    [SerializeField] GameObject content;
	[SerializeField] GameObject btnFB;
	[SerializeField] GameObject btnGuest;
	[SerializeField] UILabel fbLabel;
	[SerializeField] UILabel guestLabel;
	[SerializeField] UILabel titleLabel;
	public BtnClicked Canceled;
	BtnClicked fbClicked;
	BtnClicked guestClicked;
	
	/// <summary>
	/// Each text is either a literal string or a boxed int string ID that Start translates.
	/// </summary>
	object fbText;
	object guestText;
	object titleText;
	
	public static SelectLoginDialog Show(GameObject parent, 
		object titleText,
		object fbText, BtnClicked fbCallback, 
		object guestText, BtnClicked guestCallback)
	{
		SelectLoginDialog dialog = NGUITools.AddChild(parent, 
		                                              Resources.Load ("UILocal/Prefabs/SelectLoginPanel") as GameObject)
													.GetComponent<SelectLoginDialog>();	
		dialog.transform.localPosition = Vector3.zero;
		dialog.titleText = titleText;
		dialog.fbText = fbText;
		dialog.fbClicked = fbCallback;
		dialog.guestText = guestText;
		dialog.guestClicked = guestCallback;
		
		return dialog; 		
	}
	
	void Start()
	{
		// Any value that is not a string is unboxed as an int, so a null or a value of another
		// type throws here.
		titleLabel.text    = titleText is string ? 
							 (string)titleText : 
							 CommonData.Instance.TranslatedString((int)titleText);
        fbLabel.text    = fbText is string ? 
							 (string)fbText : 
							 CommonData.Instance.TranslatedString((int)fbText);
        guestLabel.text = guestText is string ? 
							 (string)guestText : 
							 CommonData.Instance.TranslatedString((int)guestText);
        
        MainUIGeneral.AddUIButtonMessage     (btnFB, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer (btnFB, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage     (btnGuest, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer (btnGuest, MainUIGeneral.SoundAgree);
		
		gameObject.AddComponent<KeyBindEmpty>();
		
		SetupAnimations();
		PlayAnimation("enter", null);
	}
	
	void SetupAnimations() {
		// Clips are attached only when content has no Animation yet and at least two clips are
		// set. Index 0 becomes "enter" and index 1 becomes "leave".
		if (content != null && content.animation == null &&
			contentsAni != null && contentsAni.Length > 1) {
			content.AddComponent<Animation>();
			content.animation.AddClip(contentsAni[0], "enter");
			content.animation.AddClip(contentsAni[1], "leave");
		}
	}
	
	void PlayAnimation(string clipName, System.Action callback) {
		// Without an Animation on content, the callback runs at once, so the buttons still close
		// the dialog when no clips are set.
		if (content != null && content.animation != null) {
			if (callback != null)
				StartCoroutine(content.animation.PlayWithOptions(clipName, callback));
			else
		        content.animation.Play(clipName);
					
		}
		else
			if (callback != null)
				callback();
	}
	
	void OnBtnClicked(GameObject src)
	{
		if (src == btnFB) {
			PlayAnimation("leave", LeaveFB);
		}
		else if (src == btnGuest) {
			PlayAnimation("leave", LeaveGuest);
		}
		else {
			// Any other sender also closes the dialog, but runs no callback.
			PlayAnimation("leave", Leave);
		}
		
	}
	
	void LeaveFB() {
		// The callback runs before Destroy, and Unity defers destruction to the end of the frame,
		// so the callback can still use this dialog.
		if (fbClicked != null)
			fbClicked();
		
		Destroy(gameObject);
	}
	
	void LeaveGuest() {
		if (guestClicked != null)
			guestClicked();
		
		Destroy(gameObject);
	}
	
	void Leave() {
		Destroy(gameObject);
	}
	
	void OnClick()
	{
		Destroy(gameObject);
	}
	void OnDestory()
	{
		contentsAni = null;
		content = null;
		btnFB = null;
		btnGuest = null;
		fbLabel = null;
		guestLabel = null;
		titleLabel = null;
	}
}
