/*
 * Lets the player switch two name-display settings on or off, one for friend players and one for
 * NPCs, each stored in PlayerPrefs under its own key. Start builds the buttons, top title and
 * animations, then calls RefreshBtnState. That method reads both keys and marks the current choice
 * by disabling its button, enlarging its background and giving its label the saved label color.
 * Clicking an on or off button writes the key and refreshes. OK or the title's back button plays
 * the leave clip, then destroys the panel and runs OnBack.
 */
using UnityEngine;
using System;

public class FriendPCUINameConfig : MonoBehaviour {
    [SerializeField]
    public AnimationClip[] contentsAni;
	Color btnLabelColor;

	public GameObject OkBtn;
	public GameObject FriendPCUINameOnBtn;
	public GameObject FriendPCUINameOffBtn;
	public GameObject NPCUINameOnBtn;
	public GameObject NPCUINameOffBtn;

	public UILabel FriendPCUINameLabel;
	public UILabel NPCUINameLabel;

	public Action OnBack;

	string PlayerPrefsKey = "FriendPCNameConfig";
	string NPCPrefsKey = "NPCNameConfig";

    void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}
	void Start () {
		Initialize();
	}

	void Initialize() {
		SetupBtn(OkBtn, 5000014, "ok");
		SetupBtn(FriendPCUINameOnBtn, 5001213, "FriendPCUINameOn");
		SetupBtn(FriendPCUINameOffBtn, 5001214, "FriendPCUINameOff");
		SetupBtn(NPCUINameOnBtn, 5001213, "NPCUINameOn");
		SetupBtn(NPCUINameOffBtn, 5001214, "NPCUINameOff");

		MainUIGeneral.AddDoubleClickPreventer(OkBtn);

		// The color is captured before RefreshBtnState recolors any label, so it holds the
		// prefab's color, which later marks the selected option.
		SetupBtnLabelColor(FriendPCUINameOnBtn);

		SetupAnimations();
		SetupAniTop();

		FriendPCUINameLabel.text = CommonData.Instance.TranslatedString(5001245);
		NPCUINameLabel.text = CommonData.Instance.TranslatedString(5001246);

		RefreshBtnState();

		PlayAnimation("enter", null);

	}

	/// <summary>
	/// All four toggle buttons and OK share OnBtnClicked, which tells them apart by reference.
	/// </summary>
	void SetupBtn(GameObject button, string text, string courseNumber) {
		button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
		MainUIGeneral.AddCourseButton(button, "FriendPCUINameConfig", courseNumber);
    MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}

	void SetupBtn(GameObject button, int textID, string courseNumber) {
		SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}	

	void SetupBtnLabelColor(GameObject button) {
		if (button.GetComponentInChildren<UILabel>() != null) {
			btnLabelColor = button.GetComponentInChildren<UILabel>().color;
		}
	}


	void SetupAnimations() {
		if (gameObject.animation == null) {
		  gameObject.AddComponent<Animation>();
		  gameObject.animation.AddClip(contentsAni[0], "enter");
		  gameObject.animation.AddClip(contentsAni[1], "leave");
		}
  	}

	void SetupAniTop() {
		UIGeneralTopTitle top = UIGeneralTopTitle.ShowTopTitle(gameObject, 
			CommonData.Instance.TranslatedString(5001244), 
			CommonData.Instance.TranslatedString(5000011), 
			new UIGeneralTopTitle.BtnCallBack(OnBackClicked), null, null);
		top.gameObject.name = "Ani_Top";
	}

	void PlayAnimation(string clipName, string callback) {
		gameObject.animation.Play(clipName);
		if (callback != null) {
			Invoke(callback, 0.25f);
		}
	}

	/// <summary>
	/// Passing null makes OnBtnClicked take its final branch, the same as pressing OK; the left
	/// flag is ignored.
	/// </summary>
	void OnBackClicked(bool left) {
		GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
    OnBtnClicked(null);
	}

	void OnBtnClicked(GameObject src){
		if (src == FriendPCUINameOnBtn) {
			PlayerPrefs.SetInt(PlayerPrefsKey, 1);
			RefreshBtnState();
		} else if (src == FriendPCUINameOffBtn) {
			PlayerPrefs.SetInt(PlayerPrefsKey, 0);
			RefreshBtnState();
		} else if (src == NPCUINameOnBtn) {
			PlayerPrefs.SetInt(NPCPrefsKey, 1);
			RefreshBtnState();
		} else if (src == NPCUINameOffBtn) {
			PlayerPrefs.SetInt(NPCPrefsKey, 0);
			RefreshBtnState();
		} else {
			PlayAnimation("leave", "LeaveComplete");
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so OnBack still runs while this object exists.
	/// </summary>
	void LeaveComplete() {
		Destroy(gameObject);
		if (OnBack != null) {
			OnBack();
		}
	}

	void RefreshBtnState() {
		// A missing key counts as on. Example: with no saved value, state is true, so the On
		// button is disabled as the current choice and Off stays clickable.
		bool state = PlayerPrefs.HasKey(PlayerPrefsKey) ? (PlayerPrefs.GetInt(PlayerPrefsKey) == 1) : true;
		FriendPCUINameOnBtn.GetComponent<UIImageButton>().isEnabled = !state;
		FriendPCUINameOffBtn.GetComponent<UIImageButton>().isEnabled = state;
		
		state = PlayerPrefs.HasKey(NPCPrefsKey) ? (PlayerPrefs.GetInt(NPCPrefsKey) == 1) : true;
		NPCUINameOnBtn.GetComponent<UIImageButton>().isEnabled = !state;
		NPCUINameOffBtn.GetComponent<UIImageButton>().isEnabled = state;

		ResizeSprite(FriendPCUINameOnBtn);
		ResizeSprite(FriendPCUINameOffBtn);
		ResizeSprite(NPCUINameOnBtn);
		ResizeSprite(NPCUINameOffBtn);

		TakeColor(FriendPCUINameOnBtn);
		TakeColor(FriendPCUINameOffBtn);
		TakeColor(NPCUINameOnBtn);
		TakeColor(NPCUINameOffBtn);
	}

	/// <summary>
	/// Disabled means selected here: the selected button's background gets the larger 124 by 62
	/// scale, and the other gets 110 by 44.
	/// </summary>
	void ResizeSprite(GameObject button) {
		Vector3 onSize = new Vector3(124f,62f);
		Vector3 onPos = new Vector3(1f,-1f,0f);

		Vector3 offSize = new Vector3(110f, 44f, 0f);
		Vector3 offPos = new Vector3(-1f, 0f, 0f);

		if(button.GetComponent<UIImageButton>().isEnabled){
			button.transform.FindChild("Background").localScale = offSize;
			button.transform.FindChild("Background").localPosition = offPos;
		}else{
			button.transform.FindChild("Background").localScale = onSize;
			button.transform.FindChild("Background").localPosition = onPos;
		}

	}

	void TakeColor(GameObject button) {
		Color colorWhite = btnLabelColor;
		Color colorGray = new Color(.5f, .5f, .5f);

		// Clickable buttons, the unselected option, are grayed; the selected one keeps the color
		// saved by SetupBtnLabelColor.
		if(button.GetComponent<UIImageButton>().isEnabled){

			UILabel label = button.GetComponentInChildren<UILabel>() as UILabel;
			if (label != null) label.color = colorGray;
			
		}else{
			
			UILabel label = button.GetComponentInChildren<UILabel>() as UILabel;
			if (label != null) label.color = colorWhite;
			
		}

	}

}
