/*
 * Presents an agreement dialog with an agree checkbox and a button that opens a details page in a
 * full-screen web view. Show instantiates the prefab and stores a callback. Start then fills the
 * labels from localized string IDs, wires the checkbox to forward its state to that callback, and
 * plays the enter animation. Opening the details page first destroys any current web view and
 * creates a new one. The new view closes on a "close" message, a leave event or the Escape key,
 * and closing re-enables the checkbox. The define above keeps calls to the Android-conditional
 * methods compiled in.
 */
#define UNITY_ANDROID
using UnityEngine;
using System;

public class AskToAgreeWindow : MonoBehaviour 
{
	private Vector2 webViewSize = Vector2.zero;
	private string detailsURL = string.Empty;

	[SerializeField]
	private AnimationClip[] contentsAni;
	[SerializeField]
	private GameObject content;
	[SerializeField]
	private GameObject checkboxAgree;
	[SerializeField]
	private GameObject btnViewDetails;
	[SerializeField]
	private UILabel labelAgree;
	[SerializeField]
	private UILabel labelTitle;
	[SerializeField]
	private UILabel labelInfo;
	[SerializeField]
	private UILabel labelViewDetails;
	[SerializeField]
	private TextProperty textProp;

	private Rect webViewRect;
	private WebViewObject webView;
	private UICheckbox.OnStateChange onStateChanged;

	// Static method

	public static AskToAgreeWindow Show(GameObject parent, string prefab, UICheckbox.OnStateChange fn)
	{
		// Add to parent.
		var obj		= NGUITools.AddChild(parent, Resources.Load(prefab) as GameObject);
		// Assumes the prefab root carries this component; the callback is stored before Start
		// runs, so OnStateChanged can forward to it from the first toggle.
		var script	= obj.GetComponent<AskToAgreeWindow>();

		obj.transform.localPosition = Vector3.zero;
		script.onStateChanged		= fn;

		// Return component.
		return script;
	}

	// Unity Methods
	[System.Diagnostics.Conditional("UNITY_IPHONE")]
	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	private void Awake() 
	{
		// Offsets are (screen minus size) / 2, which is zero, so on a 1280x720 screen the rect is
		// (0, 0, 1280, 720).
		webViewSize = new Vector2(Screen.width, Screen.height);
		webViewRect = new Rect(
			(Screen.width - webViewSize.x) / 2, (Screen.height - webViewSize.y) / 2, 
			webViewSize.x, webViewSize.y);
	}

	private void Start()
	{
		labelTitle.text		= CommonData.Instance.TranslatedLocalString(textProp.titleID);
		labelAgree.text		= CommonData.Instance.TranslatedLocalString(textProp.agreeID);
		labelInfo.text		= CommonData.Instance.TranslatedLocalString(textProp.infoID);
		labelViewDetails.text	= CommonData.Instance.TranslatedLocalString(textProp.viewDetailsID);
		detailsURL			= CommonData.Instance.TranslatedLocalString(textProp.urlID);

		AddCheckboxEvent(this.checkboxAgree, OnStateChanged);

		MainUIGeneral.AddUIButtonSoundPlayer(checkboxAgree, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddUIButtonMessage(btnViewDetails, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(btnViewDetails, MainUIGeneral.SoundCancel);

		EnableBtn(checkboxAgree, true, KeyCode.None);
		SetupAnimations();

		PlayAnimation("enter", null);
	}

	// Private Methods

	private void AddCheckboxEvent(GameObject go, UICheckbox.OnStateChange fn)
	{
		var checkbox = go.GetComponent<UICheckbox>();
		if (checkbox != null) 
		{
			checkbox.onStateChange += fn;
		}
	}

	private void SetupAnimations()
	{
		// Clips are attached only when content has no Animation yet and at least two clips are
		// set: index 0 becomes "enter" and index 1 becomes "leave".
		if (content != null && content.animation == null &&
			contentsAni != null && contentsAni.Length > 1) {

			content.AddComponent<Animation>();    
			content.animation.AddClip(contentsAni[0], "enter");
			content.animation.AddClip(contentsAni[1], "leave");

		}
	}

	private void PlayAnimation(string clipName, System.Action callback)
	{
		// Without an animation the callback still runs at once, so a continuation never waits on a
		// missing clip; with one, the callback goes through a coroutine.
		if(content != null && content.animation != null) {
			if (callback != null) {
				StartCoroutine(AnimationExtensions.PlayWithOptions(content.animation, clipName, callback));
			} else {
				content.animation.Play(clipName);
			}
		} else {
			if ( callback != null ) {
				callback();
			}
		}
	}

	private void OnStateChanged(bool state)
	{
		if (onStateChanged != null) {
			onStateChanged(state);
		}
	}

	private void OnBtnClicked(GameObject src)
	{
		if (src == btnViewDetails) {

			this.OpenWebPage(this.detailsURL, () =>
			{
				this.EnableBtn(checkboxAgree, true, KeyCode.None);
			});
		}
	}

	// Web Method

	private void OpenWebPage(string url, System.Action onFinished)
	{
		DestoryWebView();

		// Runs the caller's continuation before tearing down; on a repeated call webView is
		// already null, so only onFinished runs again.
		System.Action closeWebView = () =>
		{
			onFinished();
			DestoryWebView();
		};

		webView = WebViewObject.OpenWebView(webViewRect, url, (msg) =>
		{
			if ("close" == msg) {
				closeWebView();
			}
		});

		webView.eventHandler += ((e, msg) => {
			if (e == WebViewObject.webEvent.LEAVE) {
				closeWebView();
			}
		});

		webView.EnableCloseButton(true);
		EscapeWebViewTo(closeWebView);
	}

	private void EnableBtn(GameObject btn, bool val, KeyCode code)
	{
		var ibtn = btn.GetComponent<UIImageButton>();
		if (ibtn != null) {
			ibtn.isEnabled = val;
		}

		var keyBinder = btn.GetComponent<KeyBindButton>();
		if (keyBinder != null) {
			Destroy(keyBinder);
		}

		// A key binding is added only for an enabled button with a real key; every call here
		// passes KeyCode.None, so the effect is to set the enabled state and strip any existing
		// binding.
		if (code != KeyCode.None && val) {
			
			keyBinder = btn.AddComponent<KeyBindButton>();
			keyBinder.Initialize(webView ? webView.gameObject : this.gameObject, code);
		}
	}

	private void DestoryWebView()
	{
		if (null != webView) {
			Destroy(webView.gameObject);
			webView = null;
		}
	}

	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	private void EscapeWebViewTo(System.Action callback)
	{
		// The listener lives on the web view object, so it is destroyed with it; only a "click"
		// event triggers the close.
		var keyListener	= webView.gameObject.AddComponent<UIKeyListener>();
		keyListener.keyCode	= KeyCode.Escape;
		keyListener.callback	= (ev) =>
		{
			if ("click" == ev)
				callback();
		};
	}

	private void Leave() 
	{
		DestoryWebView();
		Destroy(this.gameObject);
	}

	private void OnDestory() 
	{
		contentsAni = null;
		content		= null;
		checkboxAgree	= null;
		btnViewDetails	= null;
		labelAgree	= null;
		labelTitle	=null;
		labelViewDetails	= null;
		labelInfo	= null;
		webView		= null;
	}

	/// <summary>
	/// Localized string IDs set in the inspector; Start resolves each one, and urlID yields the
	/// address the details button opens.
	/// </summary>
	[System.Serializable]
	public class TextProperty
	{
		public int titleID;
		public int infoID;
		public int viewDetailsID;
		public int agreeID;
		public int urlID;
	}
}
