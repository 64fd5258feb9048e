/*
 * Runs the main menu scene and carries the player into and out of battles. Start builds the page
 * manager and top frame, hooks the network layer's connecting and error dialogs to them, and then
 * picks the first page. EnterBattle stores BattleInputData in CrossSceneDataModel and sends
 * EnterLevel. Its reply waits half a second, unloads assets and loads the "FightingPage" scene.
 * When the menu starts again with a battle result pending, LeaveBattle reports the result and
 * drops to the server, and the reply handler pushes a result page. The class also owns the shared
 * dialogs, a few PlayerPrefs-backed settings, and the enemy summaries built from the level, enemy,
 * monster and AI tables.
 */
using UnityEngine;
using Game;
using Algorithms;
using System;
using System.Collections.Generic;

/// <summary>
/// The static instance is set in Start, not Awake, so Main.Instance is null for any script that
/// reads it before this Start runs.
/// </summary>
public class Main : MonoBehaviour {

	/// <summary>
	/// Passed to the page manager as its root, and its child "Background" is what HideBackground
	/// toggles.
	/// </summary>
	public UIPanel rootPanel;
	/// <summary>
	/// One-shot switch: after it is set true, the next Update clears it and starts the test
	/// tutorial once.
	/// </summary>
	public bool DebugTraining ;
	private UIPageManager upm;
	/// <summary>
	/// Pushed as the first page in Start; most UI helpers below forward to it, so they throw if
	/// called before Start.
	/// </summary>
	private TopFrame topFrame;		// 顶部Frame 

	private static Main instance;
	public int BindStartGroupID = 1003;
	public int FacebookPageGroupID = 1001;
	public int StoreMaxAskTime = 3;
	/// <summary>
	/// Number of days AskToBindUserIDEnabled waits after the last recorded bind prompt.
	/// </summary>
	public int StoreAskDay = 7;

	#region 与Data相关
	public LevelGroup CurrentLevelGroup;
	public Level CurrentLevel;

	/// <summary>
	/// Sent to the server with the level ID in EnterBattle.
	/// </summary>
	public int CurrentGroupID;
	/// <summary>
	/// EnterBattle indexes this list up to Common.MaxCardGroupMemberNum - 1, so it must hold at
	/// least that many entries, which may be null.
	/// </summary>
	public List<Card> CurrentGroup;

	/// <summary>
	/// Must be non-null before EnterBattle runs, because the Helper properties and SerializeToJSON
	/// dereference it.
	/// </summary>
	public ContactInfo HelperInfo;
	public bool RefreashHelperList;

	public bool isPurchase;

	/// <summary>
	/// Taken in LeaveBattle before the server applies the result, so that _OnLeaveBattle can tell
	/// whether this battle newly cleared the level group.
	/// </summary>
	private bool bfLevelGroupClear;
	#endregion

	#region 临时
	public Mail CurrentMail;
	private List<int> groupChangeIDs;
	
	public Card CardForJump;
	public Arena arena;
	#endregion

	/// <summary>
	/// Indexed by (int)AttachmentKind in GenerateMailAttatchmentProp; it has seven slots, so a kind
	/// whose value is 7 or more throws IndexOutOfRangeException.
	/// </summary>
	private string[] picName = new string[7] {string.Empty, string.Empty, "ICON_friend", "ICON_money01", "gold04", "ICON_war", "ICON_SpiritPower"};
	public Card InfoPageCard;
	public CardInfoExPage.WidgetType InfoPageType = CardInfoExPage.WidgetType.BigPic;
	public bool bottomHideState;
	/// <summary>
	/// Looks up the child every time it is read; if "Background" is missing, FindChild gives null
	/// and .gameObject throws.
	/// </summary>
	private GameObject background { get { return rootPanel.transform.FindChild("Background").gameObject; } }


	public UIPageManager PageManager { get { return upm; } }
	public static Main Instance { get { return instance; } }

