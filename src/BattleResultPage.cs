/*
 * Drives the post-battle result screen through a set of BattleResultState objects that are built
 * with a reference back to this page and entered by assigning CurrentState. The page reveals its
 * parts in turn: title, level name, an optional level-group clear effect, then money and
 * experience counters with an experience bar that can pause for level-up effects, then the
 * reward-card reveal and finally the confirm button. Delayed state changes, Invoke timers and
 * coroutines move it from one phase to the next. ShowBattleResultPage must supply the battle
 * Instance before Start runs, because Start already reads the level info through it. Shared fields
 * such as currentStep, endProcessState, expLV, startLV and startExp carry progress between these
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Game;

/// <summary>
/// 戰鬥結算畫面
/// </summary>
public class BattleResultPage : UIPageControl
{
    /// <summary>
    /// Signature of OnPageConfirm, which OnPageLeaveOK calls with this page after OnConfirmClick
    /// has started the leave animation.
    /// </summary>
    public delegate void BRCallBackDelegate(BattleResultPage page);

    /**************************************************************************************************
     * 個人欄位、屬性
     * *************************************************************************************************/
    #region Internal Values

    //戰鬥實例
    private Instance _levelInstance = null;
    //個人欄位
    private int currentStep = 0;
    /// <summary>
    /// Set when a counting step or bar segment has finished and the next one has not yet started.
    /// While it is set, EndCountingProcess ignores speed-up requests, so a finished counter is not
    /// stopped a second time.
    /// </summary>
    private bool endProcessState = false;
    /// <summary>
    /// Index of the card being revealed within cardDisplayList. It starts at -1 so that the first
    /// PlayNextRewardCard call moves it to 0.
    /// </summary>
    private int displayIndex = 0;
    /// <summary>
    /// Number of scroll pages the reveal has moved forward. PlayNextRewardCard computes pageIndex *
    /// iconPrePage + displayIndex to tell whether undisplayed cards remain.
    /// </summary>
    private int pageIndex = 0;

    //UIMessageBox
    private GameObject _levelGroupClearSFX = null;
    private GameObject _lvUpSFX = null;
    private UIMessageBox _msgBox = null;
    /// <summary>
    /// Experience target for each bar segment, earliest level first. CaculateExpList fills it, and
    /// ShowExpBarAnimation and ContinueExpBarAnimation consume it from the front. It is left
    /// unassigned when the player left the battle already at max level.
    /// </summary>
    private List<float> expLV;
    /// <summary>
    /// Experience and level that the bar starts from. CaculateExpList rebuilds them by walking the
    /// reward back from the current values, and OnExpBarCountFinish raises startLV by one each time
    /// a segment fills the bar.
    /// </summary>
    private float startExp;
    private int startLV;
    private int playerMaxLv;
    private ABAssetModel assetModel = null;
    private CardTextureDisplay textureDisplay = null;
    /// <summary>
    /// Seconds for the money and experience counters. Each bar segment runs for a share of this
    /// time in proportion to the experience it covers.
    /// </summary>
    private float countAnimationTime = 2.0f;
    /// <summary>
    /// Wait used by DelayStateChange before switching state. StopExpBarSound stops all coroutines,
    /// which also cancels any pending delayed switch.
    /// </summary>
    private float stateChangeDelay = 0.2f;
    /// <summary>
    /// Cards per scroll page for the paging math. The panel's itemsPerPage in
    /// AddRewardTouchScrollPanel is also set to 9.
    /// </summary>
    private int iconPrePage = 9;
    private string catagory = "BattleResult";
    private string[] names = { "Confirm", "Next", "Prev", "Screen" };
    private string iconName = "Reward_";
    /// <summary>
    /// These translated texts are looked up in field initializers, so CommonData.Instance must
    /// already be usable when this component is created, before Start.
    /// </summary>
    private string titleStr = CommonData.Instance.TranslatedString(5000051);
    private string moneyStr = CommonData.Instance.TranslatedString(5000052);
    private string expStr = CommonData.Instance.TranslatedString(5000053);
    /// <summary>
    /// Level-up texts indexed as [0] leading capacity, [1] stamina and [2] friend count, as used by
    /// DisplayLVUpInfo and GenerateLVUpString. Any &lt;$t&gt; in them is replaced with the new
    /// value.
    /// </summary>
    private string[] lvUpInfoStr = 
    {
        CommonData.Instance.TranslatedString(5000055),
        CommonData.Instance.TranslatedString(5000054),
        CommonData.Instance.TranslatedString(5000056)
    };
    /// <summary>
    /// Separator appended after each entry of the level-up summary in DisplayLVUpInfo; the
    /// separator after the last entry is removed again.
    /// </summary>
    private string lvUpInfoSpliteStr = "�B";
    private string confirmBtnStr = CommonData.Instance.TranslatedString(5000014);
    /// <summary>
    /// Number of card columns per row in OnTSPLayoutPage's grid.
    /// </summary>
    private int iconPreLine = 3;
    /// <summary>
    /// Level-up and level-group-clear timings in seconds. Clicks are hooked up after
    /// lvUpEnableClickTime, and the effect or message closes itself after lvUpStayTime if it is not
    /// clicked. Because clicks are only possible after 1.0s, the sound timers at 0.2s and 0.3s have
    /// already fired by the time a click's CancelInvoke runs.
    /// </summary>
    private float lvUpEnableClickTime = 1.0f;
    private float lvUpSoundDelay = 0.2f;
    private float lvUpLabelSoundDelay = 0.3f;
    private float lvUpStayTime = 2.0f;
    /// <summary>
    /// Local position of the top-left card slot. OnTSPLayoutPage moves each slot xDis to the right
    /// per column and yDis down per row.
    /// </summary>
    private Vector3 rewardCardBtnStartPos = new Vector3(-120.0f, 111.0f, -1.0f);
    private float xDis = 120.0f;
    private float yDis = 111.0f;
    private string pageInName = "PageIn";
    private string pageOutName = "PageOut";
    private float animationDuration = 0.25f;

    #endregion
    

    /**************************************************************************************************
     * 公用屬性
     * *************************************************************************************************/
    #region BattleResult Properties

    /// <summary>
    /// 獲得戰鬥實例
    /// </summary>
    public Instance LevelInstance
    {
        get { return _levelInstance; }
    }

    /// <summary>
    /// 獲得戰鬥關卡資訊
    /// </summary>
    public LevelInfo InstanceLevelInfo
    {
        // Looked up again on every access from the instance's m_InfoID, so LevelInstance must be
        // set first.
        get { return CommonData.Instance.LevelTable.FindLevelInfo(LevelInstance.m_InfoID); }
    }

    /// <summary>
    /// 獲得戰鬥結束的掉落道具表
    /// </summary>
    public List<Instance.DropInfo> DropList
    {
        get
        {
            return LevelInstance.ChestDropList;
        }
    }

    /// <summary>
    /// 獲得戰鬥結束的卡片表
    /// </summary>
    public List<Game.Card> DropCards
    {
        get
        {
            // Read from CrossSceneDataModel on every access. The entry stored under
            // BattleDropCards has to be a List<Game.Card> for this cast.
            List<Game.Card> cards = (List<Game.Card>)CrossSceneDataModel.Instance.objectTable["BattleDropCards"];
            return cards;
        }
    }

    /// <summary>
    /// 獲得戰鬥結束的卡片字典表
    /// </summary>
    public Dictionary<string, Game.Card> FirstTimeGainCards
    {
        get
        {
            // Dictionary shared with the player data. RewardCardPlayFinish removes each card it
            // finds here, so a card's large display is shown only once.
            return GameApp.Instance.SelfData.FirstTimeGainCards;
        }
    }

    /// <summary>
    /// 獲得戰鬥完成並為新通過
    /// 得到整備通過的獎勵，才進行全部通過的表演
    /// </summary>
    public bool BattleGroupNewClear
    {
        get
        {
            int result = 0;
            if (CrossSceneDataModel.Instance.intTable.ContainsKey("BattleGroupNewClear"))
            {
                result = CrossSceneDataModel.Instance.intTable["BattleGroupNewClear"];
            }

            // Any nonzero stored value counts as a new clear; a missing key counts as false.
            return result == 0 ? false : true;
        }

        set
        {
            // Only false has an effect, which is to remove the flag; assigning true changes
            // nothing.
            if (value == false)
            {
                CrossSceneDataModel.Instance.intTable.Remove("BattleGroupNewClear");
            }
        }
    }
    public int RewardIconNum
    {
        // Number of slots that AddRewardIcons creates.
        get { return 10; }
    }

    /// <summary>
    /// 經驗值聲效
    /// </summary>
    public string ExpSoundName
    {
        get { return "Sound/UI/ui_exp"; }
    }

    public string RewardIconName
    {
        get { return "RewardIcon_"; }
    }

    private string lvUpBtnName
    {
        get { return "LVUp"; }
    }

    private string lvUpMsgBoxName
    {
        get { return "LVUpMsg"; }
    }

    private string lvUpSFX
    {
        get { return "UILocal/SFX/rank_up_in"; }
    }

    private string lvUpSound
    {
        get { return MainUIGeneral.SoundQuest; }
    }

    private string lvUpLabelSound
    {
        get { return "Sound/SE/battle_cry"; }
    }

    #endregion

    /**************************************************************************************************
     * 公用屬性函式
     * *************************************************************************************************/
    #region BattleResult Object Properties Functions

    /// <summary>
    /// 獲得當前經驗值
    /// </summary>
    /// <returns></returns>
    public float CurrentExp
    {
        get
        {
            return GameApp.Instance.SelfData.Exp;
        }
    }

    /// <summary>
    /// 獲得當前需求的經驗值
    /// </summary>
    /// <returns></returns>
    public float CurrentRequireExp
    {
        get
        {
            return GameApp.Instance.SelfData.NextLvExp;
        }
    }

    /// <summary>
    /// 獲得當前等級
    /// </summary>
    /// <returns></returns>
    public int CurrentLV
    {
        get
        {
            return GameApp.Instance.SelfData.Level;
        }
    }
    #endregion

    /**************************************************************************************************
     * State 介面定義區域
     * *************************************************************************************************/
    #region BattleResult Object State Interface

    private BattleResultState _currentState = null;
    private BattleResultState _startState = null;
    private BattleResultState _levelInfoState = null;
    private BattleResultState _rewardInfoState = null;
    private BattleResultState _lvUpInfoState = null;
    private BattleResultState _rewardIconState = null;
    private BattleResultState _rewardCardState = null;
    private BattleResultState _confirmBtnState = null;

    public BattleResultState CurrentState
    {
        get { return _currentState; }
        set
        {
            // The field is set before EnterStateWork runs, so code reached from the new state's
            // entry already sees it as CurrentState. Assigning the state that is already current
            // runs its entry work again.
            _currentState = value;
            _currentState.EnterStateWork();
        }
    }

    public BattleResultState StartState
    {
        get { return _startState; }
    }

    public BattleResultState LevelInfoState
    {
        get { return _levelInfoState; }
    }

    public BattleResultState RewardInfoState
    {
        get { return _rewardInfoState; }
    }

    public BattleResultState LvUpInfoState
    {
        get { return _lvUpInfoState; }
    }

    public BattleResultState RewardIconState
    {
        get { return _rewardIconState; }
    }

    public BattleResultState RewardCardState
    {
        get { return _rewardCardState; }
    }

    public BattleResultState ConfirmBtnState
    {
        get { return _confirmBtnState; }
    }

    #endregion

    /**************************************************************************************************
     * NGUI Properties 公開區塊
     * *************************************************************************************************/
    #region  BattleResult Properties
    //實例面板或Page相關遊戲物件
    public GameObject sCTitle;
    public GameObject sCLevelTitle;
    public GameObject sCRewardInfo;
    public GameObject sCLvUpInfo;
    public GameObject sCConfirmBtn;
    public GameObject sCButtonsBtn;
    public GameObject sCRewardGrid;
    
    //卡片複製來源物件
    public GameObject cardButton;

    //實例面後包含物件
    public GameObject title = null;             //戰鬥結算標題
    public GameObject levelTitle = null;        //戰鬥關卡名稱
    public GameObject rewardBG = null;          //戰鬥獎勵背景
    public GameObject moneyLabel = null;        //獲得音樂幣標籤
    public GameObject moneyValue = null;        //獲得音樂幣數值
    public GameObject expLabel = null;          //獲得經驗值標籤
    public GameObject expValue = null;          //獲得經驗值數值
    public GameObject expBar = null;            //經驗值條
    public GameObject lvUpSprite = null;        //升級畫面
    public List<GameObject> lvUpInfos = null;      //升級奬賞
    public GameObject confirmBtn = null;        //確認按鈕
    public GameObject rewardGrid = null;        //獎品Grid
    public List<GameObject> rewardCardBtns = null; //獎勵卡片按鈕
    public GameObject nextBtn = null;           //下一個獎勵icon button
    public GameObject prevBtn = null;           //前一個獎勵icon button
    public GameObject screenBtn = null;         //加速動畫
    public GameObject rewardPanelPos = null;    //卡片的起始位置
    public GameObject rewardPanelPref = null;   //卡片Prefrab
    
    public BRCallBackDelegate OnPageConfirm;    //戰鬥畫面做完回調

    //進場出場動畫扣片
    public AnimationClip pageIn = null;
    public AnimationClip pageOut = null;

    //TouchScrollPanel
    private TouchScrollPanel touchScrollPanel = null;

    //卡片顯示的物件清單
    private List<GameObject> cardDisplayList = null;

    /// <summary>
    /// 實例化Touch Scorll Panel
    /// </summary>
    private void AddRewardTouchScrollPanel()
    {
        // The panel is built from every dropped card, nine per page, with this page's handlers for
        // layout, item setup, clicks and page changes.
        TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();
        prop.itemPrefab = cardButton;
        prop.Data = DropCards.ToArray();
        prop.pageDistance = 350.0f;
        prop.itemsPerPage = 9;
        prop.layoutCallback = OnTSPLayoutPage;
        prop.btnClickedCallback = OnTSPButtonClick;
        prop.makeItemCallback = OnTSPMakeItems;
        prop.scrollPageChanged = OnTSPPageChanged;

        // The panel is created under the parent of rewardPanelPos and then moved to that marker's
        // local position.
        touchScrollPanel = TouchScrollPanel.CreatePanel(rewardPanelPos.transform.parent.gameObject, rewardPanelPref, prop);
        touchScrollPanel.transform.localPosition = rewardPanelPos.transform.localPosition;

        // sCRewardGrid now points at the panel, so EnableAllScreen and EnablesCRewardGrid show and
        // hide the panel itself.
        sCRewardGrid = touchScrollPanel.gameObject;
    }

    /// <summary>
    /// 加入頁面動作
    /// </summary>
    private void AddPageAnimation()
    {
        // An Animation component is added only if none exists and both clips are set. Without it,
        // StartFunction and LeaveFunction skip playing clips and rely on the base class alone.
        if (gameObject.animation == null
            && pageIn != null
            && pageOut != null)
        {
            UnityEngine.Animation ani = gameObject.AddComponent<UnityEngine.Animation>();
            ani.AddClip(pageIn, pageInName);
            ani.AddClip(pageOut, pageOutName);
        }
    }

    #endregion

    /**************************************************************************************************
     * 回調函式
     * *************************************************************************************************/
    #region UIPage inherit function

    void Start()
    {
        //結算的最高等級
        playerMaxLv = CommonData.Instance.PlayerLevelDataTable.GetMaxLevel();

        //狀態初始化
        StateInitialize();

        //文字內容表現
        ShowStringContent();

        //加入UIButtonMessage監聽
        AddButtonMsgSender();

        //加入卡片UIButtonMessage監聽
        AddCardButtonMsgSender();

        //紀錄按鈕聲效
        AddButtonSoundPlayer();

        //表現初始化
        InitializeLabelColor();

        //遊戲介面特效
        AddLabelEffect();

        //加入動畫
        AddPageAnimation();

        //實例化UICount
        AddUICount();

        //實例化卡片清單
        AddRewardTouchScrollPanel();

        //傳遞進場動作
        StartFunction(null, animationDuration);

        //切換啟始狀態
        UpdateStateFirst();
    }

    #endregion

    /**************************************************************************************************
     *  個人函式
     * *************************************************************************************************/
    #region Internal Function


    /// <summary>
    /// 狀態初始化
    /// </summary>
    private void StateInitialize()
    {
        //狀態初始化
        _startState = new StartBattleResultState(this);
        _levelInfoState = new DisplayLevelInfoState(this);
        _rewardInfoState = new DisplayRewardInfoState(this);
        _lvUpInfoState = new DisplayLVUpInfoState(this);
        _rewardIconState = new DisplayRewardIconState(this);
        _rewardCardState = new DisplayRewardCardsState(this);
        _confirmBtnState = new DisplayConfirmButtonState(this);
    }

    /// <summary>
    /// 一開始更新狀態第一次
    /// </summary>
    private void UpdateStateFirst()
    {
        // Runs last in Start, after the counters and the scroll panel exist, because entering
        // StartState runs its EnterStateWork at once.
        CurrentState = StartState;
    }

    /// <summary>
    /// 顯示合字串
    /// </summary>
    private void ShowStringContent()
    {
        // -- 表現資訊串
        if (title != null
            && title.GetComponent<UILabel>() != null)
        {
            title.GetComponent<UILabel>().text = titleStr;
        }

        // -- 表現關卡名稱
        if (levelTitle != null
            && levelTitle.GetComponent<UILabel>() != null
            && InstanceLevelInfo != null)
        {
            // ShowLevelName can later replace this with the name prefixed by the level group.
            levelTitle.GetComponent<UILabel>().text = InstanceLevelInfo.Name;
        }

        // -- 表現錢
        if (moneyLabel != null
            && moneyLabel.GetComponent<UILabel>() != null)
        {
            moneyLabel.GetComponent<UILabel>().text = moneyStr;
        }

        // -- 清空結果
        if (moneyValue != null
            && moneyValue.GetComponent<UILabel>() != null)
        {
            // The counter values start empty and are filled by the count animations.
            moneyValue.GetComponent<UILabel>().text = String.Empty;
        }

        // -- 表現經驗值
        if (expLabel != null
            && expLabel.GetComponent<UILabel>() != null)
        {
            expLabel.GetComponent<UILabel>().text = expStr;
        }

        // -- 清空結果
        if (expValue != null
            && expValue.GetComponent<UILabel>() != null)
        {
            expValue.GetComponent<UILabel>().text = string.Empty;
        }

        // -- 表現確認按鈕文!
        if (confirmBtn != null
            && confirmBtn.GetComponentInChildren<UILabel>() != null)
        {
            confirmBtn.GetComponentInChildren<UILabel>().text = confirmBtnStr;
        }
    }

    /// <summary>
    /// 加入UIButtonMessage
    /// </summary>
    private void AddButtonMsgSender()
    {
        // -- 加入確認按鈕
        if (confirmBtn != null)
        {
            // The confirm button sends OnConfirmClick to this object, is registered as a tutorial
            // step, and gets a double-click preventer.
            MainUIGeneral.AddUIButtonMessage(
                confirmBtn,
                gameObject,
                "OnConfirmClick",
                UIButtonMessage.Trigger.OnClick);

            // -- 加入教學對應鈕          
            MainUIGeneral.AddCourseButton(confirmBtn, catagory, names[0]);

            //雙擊阻止者
            MainUIGeneral.AddDoubleClickPreventer(confirmBtn);
        }

        // -- 加入下一個按鈕
        if (nextBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(
                nextBtn,
                gameObject,
                "OnNextClick",
                UIButtonMessage.Trigger.OnClick);

            // -- 加入教學對應鈕
            MainUIGeneral.AddCourseButton(nextBtn, catagory, names[1]);
        }

        // -- 加入前一個按鈕
        if (prevBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(
                prevBtn,
                gameObject,
                "OnPrevClick",
                UIButtonMessage.Trigger.OnClick);

            // -- 加入教學對應鈕
            MainUIGeneral.AddCourseButton(prevBtn, catagory, names[2]);
        }
    }

    /// <summary>
    /// 創造卡片的回應按鈕
    /// </summary>
    private void AddCardButtonMsgSender()
    {
    }

    /// <summary>
    /// 加入按鈕聲效
    /// </summary>
    private void AddButtonSoundPlayer()
    {
        if (confirmBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(confirmBtn, MainUIGeneral.SoundAgree);
        }

        if (nextBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(nextBtn, MainUIGeneral.SoundAgree);
        }

        if (prevBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(prevBtn, MainUIGeneral.SoundAgree);
        }
    }

    /// <summary>
    /// 初始化標籤顏色
    /// </summary>
    private void InitializeLabelColor()
    {
    }

    /// <summary>
    /// 新增標籤的特效
    /// </summary>
    private void AddLabelEffect()
    {
        // -- 表現資訊串
        if (title != null
            && title.GetComponent<UILabel>() != null)
        {
            // Each label is outlined only when the object exists and carries a UILabel; the
            // confirm button's label is searched among its children.
            MainUIGeneral.AddNomalContentOutline(title);
        }

        // -- 表現關卡名稱
        if (levelTitle != null
            && levelTitle.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(levelTitle);
        }

        // -- 表現錢
        if (moneyLabel != null
            && moneyLabel.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(moneyLabel);
        }

        // -- 清空結果
        if (moneyValue != null
            && moneyValue.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(moneyValue);
        }

        // -- 表現經驗值
        if (expLabel != null
            && expLabel.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(expLabel);
        }

        // -- 清空結果
        if (expValue != null
            && expValue.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(expValue);
        }

        // -- 表現確認按鈕文!
        if (confirmBtn != null
            && confirmBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(confirmBtn.GetComponentInChildren<UILabel>().gameObject);
        }
    }

    /// <summary>
    /// 加入UICount物體
    /// </summary>
    private void AddUICount()
    {
        if (expValue != null
            && expValue.GetComponent<UILabel>() != null)
        {
            // Any existing counter component is destroyed and a fresh one is added. Objects
            // without the matching UILabel or UISlider get no counter.
            UICountLabel ul = expValue.GetComponent<UICountLabel>();
            if (ul != null)
            {
                UnityEngine.Object.Destroy(ul);
            }
            ul = expValue.AddComponent<UICountLabel>();
        }

        if (moneyValue != null
            && moneyValue.GetComponent<UILabel>() != null)
        {
            UICountLabel ul = moneyValue.GetComponent<UICountLabel>();
            if (ul != null)
            {
                UnityEngine.Object.Destroy(ul);
            }
            ul = moneyValue.AddComponent<UICountLabel>();
        }

        if (expBar != null
            && expBar.GetComponent<UISlider>() != null)
        {
            UICountSlider us = expBar.GetComponent<UICountSlider>();
            if (us != null)
            {
                UnityEngine.Object.Destroy(us);
            }
            us = expBar.AddComponent<UICountSlider>();
        }
    }

    /// <summary>
    /// 加入卡片
    /// </summary>
    private void AddRewardIcons()
    {
        // Creates RewardIconNum copies of cardButton under rewardGrid, pushed to z -1 and named
        // RewardIcon_0 and upward. This replaces the rewardCardBtns list with a new one.
        if (cardButton != null)
        {
            rewardCardBtns = new List<GameObject>();

            for (int i = 0; i < RewardIconNum; i++)
            {
                GameObject newObj = NGUITools.AddChild(rewardGrid, cardButton);
                Vector3 pos = newObj.transform.localPosition;
                pos.z = -1;
                newObj.transform.localPosition = pos;
                newObj.name = RewardIconName + i;
                rewardCardBtns.Add(newObj);
            }
        }
    }

    /// <summary>
    /// 顯示Reward卡片
    /// </summary>
    public void ShowBattleResultPage(Instance levelInstance)
    {
        // Only stores the instance. The level info, drops and reward ratios are all read through
        // it afterwards.
        _levelInstance = levelInstance;
    }

    //////////////////////////////////////////////////////////////////////
    //                          開啟關閉區塊                              //
    //////////////////////////////////////////////////////////////////////
    #region IsEnable Section

    /// <summary>
    /// 開啟所有畫面
    /// </summary>
    /// <param name="enable"></param>
    public void EnableAllScreen(bool enable)
    {
        // Shows or hides every section object that is assigned; unassigned ones are skipped.
        if (sCTitle != null)
        {
            NGUITools.SetActive(sCTitle, enable);
        }

        if (sCLevelTitle != null)
        {
            NGUITools.SetActive(sCLevelTitle, enable);
        }

        if (sCRewardInfo != null)
        {
            NGUITools.SetActive(sCRewardInfo, enable);
        }

        if (sCLvUpInfo != null)
        {
            NGUITools.SetActive(sCLvUpInfo, enable);
        }

        if (sCConfirmBtn != null)
        {
            NGUITools.SetActive(sCConfirmBtn, enable);
        }

        if (sCButtonsBtn != null)
        {
            NGUITools.SetActive(sCButtonsBtn, enable);
        }

        if (sCRewardGrid != null)
        {
            NGUITools.SetActive(sCRewardGrid, enable);
        }
    }

    /// <summary>
    /// 開啟Title畫面
    /// </summary>
    /// <param name="enable"></param>
    public void EnablesCTitle(bool enable)
    {
        if (sCTitle != null)
        {
            NGUITools.SetActive(sCTitle, enable);
            if (enable)
            {
                // Showing the title schedules a move to LevelInfoState after stateChangeDelay.
                StartCoroutine(DelayStateChange(LevelInfoState));
            }
        }
    }

    /// <summary>
    /// 開啟關卡資訊畫面
    /// </summary>
    /// <param name="enable"></param>
    public void EnablesCLevelTitle(bool enable)
    {
        if (sCLevelTitle != null)
        {
            NGUITools.SetActive(sCLevelTitle, enable);
            if (enable)
            {
                // Without a new group clear, the page moves on to RewardInfoState after the delay.
                // With one, LoadLevelGroupClear plays the clear effect first, or moves on itself
                // if the group has no clear reward.
                if (!BattleGroupNewClear)
                {
                    StartCoroutine(DelayStateChange(RewardInfoState));
                }
                else
                {
                    LoadLevelGroupClear();
                }                
            }
        }
    }

    /// <summary>
    /// 開啟獎勵資訊畫面
    /// </summary>
    /// <param name="enable"></param>
    public void EnablesCRewardInfo(bool enable)
    {
        if (sCRewardInfo != null)
        {
            // The panel and its background follow enable, while the money and experience widgets
            // take the opposite value, so they stay hidden until the Show...Animation methods
            // activate them one at a time.
            NGUITools.SetActive(sCRewardInfo, enable);
            NGUITools.SetActive(rewardBG, enable);
            NGUITools.SetActive(moneyLabel, !enable);
            NGUITools.SetActive(moneyValue, !enable);
            NGUITools.SetActive(expLabel, !enable);
            NGUITools.SetActive(expValue, !enable);
            NGUITools.SetActive(expBar, !enable);
            
            // Tapping the screen to speed things up becomes possible only once the reward info is
            // shown.
            if (enable)
            {
                //開啟加速畫面
                EnableScreenButton();
            }
 
        }
    }

    /// <summary>
    /// 開啟升級資訊畫面
    /// </summary>
    /// <param name="enable"></param>
    public void EnablesCLvUpInfo(bool enable)
    {
        if (sCLvUpInfo != null)
        {
            NGUITools.SetActive(sCLvUpInfo, enable);
            if (enable)
            {
            }
        }
    }

    /// <summary>
    /// 開啟確認按鈕畫面
    /// </summary>
    /// <param name="enable"></param>
    public void EnablesCConfirmBtn(bool enable)
    {
        if (sCConfirmBtn != null)
        {
            NGUITools.SetActive(sCConfirmBtn, enable);
            if (enable)
            {

            }
        }
    }

    /// <summary>
    /// 開啟所有按鈕畫面
    /// </summary>
    /// <param name="enable"></param>
    public void EnablesCButtonsBtn(bool enable)
    {
        if (sCButtonsBtn != null)
        {
            NGUITools.SetActive(sCButtonsBtn, enable);
            if (enable)
            {
            }
        }
    }

    /// <summary>
    /// 開啟整個獎勵卡片畫面
    /// </summary>
    /// <param name="enable"></param>
    public void EnablesCRewardGrid(bool enable)
    {
        if (sCRewardGrid != null)
        {
            NGUITools.SetActive(sCRewardGrid, enable);
            if (enable)
            {

            }
        }
    }

    #endregion

    /// <summary>
    /// 開始增獎勵的算
    /// </summary>
    public void StartRewardCounting()
    {
        //獲得總經驗值
        float expReward = InstanceLevelInfo.m_Exp * LevelInstance.m_expRatio;

        // Example: m_Exp 80 with m_expRatio 1.25 gives an expReward of 100, which CaculateExpList
        // splits into bar segments.
        CaculateExpList( expReward );

        // Counting restarts at the money step, with speed-up requests allowed.
        currentStep = 0;
        endProcessState = false;
        RewardCountingProcess();
    }

    /// <summary>
    /// 獎勵計算進行過程
    /// </summary>
    public void RewardCountingProcess()
    {
        // Step 0 counts money and step 1 counts experience along with the bar. Step 2, reached
        // when OnExpCountFinish advances again, matches no case, so from then on the bar callbacks
        // decide what happens next.
        switch (currentStep)
        {
            case 0:
                ShowRewardMoneyAnimation();
                break;
            case 1:
                ShowRewardExpAnimation();
                ShowExpBarAnimation();
                break;
        }
    }

    /// <summary>
    /// 確認過程是否完成
    /// </summary>
    public void EndCountingProcess()
    {
        // A speed-up is ignored while a finished step waits for its 0.7s hand-off.
        if (endProcessState)
        {
            return;
        }

        switch (currentStep)
        {
            case 0:
                StopRewardMoneyAnimation();
                break;
            case 1:
            case 2:
            // Steps 1 and above stop both the experience counter and the bar.
            default:
                StopRewardExpAnimation();
                StopExpBarAnimation();
                break;
        }
    }

    /// <summary>
    /// 繼續獎勵進行的過程
    /// </summary>
    private void CountinuRewardProcess()
    {
        // Called through Invoke 0.7s after a counter finishes.
        currentStep++;
        RewardCountingProcess();
    }

    #region Layout Initialize

    /// <summary>
    /// 顯示關卡名稱
    /// </summary>
    public void ShowLevelName()
    {
        LevelInfo li = InstanceLevelInfo;
        // The name is shown as the group name and the level name joined by "~".
        LevelGroupInfo lg = CommonData.Instance.LevelGroupTable.Data[li.LevelGroupID];

        if (li != null
            && levelTitle != null 
            && levelTitle.GetComponent<UILabel>() != null)
        {
            levelTitle.GetComponent<UILabel>().text = lg.Name + "~" + li.Name;
        }
    }

    /// <summary>
    /// 表現獎勵的金錢動畫
    /// </summary>
    public void ShowRewardMoneyAnimation()
    {
        NGUITools.SetActive(moneyLabel, true);
        NGUITools.SetActive(moneyValue, true);

        if (LevelInstance != null
            && InstanceLevelInfo != null
            && moneyValue != null
            && moneyValue.GetComponent<UICountLabel>() != null)
        {
            // Example: m_Money 100 with m_coinRatio 1.5 plus a BattleDropMoney of 20 counts from 0
            // to 170. A missing BattleDropMoney entry counts as 0.
            float dropMoney = CrossSceneDataModel.Instance.intTable.ContainsKey("BattleDropMoney")?CrossSceneDataModel.Instance.intTable["BattleDropMoney"]:0;
            float totalMoney = (InstanceLevelInfo.m_Money * LevelInstance.m_coinRatio) + dropMoney;
            moneyValue.GetComponent<UICountLabel>().StartCountLabel(0, totalMoney, countAnimationTime, OnMoneyCountFinish);
            // The counting sound runs for the same countAnimationTime as the label.
            PlayExpBarSound(countAnimationTime);
        }
    }

    /// <summary>
    /// 停止獎勵金錢動畫
    /// </summary>
    public void StopRewardMoneyAnimation()
    {
        // Stopping the sound also stops every coroutine on this page, including a pending
        // DelayStateChange.
        StopExpBarSound();

        if (moneyValue != null
            && moneyValue.GetComponent<UICountLabel>() != null)
        {
            moneyValue.GetComponent<UICountLabel>().StopCountLabel(OnMoneyCountFinish);
        }
    }

    /// <summary>
    /// 表現獎勵的經驗動畫
    /// </summary>
    public void ShowRewardExpAnimation()
    {
        NGUITools.SetActive(expLabel, true);
        NGUITools.SetActive(expValue, true);

        if (LevelInstance != null
            && InstanceLevelInfo != null
            && expValue != null
            && expValue.GetComponent<UICountLabel>() != null)
        {
            //已達最高等級則不予顯示
            if (startLV >= playerMaxLv)
            {
                // At max level the experience text is forced to "0", and the finish handler runs
                // at once so that the step chain still moves forward.
                expValue.GetComponent<UILabel>().text = "0";
                OnExpCountFinish(expValue.GetComponent<UICountLabel>());
                return;
            }
            
            // Same product as expReward in StartRewardCounting, so the label ends at the total
            // experience gained.
            float totalExp = InstanceLevelInfo.m_Exp * LevelInstance.m_expRatio;
            
            expValue.GetComponent<UICountLabel>().StartCountLabel(0, totalExp, countAnimationTime, OnExpCountFinish);
        }
    }

    /// <summary>
    /// 停止獎勵經驗動畫
    /// </summary>
    public void StopRewardExpAnimation()
    {
        //已達最高等級則不予顯示
        if (startLV >= playerMaxLv)
        {
            // At max level the experience label was never animated, so there is nothing to stop.
            return;
        }

        StopExpBarSound();

        if (expValue != null
            && expValue.GetComponent<UICountLabel>() != null)
        {
            expValue.GetComponent<UICountLabel>().StopCountLabel(OnExpCountFinish);
        }
    }

    /// <summary>
    /// 表現獎勵的經驗值條動畫
    /// </summary>
    public void ShowExpBarAnimation()
    {
        NGUITools.SetActive(expBar, true);

        if (LevelInstance != null
            && InstanceLevelInfo != null
            && expBar != null
            && expBar.GetComponent<UICountSlider>() != null)
        {
            //已達最高等級則不予顯示
            if (startLV >= playerMaxLv)
            {
                // At max level the bar is emptied, and its finish handler moves straight to the
                // reward icons.
                expBar.GetComponent<UISlider>().sliderValue = 0.0f;
                OnExpBarCountFinish(expBar.GetComponent<UICountSlider>());
                return;
            }

            // Worked case from CaculateExpList: startExp 130 at level 4, expLV [200, 30], reward
            // 100. The first segment runs from 130 to 200 out of data[4].m_RequiredExp 200, over
            // Clamp01(70/100)*2 = 1.4s.
            float totalExp = InstanceLevelInfo.m_Exp * LevelInstance.m_expRatio;

            float totalTime = 0.0f;
            // A zero reward gives a zero-length segment.
            if (totalExp != 0.0f)
            {
                totalTime = Mathf.Clamp01((expLV[0] - startExp) / totalExp) * countAnimationTime; 
            }
            float maxNumber = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData[startLV].m_RequiredExp;
            float endNumber = expLV[0];
            // The segment's target is removed here, so expLV.Count afterwards tells
            // OnExpBarCountFinish whether more segments follow.
            expLV.RemoveAt(0);

            PlayExpBarSound(totalTime);
            expBar.GetComponent<UICountSlider>().StartCountSlider(startExp, endNumber, maxNumber, totalTime, OnExpBarCountFinish);
        }
    }

    /// <summary>
    /// 停止獎勵經驗值條動畫
    /// </summary>
    public void StopExpBarAnimation()
    {
        //已達最高等級則不予顯示
        if (startLV >= playerMaxLv)
        {
            return;
        }

        StopExpBarSound();

        if (expBar != null
            && expBar.GetComponent<UICountSlider>() != null)
        {
            expBar.GetComponent<UICountSlider>().StopCountSlider(OnExpBarCountFinish);
        }
    }

    /// <summary>
    /// 繼續演出經驗值條
    /// </summary>
    private void ContinueExpBarAnimation()
    {
        // Resumes after the level-up message. Later segments start from an empty bar at 0, and
        // their maximum is read again from startLV, which OnExpBarCountFinish has already raised.
        endProcessState = false;
        if (expLV.Count <= 0)
        {
            return;
        }
        float totalExp = InstanceLevelInfo.m_Exp * LevelInstance.m_expRatio;
        // In the worked case the remaining segment 30 takes Clamp01(30/100)*2 = 0.6s, so together
        // with the first segment's 1.4s the bar finishes in the counter's 2.0s.
        float totalTime = Mathf.Clamp01((expLV[0]) / totalExp) * countAnimationTime;
        float maxNumber = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData[startLV].m_RequiredExp;
        float endNumber = expLV[0];
        expLV.RemoveAt(0);

        PlayExpBarSound(totalTime);
        expBar.GetComponent<UICountSlider>().StartCountSlider(0, endNumber, maxNumber, totalTime, OnExpBarCountFinish);
    }
    
    /// <summary>
    /// 當獎勵金錢動畫完成回傳
    /// </summary>
    /// <param name="countLabel"></param>
    private void OnMoneyCountFinish(UICountLabel countLabel)
    {
        // The final value is written as the whole-number part of MaxNum, so 170.9 shows as 170.
        moneyValue.GetComponent<UILabel>().text = ((int)moneyValue.GetComponent<UICountLabel>().MaxNum).ToString();
        endProcessState = true;
        PlayCashSound();
        // After 0.7s, endProcessState is cleared and the next counting step starts. Both calls are
        // timed the same, so speed-up stays blocked during the gap.
        Invoke("EnableRewardNextStep", 0.7f);
        Invoke("CountinuRewardProcess", 0.7f);
    }

    /// <summary>
    /// 當獎勵經驗動畫完成回傳
    /// </summary>
    /// <param name="countLabel"></param>
    private void OnExpCountFinish(UICountLabel countLabel)
    {
        //已達最高等級則不予顯示
        if (startLV < playerMaxLv)
        {
            // At max level the "0" set by ShowRewardExpAnimation is left as it is.
            expValue.GetComponent<UILabel>().text = ((int)expValue.GetComponent<UICountLabel>().MaxNum).ToString();
        }
        endProcessState = true;
        Invoke("EnableRewardNextStep", 0.7f);
        Invoke("CountinuRewardProcess", 0.7f);
    }

    /// <summary>
    /// 當獎勵經驗值條動畫完成回傳
    /// </summary>
    /// <param name="countSlider"></param>
    private void OnExpBarCountFinish(UICountSlider countSlider)
    {
        if (LevelInstance != null
            && InstanceLevelInfo != null
            && expBar != null
            && expBar.GetComponent<UICountSlider>() != null)
        {
            //已達最高等級則不予顯示
            if (startLV >= playerMaxLv)
            {
                // At max level the bar plays no segments, and the current state goes straight to
                // the reward icons.
                CurrentState.ShowRewardIcon();
                return;
            }


            // A segment that ends at its maximum means the bar filled, so the level rises and the
            // current state shows the level-up info. In the worked case 200 equals 200, so level 4
            // becomes 5.
            if (countSlider.EndNum == countSlider.MaxNum && startLV < playerMaxLv)
            {
                startLV += 1;
                CurrentState.ShowLVUpInfo();
            }

            // If segments remain, the counters are paused and endProcessState blocks speed-up. The
            // level-up flow resumes the bar through OnLVUpInfoFinish and ContinueExpBarAnimation.
            if (expLV.Count > 0)
            {
                endProcessState = true;
                PauseRewardValueAnimation(true);
            }
            else
            {
                PlayCashSound();
                CurrentState.ShowRewardIcon();
            }

            // Runs on every path that gets this far, so the slider displays its final value.
            expBar.GetComponent<UICountSlider>().DisplayEndingValue();
        }
    }

    /// <summary>
    /// 當獎勵經驗值條動畫完成回傳
    /// </summary>
    /// <param name="countSlider"></param>
    private void OnExpBarStopFinish(UICountSlider countSlider)
    {
        if (expBar != null
            && expBar.GetComponent<UISlider>() != null)
        {
            // The bar is set to the player's real experience ratio, for example 30 / 150 = 0.2.
            float expValue = CurrentExp;
            float reqValue = CurrentRequireExp;
            expBar.GetComponent<UISlider>().sliderValue = expValue / reqValue;
        }

    }

    /// <summary>
    /// 計算經驗每隔等級需要數量
    /// </summary>
    /// <param name="expReward"></param>
    private void CaculateExpList(float expReward)
    {
        // Works backwards from the player's current experience and level to find where the bar
        // starts. Example: level 5 with 30 experience and a reward of 100, where
        // data[4].m_RequiredExp is 200. The first pass records 30, finds 30 - 100 < 0, moves to
        // level 4 at 200 and leaves 70 to place. The second pass records 200, finds 200 - 70 = 130
        // >= 0 and ends with 70 - 200 < 0. The result is startExp 130, startLV 4 and expLV [200,
        // 30].
        float localStartExp = CurrentExp;
        int localStartLV = CurrentLV;

        // If the player left the battle at max level, the current values are used as they are and
        // no segments are built. ShowExpBarAnimation then takes its max-level branch.
        if (CrossSceneDataModel.Instance.intTable["bfLeaveBattleLV"] == playerMaxLv)
        {
            startExp = localStartExp;
            startLV = localStartLV;
            return;
        }
        expLV = new List<float>();

        do
        {
            // A level above playerMaxLv ends the walk at once, at playerMaxLv with 0 experience.
            if (localStartLV > playerMaxLv)
            {
                localStartExp = 0;
                localStartLV = playerMaxLv;
                break;
            }

            // Each pass puts its level's end value at the front, so expLV ends up ordered from the
            // lowest level to the current one.
            expLV.Insert(0, localStartExp);
            // Stops at level 1, or when the table has no entry for the level below. The bar then
            // starts from the experience recorded last.
            if (localStartLV - 1 > 0
                && localStartLV - 1 < CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData.Count
                && CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData[localStartLV - 1] != null)
            {
                int maxExp = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData[localStartLV - 1].m_RequiredExp;
                float tempExpReward = expReward;
                // The reward left to place shrinks by the experience held at this level, whichever
                // branch follows.
                expReward = expReward - localStartExp;
                if (localStartExp - tempExpReward >= 0)
                {
                    localStartExp = localStartExp - tempExpReward;
                }
                else
                {
                    // When the reward is larger than what this level holds, the walk drops a level
                    // and starts that level full, at its required experience.
                    localStartLV--;
                    localStartExp = maxExp;
                }
            }
            else
            {
                break;
            }

        } while (expReward > 0);

        startExp = localStartExp;
        startLV = localStartLV;
    }

    /// <summary>
    /// 啟動進行下個獎勵計算
    /// </summary>
    private void EnableRewardNextStep()
    {
        endProcessState = false;
    }

    /// <summary>
    /// 顯示卡片地圖
    /// </summary>
    public void DisplayRewardIcons()
    {
        // Shows the first page. Next and previous buttons appear only when there are more than
        // iconPrePage cards. With no cards at all, the page goes straight to the confirm state.
        touchScrollPanel.Page = 0;
        List<Game.Card> tempCard = new List<Game.Card>();
        tempCard.AddRange(DropCards);

        EnablesCButtonsBtn(tempCard.Count > iconPrePage);

        if (tempCard.Count <= 0)
        {
            CurrentState = ConfirmBtnState;
        }

    }

    /// <summary>
    /// 延續狀態訊息
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    private IEnumerator DelayStateChange(BattleResultState state)
    {
        // Runs as a coroutine, so StopAllCoroutines in StopExpBarSound cancels a switch that is
        // still waiting.
        yield return new WaitForSeconds(stateChangeDelay);
        CurrentState = state;
    }

    /// <summary>
    /// 計算升級資訊字串
    /// </summary>
    public void DisplayLVUpInfo()
    {
        // Compares the new level's data with the level below it, kept at least 0. For startLV 5,
        // entries [5] and [4] are compared, and only stats that increased are listed.
        int curLV = startLV;
        int prevLV = (curLV - 1) > 0 ? (curLV - 1) : 0;

        StringBuilder lvUpInfoText = new StringBuilder();

        PlayerLevelData curLevelData = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData[curLV];
        PlayerLevelData prevLevelData = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData[prevLV];

        if (curLevelData != null
            && prevLevelData != null)
        {
            if (curLevelData.m_MaxLeadingCapacity > prevLevelData.m_MaxLeadingCapacity)
            {
                string str = lvUpInfoStr[0];
                str = str.Replace("<$t>", curLevelData.m_MaxLeadingCapacity.ToString());
                lvUpInfoText.Append(str);
                lvUpInfoText.Append(lvUpInfoSpliteStr);
            }

            if (curLevelData.m_StaminaMax > prevLevelData.m_StaminaMax)
            {
                string str = lvUpInfoStr[1];
                str = str.Replace("<$t>", curLevelData.m_StaminaMax.ToString());
                lvUpInfoText.Append(str);
                lvUpInfoText.Append(lvUpInfoSpliteStr);
            }

            if (curLevelData.m_FriendNum > prevLevelData.m_FriendNum)
            {
                string str = lvUpInfoStr[2];
                str = str.Replace("<$t>", curLevelData.m_FriendNum.ToString());
                lvUpInfoText.Append(str);
                lvUpInfoText.Append(lvUpInfoSpliteStr);
            }

            // Remove(splitePos, 1) deletes one character starting at the last separator, so the
            // text does not end with a separator. With no increases nothing is removed.
            int splitePos = lvUpInfoText.ToString().LastIndexOf(lvUpInfoSpliteStr);
            if (splitePos != -1)
            {
                lvUpInfoText.Remove(splitePos, 1);
            }
        }

        if (lvUpInfos[0] != null
            && lvUpInfos[0].GetComponent<UILabel>() != null)
        {
            lvUpInfos[0].GetComponent<UILabel>().text = lvUpInfoText.ToString();
        }

        if (lvUpInfos[1] != null 
            && lvUpInfos[1].GetComponent<UILabel>() != null)
        {
            // The second label shows the new level's stamina bonus through a format text.
            lvUpInfos[1].GetComponent<UILabel>().text = 
                string.Format(
                MainUIGeneral.FormatString(5000057), 
                curLevelData.m_StaminaBonus);
        }
    }

    /// <summary>
    /// Builds the same stat list as DisplayLVUpInfo for the level-up message box, but with one line
    /// per entry, a stamina bonus line added at the end, and table access through Get.
    /// </summary>
    private string GenerateLVUpString()
    {
        int curLV = startLV;
        int prevLV = (curLV - 1) > 0 ? (curLV - 1) : 0;

        StringBuilder lvUpInfos = new StringBuilder();

        PlayerLevelData curLevelData = CommonData.Instance.PlayerLevelDataTable.Get(curLV);
        PlayerLevelData prevLevelData = CommonData.Instance.PlayerLevelDataTable.Get(prevLV);

        if (curLevelData != null
            && prevLevelData != null)
        {
            if (curLevelData.m_MaxLeadingCapacity > prevLevelData.m_MaxLeadingCapacity)
            {
                string str = lvUpInfoStr[0];
                str = str.Replace("<$t>", curLevelData.m_MaxLeadingCapacity.ToString());
                lvUpInfos.Append(str);
                lvUpInfos.Append("\n");
            }

            if (curLevelData.m_StaminaMax > prevLevelData.m_StaminaMax)
            {
                string str = lvUpInfoStr[1];
                str = str.Replace("<$t>", curLevelData.m_StaminaMax.ToString());
                lvUpInfos.Append(str);
                lvUpInfos.Append("\n");
            }

            if (curLevelData.m_FriendNum > prevLevelData.m_FriendNum)
            {
                string str = lvUpInfoStr[2];
                str = str.Replace("<$t>", curLevelData.m_FriendNum.ToString());
                lvUpInfos.Append(str);
                lvUpInfos.Append("\n");
            }
        }

       // The bonus line is appended whether or not the two level entries were found.
       lvUpInfos.Append(
                string.Format(
                MainUIGeneral.FormatString(5000057), 
                curLevelData.m_StaminaBonus));

       return lvUpInfos.ToString();
    }

    #endregion

    #region Sound Control

    /// <summary>
    /// 播放Exp聲音至CountAnimationTime時間
    /// </summary>
    private void PlayExpBarSound()
    {
        // Loops the experience sound and stops it after countAnimationTime.
        GameAudioManager.PlaySound(ExpSoundName, true);
        StartCoroutine(StopExpBarSound(countAnimationTime));
    }

    /// <summary>
    /// 播放Exp聲音
    /// </summary>
    private void PlayExpBarSound(float duration)
    {
        // The looping sound is ended by a coroutine after duration. That coroutine's stop call in
        // turn stops every coroutine on this page.
        GameAudioManager.PlaySound(ExpSoundName, true);
        StartCoroutine(StopExpBarSound(duration));
    }

    /// <summary>
    /// 播放獲得聲音
    /// </summary>
    private void PlayCashSound()
    {
        GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash");
    }

    /// <summary>
    /// 停止Exp聲音
    /// </summary>
    public void StopExpBarSound()
    {
        // Stops every coroutine on this MonoBehaviour, not just the sound timer, and then stops
        // sound through GameAudioManager.
        StopAllCoroutines();
        GameAudioManager.StopSound();
    }

    /// <summary>
    /// 停止聲音附帶程式
    /// </summary>
    /// <param name="waitSec"></param>
    /// <returns></returns>
    private IEnumerator StopExpBarSound(float waitSec)
    {
        yield return new WaitForSeconds(waitSec);
        StopExpBarSound();
    }

    #endregion

    #region Current State Function

    /// <summary>
    /// 開始表現獎勵卡片清單
    /// </summary>
    public void StartPlayRewardCardList()
    {
        // During the reveal, card buttons, dragging and paging buttons are disabled, and page
        // changes are sent to OnDisplayRewardPageChange instead of OnTSPPageChanged.
        // DisplayCardsEnd undoes all of this.
        EnableRewardCardsState(false);

        touchScrollPanel.IsEnableDrag = false;
        touchScrollPanel.ScrollPageChanged = OnDisplayRewardPageChange;
        nextBtn.GetComponent<UIImageButton>().isEnabled = false;
        prevBtn.GetComponent<UIImageButton>().isEnabled = false;

        cardDisplayList = new List<GameObject>();
        cardDisplayList.AddRange(rewardCardBtns);
        // Keeps the first half of rewardCardBtns as the slots to reveal. For example, with 18
        // entries, indices 0 to 8 remain.
        cardDisplayList.RemoveRange(rewardCardBtns.Count/2, rewardCardBtns.Count/2);
        displayIndex = -1;
        pageIndex = 0;

        PlayNextRewardCard();
    }

    /// <summary>
    /// 表演下一張獎勵卡片效果
    /// </summary>
    private void PlayNextRewardCard()
    {
        // Either animates the next slot, turns to the next page, or ends the reveal. Each card's
        // finish callback comes back here, which keeps the reveal going one card at a time.
        displayIndex++;

        if (displayIndex >= cardDisplayList.Count)
        {
            // Example: with 12 cards, reaching slot 9 on page 0 gives 0 * 9 + 9 = 9 < 12, so the
            // panel turns the page. After the page change, PageChangeFinish resets displayIndex
            // and the reveal continues.
            if (pageIndex * iconPrePage + displayIndex < DropCards.Count)
            {
                pageIndex++;
                touchScrollPanel.NextPage();
            }
            else
            {
                DisplayCardsEnd();
            }
        }
        else
        {
            // The first inactive slot, or a slot without a CardButton, marks the end of the cards.
            if (!cardDisplayList[displayIndex].activeSelf ||
                cardDisplayList[displayIndex].GetComponentInChildren<CardButton>() == null)
            {
                DisplayCardsEnd();
            }
            else
            {
                cardDisplayList[displayIndex].GetComponentInChildren<CardButton>()
                                         .StartRewardButtonAnimation(RewardCardPlayFinish);
            }            
        }
    }

    /// <summary>
    /// 當卡片表演效果完成呼叫
    /// </summary>
    /// <param name="cb"></param>
    private void RewardCardPlayFinish(CardButton cb)
    {
        Game.Card card = null;
        // A card gained for the first time is removed from the dictionary and shown large. The
        // reveal continues when that display's screen is clicked.
        if (FirstTimeGainCards.TryGetValue(cb.ButtonCard.ID, out card))
        {
            FirstTimeGainCards.Remove(cb.ButtonCard.ID);
            ShowCardTextureDisplay(cb.ButtonCard);
        }
        else
        {
            PlayNextRewardCard();
        }
    }

    /// <summary>
    /// 加速當前獎勵卡片的表演
    /// </summary>
    public void SpeedUpSingleRewardCard()
    {
        // Nothing is sped up once the reveal has moved past the last slot, or if the card is
        // already sped up.
        if (displayIndex >= cardDisplayList.Count)
        {
            return;
        }

        CardButton cb = cardDisplayList[displayIndex].GetComponentInChildren<CardButton>();
        if (cb.IsSpeedUp)
        {
            return;
        }

        cb.SpeedUpRewardAnimation();
    }

    
    private void PageChangeFinish()
    {
        // Called 0.55s after a page change, restarting the reveal at the new page's first slot.
        displayIndex = -1;
        PlayNextRewardCard();
    }

    private void OnDisplayRewardPageChange(TouchScrollPanel src)
    {
        // Index of the last page. For 12 cards it is 12 / 9 + 0 = 1, and for 18 cards 2 - 1 = 1.
        // With no cards it is -1, which hides the next button.
        int maxIndex = DropCards.Count / iconPrePage + (DropCards.Count % iconPrePage == 0 ? -1 : 0);

        if (touchScrollPanel.Page == 0)
        {
            prevBtn.SetActive(false);
        }
        else
        {
            prevBtn.SetActive(true);
        }

        if (touchScrollPanel.Page >= maxIndex)
        {
            nextBtn.SetActive(false);
        }
        else
        {
            nextBtn.SetActive(true);
        }

        // During the reveal, every page change also schedules PageChangeFinish to continue the
        // animation.
        Invoke("PageChangeFinish", 0.55f);
    }

    #endregion

    #region NextBtn PrevBtn State Function

    private void EnableRewardCardsState(bool enable)
    {
        // Only slots that contain a CardButton are switched.
        for (int i = 0; i < rewardCardBtns.Count; i++)
        {
            if (rewardCardBtns[i].GetComponentInChildren<CardButton>() != null)
            {
                rewardCardBtns[i].GetComponentInChildren<CardButton>().isEnabled = enable;
            }
        }
    }

    #endregion

    #region ConfirmBtn State Function

    /// <summary>
    /// 獎勵顯示結束
    /// </summary>
    private void DisplayCardsEnd()
    {
        // Restores normal interaction, removes the screen speed-up button for good, redraws the
        // cards in their normal look, and enters the confirm state.
        EnableRewardCardsState(true);
        touchScrollPanel.IsEnableDrag = true;
        touchScrollPanel.ScrollPageChanged = OnTSPPageChanged;
        nextBtn.GetComponent<UIImageButton>().isEnabled = true;
        prevBtn.GetComponent<UIImageButton>().isEnabled = true;

        //關閉加速畫面的按鈕
        DisableScreenButton();

        // Must run before the state change. OnTSPMakeItems also checks for ConfirmBtnState when it
        // chooses which look to use for a card.
        UpdateCurrentCardState();
        CurrentState = ConfirmBtnState;
    }

    /// <summary>
    /// 當卡片表演結束，更新當前的顯示畫面
    /// </summary>
    private void UpdateCurrentCardState()
    {
        // Only active slots with a CardButton are redrawn, shown as normal cards sorted by rank.
        foreach (GameObject go in rewardCardBtns)
        {
            if (go.activeSelf)
            {
                CardButton cb = go.GetComponentInChildren<CardButton>();

                if (cb != null)
                {
                    cb.ShowCardButton(cb.ButtonCard, CardEnable.Normal, false, SortType.Rank);
                }
            }
        }
    }

    #endregion

    #region TextureButton Function

    private void ShowCardTextureDisplay(Game.Card card)
    {
        CardTextureDisplay.Properties prop = new CardTextureDisplay.Properties();
        prop.card = new Game.Card[] { card };
        // Clicking the large display continues the reveal with the next card.
        prop.OnScreenClick = (page) => { PlayNextRewardCard(); };

        textureDisplay = CardTextureDisplay.Show(gameObject.transform.parent.gameObject,
                     new Vector3(0.0f, 0.0f, -3.0f),
                     prop);
    }

    private void ShowCardTextureDisplay(Game.Card[] cards)
    {
        CardTextureDisplay.Properties prop = new CardTextureDisplay.Properties();
        prop.card = cards;
        // With several cards, a screen click ends the reveal through DisplayCardsEnd.
        prop.OnScreenClick = OnTextureDisplayAllFinish;

        CardTextureDisplay.Show(gameObject.transform.parent.gameObject,
                     new Vector3(0.0f, 0.0f, -3.0f),
                     prop);
    }
    #endregion

    #region LVUp State Function
    /// <summary>
    /// 開始載入升級畫面的SFX
    /// </summary>
    public void StartLVUpSFXLoading()
    {
        // The money and experience counters stay paused while the level-up effect loads and plays.
        PauseRewardValueAnimation(true);
        assetModel = new ABAssetModel();
        // The effect is loaded asynchronously, and DisplayLVUpSFX receives it. assetModel is kept
        // until that callback clears it.
        assetModel.GetAsset(lvUpSFX, DisplayLVUpSFX);
    }

    /// <summary>
    /// 顯示升等的SFX效果
    /// </summary>
    /// <param name="asset"></param>
    private void DisplayLVUpSFX(UnityEngine.Object asset)
    {
        assetModel = null;
        GameObject lvUpSFXPb = asset as GameObject;
        // The effect is added as a child, moved to the bottom panel position, and pushed 5 units
        // forward in z. Its full-screen 1136 by 768 collider catches taps.
        GameObject newitem = NGUITools.AddChild(gameObject, lvUpSFXPb);
        newitem.transform.position = Main.Instance.GetBottomPanelPostion();
        Vector3 tempPos = newitem.transform.localPosition;
        tempPos.z -= 5.0f;
        newitem.transform.localPosition = tempPos;
        BoxCollider cb = NGUITools.AddWidgetCollider(newitem);
        cb.center = new Vector3(0, 0, -1);
        cb.size = new Vector3(1136, 768, 0);
        _lvUpSFX = newitem;
        // Sounds play at 0.2s and 0.3s, the effect becomes clickable at 1.0s, and it closes itself
        // at 2.0s.
        Invoke("PlayLVUpSound", lvUpSoundDelay);
        Invoke("PlayLVUpLabelSound", lvUpLabelSoundDelay);
        Invoke("AddLVUpUIButtonMessage", lvUpEnableClickTime);
        Invoke("OnLvUpSFXFinish", lvUpStayTime);
    }

    /// <summary>
    /// 設定升等SFX的訊息
    /// </summary>
    private void AddLVUpUIButtonMessage()
    {
        if (_lvUpSFX != null)
        {
            MainUIGeneral.AddUIButtonMessage(_lvUpSFX, gameObject, "OnLVUpSFXClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(_lvUpSFX, catagory, lvUpBtnName);
            MainUIGeneral.AddDoubleClickPreventer(_lvUpSFX);
        }
    }

    /// <summary>
    /// 播放升等聲音
    /// </summary>
    private void PlayLVUpSound()
    {
        GameAudioManager.PlaySound(lvUpSound);
    }

    /// <summary>
    /// 播放升等的quest 呼喝聲音
    /// </summary>
    private void PlayLVUpLabelSound()
    {
        GameAudioManager.PlayMultiSound(lvUpLabelSound);
    }

    /// <summary>
    /// 暫停經驗值動畫
    /// </summary>
    /// <param name="pause"></param>
    private void PauseRewardValueAnimation(bool pause)
    {
        // Pauses the money and experience labels only; the bar slider is not paused here.
        moneyValue.GetComponent<UICountLabel>().PauseCounter = pause;
        expValue.GetComponent<UICountLabel>().PauseCounter = pause;
    }

    /// <summary>
    /// 結束LVUp的SFX效果
    /// </summary>
    private void OnLvUpSFXFinish()
    {
        if (_lvUpSFX != null)
        {
            // Reached either from the 2.0s timer or from a click. In both cases the effect is
            // removed and the level-up message follows.
            UnityEngine.Object.Destroy(_lvUpSFX);
            _lvUpSFX = null;
        }
        ShowLVUpInfoMessageBox();
    }

    /// <summary>
    /// 顯示升等訊息框
    /// </summary>
    private void ShowLVUpInfoMessageBox()
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = string.Empty;
        // The message text comes from GenerateLVUpString, so it reflects startLV after
        // OnExpBarCountFinish raised it.
        info.infomation = GenerateLVUpString();
        info.infoPivot = UIWidget.Pivot.Center;

        _msgBox = UIMessageBox.Show(info, gameObject.transform.parent.gameObject.GetComponent<UIPanel>());
        // The box becomes clickable after 1.0s and closes itself after 2.0s.
        Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
        Invoke("OnLVUpInfoFinish", lvUpStayTime);   
    }

    /// <summary>
    /// 結束LvUp訊息機制
    /// </summary>
    public void EndLvUpInfo()
    {
        // Removes the effect and message box right away, with no leave animation and no resuming
        // of the bar.
        if (_lvUpSFX != null)
        {
            UnityEngine.Object.Destroy(_lvUpSFX);
            _lvUpSFX = null;
        }

        if (_msgBox != null)
        {
            UnityEngine.Object.Destroy(_msgBox.gameObject);
            _msgBox = null;
        }
    }

    /// <summary>
    /// 加入LvUP訊息框訊息
    /// </summary>
    private void AddLvUpMsgBoxBtnMsg()
    {
        // A collider is added so the whole box can receive the click.
        NGUITools.AddWidgetCollider(_msgBox.gameObject);
        MainUIGeneral.AddUIButtonMessage(_msgBox.gameObject, gameObject, "OnLvUpMsgClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(_msgBox.gameObject, catagory, lvUpMsgBoxName);
        MainUIGeneral.AddDoubleClickPreventer(_msgBox.gameObject);
    }

    /// <summary>
    /// 結束秀出升等訊息
    /// </summary>
    private void OnLVUpInfoFinish()
    {
        if (_msgBox != null)
        {
            // The collider is disabled so that no click lands while the box plays its leave
            // animation. The counters are then unpaused and the next bar segment starts.
            _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            _msgBox.LeaveFunction(null);
            _msgBox = null;
        }

        PauseRewardValueAnimation(false);
        ContinueExpBarAnimation();
    }
    #endregion

    #region LevelGroup Clear

    /// <summary>
    ///顯示演出關卡通過 
    /// </summary>
    private void LoadLevelGroupClear()
    {
        // Checks whether the cleared level's group has any clear reward.
        LevelInfo li = CommonData.Instance.LevelTable.Data[LevelInstance.m_InfoID];
        LevelGroupInfo lg = CommonData.Instance.LevelGroupTable.Data[li.LevelGroupID];
        
        if (lg.anyClearReward)
        {
            // Kept in a field so ShowLevelGroupClearInfo can build its text after the asynchronous
            // load.
            clearRewards = lg.m_ClearRewards;
            assetModel = new ABAssetModel();
            assetModel.GetAsset("UILocal/SFX/ui_goldcoin_01", DisplayLevelGroupClearSFX);
        }
        else
        {
            StartCoroutine(DelayStateChange(RewardInfoState));
        }       

    }

    /// <summary>
    /// Clear rewards of the current level group, set by LoadLevelGroupClear and read by
    /// ShowLevelGroupClearInfo.
    /// </summary>
    Game.ClearReward[] clearRewards;
    private void DisplayLevelGroupClearSFX(System.Object asset)
    {
        assetModel = null;
        GameObject lvUpSFXPb = asset as GameObject;
        GameObject newitem = NGUITools.AddChild(gameObject, lvUpSFXPb);
        Vector3 tempPos = newitem.transform.localPosition;
        // Pushed 10 units forward in z, with a full-screen collider, then clickable after 1.0s and
        // closing itself after 2.0s.
        tempPos.z -= 10.0f;
        newitem.transform.localPosition = tempPos;
        BoxCollider cb = NGUITools.AddWidgetCollider(newitem);
        cb.center = new Vector3(0, 0, -1);
        cb.size = new Vector3(1136, 768, 0);
        _levelGroupClearSFX = newitem;
        GameAudioManager.PlaySound(lvUpSound);
        Invoke("SetupLevelGroupSFXBtn", lvUpEnableClickTime);
        Invoke("LevelClearFinish", lvUpStayTime);
    }

    private void ShowLevelGroupClearInfo()
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = string.Empty;
        info.infomation = GenerateLevelGroupClearInfo(clearRewards);
        info.infoPivot = UIWidget.Pivot.Center;

        //== 加入訊息框 ==
        System.Action[] BoxAction = null;
     
        // The box is shown with no button actions. A full-screen collider is added so a tap
        // anywhere can close it once SetupLevelGroupMsgBtn runs.
        _msgBox = UIMessageBox.Show(info, gameObject.transform.parent.gameObject.GetComponent<UIPanel>(), BoxAction);
        BoxCollider cb = NGUITools.AddWidgetCollider(_msgBox.gameObject);
        cb.center = new Vector3(0, 0, -1);
        cb.size = new Vector3(1136, 768, 0);
        Invoke("SetupLevelGroupMsgBtn", lvUpEnableClickTime);
        Invoke("LevelClearMsgFinish", lvUpStayTime);
    }

    /// <summary>
    /// 結束 LevelGroup SFX
    /// </summary>
    public void EndLevelGroupClear()
    {
        // Removes the clear effect and message box right away, with no leave animation.
        if (_levelGroupClearSFX != null)
        {
            UnityEngine.Object.Destroy(_levelGroupClearSFX);
            _levelGroupClearSFX = null;
        }

        if (_msgBox != null)
        {
            UnityEngine.Object.Destroy(_msgBox.gameObject);
            _msgBox = null;
        }
    }

    private void SetupLevelGroupSFXBtn()
    {
        MainUIGeneral.AddUIButtonMessage(_levelGroupClearSFX, gameObject, "OnLevelClearSFXClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(_levelGroupClearSFX, catagory, "LevelClearSFX");
        MainUIGeneral.AddDoubleClickPreventer(_levelGroupClearSFX);
    }

    private void SetupLevelGroupMsgBtn()
    {
        MainUIGeneral.AddUIButtonMessage(_msgBox.gameObject, gameObject, "OnLevelClearMsgBoxClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(_msgBox.gameObject, catagory, "LevelClearMsg");
        MainUIGeneral.AddDoubleClickPreventer(_msgBox.gameObject);
    }

    private void LevelClearFinish()
    {
        // Clears every pending Invoke on this page, so that the click path and the timer cannot
        // both finish the effect.
        CancelInvoke();

        if (_levelGroupClearSFX != null)
        {
            UnityEngine.Object.Destroy(_levelGroupClearSFX);
            _levelGroupClearSFX = null;
        }

        ShowLevelGroupClearInfo();
    }

    private void LevelClearMsgFinish()
    {
        // The clear message finishes only once, whichever of click or timer comes first. The
        // current state then moves on to its next display.
        CancelInvoke();

        if (_msgBox != null)
        {
            _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            _msgBox.LeaveFunction(null);
            _msgBox = null;
        }

        CurrentState.DisplayNext();
    }

    private string GenerateLevelGroupClearInfo(ClearReward[] rewards)
    {
        List<string> result = new List<string>();
        foreach (ClearReward cr in rewards)
        {
            // Rewards of the null kind, and rewards with an amount of zero or less, are left out.
            if (cr.kind == (uint)RewardKind.NullKind ||
                cr.amount <= 0)
            {
                continue;
            }

            // Each reward kind uses its own format text, whose key is offset from a base by the
            // kind. For example, kind 2 uses key 5000091.
            int strKey = 5000089 + (int)cr.kind;
            result.Add(
                string.Format(
                          MainUIGeneral.FormatString(strKey),
                          cr.amount));
        }

        string glue = CommonData.Instance.TranslatedString(5000060);

        // The header text is followed by the entries joined with the glue text. With no entries,
        // only the header remains.
        string resultStr = CommonData.Instance.TranslatedString(5000059) + String.Join(glue, result.ToArray());

        return resultStr;
    }
    #endregion
    #region LeaveOrEnter Page

    /// <summary>
    /// 強制進入或淡入淡出效果
    /// </summary>
    /// <param name="fn"></param>
    /// <param name="durationTime"></param>
    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {
        // The page-in clip plays alongside the base class's own start handling.
        if (gameObject.animation != null)
        {
            gameObject.animation.Play(pageInName);
        }

        base.StartFunction(fn, durationTime);
    }

    /// <summary>
    /// 強制離開或淡出淡入效果
    /// </summary>
    /// <param name="fn"></param>
    /// <param name="durationTime"></param>
    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
        // The page-out clip plays, and the base call receives the callback, which for the confirm
        // button is OnPageLeaveOK.
        if (gameObject.animation != null)
        {
            gameObject.animation.Play(pageOutName);
        }

        base.LeaveFunction(fn, durationTime);
    }

    /// <summary>
    /// 頁面離開監聽
    /// </summary>
    /// <param name="page"></param>
    private void OnPageLeaveOK(UIPageAnimation page)
    {
        // Forwards the finished leave to whoever assigned OnPageConfirm; nothing happens if it is
        // unset.
        if (OnPageConfirm != null)
        {
            OnPageConfirm(this);
        }
    }

    #endregion

    #region Screen Button Section

    /// <summary>
    /// 開啟加速畫面按鈕
    /// </summary>
    private void EnableScreenButton()
    {
        // Hooks the full-screen speed-up button, which sends OnScreenBtnClick to this page.
        if (screenBtn != null)
        {
            // -- 加入螢幕按鈕
            MainUIGeneral.AddUIButtonMessage(
                screenBtn,
                gameObject,
                "OnScreenBtnClick",
                UIButtonMessage.Trigger.OnClick);

            // -- 加入教學對應鈕
            MainUIGeneral.AddCourseButton(screenBtn, catagory, names[3]);
            MainUIGeneral.AddDoubleClickPreventer(screenBtn);
        }
    }

    /// <summary>
    /// 關閉加速畫面按鈕
    /// </summary>
    private void DisableScreenButton()
    {
        if (screenBtn != null)
        {
            // The collider is disabled before the object is destroyed, so that no tap gets through
            // before the deferred Destroy takes effect. Clearing the field makes later calls skip
            // this.
            screenBtn.GetComponent<BoxCollider>().enabled = false;
            UnityEngine.Object.Destroy(screenBtn);
            screenBtn = null;
        }
    }

    #endregion

    #region OnClick Section

    /// <summary>
    /// 當按下確認
    /// </summary>
    /// <param name="go"></param>
    private void OnConfirmClick(GameObject go)
    {
        // Advances the tutorial and starts the page-out. OnPageLeaveOK then reports through
        // OnPageConfirm.
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        LeaveFunction(OnPageLeaveOK, animationDuration);
    }

    /// <summary>
    /// 當按下下一個
    /// </summary>
    /// <param name="go"></param>
    private void OnNextClick(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        if (touchScrollPanel != null)
        {
            touchScrollPanel.NextPage();
        }

    }

    /// <summary>
    /// 當按下前一個
    /// </summary>
    /// <param name="go"></param>
    private void OnPrevClick(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        if (touchScrollPanel != null)
        {
            touchScrollPanel.PrevPage();
        }
    }

    /// <summary>
    /// 當按下螢幕
    /// </summary>
    /// <param name="go"></param>
    private void OnScreenBtnClick(GameObject go)
    {
        //教程動作不可進行這項，故直接返回
        if (!String.IsNullOrEmpty(CourseManager.Instance.StepRecord))
        {
            // The screen speed-up is ignored while a tutorial step is recorded.
            return;
        }

        // The current state is told to end its work and then move on to its next display.
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        CurrentState.EndState();
        CurrentState.DisplayNext();
    }

    /// <summary>
    /// 當按下升等畫面
    /// </summary>
    /// <param name="go"></param>
    private void OnLVUpSFXClick(GameObject go)
    {
        // The click handler is removed first so the effect cannot be clicked twice. CancelInvoke
        // then drops the effect's own 2.0s close timer before it closes early.
        UIButtonMessage ub = go.GetComponent<UIButtonMessage>();
        if (ub != null)
        {
            UnityEngine.Object.Destroy(ub);
        }

        CancelInvoke();
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        OnLvUpSFXFinish();
    }

    /// <summary>
    /// 當按下升等訊息框
    /// </summary>
    /// <param name="go"></param>
    private void OnLvUpMsgClick(GameObject go)
    {
        // Cancels the box's timers and removes its click handler, then finishes the level-up
        // message early, which also resumes the experience bar.
        UIButtonMessage ub = go.GetComponent<UIButtonMessage>();
        if (ub != null)
        {
            UnityEngine.Object.Destroy(ub);
        }

        CancelInvoke();

        if (go.GetComponent<UIButtonMessage>() != null)
        {
            UnityEngine.Object.Destroy(go.GetComponent<UIButtonMessage>());
        }

        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        OnLVUpInfoFinish();
    }

    /// <summary>
    /// 當按下關卡通過
    /// </summary>
    /// <param name="go"></param>
    private void OnLevelClearSFXClick(GameObject go)
    {
        // The collider is disabled before finishing, so only one tap counts.
        go.GetComponent<BoxCollider>().enabled = false;
        LevelClearFinish();
    }

    /// <summary>
    /// 當按下關卡通過訊息
    /// </summary>
    /// <param name="go"></param>
    private void OnLevelClearMsgBoxClick(GameObject go)
    {
        go.GetComponent<BoxCollider>().enabled = false;
        LevelClearMsgFinish();
    }

    /// <summary>
    /// Slots handed over by the panel are appended to rewardCardBtns and placed in a three-column
    /// grid. Example: i = 4 is column 1, row 1 at (0, 0, -1), and i = 8 is column 2, row 2 at (120,
    /// -111, -1).
    /// </summary>
    private void OnTSPLayoutPage(GameObject[] items)
    {
        rewardCardBtns.AddRange(items);
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null)
            {
                items[i].name = RewardIconName + i;
                Vector3 pos = rewardCardBtnStartPos;
                pos.x += xDis * (i % iconPreLine);
                pos.y -= yDis * (i / iconPreLine);
                items[i].transform.localPosition = pos;            
            }
        }
    }

    private void OnTSPButtonClick(GameObject items)
    {
    }

    private void OnTSPMakeItems(GameObject item, object data, string callbackAdapter)
    {
        CardButton cb = item.GetComponent<CardButton>();
        Game.Card card = (Game.Card)data;
        if (cb != null)
        {
            // Before the confirm state, cards get the reward-icon look used by the reveal.
            // Afterwards they are normal card buttons with their collider switched on.
            if (CurrentState != ConfirmBtnState)
            {
                cb.ShowRewardIconButton(card);

            }
            else
            {
                cb.gameObject.GetComponent<BoxCollider>().enabled = true;
                cb.ShowCardButton(card);
            }
        }

        if (item != null)
        {
            // Each item's click is sent to the scroll panel under the message name that the panel
            // supplies.
            MainUIGeneral.AddUIButtonMessage(
                item,
                touchScrollPanel.gameObject,
                callbackAdapter,
                UIButtonMessage.Trigger.OnClick);
        }
    }

    private void OnTSPPageChanged(TouchScrollPanel src)
    {
        // Same page arithmetic as OnDisplayRewardPageChange, but with no reveal continuation. This
        // handler is active outside the reveal.
        int maxIndex = DropCards.Count / iconPrePage + (DropCards.Count % iconPrePage == 0 ? -1 : 0);

        if (touchScrollPanel.Page == 0)
        {
            prevBtn.SetActive(false);
        }
        else
        {
            prevBtn.SetActive(true);
        }

        if (touchScrollPanel.Page >= maxIndex)
        {
            nextBtn.SetActive(false);
        }
        else
        {
            nextBtn.SetActive(true);
        }
    }

    /// <summary>
    /// Ends the reveal once a several-card display is dismissed.
    /// </summary>
    private void OnTextureDisplayAllFinish(UIPageAnimation uiPageAnimation)
    {
        DisplayCardsEnd(); 
    }
    
    #endregion

    #region Self Define Destroy

    /// <summary>
    /// When Unity destroys the page, it hands itself to MRelease.ClearAllObjectPoint.
    /// </summary>
    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    #endregion

    #endregion
}
