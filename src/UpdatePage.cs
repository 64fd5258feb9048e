/*
 * Root behaviour of the startup scene. Start initializes GameApp when it is not yet initialized,
 * sets the static Instance and creates a UIPageManager. It then pushes the loading page and the
 * top frame, points the message handler's connecting and error dialogs at this object, and shows
 * the first page. Other pages call back here to show dialogs and to keep the tutorial step in
 * UserSaves. They leave through EnterMainScene, which stages battle data in CrossSceneDataModel
 * before loading a scene. All dialogs are parented to the top frame's contents, so they need Start
 * to have run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;
using System.Linq;
using System.Diagnostics;

public class UpdatePage : MonoBehaviour
{
    public UnityEngine.GameObject adAnchor;
    #region inspectorFields
	private UnityEngine.GameObject topFrameContents = null;
	public UIPanel rootPanel;

	#endregion

	private UIPageManager upm = null;
	public UIPageManager PageManager { get { return upm; } }

    private static UpdatePage instance;

    public LoginKind SpecificLogin { get { return specificLoginKind; } set { specificLoginKind = value; } }
    private LoginKind specificLoginKind = LoginKind.Undefined;
    public string loginPageMusic = "bgm_02";
    private bool isEnterTraining = false;

    public static UpdatePage Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Tags of callers currently waiting on the shared loading box. The box stays up until every
    /// tag has been removed.
    /// </summary>
    private List<string> scriptCallStake;
    UILoadingBox uiLoadingBox = null;
	
	public string UITrainingStartStep = "EnterLevel_1";
	
	public int Camp = 0;
	public int Character = 0;
	/// <summary>
	/// Set by the name-entry page when a name is accepted, and read back to prefill that page.
	/// </summary>
	public string PlayerName = string.Empty;

	// Unity lifecycle
	void OnApplicationQuit()
	{
		// Logout is sent only once GameApp has initialized, while prefs are saved in every case.
		if (GameApp.Instance.Initialized)
		{
		    GameApp.Instance.MsgHandler.Logout();
		}
		
		PlayerPrefs.Save();
	}
	
	private void Start()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
        if (GameApp.Instance.Initialized == false)
        {
            Initialize();
        }

        // Instance is set before any page is pushed, because pages such as the name-entry page
        // read UpdatePage.Instance while they are being shown.
        instance = this;

        GameObject page_Manager = new GameObject("UIPageManager");
        upm = page_Manager.AddComponent<UIPageManager>();
        upm.Initialize(null, rootPanel);

        upm.PushPage("UpdateLoadingPage");
        // The top frame is pushed after the loading page. Its first child, the contents object,
        // becomes the parent of every dialog and the loading box.
        topFrameContents = upm.PushPage("UpdatePageTopFrame").PagePanel.transform.GetChild(0).gameObject;

        // The message handler shows its loading box and error dialogs through this object from
        // here on, so they rely on topFrameContents set above.
        GameApp.Instance.MsgHandler.ShowConnectingDialog = ShowLoadingBox;
        GameApp.Instance.MsgHandler.HideConnectingDialog = RemoveLoadingBox;
        GameApp.Instance.MsgHandler.ShowErrorDialog = ShowNetworkErrorDialog;

        ShowFirstPage();
	}
	
	private void Initialize()
	{
        // One-time setup that caps the frame rate at 60 and initializes GameApp and table data. It
        // also picks the store key indexes from the operator's numeric value, starts the
        // third-party SDKs and sets up remote notifications.
        Application.targetFrameRate = 60;
		GameApp.Instance.Initialize();
		
		CommonData.Instance.LoadDataFromResource();
		GooglePlay.KeyIndex = (int) GameApp.Instance.Operator;
        AppleStore.AppIDIndex = (int)GameApp.Instance.Operator;
		ValuePotion.Init();
		
        LogAntiCheat();
        InitRemoteNotification();

        Igaworks.setSensorLandscapeEnable(true);
		
		/// check if UC app
		if (GameApp.Instance.IsUC) {
			CDaemon<UCMediator>.Instance.Initialize();
		}
		
		/// check if is QualeZa app
		if (GameApp.Instance.IsQualeZa)
			CDaemon<PelvoNoMediator>.Instance.Initialize();
		
		/// tracker app start
		Partytrack.start(0, "PARTYTRACK_APP_TOKEN");
	}

    private void InitRemoteNotification()
    {
       // With no settings, the notification fields stay unset and only a log line is written.
       // Otherwise the app ID depends on both the platform and IsGlobal.
       RemoteNotification.Settings settings = GameApp.Instance.RemoteNotificationSettings;
        if (settings != null)
        {
            RemoteNotification.ApplicationSenderID = settings.SenderID;
            RemoteNotification.NotiServerHost = settings.Host;
            string appID = string.Empty;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                appID = GameApp.Instance.IsGlobal ? "com.QualeZa.AceWarriorsGlobal" : "com.QualeZa.AceWarriors";
            }
            else
            {
                appID = GameApp.Instance.IsGlobal ? "DestinyWar" : "k3";  
            }
            
            RemoteNotification.AppID = appID;
        }
        else
        {
            UnityEngine.Debug.Log("RemoteNotification is disabled!!");
        }
    }

    #region first page

    void ShowFirstPage()
    {
        // SkipLogo goes straight to the start page. If LogoPage.NeverDisplay is true, a logo page
        // is pushed, the networked one when IsOnNet. Otherwise the start page is pushed.
        if (GameApp.Instance.CheckFlag("SkipLogo"))
        {
            upm.PushPage("StartPage");
        }
        else if (LogoPage.NeverDisplay)
        {
            upm.PushPage(GameApp.Instance.IsOnNet? "LogoPage_KR": "LogoPage");
        }
        else
        {
            upm.PushPage("StartPage");
        }
    }
    #endregion

    /// <summary>
    /// On success, resets the step record to the course start, stages the level instance and enters
    /// the main scene. On failure, it drops any staged BattleData.
    /// </summary>
    void _OnEnterLevel(WebMsg msg)
    {
        if (msg.ErrorCode == ERROR.NO_ERR)
        {
            StepRecord = CourseManager.StartStep;
            CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;
            GameAudioManager.StopMusic();
            EnterMainScene();
        }
        else
        {
            CrossSceneDataModel.Instance.objectTable.Remove("BattleData");
        }
    }

    private void EnterBattle()
    {
        int levelID = GameApp.Instance.SelfData.LevelInstance.m_InfoID;
        int groupID = CommonData.Instance.LevelTable.FindLevelInfo(levelID).LevelGroupID;
        List<int> trainingGroupID = CommonData.Instance.GameSettings.GetTrainingLevelGroupID(GameApp.Instance.PlayerTrainingDataKey);
        // The player's deck is used unless the level's group is one of the training groups for
        // this player's training key. In that case a training deck is built instead.
        if (!trainingGroupID.Contains(groupID))
        {
            SaveEnterBattleData();
        }
        else
        {
            SaveTrainingEnterBattleData();
        }

        // StepRecord is written to UserSaves, so this change survives the scene load.
        if (Instance.StepRecord == "StepEnterBattle")
        {
            Instance.StepRecord = "Step0_TextureDisplay1";
        }

        if (GameApp.Instance.SelfData.LevelInstance.m_Helper != null)
        {
            string helperID = GameApp.Instance.SelfData.LevelInstance.m_Helper.ID;
            // The helper type is recomputed from the current friend list on each entry.
            GameApp.Instance.SelfData.LevelInstance.m_Helper.Type = GameApp.Instance.SelfData.Friends.Find(helperID) != null ? ContactType.Friend : ContactType.Helper;
        }

        CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;
        if(!isEnterTraining) CrossSceneDataModel.Instance.intTable["BattleState"] = (int)BattleState.StartBattle;

        GameAudioManager.StopMusic();
        Application.LoadLevel("FightingPage");
    }

    private void EnterArena()
    {
        // PVP levels build their data through Arena.SetupBattleDate and skip the deck staging done
        // by EnterBattle.
        Arena arena = new Arena();
        arena.SetupBattleDate();

        CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;
        CrossSceneDataModel.Instance.intTable["BattleState"] = (int)BattleState.StartBattle;
        
        Application.LoadLevel("FightingPage");
    }

    public void EnterMainScene()
    {
		// Unloads audio, cancels ABAssetModel work and registers system notifications before
		// leaving. A non-null LevelInstance means a fight follows, and m_PVP splits it into arena
		// and normal battle. Otherwise the main page loads asynchronously.
		GameAudioManager.UnloadSoundAssets();
		GameAudioManager.UnloadMusicAssets();
		ABAssetModel.CancelAll();

        RegisterSystemNote();

        if (GameApp.Instance.SelfData.LevelInstance != null)
        {
            if (GameApp.Instance.SelfData.LevelInstance.m_PVP)
            {
                EnterArena();
            }
            else
            {
                EnterBattle();
            }
        }
        else
        {
            // With no level to enter, a pending StepEnterBattle record falls back to the course
            // start step.
            if (Instance.StepRecord == "StepEnterBattle")
            {
                Instance.StepRecord = CourseManager.StartStep;
            }
            Application.LoadLevelAsync("MainPage");
        }
    }

    private void SaveEnterBattleData()
    {
        // The first MaxGeneralCardNum cards of the current group become characters, and the help
        // card takes the extra last slot. The rest, up to MaxCardGroupMemberNum, become equipment.
        // For example, with 5 general slots and 8 members, Characters holds 6 entries and
        // Equipments holds group cards 5 to 7. The group must hold at least MaxCardGroupMemberNum
        // entries or GetRange throws.
        List<Card> cardData = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID];
        Card helpCard = GameApp.Instance.SelfData.LevelInstance.m_HelpCard;
        ContactInfo helper = GameApp.Instance.SelfData.LevelInstance.m_Helper;

        BattleInputData battleData = new BattleInputData();
        battleData.LevelID = GameApp.Instance.SelfData.LevelInstance.m_InfoID;
        battleData.Characters = new Card[Common.MaxGeneralCardNum + 1];
        for (int i = 0; i < Common.MaxGeneralCardNum; ++i)
        {
            battleData.Characters[i] = cardData[i];
        }

        battleData.Characters[Common.MaxGeneralCardNum] = helpCard;

        battleData.Equipments = cardData.GetRange(Common.MaxGeneralCardNum, Common.MaxCardGroupMemberNum - Common.MaxGeneralCardNum).ToArray();
        battleData.helperInfo = helper;

        CrossSceneDataModel.Instance.objectTable["BattleData"] = battleData;
    }
    
    private void SaveTrainingEnterBattleData()
    {
        // Builds the same layout as SaveEnterBattleData. Only slot 0 comes from the player's
        // group, and the remaining slots are default cards from the training fight list with IDs
        // trainingCard1, trainingCard2 and so on. No helper info is passed.
        List<int> trainingFightData = CommonData.Instance.GameSettings.GetTrainingFightCardData(GameApp.Instance.PlayerTrainingDataKey);
        List<Card> cardData = new List<Card>();
        cardData.Add(GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID][0]);
        for (int i = 1; i < Common.MaxCardGroupMemberNum; ++i)
        {
            // Slot i uses list entry i-1 because slot 0 holds the player's own card. For example,
            // a list of 3 fills slots 1 to 3, and later slots get null.
            if( (i-1) < trainingFightData.Count)
            {
                Card card = MainUIGeneral.GenerateDefaultCard(trainingFightData[i-1]); 
                card.ID = "trainingCard" + i;
                cardData.Add(card);
            }
            else
            {
                cardData.Add(null);
            }
        }
        Card helpCard = GameApp.Instance.SelfData.LevelInstance.m_HelpCard;
        ContactInfo helper = null;
        
        BattleInputData battleData = new BattleInputData();
        battleData.LevelID = GameApp.Instance.SelfData.LevelInstance.m_InfoID;
        battleData.Characters = new Card[Common.MaxGeneralCardNum + 1];
        for (int i = 0; i < Common.MaxGeneralCardNum; ++i)
        {
            battleData.Characters[i] = cardData[i];
        }
        
        battleData.Characters[Common.MaxGeneralCardNum] = helpCard;
        
        battleData.Equipments = cardData.GetRange(Common.MaxGeneralCardNum, Common.MaxCardGroupMemberNum - Common.MaxGeneralCardNum).ToArray();
        battleData.helperInfo = helper;
        
        CrossSceneDataModel.Instance.objectTable["BattleData"] = battleData;
    }

    void OnDestroy()
    {
        // Only the registered instance clears the static reference, so destroying another copy
        // leaves the live one in place.
        if (instance == this)
        {
            MRelease.ClearAllObjectPoint(this);
            instance = null;
        }
	}
	

    /// <summary>
    /// Calls nest. Each caller adds its tag, the box is created only when none is showing, and
    /// RemoveLoadingBox closes it when the last tag leaves. Duplicate tags are stored separately,
    /// so each Show needs its own Remove.
    /// </summary>
    public void ShowLoadingBox(string scriptCalled)
    {
        if (scriptCallStake == null)
        {
            scriptCallStake = new List<string>();
        }

        if (uiLoadingBox == null)
        {
            uiLoadingBox = UILoadingBox.Show(topFrameContents, new Vector3(0f, 0f, -1f), 0.5f);
        }

        scriptCallStake.Add(scriptCalled);
    }

    public void RemoveLoadingBox(string scriptCalled)
    {
        // List.Remove drops one matching tag. An unknown tag is ignored and the count stays the
        // same.
        scriptCallStake.Remove(scriptCalled);

        if (scriptCallStake.Count == 0 && uiLoadingBox != null)
        {
            uiLoadingBox.LeaveFunction(null);
        }
    }

    public void ShowLoginFailMsgBox(Action loginFN, Action loginResetFN)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = CommonData.Instance.TranslatedLocalString(6);
        info.infomation = MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(7));
        info.chechInfo = string.Empty;
		info.warningInfo = string.Empty;
        info.okString = CommonData.Instance.TranslatedLocalString(8);
        info.cancelBtnstring = CommonData.Instance.TranslatedLocalString(9);

        UIMessageBox.Show(info, topFrameContents, new Action[] { loginFN, loginResetFN});
    }

    public UIMessageBox ShowDialog(object title, object msg, object label, Action cb, UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        // Each of title, msg and label may be a ready string or a boxed int text ID, which is
        // translated. Any other type fails the int unboxing cast. Only the message also goes
        // through FormatString.
        info.title = (title is string) ? (title as string) : CommonData.Instance.TranslatedLocalString((int)title);
        info.infomation = MainUIGeneral.FormatString((msg is string) ? (msg as string) : CommonData.Instance.TranslatedLocalString((int)msg));
        info.okString = (label is string) ? (label as string) : CommonData.Instance.TranslatedLocalString((int)label);
        info.infoPivot = pivot;
        return UIMessageBox.Show(info, topFrameContents, new Action[] { cb} );
    }

    public UIMessageBox ShowDialog(object title, object msg, object label1, Action cb1, object label2, Action cb2, UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = (title is string) ? (title as string) : CommonData.Instance.TranslatedLocalString((int)title);
        info.infomation = MainUIGeneral.FormatString((msg is string) ? (msg as string) : CommonData.Instance.TranslatedLocalString((int)msg));
        info.okString = (label1 is string) ? (label1 as string) : CommonData.Instance.TranslatedLocalString((int)label1);
        info.cancelBtnstring = (label2 is string) ? (label2 as string) : CommonData.Instance.TranslatedLocalString((int)label2);
        info.infoPivot = pivot;
        // Two-button form with the same string-or-ID rule for each label. cb1 goes first and cb2
        // second in the callback array, matching label1 and label2.
        return UIMessageBox.Show(info, topFrameContents, new Action[] { cb1, cb2} );
    }

    public GameObject GetStateLabelParent()
    {
        // This and the next two helpers find the loading page by the name
        // UpdateLoadingPage(Clone), so they fail if that object is renamed or already destroyed.
        return GameObject.Find("UpdateLoadingPage(Clone)").GetComponent<UpdateLoadingPage>().stateContent;
    }

    public void ShowTipInfo(bool show)
    {
        GameObject.Find("UpdateLoadingPage(Clone)").GetComponent<UpdateLoadingPage>().EnableTip(show);  
    }
    public void ShowLoadingState(bool show)
    {
        GameObject.Find("UpdateLoadingPage(Clone)").GetComponent<UpdateLoadingPage>().EnableLoadingState(show); 
    }

    public string TrainingStartStep { get { return "EnterLevel_1"; } }
    /// <summary>
    /// Tutorial step kept under the TrainingStep key. A missing key reads as an empty string, and
    /// assigning null or empty deletes the key, so both mean no step.
    /// </summary>
    public string StepRecord 
    { 
        get 
        {
            return UserSaves.HasKey("TrainingStep") ? UserSaves.GetString("TrainingStep") : string.Empty;
        } 
        set 
        {
            if (string.IsNullOrEmpty(value))
            {
                UserSaves.DeleteKey("TrainingStep");
            }
            else
            {
                UserSaves.SetString("TrainingStep", value);
            }
        }
    }

    public UIMessageBox ShowNetworkErrorDialog(UIMessageBoxInfo info, params Action[] callbacks)
    {
        return UIMessageBox.Show(info, topFrameContents, callbacks);
    }
	
    public UIMessageBox ShowQuitGameDialog()
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = string.Empty;
        info.infomation = MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(203));
        info.okString = MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(204));
        info.cancelBtnstring = MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(9));
        
        // The first action quits the application and the second is an empty action.
        UIMessageBox messageBox = UIMessageBox.Show(info, topFrameContents, new Action[] { 
			()=>{
				Application.Quit();
			},
			()=>{	
			} 
		});
        
        return messageBox;
    }

    /// <summary>
    /// Calls to this method are dropped from Initialize unless the ANTI_CHEAT symbol is defined at
    /// compile time.
    /// </summary>
    [Conditional("ANTI_CHEAT")]
    private void LogAntiCheat()
    {
        UnityEngine.Debug.Log("Anti-Cheat On!!!!");
    }

    private void RegisterSystemNote()
    {
        SystemNotifyManager.Instance.Initialize();
		
		Dictionary<string, Function.Setting> noteSettings = CommonData.Instance.GameSettings.Settings;
		List<SystemNotifyManager.Notification> notifications = new List<SystemNotifyManager.Notification>();
        
		// Only settings with a positive note ID become notifications, and all of them are
		// registered in one call. QuickBattle is included only when the player holds the
		// QuickBattle flag.
		foreach (Function.Setting setting in noteSettings.Values)
        {
            if (setting.m_NoteID <= 0)
            {
                continue;
            }

            if (setting.m_ID == "QuickBattle" && !GameApp.Instance.SelfData.Flags.Contains("QuickBattle"))
            {
                continue;
            }
            
            SystemNotifyManager.Notification notification = new SystemNotifyManager.Notification();
            notification.condition = setting.m_Condition;
            notification.value = setting.m_Value;
            notification.titleID = setting.m_TitleID;
            notification.messageID = setting.m_NoteID;
            notification.enterPage = setting.m_PageEnter;
            notification.markName = setting.m_MarkName;
            notification.markType = setting.m_MarkType;

            notifications.Add(notification);
        }
		
		SystemNotifyManager.Instance.RegisterNotification(notifications.ToArray());
    }
}
