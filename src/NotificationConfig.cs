/*
 * Shows a notification settings panel: Show instantiates the prefab under a parent and stores a
 * back callback, and Start then wires up buttons, labels, animations and the top title. Two on/off
 * button pairs write LocalNotificationManager.IsPushNotifyEnable and isSpcTimeNotifyEnable. After
 * each change, RefreshBtnState disables the button matching the current setting and updates
 * backgrounds and label colors to match. Any other click, including the back button, plays the
 * leave animation, and 0.25 seconds later the panel destroys itself and calls the back callback.
 */
using UnityEngine;
using Game;
using Game;

public class NotificationConfig : MonoBehaviour {
    public delegate void Callback();

    public AnimationClip[] contentsAni;

    /// <summary>
    /// Label color of NotifyOnBtn as set in the prefab; TakeColor applies it to the selected button
    /// of each pair.
    /// </summary>
    Color btnLabelColor;

    public GameObject OkBtn;
    public GameObject NotifyOnBtn;
    public GameObject NotifyOffBtn;
    public UILabel NotifyLabel;

    public GameObject spcTimeNotifyOnBtn;
    public GameObject spcTimeNotifyOffBtn;
    public UILabel spcTimeNotifyLabel;
    public UILabel spcTimeNotifyInfo;

    /// <summary>
    /// Stays true unless either night notification hour is negative; while it is false, the
    /// time-window buttons ignore isSpcTimeNotifyEnable.
    /// </summary>
    bool              spcTimeNotify = true;

    private Callback OnBack;

	/// <summary>
	/// Loads the prefab from Resources, adds it as a child of parent at local z -25 and stores
	/// onBack; the rest of the setup runs later in Start.
	/// </summary>
	public static NotificationConfig Show( GameObject parent, Callback onBack )
    {   
        NotificationConfig notiConfig = NGUITools.AddChild(
            parent, 
            Resources.Load("UILocal/Prefabs/NotificationConfig") as GameObject ).GetComponent<NotificationConfig>();
        notiConfig.transform.localPosition = new Vector3(0f, 0f, -25f);
		
        notiConfig.OnBack = onBack;

        return notiConfig;
    }

    void Start()
    {
        Initialize();
    }

    void Initialize()
    {
        SetupBtn(OkBtn, 5000014, "ok");
        SetupBtn(NotifyOnBtn, 5001213, "notifyOn");
        SetupBtn(NotifyOffBtn, 5001214, "notifyOff");
        SetupBtn(spcTimeNotifyOnBtn, 5001213, "spcTimeNotifyOnBtn");
        SetupBtn(spcTimeNotifyOffBtn, 5001214, "spcTimeNotifyOffBtn");

        spcTimeNotifyLabel.text = CommonData.Instance.TranslatedString(5001264);
        // Each hour is shown with ":00" appended, so 23 becomes "23:00"; the text is filled before
        // the check below, which hides it when either hour is negative.
        spcTimeNotifyInfo.text = string.Format(MainUIGeneral.FormatString(5001265), GameApp.Instance.SelfData.NightNotificationStartTime + ":00", GameApp.Instance.SelfData.NightNotificationEndTime + ":00");
        if (GameApp.Instance.SelfData.NightNotificationStartTime < 0 || GameApp.Instance.SelfData.NightNotificationEndTime < 0)
        {
            spcTimeNotifyInfo.enabled = false;
            spcTimeNotify = false;
        }
        MainUIGeneral.AddDoubleClickPreventer( OkBtn );
		
		// Must run before RefreshBtnState, which overwrites label colors; otherwise the grey
		// inactive color would be captured instead of the prefab color.
		SetupBtnLabelColor(NotifyOnBtn);
		SetupAnimations();
		SetupAniTop();
		
		NotifyLabel.text = CommonData.Instance.TranslatedString(5001243);

        RefreshBtnState();

		PlayAnimation("enter", null);
    }

