/*
 * Runs the sequence of screens shown after a battle. Start reads the battle instance from
 * CrossSceneDataModel, clears the helper from the stored battle input for training level groups,
 * and opens the result page. Confirming that page leads, depending on the battle's helper, to a
 * friend-point page, an add-friend page, or straight to BattleResultEnd. BattleResultEnd records
 * the level and group IDs, removes the battle entries from the cross-scene tables and calls
 * OnPageLeave. OnPageLeave may show one prompt before LeavePageWork hands control to
 * OnPageLeaveFunction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;

public class BattleResultManager : MonoBehaviour
{
    public delegate void BattleResultCallBack();
	
	private BattleHelperPage _battleHelper;
	private GameObject _battleResultPage;
    private GameObject _battleHelperPage;
    private GameObject _uiMsgBox;
	
    public GameObject battleResultPagePref;
    public GameObject BattleHelperPref;
    public GameObject uiMsgBoxPref;
	
    /// <summary>
    /// Called last, by LeavePageWork, once every post-battle page and prompt has finished.
    /// </summary>
    public BattleResultManager.BattleResultCallBack OnPageLeaveFunction;
	
	/// <summary>
	/// Both stay -1 on the training path, where OnPageLeave runs without BattleResultEnd having
	/// filled them.
	/// </summary>
	private int levelID = -1;
	private int groupID = -1;
	/// <summary>
	/// Group ID that OnPageLeave compares with groupID to decide whether to show the
	/// account-binding prompt.
	/// </summary>
	private int bindAccountID = 1003;
	
	/// <summary>
	/// Needs a BattleInstance entry placed in CrossSceneDataModel before this scene's Start runs.
	/// </summary>
	private Instance LevelInstance {
		get {
			return (Instance)CrossSceneDataModel.Instance.objectTable["BattleInstance"];
		}
	}

    private float pageAnimationTime
    {
        get
        {
            return 0.25f;
        }
    }

    /// <summary>
    /// The helper used in this battle, or null when there was none; it decides which helper page
    /// follows the result page.
    /// </summary>
    private ContactInfo HelperInfo
    {
        get
        {
            ContactInfo result = null;
            if (this.LevelInstance != null)
            {
                result = this.LevelInstance.m_Helper;
            }
            return result;
        }
    }

    private int FriendCount
    {
        get
        {
            // Copies the friend sequence into a list only to count it.
            return Game.GameApp.Instance.SelfData.Friends.ToList().Count;
        }
    }

    private int MaxFriendNum
    {
        get
        {
            return Game.GameApp.Instance.SelfData.MaxFriendNum;
        }
    }
	
	/// <summary>
	/// True only when the flag key exists with a non-zero value. Assigning true does nothing and
	/// assigning false removes the key, so each prompt that consumes the flag shows at most once
	/// per stored flag.
	/// </summary>
	public bool BattleGroupNewClear {
		get {
			return CrossSceneDataModel.Instance.intTable.ContainsKey("BattleGroupNewClear") && CrossSceneDataModel.Instance.intTable["BattleGroupNewClear"] != 0;
		}
		set {
			if(!value)
				CrossSceneDataModel.Instance.intTable.Remove("BattleGroupNewClear");
		}
	}

    private void Start()
    {
        // Registered before any invite is sent, so the reply to OnConfirmToAddHelper reaches
        // OnHelperInviteMsgRecive.
        GameApp.Instance.MsgHandler.Listener.OnInviteFriend = new MsgListener.Callback(this.OnHelperInviteMsgRecive);
        int infoID = this.LevelInstance.m_InfoID;
        int levelGroupID = CommonData.Instance.LevelTable.FindLevelInfo(infoID).LevelGroupID;
        List<int> trainingLevelGroupID = CommonData.Instance.GameSettings.GetTrainingLevelGroupID(GameApp.Instance.PlayerTrainingDataKey);
        // For training groups the stored battle input loses its helper; the same object is removed
        // and added back under the BattleData key.
        if (trainingLevelGroupID.Contains(levelGroupID))
        {
            BattleInputData battleInputData = (!CrossSceneDataModel.Instance.objectTable.ContainsKey("BattleData")) ? null : ((BattleInputData)CrossSceneDataModel.Instance.objectTable["BattleData"]);
            if (battleInputData != null)
            {
                battleInputData.helperInfo = null;
                CrossSceneDataModel.Instance.objectTable.Remove("BattleData");
                CrossSceneDataModel.Instance.objectTable.Add("BattleData", battleInputData);
            }
        }
        this.ShowBattleResult(this.LevelInstance);
    }

    private void ShowBattleResult(Instance levelInstance)
    {
        // Guards against a second result page; the page's confirm callback carries the flow on.
        if (this._battleResultPage == null)
        {
            GameObject gameObject = NGUITools.AddChild(base.gameObject, this.battleResultPagePref);
            gameObject.transform.localPosition = new Vector3(0f, 0f, -0.2f);
            BattleResultPage component = gameObject.GetComponent<BattleResultPage>();
            component.OnPageConfirm = new BattleResultPage.BRCallBackDelegate(this.OnBattleResultPageBack);
            component.ShowBattleResultPage(levelInstance);
            this._battleResultPage = gameObject;
        }
    }

    private void ShowAddBattleFriend(ContactInfo helperInfo)
    {
        if (this._battleHelperPage == null)
        {
            GameObject gameObject = NGUITools.AddChild(base.gameObject, this.BattleHelperPref);
            BattleHelperPage component = gameObject.GetComponent<BattleHelperPage>();
            component.ShowAddFriendPage(helperInfo, new BattleHelperPage.HelperPageCallBack(this.OnConfirmToAddHelper), new BattleHelperPage.HelperPageCallBack(this.OnAddHelperCancel));
            this._battleHelperPage = gameObject;
        }
    }

    private void ShowFriendValueResult(ContactInfo helperInfo)
    {
        if (this._battleHelperPage == null)
        {
            GameObject gameObject = NGUITools.AddChild(base.gameObject, this.BattleHelperPref);
            BattleHelperPage component = gameObject.GetComponent<BattleHelperPage>();
            component.ShowPointResultPage(helperInfo, new BattleHelperPage.HelperPageCallBack(this.OnHelperResult));
            this._battleHelperPage = gameObject;
        }
    }

    private void ShowInviteOkMessageBox(UIPageAnimation uiPageAnimation)
    {
        if (this._uiMsgBox == null)
        {
            UIMessageBoxInfo uimessageBoxInfo = new UIMessageBoxInfo();
            uimessageBoxInfo.title = CommonData.Instance.TranslatedString(5000924);
            uimessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000927);
            uimessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            GameObject gameObject = NGUITools.AddChild(base.gameObject, this.uiMsgBoxPref);
            gameObject.transform.localPosition = new Vector3(0f, 0f, -0.2f);
            UIMessageBox component = gameObject.GetComponent<UIMessageBox>();
            component.ShowSingleBtnMesageBox(uimessageBoxInfo, new Action(this.OnMessageBoxOK));
            this._uiMsgBox = gameObject;
        }
    }

    /// <summary>
    /// Shown when the friend list is full. Only one message box from this class exists at a time,
    /// and its OK ends the flow through OnMessageBoxOK.
    /// </summary>
    private void ShowPlayerFriendFullBox(UIPageAnimation uiPageAnimation)
    {
        if (this._uiMsgBox == null)
        {
            UIMessageBoxInfo uimessageBoxInfo = new UIMessageBoxInfo();
            uimessageBoxInfo.title = CommonData.Instance.TranslatedString(5000924);
            uimessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000929);
            uimessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            GameObject gameObject = NGUITools.AddChild(base.gameObject, this.uiMsgBoxPref);
            gameObject.transform.localPosition = new Vector3(0f, 0f, -0.2f);
            UIMessageBox component = gameObject.GetComponent<UIMessageBox>();
            component.ShowSingleBtnMesageBox(uimessageBoxInfo, new Action(this.OnMessageBoxOK));
            this._uiMsgBox = gameObject;
        }
    }

    private void OnPageLeave()
    {
		// The prompts exclude each other, and each receives LeavePageWork to run when it closes.
		// The rating prompt is limited to once ever by the AppraiseScore key. The binding prompt
		// needs a new group clear in the bindAccountID group with binding enabled. The fan page
		// prompt needs a non-empty fan page URL, a new clear and a matching group. Both later
		// prompts reset BattleGroupNewClear so they do not show again for the same clear.
		if(Main.Instance.AppraiseScoreLevel == levelID && !PlayerPrefs.HasKey("AppraiseScore")) {
			Main.Instance.ShowAppraiseScoreBox(LeavePageWork);
			PlayerPrefs.SetInt("AppraiseScore", 1);
		}
		else if(BattleGroupNewClear && bindAccountID == groupID && Main.Instance.IsUserIDBindEnabled) {
			Main.Instance.ShowBindAccountDialog(LeavePageWork);
			BattleGroupNewClear = false;
		}
		else if(!string.IsNullOrEmpty(GameApp.Instance.FanPageURL)) {
			if(BattleGroupNewClear && Main.Instance.FacebookPageGroupID == groupID) {
				Main.Instance.ShowFacebookPageDialog(LeavePageWork);
				UserSaves.SetInt("FacebookLogin", 1);
				BattleGroupNewClear = false;
			}
			else
				LeavePageWork();
		}
        else
            this.LeavePageWork();
    }
	
	/// <summary>
	/// Cancels any pending destroy on the result and helper pages' UIPageControl before handing off
	/// to OnPageLeaveFunction.
	/// </summary>
	private void LeavePageWork() {
		if(this._battleResultPage != null && this._battleResultPage.GetComponent<UIPageControl>() != null) {
            this._battleResultPage.GetComponent<UIPageControl>().CancelDestroy();
        }
        if(this._battleHelperPage != null && this._battleHelperPage.GetComponent<UIPageControl>() != null) {
            this._battleHelperPage.GetComponent<UIPageControl>().CancelDestroy();
        }
        if(this.OnPageLeaveFunction != null) {
            this.OnPageLeaveFunction();
        }
	}

    private void BattleResultPageEnd(UIPageAnimation uiPageAnimation)
    {
        // While a training course is active, the helper pages and BattleResultEnd are skipped, so
        // the cross-scene battle entries stay in place.
        if (CourseManager.Instance != null && CourseManager.Instance.TrainingEnable)
        {
            this.OnPageLeave();
        }
        else if (this.HelperInfo != null)
        {
            // A helper who is already a friend gets the friend-point result page; any other helper
            // gets the add-friend offer.
            if (this.HelperInfo.IsFriend)
            {
                this.ShowFriendValueResult(this.HelperInfo);
            }
            else
            {
                this.ShowAddBattleFriend(this.HelperInfo);
            }
        }
        else
        {
            this.BattleResultEnd(null);
        }
    }

    private void BattleResultEnd(UIPageAnimation uiPageAnimation)
    {
		// The IDs are read before the BattleInstance entry is removed, because LevelInstance
		// depends on that entry.
		levelID = LevelInstance.m_InfoID;
		groupID = CommonData.Instance.LevelTable.FindLevelInfo(LevelInstance.m_InfoID).LevelGroupID;
        CrossSceneDataModel.Instance.objectTable.Remove("BattleInstance");
        CrossSceneDataModel.Instance.objectTable.Remove("BattleDrop");
        CrossSceneDataModel.Instance.intTable.Remove("DropMoney");
        this.OnPageLeave();
    }

    private void OnResultPageBack()
    {
        if (this.OnPageLeaveFunction != null)
        {
            this.OnPageLeaveFunction();
        }
    }

    private void OnBattleResultPageBack(BattleResultPage page)
    {
        // Schedules ReleaseAsset 0.3 seconds later; both branches continue the same way whether or
        // not a page is passed.
        Invoke("ReleaseAsset", 0.3f);
        if (page != null)
        {
            this.BattleResultPageEnd(null);
        }
        else
        {
            this.BattleResultPageEnd(null);
        }
    }

    private void OnConfirmToAddHelper(BattleHelperPage page)
    {
        // A full friend list closes the helper page and shows the full-list box instead of sending
        // an invite.
        if (this.FriendCount >= MaxFriendNum)
        {
            if (page != null)
            {
                UnityEngine.Object.Destroy(page.gameObject);
                this.ShowPlayerFriendFullBox(null);
            }
            else
            {
                this.ShowPlayerFriendFullBox(null);
            }
        }
        else
        {
            // The page is kept with its buttons disabled until the invite reply arrives, so the
            // player cannot confirm twice.
            this._battleHelper = page;
            if (page != null)
            {
                page.EnableAllButton(false);
            }
            GameApp.Instance.MsgHandler.InviteFriend(this.HelperInfo.ID);
        }
    }

    /// <summary>
    /// Declining the add-friend offer closes the page and finishes the flow through
    /// BattleResultEnd.
    /// </summary>
    private void OnAddHelperCancel(BattleHelperPage page)
    {
        if (page != null)
        {
            UnityEngine.Object.Destroy(page.gameObject);
            this.BattleResultEnd(null);
        }
        else
        {
            this.BattleResultEnd(null);
        }
    }

    /// <summary>
    /// Closing the friend-point page finishes the flow through BattleResultEnd.
    /// </summary>
    private void OnHelperResult(BattleHelperPage page)
    {
        if (page != null)
        {
            UnityEngine.Object.Destroy(page.gameObject);
            this.BattleResultEnd(null);
        }
        else
        {
            this.BattleResultEnd(null);
        }
    }

    private void OnHelperInviteMsgRecive(WebMsg msg)
    {
        // Every result, including unknown ones in the default branch, shows a message box on this
        // object's UIPanel. Its OK leads to OnMessageBoxOK and BattleResultEnd. Without a UIPanel
        // no box is shown.
        InviteFriendMsg inviteFriendMsg = (InviteFriendMsg)msg;
        if (this._battleHelper != null)
        {
            UnityEngine.Object.Destroy(this._battleHelper);
        }
        UIPanel component = base.gameObject.GetComponent<UIPanel>();
        if (component != null)
        {
            switch (inviteFriendMsg.m_Result)
            {
                case InviteResult.Success:
                    UIMessageBox.Show(component, 5000924, 5000927, 5000014, new Action(this.OnMessageBoxOK));
                    break;
                case InviteResult.InviterTooManyFriend:
                    UIMessageBox.Show(component, 5000924, 5000929, 5000014, new Action(this.OnMessageBoxOK));
                    break;
                case InviteResult.InviteeTooManyFriend:
                    UIMessageBox.Show(component, 5000924, 5000928, 5000014, new Action(this.OnMessageBoxOK));
                    break;
				case InviteResult.InviterTooManyInvitation:
                    UIMessageBox.Show(component, 5000924, 5000941, 5000014, new Action(this.OnMessageBoxOK));
                    break;
				case InviteResult.InviteeTooManyInvitation:
                    UIMessageBox.Show(component, 5000924, 5000942, 5000014, new Action(this.OnMessageBoxOK));
                    break;
                case InviteResult.IsFriend:
                    UIMessageBox.Show(component, 5000924, 5000930, 5000014, new Action(this.OnMessageBoxOK));
                    break;
                default:
                    UIMessageBox.Show(component, 5000924, 5000943, 5000014, new Action(this.OnMessageBoxOK));
                    break;
            }
        }
    }

    /// <summary>
    /// Called by every message box in this class; it removes the box this class created, if any,
    /// and finishes the result flow.
    /// </summary>
    private void OnMessageBoxOK()
    {
        if (this._uiMsgBox != null)
        {
            UnityEngine.Object.Destroy(this._uiMsgBox);
            this.BattleResultEnd(null);
        }
        else
        {
            this.BattleResultEnd(null);
        }
    }

    private void ReleaseAsset()
    {
    }
}