	void Start() {
		// Frees unreferenced assets and forces a collection before any UI of this scene is
		// created.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		instance = this;

		// The page manager must exist before any PushPage call, including the TopFrame push below.
		upm = new GameObject("UIPageManager").AddComponent<UIPageManager>();
		upm.Initialize(null, rootPanel);

		StaterManager.Instance = new GameObject("StaterManager").AddComponent<StaterManager>();
		StaterManager.Instance.initialize();

		// topFrame has to be assigned before its methods are handed to the message handler on the
		// next lines.
		topFrame = upm.PushPage("TopFrame") as TopFrame;

		// From here on, the network layer shows and hides its connecting box through the top
		// frame; OnDestroy removes these hooks again.
		GameApp.Instance.MsgHandler.ShowConnectingDialog = topFrame.ShowUILoadingBox;
        GameApp.Instance.MsgHandler.HideConnectingDialog = topFrame.RemoveUILoadingBox;
		GameApp.Instance.MsgHandler.ShowErrorDialog = ShowNetworkErrorDialog;
		LocalNotificationManager.CancelAllnotification();
		CrossSceneEventManager.Instance.Initialize();

        GameAudioManager.PlayMusic("Sound/bgm/bgm_03");

		// The first page is chosen only after managers, audio and handlers are ready, because the
		// battle-return branch sends a network request at once.
		PushFirstPage();
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Friend);
	}

	private void PushFirstPage() {
		int data;
		// 具有未打开的战报信息
		if (GameApp.Instance.SelfData.LevelInstance != null && CrossSceneDataModel.Instance.intTable.TryGetValue("BattleLeavelResult", out data)) {
			// Makes the saved level instance available to the result pages under "BattleInstance"
			// before LeaveBattle reports the result.
			CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;
			if (CourseManager.Instance != null && !string.IsNullOrEmpty(CourseManager.Instance.StepRecord)) {
				if (CourseManager.Instance.StepRecord == "Step0_1") { // 回到引导战斗Weclome battle
					 // When the tutorial was saved at the welcome battle, its record is moved to
					 // the texture display step, so the tutorial continues from there instead.
					 CourseManager.Instance.StepRecord = "Step0_TextureDisplay1";
				} 
				CourseManager.Instance.ContinuPlayerTraining(false);
			} else {
				CourseManager.Instance.SetupMarkQueue();
			}
			// LeaveBattle reads "BattleLeavelResult" and the three drop lists from
			// CrossSceneDataModel, so the battle scene must have stored all of them.
			LeaveBattle();
		}
		// 恢复引导功能
		else if (!string.IsNullOrEmpty(CourseManager.Instance.StepRecord)) {
			// A record equal to StartStep begins the tutorial fresh, and any other record resumes
			// it (with true here, unlike the false used after a battle).
			if (CourseManager.Instance.StepRecord == CourseManager.StartStep) {
				CourseManager.Instance.StartPlayerTraining();
			} else {
				CourseManager.Instance.ContinuPlayerTraining(true);
			}
			UIKeyBindManager.Instance.UpdateState();
			upm.PushPage("BattlePage");
		}
		// 进入时检查是否需要出更新页面
		else if (GameApp.Instance.ActivityData.BulletinsDirty) {
			CourseManager.Instance.SetupMarkQueue();
			IntroPage();
		}else {
			CourseManager.Instance.SetupMarkQueue();
			upm.PushPage("BattlePage");
		}
	}

	public void PushRemainMemo() {
		// Shows a memo once the QuickBattle flag is set, the feature is open (checked with no note
		// shown) and the "QuickBattleMemo" key has never been saved.
		int quickBattleLevel = CommonData.Instance.GameSettings.GetQuickBattleLevelThreshold();
		if(GameApp.Instance.SelfData.Flags.Contains("QuickBattle") && 
			CheckFunctionState("QuickBattle", false)==true &&
			UserSaves.HasKey("QuickBattleMemo") == false)
		{
			UIMemoBox box = UIMemoBox.Show(PageManager.GetTopPage().PagePanel.gameObject, Vector3.zero, new Vector2(855f,365f), 
                new string[2] {MainUIGeneral.FormatString(5022011), MainUIGeneral.FormatString(5022004)},
				new UIMemoBox.ButtonData[1] { new UIMemoBox.ButtonData(MainUIGeneral.FormatString(5000014), null) } );
			// z of -60 puts the memo in front of the top page's widgets.
			box.transform.localPosition = new Vector3(0f,0f,-60f);
			box.gameObject.AddComponent<UIPanel>();
			// The 1200×1200 collider on the box catches touches over that area.
			BoxCollider collider = box.gameObject.AddComponent<BoxCollider>();
			collider.size = new Vector3(1200f,1200f,1f);
			
            // The key is saved as soon as the memo opens, so it never appears again, even if it is
            // dismissed at once.
            UserSaves.SetInt("QuickBattleMemo", 1);
			box.MemoLabels[1].pivot = UIWidget.Pivot.TopLeft;
			box.HideSpliter = true;
		}
	}

	public void IntroPage() {
		// An unfinished level means a battle is still in progress, so no intro page is shown.
		if (GameApp.Instance.SelfData.LevelInstance != null) { // 有未完成关卡
			return;
		}

		// BulletinsDirty is cleared only in PushAnnouncementPage, so it stays set while the daily
		// reward page is shown instead.
		if (DailyRewardPage.Expired) {
			DailyRewardPage dailyRewardPage = upm.PushPage("DailyRewardPage") as DailyRewardPage;
		} else {
			PushAnnouncementPage();
		}
	}

	public void PushAnnouncementPage() {
		GameApp.Instance.ActivityData.BulletinsDirty = false;
		upm.PushPage("OnlineAnnouncement");
	}

	// Update is called once per frame
	void Update () {
		if(DebugTraining) {
			DebugTraining = false;
			CourseManager.Instance.StartTestPlayerTraining();
		}
	}

	void OnApplicationQuit() {
		// Logout is sent only after GameApp finished initializing; the local saves are written in
		// every case.
		if (GameApp.Instance.Initialized) {
			GameApp.Instance.MsgHandler.Logout();
		}
		UserSaves.Save();
	}

	void OnDestroy() {
		// Only the registered instance unhooks the dialogs, so destroying a second Main does not
		// disconnect the live one.
		if (instance == this) {
		GameApp.Instance.MsgHandler.ShowConnectingDialog = null;
		GameApp.Instance.MsgHandler.HideConnectingDialog = null;
		GameApp.Instance.MsgHandler.ShowErrorDialog = null;
		instance = null;
	    }
    }

	#region Currend Stage Data
	/// <summary>
	/// These throw NullReferenceException while HelperInfo is null.
	/// </summary>
	public string HelperID { get { return HelperInfo.ID; } }
	public string HelperName { get { return HelperInfo.Name; } }
	public Card HelperCard { get { return HelperInfo.CardInfo; } }
	#endregion

	#region Common Actions
	public void RefreshUserInfo() {
		topFrame.Refresh();
	}

	public void EnterBattle() {
		// Training card IDs for the current tutorial data key; they are used only in the training
		// branch below.
		List<int> trainingEquip = CommonData.Instance.GameSettings.GetTrainingFightCardData(GameApp.Instance.PlayerTrainingDataKey);
		List<Card> realCards = new List<Card>();
		// Copies the group so that the training replacements do not change CurrentGroup.
		for (int i = 0; i < CurrentGroup.Count; i++) {
			realCards.Add(CurrentGroup[i]);
		}
		if (CourseManager.Instance!=null && CourseManager.Instance.TrainingEnable && 
            CourseManager.Instance.CheckTrainingBattleIndex(CourseManager.TrainingBattleIndex)) {
			// In a training battle, the first card of the player's current group is appended, and
			// slots 1 up to MaxCardGroupMemberNum - 1 are replaced. For example, with
			// trainingEquip [a, b], slot 1 becomes card a with ID "trainingCard1", slot 2 becomes
			// b with ID "trainingCard2", and the later slots are set to null. Slot 0 is kept.
			realCards.Add(GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID][0]);
			for (int i = 1; i < Common.MaxCardGroupMemberNum; i++) {
				if ((i - 1) < trainingEquip.Count) {
					Card card = MainUIGeneral.GenerateDefaultCard(trainingEquip[i - 1]);
					card.ID = "trainingCard" + i.ToString();
					realCards[i] = card;
				} else {
					realCards[i] = null;
				}
			}
		}

		BattleInputData input = new BattleInputData();
		input.LevelID = CurrentLevel.Info.m_ID;
		// Characters gets one slot more than the general card count; the last slot holds the
		// helper's card.
		input.Characters = new Card[Common.MaxGeneralCardNum + 1];
		for (int i = 0; i < Common.MaxGeneralCardNum; ++i) {
			input.Characters[i] = realCards[i];
		}
		input.Characters[Common.MaxGeneralCardNum] = HelperCard;
		// The equipment is the rest of the group. For example, if MaxGeneralCardNum were 3 and
		// MaxCardGroupMemberNum 5, slots 0–2 would be characters and slots 3–4 equipment.
		input.Equipments = realCards.GetRange(Common.MaxGeneralCardNum, Common.MaxCardGroupMemberNum - Common.MaxGeneralCardNum).ToArray();
		input.helperInfo = HelperInfo;
		
		CrossSceneDataModel.Instance.objectTable["BattleData"] = input;
		
		// 记录下接下来进入战斗界面战斗时的助手状态
		JSONObject json = new JSONObject();
		// The helper is saved as JSON under "BattleHelper" before the request is sent.
		HelperInfo.SerializeToJSON(ref json);
		UserSaves.SetString("BattleHelper", json.ToString());
		
		// The listener is set before sending, so that the reply goes to _OnEnterLevel.
		GameApp.Instance.MsgHandler.Listener.OnEnterLevel = _OnEnterLevel;
		GameApp.Instance.MsgHandler.EnterLevel(input.LevelID, CurrentGroupID, HelperID);
	}
	
	private void _OnEnterLevel(WebMsg msg) {
		// An Invalid error moves the tutorial forward one message step; the code below still runs
		// whatever the error code is.
		if (msg.ErrorCode == WebHelper.Error.Invalid) {
			CourseManager.Instance.NextStepForSendMessage();
		}
		if (CourseManager.Instance != null && CourseManager.Instance.TrainingEnable) {
            List<int> groupID = CommonData.Instance.GameSettings.GetTrainingLevelGroupID(GameApp.Instance.PlayerTrainingDataKey);
            int currentGroupID = CommonData.Instance.LevelTable.Data[GameApp.Instance.SelfData.LevelInstance.m_InfoID].LevelGroupID;
            // TrainingBattleIndex is the position of the level's group in the training group list
            // plus one. A group missing from that list gives IndexOf -1, which becomes 0.
            int index = groupID.IndexOf(currentGroupID);
			CourseManager.TrainingBattleIndex = index + 1;
		}
		RefreshUserInfo();
		// Invoked by method name after 0.5 s, so renaming EnterLevel would stop the scene change
		// without any compile error.
		Invoke("EnterLevel", 0.5f);
	}
	
	private void EnterLevel() {
        // Saves, pending asset loads, audio and card assets are all released before the battle
        // scene loads.
        ABFMainController.ClearSave();
        ABAssetModel.CancelAll();
        GameAudioManager.StopMusic();
        GameAudioManager.UnloadSoundAssets();
        GameAudioManager.UnloadMusicAssets();
        CardButton.AssetModel.UnloadAllAsset(false);
		GameApp.Instance.SelfData.Helpers.Clear();
		if (GameApp.Instance.SelfData.LevelInstance.m_Helper != null) {
			string id = GameApp.Instance.SelfData.LevelInstance.m_Helper.ID;
			// The helper counts as a friend only if its ID is in the friend list at this moment;
			// otherwise it is a stranger.
			GameApp.Instance.SelfData.LevelInstance.m_Helper.Type = GameApp.Instance.SelfData.Friends.Find(id) != null 
				? ContactType.Friend : ContactType.Stranger;
			
		}
		CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;
		// BattleState is reset to 0 and the level instance is stored before the scene is replaced.
		CrossSceneDataModel.Instance.intTable["BattleState"] = 0;
		Application.LoadLevel("FightingPage");
	}

	private void LeaveBattle() {
		// A stored value of 1 means a win; any other value means a loss.
		bool win = CrossSceneDataModel.Instance.intTable["BattleLeavelResult"] == 1;
		
		List<int> monsterDrops = (List<int>)CrossSceneDataModel.Instance.objectTable["BattleDrop"];
		List<int> chestDrops = (List<int>)CrossSceneDataModel.Instance.objectTable["ChestDrop"];
		List<int> randomMobDrops = (List<int>)CrossSceneDataModel.Instance.objectTable["RandomMobDrop"];
		
		// DropMoney is optional and counts as 0 when absent, whereas the three drop lists must be
		// present or the casts above throw.
		int dropMoney = CrossSceneDataModel.Instance.intTable.ContainsKey("DropMoney")
			? CrossSceneDataModel.Instance.intTable["DropMoney"] : 0;
		
		LevelInfo info = CommonData.Instance.LevelTable.Data.ContainsKey(GameApp.Instance.SelfData.LevelInstance.m_InfoID)
			? CommonData.Instance.LevelTable.Data[GameApp.Instance.SelfData.LevelInstance.m_InfoID] : null;
		
		// If the level is not in the table, bfLevelGroupClear keeps its value from the previous
		// battle.
		if (info != null) {
			bfLevelGroupClear = GameApp.Instance.SelfData.IsLevelGroupClear(info.LevelGroupID);
		}
		
		if (GameApp.Instance.SelfData.LevelInstance.m_Helper != null) {
			string id = GameApp.Instance.SelfData.LevelInstance.m_Helper.ID;
			GameApp.Instance.SelfData.LevelInstance.m_Helper.Type = GameApp.Instance.SelfData.Friends.Find(id) != null
				? ContactType.Friend : ContactType.Stranger;
		}
		
		CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;		
		// Level and experience are saved before the report, so a result page can compare them with
		// the values after it.
		CrossSceneDataModel.Instance.intTable["bfLeaveBattleLV"] = GameApp.Instance.SelfData.Level;
		CrossSceneDataModel.Instance.intTable["bfLeaveBattleExp"] = GameApp.Instance.SelfData.Exp;
		
		// Remove returns true only when "cheat" was present, and it also deletes the key, so the
		// flag applies to one report.
		bool cheat = CrossSceneDataModel.Instance.intTable.Remove("cheat");
		
		// PvP results use a callback passed to LeavePVPLevel; all other levels use the
		// OnLeaveLevel listener and include drops and money.
		if (GameApp.Instance.SelfData.LevelInstance.m_PVP) {
			GameApp.Instance.MsgHandler.LeavePVPLevel(win, cheat, _LeavePVPLevel);
			return;
		}
		
		GameApp.Instance.MsgHandler.Listener.OnLeaveLevel = _OnLeaveBattle;

        List<List<int>> drops = ListExtension.Combine(new List<int>[] { monsterDrops, chestDrops, randomMobDrops });
		GameApp.Instance.MsgHandler.LeaveLevel(win, 
			drops,
			dropMoney, 
			cheat);
	}

	private void _LeavePVPLevel(WebMsg msg) {
        ABFMainController.ClearSave();
		RefreshUserInfo();
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
		// Removing the result key stops PushFirstPage from reporting the same battle again.
		CrossSceneDataModel.Instance.intTable.Remove("BattleLeavelResult");
		CrossSceneDataModel.Instance.objectTable.Remove("EnemyData");
		LeavePVPLevelMsg data = msg as LeavePVPLevelMsg;
		
		CrossSceneDataModel.Instance.intTable["HonorPoint"] = data.m_HonorPoint;
		CrossSceneDataModel.Instance.intTable["Score"] = data.m_Score;
		// Boolean reply fields are stored as 1 or 0 because intTable holds only integers.
		CrossSceneDataModel.Instance.intTable["Win"] = data.m_Win ? 1 : 0;
		CrossSceneDataModel.Instance.intTable["IsEventAvailable"] = data.m_IsEventAvailable ? 1 : 0;
		CrossSceneDataModel.Instance.objectTable["GladiatorInfo"] = GameApp.Instance.SelfData.GetPVPScoreRecord(data.m_EventID);
		
		upm.PushPage("ArenaBattleResultPage");
	}
	
	private void _OnLeaveBattle(WebMsg msg) {
        ABFMainController.ClearSave();
		RefreshUserInfo();
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Battle);
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.ActBattle);
		// The result key is cleared here too, for the same reason as in the PvP handler.
		CrossSceneDataModel.Instance.intTable.Remove("BattleLeavelResult");

		LeaveLevelMsg data = (LeaveLevelMsg)msg;
		CrossSceneDataModel.Instance.objectTable["BattleDropCards"] = data.m_CardList;
		CrossSceneDataModel.Instance.intTable["BattleDropMoney"] = data.m_DropMoney;

		// "BattleGroupNewClear" is written only when the group was not clear before the battle: 1
		// if it is clear now, otherwise 0. Groups that were already clear leave the key absent.
		CrossSceneDataModel.Instance.intTable.Remove("BattleGroupNewClear");
		if (!bfLevelGroupClear) {
			LevelInfo info = CommonData.Instance.LevelTable.Data.ContainsKey(data.m_LevelID) 
				? CommonData.Instance.LevelTable.Data[data.m_LevelID] : null;
			// When m_LevelID is not in the table, info is null and this line throws.
			CrossSceneDataModel.Instance.intTable["BattleGroupNewClear"] = GameApp.Instance.SelfData.IsLevelGroupClear(info.LevelGroupID) ? 1 : 0;
		}

		// A completed level shows the result page; otherwise the menu goes to the intro pages if
		// bulletins are pending and no tutorial is active, or else to the battle page.
		if (data.m_Completed) {
			upm.PushPage("UIBattleResult");
		} else {
			// 进入时检查是否需要出更新页面
			if (GameApp.Instance.ActivityData.BulletinsDirty && !(CourseManager.Instance != null && CourseManager.Instance.TrainingEnable)) {
				IntroPage();
			} else {
                upm.PushPage("BattlePage");
			}
		}
	}
	#endregion

	public void HideTopInfoBar(bool hide) {
		topFrame.HideTopInfoBar(hide);
	}

	public void HideBottomButtons(bool hide) {
		topFrame.HidePageButton(hide);
	}

	public void DisabelBottomButton(bool disable) {
		topFrame.deactivePageButtons(disable);
	}

	public void HideBackground(bool hide) {
		// The flag is inverted: hide = true deactivates the background.
		background.SetActive(!hide);
	}

	public Vector3 GetBottomPanelPostion() {
		return topFrame.bottomBtnPosition;
	}

	public void ShowUILoadingBox(string identify) {
		topFrame.ShowUILoadingBox(identify);
	}

	public void ShowUILoadingBox(string identify, float delay) {
		topFrame.ShowUILoadingBox(identify, delay, false);
	}

	public void ShowUILoadingBox(string identify, float delay, bool backgroundState) {
		topFrame.ShowUILoadingBox(identify, delay, backgroundState);
	}

	public void RemoveUILoadingBox(string identify) {
		topFrame.RemoveUILoadingBox(identify);
	}

	public void RemoveUILoadingBox(string identify, UIPageEventHandler onFinish) {
		topFrame.RemoveUILoadingBox(identify, onFinish);
	}

	private UIMessageBox ShowNetworkErrorDialog(UIMessageBoxInfo info, params Action[] callbacks) {
		// Loading boxes opened under "enterBattle" and "enterArena" are closed so that they do not
		// stay over the error box.
		RemoveUILoadingBox("enterBattle");
		RemoveUILoadingBox("enterArena");
		Vector3 postion = topFrame.PagePanel.transform.FindChild("BottomZShift").localPosition;
		// Placed 10 units in front of the "BottomZShift" marker in the top frame.
		postion.z -= 10f;
		UIMessageBox box = UIMessageBox.Show(info, topFrame.PagePanel, callbacks);
		box.transform.localPosition = postion;
		return box;
	}

	// 相关界面弹出操作
	public SortType CardSort {
		// Reads the "CardSort" preference and falls back to HP when it is not set.
		get {
			if(PlayerPrefs.HasKey("CardSort")) {
				return (SortType)PlayerPrefs.GetInt("CardSort");
			} else {
				return SortType.HP;
			}
		}
		set { PlayerPrefs.SetInt("CardSort", (int)value);
		}
	}
	
	/// <summary>
	/// Static twin of CardSort that uses the same PlayerPrefs key, so a change through either one
	/// shows in both.
	/// </summary>
	public static SortType CardSortStatic {
		get {
			if (PlayerPrefs.HasKey("CardSort")) {
				return (SortType)PlayerPrefs.GetInt("CardSort");
			} else {
				return SortType.HP;
			}
		}
		set { PlayerPrefs.SetInt("CardSort", (int)value);
		}
	}

	public List<int> GroupChangeIDs {
		get {
			// Created on first read; after null is assigned, the next read makes a new empty list.
			if (groupChangeIDs == null) {
				groupChangeIDs = new List<int>();
			}
			return groupChangeIDs;
		}
		set
		{
			groupChangeIDs = value;
		}
	}
	
	public UIMessageBox ShowBindAccountDialog(Action callBack = null) {
		UIMessageBox box = UIMessageBox.Show(PageManager.GetTopPage().PagePanel,
		                                     MainUIGeneral.FormatString(5001088),
		                                     MainUIGeneral.FormatString(5001089),
		                                     MainUIGeneral.FormatString(5001090),
		                                     delegate() {
			// 1、返回根界面
			PageManager.PopPagesTo(0);
			// 2、开启账号菜单
			PageManager.PushPage("SystemPage");
			DisabelBottomButton(false);
		},
		MainUIGeneral.FormatString(5000023), delegate() {
			DisabelBottomButton(false);
			if (callBack != null) {
				callBack();
			}
		});
		box.SetContentPivot(UIWidget.Pivot.TopLeft);
		
		Vector3 pos = box.transform.localPosition;
		// z of -55 keeps the box in front of the top page.
		pos.z = -55f;
		box.transform.localPosition = pos;
		return box;
	}
	
	public UIMessageBox ShowLogoutGameDialog() {
		UIMessageBox box = UIMessageBox.Show(PageManager.GetTopPage().PagePanel,
		                                     string.Empty,
		                                     MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(203)),
		                                     MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(204)),
		                                     delegate() {
			// Confirming quits the application; the other button has no handler.
			Application.Quit();
		},
		MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(9)), null);
		
		Vector3 pos = box.transform.localPosition;
		pos.z = -55f;
		box.transform.localPosition = pos;
		return box;
	}
	
	/// <summary>
	/// Same button flow as ShowBindAccountDialog, with different text IDs.
	/// </summary>
	public UIMessageBox ShowFacebookPageDialog(Action callBack = null) {
		UIMessageBox box = UIMessageBox.Show(PageManager.GetTopPage().PagePanel,
		                                     MainUIGeneral.FormatString(5001208),
		                                     MainUIGeneral.FormatString(5008001),
		                                     MainUIGeneral.FormatString(5008002),
		                                     delegate() {
			// 1、返回根界面
			PageManager.PopPagesTo(0);
			// 2、开启账号菜单
			PageManager.PushPage("SystemPage");
			DisabelBottomButton(false);
		},
		MainUIGeneral.FormatString(5000023), delegate() {
			DisabelBottomButton(false);
			if (callBack != null) {
				callBack();
			}
		});
		box.SetContentPivot(UIWidget.Pivot.TopLeft);
		
		Vector3 pos = box.transform.localPosition;
		pos.z = -55f;
		box.transform.localPosition = pos;
		return box;
	}

	public int StoreAskAccountBind {
		// Number of bind prompts so far, 0 when never stored.
		get { return PlayerPrefs.HasKey("AskAccountBindTimes") ? PlayerPrefs.GetInt("AskAccountBindTimes") : 0; }
		set {
			PlayerPrefs.SetInt("AskAccountBindTimes", value);
			// Every write also records the current time as the last prompt time.
			UserIDBindShowTime = System.DateTime.Now;
		}
	}
	
	private System.DateTime UserIDBindShowTime {
		// Stored with DateTime.ToString and read back with DateTime.Parse, both in the current
		// culture. With no key it returns DateTime.MinValue, so the first prompt is always due by
		// time.
		get { return PlayerPrefs.HasKey("AccountBindShowTime") ? System.DateTime.Parse(PlayerPrefs.GetString("AccountBindShowTime")) : new System.DateTime();}
		set { PlayerPrefs.SetString("AccountBindShowTime", value.ToString()); }
	}

	public bool IsUserIDBindEnabled {
		get {
			// On the inter server, the plugin decides; otherwise binding is allowed unless the
			// DevLogin or GuestLogin flag is set.
			if (GameApp.Instance.IsInterServ) {
				return CDaemon<PelvoNoMediator>.Instance.IsPluginEnable;
			}
			return !GameApp.Instance.CheckFlag("DevLogin") && !GameApp.Instance.CheckFlag("GuestLogin");
		}
	}

	public bool AskToBindUserIDEnabled {
		// For example, with StoreAskDay 7 and the last prompt on day 1 at noon, this becomes true
		// after day 8 at noon.
		get { return IsUserIDBindEnabled && System.DateTime.Now > UserIDBindShowTime.AddDays(StoreAskDay);}
	}

	// 请求的送钻石ID
	public int AppraiseScoreLevel { get { return 10011; } }
	
	public UIMessageBox ShowAppraiseScoreBox(Action callBack) {
		// The listener is set before the dialog opens, so the reply to the reward request goes to
		// this handler.
		GameApp.Instance.MsgHandler.Listener.OnGetPromoReward = delegate(WebMsg webMsg) { 
			GetPromoReward msg = webMsg as GetPromoReward;
			Action backToApp = delegate() {
				GameApp.Instance.ShowAppPage();
				if(callBack != null)
				{
					callBack();
				}
			};
			// Success resets the mail time and refreshes the mail counter before a notice is
			// shown. A reward already claimed shows a different notice. Any other result goes
			// straight back to the app page and runs callBack.
			if (msg.eResult == GetPromoReward.eActivityReward.Succeed)
            {
                GameApp.Instance.SelfData.ResetMailGotTime(1);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
				UIMessageBox.Show(PageManager.GetTopPage().PagePanel, 5000031, 5001209, 5000014, backToApp);
			}
			else if(msg.eResult == GetPromoReward.eActivityReward.Already)
            {
				UIMessageBox.Show(PageManager.GetTopPage().PagePanel, 5000031, 5001210, 5000014, backToApp);
			}
			else
            {
				backToApp();
			}
		};
		
		// The bottom buttons stay disabled until one of the two buttons is pressed.
		DisabelBottomButton(true);
		UIMessageBox box = UIMessageBox.Show(PageManager.GetTopPage().PagePanel,
		                                     string.Empty ,
		                                     MainUIGeneral.FormatString(5011001),
		                                     MainUIGeneral.FormatString(5011002),
		                                     delegate() {
			// 2、往前一页
			if (callBack != null) {
				callBack();
			}
			DisabelBottomButton(false);
		},
		MainUIGeneral.FormatString(5011003), delegate() {
			// 3、送出奖励
			GameApp.Instance.MsgHandler.GetPromoReward("appraiseScore");
			DisabelBottomButton(false);
		});
		box.SetContentPivot(UIWidget.Pivot.TopLeft);
		
		Vector3 pos = box.transform.localPosition;
		pos.z = -55f;
		box.transform.localPosition = pos;
		return box;
	}
	
	public CardButton.Property GenerateMailAttatchmentProp(AttachmentKind kind, int id, int amount) {
		// A default card is generated only for card attachments; every kind gets its picture name
		// from picName.
		return new CardButton.Property() {
			card = kind == AttachmentKind.Card ? MainUIGeneral.GenerateDefaultCard(id) : null, 
			displayPic = picName[(int)kind]
		};
	}
	
	// 检测是否可以启动一键自动
	public bool IsAvailableQuickBattle(int levelID) {
		int currentLevel = GameApp.Instance.SelfData.GetLevelRecord(levelID, LevelRecordType.Normal);
		// 自动开启条件
		int thresholdLevelID = CommonData.Instance.GameSettings.GetQuickBattleLevelThreshold();
		int thresholdLevel = GameApp.Instance.SelfData.GetLevelRecord(thresholdLevelID, LevelRecordType.Normal);
		// Both the level itself and the threshold level must have a Normal record above 0.
		return (currentLevel > 0 && thresholdLevel > 0);
	}
	
	// 检查功能是否开放
	public bool CheckFunctionState(string functionName, bool play_note = true) {
		Function.Setting setting = null;
		bool result = GameApp.Instance.SelfData.CheckFunctionState(functionName, out setting);
		// When the function is closed and play_note is true, a message built from the function's
		// setting is shown, and the bottom buttons stay disabled until OK is pressed.
		if(result == false && play_note) {
			// play note
			DisabelBottomButton(true);
			string message = GetFunctionInfoStr(setting.m_Condition, setting.m_InfoID, setting.m_Value);
            UIMessageBox.Show(PageManager.GetTopPage().PagePanel, string.Empty, message, MainUIGeneral.FormatString(5000014),
				delegate() {
					DisabelBottomButton(false);
				});
		}
		return result;
	}
	
	// 根据提示内容生成内容文本
	private string GetFunctionInfoStr(Function.Condition condition, int infoID, int value) {
		string info = MainUIGeneral.FormatString(infoID);
		// Rank fills in the raw value, Level the level name, and LevelGroup the group title
		// followed by its name. When the lookup fails or the condition is another one, the text is
		// returned without formatting.
		if(condition == Function.Condition.Rank) {
			info = string.Format(info, value);
		} else if (condition == Function.Condition.Level) {
			LevelInfo levelInfo = CommonData.Instance.LevelTable.FindLevelInfo(value);
			if(levelInfo != null) {
				info = string.Format(info, levelInfo.Name);
			}
		} else if (condition == Function.Condition.LevelGroup) {
			LevelGroupInfo levelGroupInfo = null;
			CommonData.Instance.LevelGroupTable.Data.TryGetValue(value, out levelGroupInfo);
			if(levelGroupInfo != null) {
				info = string.Format(info, levelGroupInfo.Title +　levelGroupInfo.Name);
			}
		}
		return info;
	}

	// 根据战斗ID从策划数据中提取数据 主要用于战斗介绍弹出框
	public List<LevelReportData> GetLevelReportDatas(int levelID)
	{
		List<LevelReportData> enemysDetials = new List<LevelReportData>();
		LevelInfo currentLevelInfo = CommonData.Instance.LevelTable.FindLevelInfo(levelID);
		List<EnemyInfo> enemyInfos = new List<EnemyInfo>();
		// 通过levelid得到enemyInfo;
		List<string> errorEnemyIDs = new List<string>();
		List<string> errorAIIDs = new List<string>();
		List<string> errorAIStateIDs = new List<string>();
		List<string> errorMonsterIDs = new List<string>();
		// Collects the enemies of every round whose m_ReportType is above 0; groups missing from
		// the table are logged at the end.
		foreach(RoundInfo roundInfo in currentLevelInfo.m_Rounds)
		{
			List<EnemyInfo> tmepEnmInfos;
			bool isFindKey = CommonData.Instance.EnemyTable.Data.TryGetValue(roundInfo.m_EnemyGroupID, out tmepEnmInfos);
			if(isFindKey)
			{
				List<EnemyInfo> targetedInfos = tmepEnmInfos.FindAll(delegate(EnemyInfo x){
					return x.m_ReportType > 0;
				});

				enemyInfos.AddRange(targetedInfos);	
			}
			else
			{
				errorEnemyIDs.Add(roundInfo.m_EnemyGroupID.ToString());
			}
		}

		foreach(EnemyInfo eInfo in enemyInfos)
		{
			MonsterInfo mInfo;
			bool isKeyFind = CommonData.Instance.MonsterTable.Data.TryGetValue(eInfo.m_MonsterID, out mInfo);
			// A missing monster is logged, and break stops the loop, so none of the enemies after
			// it get a report entry.
			if(!isKeyFind)
			{ 
				errorMonsterIDs.Add(eInfo.m_MonsterID.ToString());
				break;
			}
            
			LevelReportData enemyAI = new LevelReportData();
			enemyAI.m_NameID = eInfo.m_Name_UIContentID;
			enemyAI.m_Type = mInfo.m_AtkType;
			// Includes every AI reachable from the enemy's AI through linking states (see
			// GetAIEntrys).
			List<AIEntry> aiList = GetAIEntrys(eInfo.m_AI, ref errorAIIDs);
			foreach(AIEntry entry in aiList)
			{
				foreach(int key in entry.m_vAIStateID)
				{
					// State ID 0 is skipped without being looked up.
					if (key == 0)
                    {
                        continue;
                    }

					AIStateEntry stateEntry;
					isKeyFind = CommonData.Instance.AIStateTable.Data.TryGetValue(key, out stateEntry);
					if(isKeyFind)
					{
						// Attribute 4 marks a link to another AI rather than a trait, so it sets
						// no flag; every other attribute sets the flag at its own index.
						if(stateEntry.m_iAttr != 4)
						{
							enemyAI.m_AIStates[stateEntry.m_iAttr] = true;
						}
					}
					else
					{
						errorAIStateIDs.Add(key.ToString());
					}
				}
				// Purpose 1 sets the escape flag; an on-hit dodge rate above 14 or an on-fail
				// dodge rate above 17 sets the dodge flag.
				if(entry.m_iPurpose == 1)
				{
					enemyAI.m_AIStates[LevelReportData.ESCAPE_INDEX] = true;
				}
				if(entry.m_iOnHitDodgeRate > 14 || entry.m_iOnFailDodgeRate > 17)
				{
					enemyAI.m_AIStates[LevelReportData.DODGE_INDEX] = true;
				}
			}
			enemysDetials.Add(enemyAI);
		}

		if(errorEnemyIDs.Count > 0)
		{
			Debug.LogWarning("Error Enemy IDs:" + string.Join(", ",errorEnemyIDs.ToArray()));
		}
		if(errorAIIDs.Count > 0)
		{
			Debug.LogWarning("Error AI IDs:" + string.Join(", ",errorAIIDs.ToArray()));
		}
		if(errorAIStateIDs.Count > 0)
		{
			Debug.LogWarning("Error AI State IDs:" + string.Join(", ",errorAIStateIDs.ToArray()));
		}
		
		if(errorMonsterIDs.Count > 0)
		{
			Debug.LogWarning("Error Monster IDs:" + string.Join(", ",errorMonsterIDs.ToArray()));
		}

		return enemysDetials;
	}

	private List<AIEntry> GetAIEntrys(int aiID, ref List<string> errorAIIDs)
	{
		// If the caller passes null, a new list is created and written back through ref.
		if (errorAIIDs == null)
		{
			errorAIIDs = new List<string>();
		}
		List<AIEntry> markedAI = new List<AIEntry>();
		List<AIEntry> stakeAI = new List<AIEntry>();
		AIEntry tAI;
		bool keyFind = CommonData.Instance.AITable.Data.TryGetValue(aiID, out tAI);
		if(keyFind)
		{
			stakeAI.Add(tAI);
		}
		else
		{
			errorAIIDs.Add(aiID.ToString());
		}
		// Walks the graph of linked AIs in the order they were found, starting from aiID. Each
		// state with attribute 4 queues the AI whose ID is its m_iParam. An AI whose ID is already
		// in markedAI is dropped, which ends cycles. For example, if AI 10 links to 20 and 20
		// links back to 10, the visits are 10, then 20, then 10 again, which is dropped, and the
		// result is [10, 20].
		while(stakeAI.Count > 0)
		{
			AIEntry stake_ai = stakeAI[0];
			int index = markedAI.FindIndex(delegate(AIEntry x){
				return x.m_iAIID == stake_ai.m_iAIID;
			});
			if(index >= 0)
			{
				stakeAI.Remove(stake_ai);
			}
			else
			{
				foreach(int aiStateID in stake_ai.m_vAIStateID)
				{
					AIStateEntry aiStateEntry ;
					bool isFind = CommonData.Instance.AIStateTable.Data.TryGetValue(aiStateID, out aiStateEntry );
					// State IDs missing from the table are ignored here without being recorded.
					if(isFind)
					{
						if(aiStateEntry.m_iAttr == 4)
						{
							bool isKeyFind = CommonData.Instance.AITable.Data.TryGetValue(aiStateEntry.m_iParam, out tAI);
							if(isKeyFind)
							{
								stakeAI.Add(tAI);
							}
							else
							{
								errorAIIDs.Add(aiStateEntry.m_iParam.ToString());
							}
						}
					}
				}
				markedAI.Add(stake_ai);
				stakeAI.Remove(stake_ai);
			}
		}
		return markedAI;
	}

	public bool[] GetLevelCampDatas(int levelID)
	{
		// One flag per value of the monster's m_Clamp, which must be between 0 and 3 or the
		// assignment below throws.
		bool[] haveEnemy = new bool[4];
		LevelInfo currentLevelInfo = CommonData.Instance.LevelTable.FindLevelInfo(levelID);
		List<string> errorEnemyIDs = new List<string>();
		List<string> errorMonsterIDs = new List<string>();
		foreach(RoundInfo roundInfo in currentLevelInfo.m_Rounds)
		{
			List<EnemyInfo> enemyInfos;
			bool isFindKey = CommonData.Instance.EnemyTable.Data.TryGetValue(roundInfo.m_EnemyGroupID, out enemyInfos);
			if(!isFindKey)
			{
				errorEnemyIDs.Add(roundInfo.m_EnemyGroupID.ToString());
				// A missing enemy group stops the scan of all remaining rounds.
				break;
			}
			foreach(EnemyInfo enemyInfo in enemyInfos)
			{
				// Only entries with scene object type 0 count.
				if (enemyInfo.m_SceneObjType != 0)
                {
                    continue;
                }

				MonsterInfo tMon;
				bool isKeyFind = CommonData.Instance.MonsterTable.Data.TryGetValue(enemyInfo.m_MonsterID, out tMon);
				if(!isKeyFind)
				{
					errorMonsterIDs.Add(enemyInfo.m_MonsterID.ToString());
					// A missing monster stops the scan of the rest of that group, and the next
					// round continues.
					break;
				}
				
				haveEnemy[tMon.m_Clamp] = true;
			}
		}
		
		if(errorEnemyIDs.Count > 0)
		{
			Debug.LogWarning("Error Enemy IDs:" + string.Join(", ",errorEnemyIDs.ToArray()));
		}
		if(errorMonsterIDs.Count > 0)
		{
			Debug.LogWarning("Error Monster IDs:" + string.Join(", ",errorMonsterIDs.ToArray()));
		}
		return haveEnemy;
	}
}