    void SetupBtn( GameObject button, string text, string courseNumber )
    {
		
		button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
		MainUIGeneral.AddCourseButton(button, "NotifyConfig", courseNumber);
		// OnBtnClicked is reached by name through the message component, so it must keep that
		// name.
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked");
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    void SetupBtn( GameObject button, int textID, string courseNumber )
    {
        SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
    }
	
	void SetupBtnLabelColor( GameObject button )
	{
		if(button.GetComponentInChildren<UILabel>() != null)
		{
			btnLabelColor = button.GetComponentInChildren<UILabel>().color;
		}
	}

	void SetupAnimations() {
		// Clips are added only when this method creates the Animation component, so a prefab that
		// already has one must supply "enter" and "leave" itself; contentsAni needs at least two
		// clips.
		if(gameObject.animation == null)
		{
			gameObject.AddComponent<Animation>();
			gameObject.animation.AddClip(contentsAni[0], "enter");
			gameObject.animation.AddClip(contentsAni[1], "leave");
		}
	}
	
	void SetupAniTop()
	{
		UIGeneralTopTitle uiGeneralTop = UIGeneralTopTitle.ShowTopTitle( gameObject, 
		                                          				 CommonData.Instance.TranslatedString(5001242), 
		                                           				 CommonData.Instance.TranslatedString(5000011), 
		                                          				 	OnBackClicked );
		uiGeneralTop.gameObject.name = "Ani_Top";
	}

    #region animations

    /// <summary>
    /// callback is a method name run through Invoke after 0.25 seconds, so renaming LeaveComplete
    /// breaks the leave sequence without a compile error.
    /// </summary>
    void PlayAnimation(string clipName, string callback)
	{
		gameObject.animation.Play(clipName);
		
		if(callback != null)
		{
            Invoke(callback, .25f); 
		}
	}


    #endregion

	void OnBackClicked( bool left )
	{
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
		// Passing null matches none of the toggle buttons, so it reaches the leave branch, just as
		// OkBtn does.
		OnBtnClicked(null);
	}
	
    void OnBtnClicked( GameObject src )
    {
		//open
        if (src == NotifyOnBtn)
        {
            LocalNotificationManager.IsPushNotifyEnable = true;

            RefreshBtnState();
        }
        //close
        else if (src == NotifyOffBtn)
        {
            LocalNotificationManager.IsPushNotifyEnable = false;

            RefreshBtnState();
        }
        //open for the push time.
        else if(src == spcTimeNotifyOnBtn)
        {
            LocalNotificationManager.isSpcTimeNotifyEnable = true;

            RefreshBtnState();
        }
        //close for the push time.
        else if (src == spcTimeNotifyOffBtn)
        {
            LocalNotificationManager.isSpcTimeNotifyEnable = false;

            RefreshBtnState();
        }
        else
        {
            PlayAnimation("leave", "LeaveComplete");
        }
    }

    void LeaveComplete()
    {
        // Destroy only takes effect at the end of the frame, so OnBack still runs after this call.
        Destroy(this.gameObject);

        if (OnBack != null)
        {
            OnBack();
        }
    }

    void RefreshBtnState()
    {
        bool isEnable = LocalNotificationManager.IsPushNotifyEnable;
		 
        // The button matching the current setting is disabled: with notifications on, NotifyOnBtn
        // is disabled and NotifyOffBtn stays clickable.
        NotifyOnBtn.GetComponent<UIImageButton>().isEnabled = !isEnable;
        NotifyOffBtn.GetComponent<UIImageButton>().isEnabled = isEnable;

        ResizeSprite(NotifyOnBtn);
        ResizeSprite(NotifyOffBtn);

        TakeColor( NotifyOnBtn );
        TakeColor( NotifyOffBtn );

        // The time-window pair follows its flag only when notifications are on and both hours are
        // valid; otherwise both buttons are made clickable, which TakeColor then shows in grey.
        if (isEnable && spcTimeNotify)
        {
            bool isTimeNotiEnable = LocalNotificationManager.isSpcTimeNotifyEnable;
            spcTimeNotifyOnBtn.GetComponent<UIImageButton>().isEnabled = !isTimeNotiEnable;
            spcTimeNotifyOffBtn.GetComponent<UIImageButton>().isEnabled = isTimeNotiEnable;
        }
        else
        {
            //workaround for daily notification is off and change to on state, after on->off->on off timepush button is not colored
            spcTimeNotifyOnBtn.GetComponent<UIImageButton>().isEnabled = true;
            spcTimeNotifyOffBtn.GetComponent<UIImageButton>().isEnabled = true;
        }
        ResizeSprite(spcTimeNotifyOnBtn);
        ResizeSprite(spcTimeNotifyOffBtn);

        TakeColor(spcTimeNotifyOnBtn);
        TakeColor(spcTimeNotifyOffBtn);
    }

    //	note for change button image state
    // if use this(not active) way to change enable/not-active state, sprite will not be enable both normal and disable state
    // this is a workaround for this problem. 
    void ResizeSprite(GameObject button)
    {
        // A clickable button gets the 110x44 background at (-1, 0), while a disabled one, the
        // selected choice, gets 124x62 at (1, -1).
        Vector3 enableScale = new Vector3(124, 62);
        Vector3 enableLoc = new Vector3(1, -1, 0);

        Vector3 noEnableScale = new Vector3(110, 44, 0);
        Vector3 noEnableLoc = new Vector3(-1, 0, 0);

        if (button.GetComponent<UIImageButton>().isEnabled)
        {
            button.transform.FindChild("Background").localScale = noEnableScale;
            button.transform.FindChild("Background").localPosition = noEnableLoc;
        }
        else
        {
            button.transform.FindChild("Background").localScale = enableScale;
            button.transform.FindChild("Background").localPosition = enableLoc;
        }
    }
	
	/// <summary>
	/// Clickable buttons get a grey label of (0.5, 0.5, 0.5), while the disabled, selected button
	/// gets btnLabelColor, so the current choice stands out.
	/// </summary>
	void TakeColor( GameObject button ) {
		
		var activeColor = btnLabelColor;
		var deactiveColor = new Color(0.5f, 0.5f, 0.5f);
		
        if(button.GetComponent<UIImageButton>().isEnabled)
		{
			var helpLabel = button.GetComponentInChildren<UILabel>();
			if(helpLabel != null )
			helpLabel.color = deactiveColor;
		}
		else 
		{
			var helpLabel = button.GetComponentInChildren<UILabel>();
			if(helpLabel != null )
			helpLabel.color = activeColor;
		}
	}
}
