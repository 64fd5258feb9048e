/*
 * Builds and runs a pre-battle team check page. Show creates a panel under the previous page's
 * panel and loads a contents prefab, whose widgets are reached by index through a
 * WidgetsCollector. It then fills in the team number and cost, summed attributes, leader and
 * helper skill text and a helper card icon, and refreshes these whenever the group selector
 * changes. The enter-battle, quick-battle and back handlers share the btnActivity flag: each
 * returns early while it is false and sets it false once an action goes ahead, and Show sets it
 * true again. LinkedHide destroys only the contents and keeps panel and topPage, so LinkedShow can
 * rebuild through Show, while Hide destroys the panel and clears every reference.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using Game;

/// <summary>
/// 战斗前队伍检查页面
/// </summary>
public class BattleCheckPage : UIPageManager.UIPage, ILinkedPage
{
    /// <summary>
    /// card按钮prefab
    /// </summary>
    public GameObject cardButtonPrefab;

    /// <summary>
    /// 战斗检查页面内容Ani的动画剪切
    /// </summary>
    public AnimationClip[] battlePageContentsAni;

    /// <summary>
    /// The page passed to Show, kept so LinkedShow can rebuild this page under the same parent;
    /// CleanUp sets it to null.
    /// </summary>
    private UIPageManager.UIPage topPage;

    /// <summary>
    /// Root object holding the UIPanel, created once under the previous page's panel; it survives
    /// LinkedHide and is destroyed only by Hide.
    /// </summary>
    private GameObject panel;

    /// <summary>
    /// Child of panel that holds every widget and the enter/leave animation; SetupUIWidgets treats
    /// a non-null value as "already built" and only refreshes.
    /// </summary>
    private GameObject contents;

    /// <summary>
    /// Group selector created in SetupMain; its CurrentGroup becomes the active group when a battle
    /// is entered.
    /// </summary>
    private BattleGroupSelector bgs;

    /// <summary>
    /// Collector on the loaded BattleCheckPanelContents prefab; every index-based widget property
    /// below reads its collects list, so those properties work only between SetupMain and
    /// CleanPart.
    /// </summary>
    private WidgetsCollector widgetsCollector;

    /// <summary>
    /// Helper card icon, destroyed and rebuilt on each UpdateHelper call.
    /// </summary>
    private CardButton helperIcon;

    /// <summary>
    /// Multi-part label created lazily by the first UpdateTeamNo call and only given new Contents
    /// afterwards.
    /// </summary>
    private UIMultipleLabel multiLabel;

    /// <summary>
    /// Click gate shared by OnBtnClicked, OnBackClicked and EnterQuickBattle: false once one of
    /// them has started a transition.
    /// </summary>
    private bool btnActivity = true;

    /// <summary>
    /// These three shortcuts read global state on every access instead of caching it, so they
    /// always reflect the current selection.
    /// </summary>
    PlayerData playerData { get { return GameApp.Instance.SelfData; } }

    LevelGroup levelGroup { get { return Main.Instance.CurrentLevelGroup; } }

    Level level { get { return Main.Instance.CurrentLevel; } }

    /// <summary>
    /// Each widget property casts a fixed collects index, so the indices must match the prefab's
    /// collector order; for example, 6 is the selector's parent and 0 is the report button.
    /// </summary>
    GameObject MyGroup { get { return widgetsCollector.collects[6] as GameObject; } }

    GameObject Report { get { return widgetsCollector.collects[0] as GameObject; } }

    GameObject EnterBattle { get { return widgetsCollector.collects[1] as GameObject; } }

    /// <summary>
    /// Label properties call GetComponent on every access rather than caching the UILabel.
    /// </summary>
    UILabel VIT { get { return (widgetsCollector.collects[2] as GameObject).GetComponent<UILabel>(); } }

    UILabel SPIR { get { return (widgetsCollector.collects[3] as GameObject).GetComponent<UILabel>(); } }

    UILabel STR { get { return (widgetsCollector.collects[4] as GameObject).GetComponent<UILabel>(); } }

    UILabel INT { get { return (widgetsCollector.collects[5] as GameObject).GetComponent<UILabel>(); } }

    UILabel CSkillName { get { return (widgetsCollector.collects[7] as GameObject).GetComponent<UILabel>(); } }

    UILabel CSkillLV { get { return (widgetsCollector.collects[8] as GameObject).GetComponent<UILabel>(); } }

    UILabel CSkillDesc { get { return (widgetsCollector.collects[9] as GameObject).GetComponent<UILabel>(); } }

    UILabel TeamNo { get { return (widgetsCollector.collects[10] as GameObject).GetComponent<UILabel>(); } }

    UILabel HelperName { get { return (widgetsCollector.collects[11] as GameObject).GetComponent<UILabel>(); } }

    UILabel HSkillName { get { return (widgetsCollector.collects[12] as GameObject).GetComponent<UILabel>(); } }

    UILabel HSkillLV { get { return (widgetsCollector.collects[13] as GameObject).GetComponent<UILabel>(); } }

    UILabel HSkillDesc { get { return (widgetsCollector.collects[14] as GameObject).GetComponent<UILabel>(); } }

    GameObject Helper { get { return widgetsCollector.collects[15] as GameObject; } }

    UILabel EnterBattleText { get { return (widgetsCollector.collects[16] as GameObject).GetComponent<UILabel>(); } }

    UILabel ReportText { get { return (widgetsCollector.collects[17] as GameObject).GetComponent<UILabel>(); } }

    UILabel HelperTitle { get { return (widgetsCollector.collects[18] as GameObject).GetComponent<UILabel>(); } }

    UILabel HP { get { return (widgetsCollector.collects[19] as GameObject).GetComponent<UILabel>(); } }

    UILabel SP { get { return (widgetsCollector.collects[20] as GameObject).GetComponent<UILabel>(); } }

    UILabel PATK { get { return (widgetsCollector.collects[21] as GameObject).GetComponent<UILabel>(); } }

    UILabel MATK { get { return (widgetsCollector.collects[22] as GameObject).GetComponent<UILabel>(); } }

    UILabel PDEF { get { return (widgetsCollector.collects[23] as GameObject).GetComponent<UILabel>(); } }

    UILabel MDEF { get { return (widgetsCollector.collects[24] as GameObject).GetComponent<UILabel>(); } }
    /// <summary>
    /// helper位置
    /// </summary>
    Vector3 helperIconPosition = new Vector3(129, -84, -1);

    #region implemented abstract members

    /// <summary>
    /// 当前页面的名字
    /// </summary>
    /// <value>页面名字(常量)</value>
    public override string Name { get { return "BattleCheckPage"; } }

    /// <summary>
    /// 在<paramref name="p"/>打开当前页面，参数含义查看 <see cref="UIPageManager.UIPage.Show"/>
    /// </summary>
    /// <param name="p">上一个页面.</param>
    public override void Show(UIPageManager.UIPage p)
    {
        // Reset here because EnterQuickBattle leaves the flag false when it pushes
        // QuickBattlePage; returning to this page calls Show again.
        btnActivity = true;
        topPage = p;
        // Parents this page's panel under the previous page's panel; if the contents still exist,
        // the call only refreshes the group info.
        SetupUIWidgets(p.PagePanel.gameObject);
    }

    public override void Hide()
    {
        // DestroyImmediate removes the panel together with its contents child at once, and CleanUp
        // then drops the dead references so the next Show rebuilds from scratch.
        DestroyImmediate(panel);
        CleanUp();
    }
    /// <summary>
    /// Gets the page panel.
    /// </summary>
    /// <value>The page panel.</value>
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }
    #endregion

    /// <summary>
    /// Initialize the specified manager.
    /// </summary>
    /// <param name="manager">Manager.</param>
    public override void Initialize(UIPageManager manager)
    {
        // Stored for the PopPage, PopPagesTo and PushPage calls made by the button handlers.
        this.manager = manager;
    }

    private UIPageManager manager;
    /// <summary>
    /// start battle
    /// </summary>
    /// <param name="src"></param>
    public void OnBtnClicked(GameObject src)
    {
        #region check activity
        if (!btnActivity)
        {
            return;
        }
        #endregion
        // The camp and slot checks below read SelfData.CurrentGroupID; the selector's group is
        // copied into it only after every check passes.
        int teamIndex = GameApp.Instance.SelfData.CurrentGroupID;
        #region 筛选是否属于队伍阵营
        // The camp rule applies only when the level group's camp is neither 0 nor 4; then the
        // team's first card must exist and belong to that camp.
        if ((Main.Instance.CurrentLevelGroup.Info.m_Camp != 0) && (Main.Instance.CurrentLevelGroup.Info.m_Camp != 4))
        {
            Card headCard = GameApp.Instance.SelfData.CardGroupDataList[teamIndex][0];
            if (headCard == null || headCard.Info.Camp != Main.Instance.CurrentLevelGroup.Info.m_Camp)
            {
                CommonData commData = CommonData.Instance;
                // Indexed by the level group's camp, so camp 2 picks the third entry; the zero
                // entries belong to camps 0 and 4, which never reach this branch.
                int[] train_message = new int[] { 0, 5000338, 5000339, 5000340, 0 };
                string message = string.Format(MainUIGeneral.FormatString( 5000337), MainUIGeneral.FormatString(train_message[Main.Instance.CurrentLevelGroup.Info.m_Camp]));
                UIMessageBox.Show(PagePanel, commData.TranslatedString( 5000327), message, commData.TranslatedString( 5000014));
                return;
            }
        }
        #endregion
        // Rejects a team whose summed leading value exceeds the player's maximum; one dialog
        // button runs EnterCardGroupPage and the other has a null callback.
        if (GameApp.Instance.SelfData.MaxLeadingValue < GameApp.Instance.SelfData.GetCardGroupLeadingValue(GameApp.Instance.SelfData.CurrentGroupID))
        {
            UIMessageBox.Show(PagePanel,
                string.Empty,
                CommonData.Instance.TranslatedString(5000333),
                CommonData.Instance.TranslatedString(5000334),
                () => { EnterCardGroupPage(); },
                CommonData.Instance.TranslatedString(5000023),
                null
                );
            return;
        }
        // Rejects a team with a card in a slot of the wrong type (see CheckBattleGroupMember),
        // using the same two-button dialog.
        if (!this.CheckBattleGroupMember())
        {
            UIMessageBox.Show(PagePanel,
                string.Empty,
                CommonData.Instance.TranslatedString(5000335),
                CommonData.Instance.TranslatedString(5000334),
                () => { EnterCardGroupPage(); },
                CommonData.Instance.TranslatedString(5000023),
                null
                );
            return;
        }
        // Advances the course step for this button before the page commits to entering battle.
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        // Cleared before the delayed entry so a second click during the loading box does nothing.
        btnActivity = false;
        // The chained assignment writes the selector's group into both SelfData and Main, and the
        // next line reads it back to fetch that group's card list.
        Main.Instance.CurrentGroupID = Game.GameApp.Instance.SelfData.CurrentGroupID = bgs.CurrentGroup;
        Main.Instance.CurrentGroup = Game.GameApp.Instance.SelfData.CardGroupDataList[Game.GameApp.Instance.SelfData.CurrentGroupID];
        Main.Instance.ShowUILoadingBox("enterBattle");
        // EnterBattleEvent is invoked by name after 0.25 seconds, so renaming that method silently
        // stops the battle from starting.
        this.Invoke("EnterBattleEvent", 0.25f);
    }

    /// <summary>
    /// 进入战斗
    /// </summary>
    private void EnterBattleEvent()
    {
        // Called only through the Invoke in OnBtnClicked, after the loading box is shown.
        Main.Instance.EnterBattle();
    }

    /// <summary>
    /// The on back clicked.
    /// </summary>
    /// <param name="left">If set to <c>true</c> left.</param>
    public void OnBackClicked(bool left)
    {
        #region check activity
        if (!btnActivity)
        {
            return;
        }
        #endregion
        // Set before the leave animation so repeated back clicks cannot queue several PopPage
        // calls.
        btnActivity = false;
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        PlayAnimation("leave");
        // OnLeaveCompleted2 is invoked by name after 0.25 seconds, so the leave clip plays before
        // the page is popped.
        this.Invoke("OnLeaveCompleted2", 0.25f);
    }

    /// <summary>
    /// 退出界面
    /// </summary>
    public void OnLeaveCompleted2()
    {
        // Pops this page from the manager's stack; the manager then decides how this page is
        // hidden.
        manager.PopPage();
    }

    /// <summary>
    /// 转场到队伍编辑界面
    /// </summary>
    private void EnterCardGroupPage()
    {
        // Pops down to index 0 before pushing CardGroupPage, so the stack holds the bottom page
        // with the card group page on top of it.
        manager.PopPagesTo(0);
        manager.PushPage("CardGroupPage");
    }

    /// <summary>
    /// 显示报告
    /// </summary>
    /// <param name="src"></param>
    public void ShowReport(GameObject src)
    {
        // Unlike the battle buttons, this handler does not check btnActivity.
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        string reportDesc = GetReportDescription(Main.Instance.CurrentLevel);
        string hintDesc = GetLevelHint();
        // The dialog is parented to contents, so it goes away when the contents are destroyed.
        BattleReportDialog.Show(contents, reportDesc, hintDesc);
    }

    /// <summary>
    /// 获得战报内容
    /// </summary>
    /// <returns></returns>
    private string GetReportDescription(Level level)
    {
        // Builds the report text: a camp title, a random-mob line, a heading, and then per report
        // a name/type line plus a line of state labels.
        int levelID = level.Info.m_ID;
        StringBuilder builder = new StringBuilder();

        int[] labelCampID = new int[] { 5025001, 5025002, 5025003, 5025004 };
        string title = MainUIGeneral.FormatString(5025000);
        string separator = MainUIGeneral.FormatString(5025026);
        string autoSep = "        ";

        // camps
        bool[] campDatas = Main.Instance.GetLevelCampDatas(levelID);
        List<string> camps = new List<string>();
        for (int i = 0; i < campDatas.Length; ++i)
        {
            if (campDatas[i])
            {
                camps.Add(MainUIGeneral.FormatString(labelCampID[i]));
            }
        }
        title = string.Format(title, string.Join(separator, camps.ToArray()));
        builder.AppendLine(title);
        // A random-mob chance of zero or less selects 5025032 as the argument, and any positive
        // chance selects 5025033.
        builder.AppendLine(string.Format(MainUIGeneral.FormatString(5025031), MainUIGeneral.FormatString((level.Info.m_RandomMobChance <= 0) ? 5025032 : 5025033)));

        builder.AppendLine(MainUIGeneral.FormatString(5025027));

        // Parallel to each report's m_AIStates; the zero at index 5 makes that state produce no
        // label even when it is true.
        int[] labelGeneralID = new int[]
        {
            5025005, 5025006, 5025007, 5025008, 5025009, 0, 5025010, 5025011, 5025012, 5025013, 5025014, 5025028
        };
        // report.m_Type indexes this two-entry array, so it must be 0 or 1.
        int[] labelTypeID = new int[] { 5025029, 5025030 };
        List<LevelReportData> reports = Main.Instance.GetLevelReportDatas(levelID);
        if (reports.Count > 0)
        {
            foreach (LevelReportData report in reports)
            {
                builder.AppendLine(MainUIGeneral.FormatString(report.m_NameID) + MainUIGeneral.FormatString(labelTypeID[report.m_Type]));

                StringBuilder subBuilder = new StringBuilder();
                subBuilder.Append(autoSep);
                // j counts appended labels from 1, and every fourth label is followed by a newline
                // and indent instead of the separator; five true states give "A,B,C,D" then a new
                // indented line "E," before the trim.
                int j = 1;
                for (int i = 0; i < report.m_AIStates.Length; ++i)
                {
                    if (report.m_AIStates[i] && labelGeneralID[i] != 0)
                    {
                        subBuilder.Append(MainUIGeneral.FormatString(labelGeneralID[i]));
                        if (j % 4 != 0)
                        {
                            subBuilder.Append(separator);
                        }
                        else
                        {
                            subBuilder.Append("\n" + autoSep);
                        }
                        ++j;
                    }
                }
                // Drops the last character of the line, which is the final character of the
                // trailing separator or indent; with no true states it removes one space of the
                // indent.
                subBuilder.Remove(subBuilder.Length - 1, 1);// remove final splitter
                builder.AppendLine(subBuilder.ToString());
            }
        }
        else
        {
            // With no report data for the level, a single fallback line is written.
            builder.AppendLine(MainUIGeneral.FormatString(5025034));
        }
        return builder.ToString();
    }

    /// <summary>
    /// 获得本层的提示信息
    /// </summary>
    /// <returns></returns>
    private string GetLevelHint()
    {
        // The hint is the same fixed list of eleven text IDs, one per line, whatever the level.
        int[] ID = new int[] { 5025015, 5025016, 5025017, 5025018, 5025019, 5025020, 5025021, 5025022, 5025023, 5025024, 5025025 };
        var builder = new StringBuilder();
        for (int i = 0; i < ID.Length; ++i)
        {
            builder.AppendLine(MainUIGeneral.FormatString(ID[i]));
        }
        return builder.ToString();
    }

    /// <summary>
    /// Runs the same camp, leading value and slot checks as OnBtnClicked, plus a function check and
    /// a level record check, and then pushes QuickBattlePage on top of this page instead of
    /// entering battle.
    /// </summary>
    public void EnterQuickBattle(GameObject src)
    {
        if (!btnActivity)
        {
            return;
        }
        // Stops quietly when the QuickBattle function check fails.
        if (!Main.Instance.CheckFunctionState("QuickBattle", true))
        {
            return;
        }
        //筛选是否属于队伍阵营
        int teamIndex = GameApp.Instance.SelfData.CurrentGroupID;
        if ((Main.Instance.CurrentLevelGroup.Info.m_Camp != 0) && (Main.Instance.CurrentLevelGroup.Info.m_Camp != 4))
        {
            Card headCard = GameApp.Instance.SelfData.CardGroupDataList[teamIndex][0];
            if (headCard == null || headCard.Info.Camp != Main.Instance.CurrentLevelGroup.Info.m_Camp)
            {
                CommonData commData = CommonData.Instance;
                int[] train_message = new int[] { 0, 5000338, 5000339, 5000340, 0 };
                string message = string.Format(MainUIGeneral.FormatString( 5000337), MainUIGeneral.FormatString(train_message[Main.Instance.CurrentLevelGroup.Info.m_Camp]));
                UIMessageBox.Show(PagePanel, commData.TranslatedString( 5000327), message, commData.TranslatedString( 5000014));
                return;
            }
        }

        // Quick battle needs a normal-mode record for the current level greater than zero;
        // otherwise a one-button message is shown.
        var reachLevel = Game.GameApp.Instance.SelfData.GetLevelRecord(level.Info.m_ID, LevelRecordType.Normal);
        if (reachLevel <= 0)
        {
            UIMessageBox.Show(PagePanel,
                CommonData.Instance.TranslatedString(5022005),
                CommonData.Instance.TranslatedString(5022006),
                CommonData.Instance.TranslatedString(5000014));
            return;
        }

        if (GameApp.Instance.SelfData.MaxLeadingValue < GameApp.Instance.SelfData.GetCardGroupLeadingValue(GameApp.Instance.SelfData.CurrentGroupID))
        {
            UIMessageBox.Show(PagePanel,
                string.Empty,
                CommonData.Instance.TranslatedString(5000333),
                CommonData.Instance.TranslatedString(5000334),
                () => { EnterCardGroupPage(); },
                CommonData.Instance.TranslatedString(5000023),
                null
                );
            return;
        }
        if (!this.CheckBattleGroupMember())
        {
            UIMessageBox.Show(PagePanel,
                string.Empty,
                CommonData.Instance.TranslatedString(5000335),
                CommonData.Instance.TranslatedString(5000334),
                () => { EnterCardGroupPage(); },
                CommonData.Instance.TranslatedString(5000023),
                null
                );
            return;
        }
        // Stays false after the push; the next Show call resets it when this page is shown again.
        this.btnActivity = false;

        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

        this.manager.PushPage("QuickBattlePage");
    }

    #region modify all widgets

    /// <summary>
    /// Setups the user interface widgets.
    /// </summary>
    /// <param name="parent">Parent.</param>
    private void SetupUIWidgets(GameObject parent)
    {
        // Contents survive a push of another page, so showing again only refreshes the group shown
        // instead of rebuilding.
        if (contents != null)
        {
            UpdateGroupInfo(GameApp.Instance.SelfData.CurrentGroupID);
            return;
        }
        // The panel is kept after LinkedHide, so it is created only on the first Show or after
        // Hide.
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "BattleCheckPanel";
            panel.AddComponent<UIPanel>();
        }
        contents = NGUITools.AddChild(panel);
        contents.name = "BattleCheckPanelContents";
        contents.transform.localPosition = Vector3.zero;
        // Order matters: SetupMain creates widgetsCollector, which SetupBtns, SetupStaticText and
        // UpdateGroupInfo read; SetupAnimations must add the clips before PlayAnimation uses them.
        SetupAniTop();
        SetupMain();
        SetupBtns();
        SetupAnimations();
        SetupStaticText();
        UpdateGroupInfo(Game.GameApp.Instance.SelfData.CurrentGroupID);
        PlayAnimation("enter");
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    /// <param name="clipName"></param>
    private void PlayAnimation(string clipName)
    {
        // Uses the contents object's legacy Animation component, with the "enter" and "leave" clip
        // names registered in SetupAnimations.
        contents.animation.Play(clipName);
    }

    private void SetupStaticText()
    {
        int reportTextID = 5000331;
        // When the QuickBattle flag is set, the report button is rerouted to EnterQuickBattle in
        // SetupBtns, so its label uses a different text ID here.
        if (GameApp.Instance.SelfData.Flags.Contains("QuickBattle"))
        {
            reportTextID = 5022005;
        }
        EnterBattleText.text = CommonData.Instance.TranslatedString(5000327);
        ReportText.text = CommonData.Instance.TranslatedString(reportTextID);
        HelperTitle.text = MainUIGeneral.FormatString(5000157);
    }

    private void SetupAniTop()
    {
        // The back button of the top title calls OnBackClicked, and the title joins the level
        // group and level names with " ~ ".
        var topTitle = UIGeneralTopTitle.ShowTopTitle(contents, levelGroup.Info.Name + " ~ " + level.Info.Name, CommonData.Instance.TranslatedString(5000011),
            OnBackClicked

            );
        topTitle.gameObject.name = "Ani_Top";

        // With the QuickBattle flag the report button is used for quick battle, so this extra
        // top-title button keeps ShowReport reachable.
        if (GameApp.Instance.SelfData.Flags.Contains("QuickBattle"))
        {
            GameObject btnObj = NGUITools.AddChild(topTitle.gameObject, Resources.Load("UILocal/Prefabs/SimpleButton") as GameObject);

            UIImageButton imageButton = btnObj.GetComponent<UIImageButton>();
            imageButton.normalSprite = "k02_p6_normal_b";
            imageButton.hoverSprite = "k02_p6_normal_b";
            imageButton.pressedSprite = "k02_p6_press_b";
            imageButton.disabledSprite = "k02_p6_normal_b";

            btnObj.GetComponentInChildren<UISprite>().spriteName = "k02_p6_normal_b";
            // The sprite is scaled to the button's pixel size, and the button object is placed at
            // a fixed spot inside the top title.
            btnObj.GetComponentInChildren<UISprite>().transform.localScale = new Vector3(234, 48, 1);
            btnObj.transform.localPosition = new Vector3(360, 191, 0);

            MainUIGeneral.AddUIButtonMessage(btnObj, this.gameObject, "ShowReport");
            MainUIGeneral.AddCourseButton(btnObj, "battlecheckpage", "showreport");
            btnObj.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5000331);
        }
    }

    /// <summary>
    /// 设置队伍选择和显示
    /// </summary>
    private void SetupMain()
    {
        widgetsCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/BattleCheckPanelContents") as GameObject).GetComponent<WidgetsCollector>();
        
        // Places the selector inside the MyGroup widget, and every group change calls
        // UpdateGroupInfo with the new index.
        bgs = BattleGroupSelector.Show(MyGroup, new Vector3(0, 36, 0), 1);
        bgs.OnGroupChanged = UpdateGroupInfo;
        //筛选是否属于队伍阵营
        if ((Main.Instance.CurrentLevelGroup.Info.m_Camp != 0) && (Main.Instance.CurrentLevelGroup.Info.m_Camp != 4))
        {
            List<List<Card>> teamCardsList = GameApp.Instance.SelfData.CardGroupDataList;

            // When the level requires a camp, every team whose leader is missing or outside that camp is
            // marked on its leader slot. The leader is shown disabled and the other two slots stay
            // normal.
            for (int i = 0; i < teamCardsList.Count; i++)
            {
                // Each team whose leader is missing or outside the required camp is marked: the
                // leader background changes, the leader slot is disabled and a red center text is
                // drawn on it.
                if (teamCardsList[i][0] == null || teamCardsList[i][0].Info.Camp != Main.Instance.CurrentLevelGroup.Info.m_Camp)
                {
                    bgs.TeamGroups[i].captainBG.GetComponent<UISprite>().spriteName = "k02_p39_2";
                    bgs.TeamGroups[i].EnableState = new List<CardEnable>() { CardEnable.Disable, CardEnable.Normal, CardEnable.Normal };
                    bgs.TeamGroups[i].CardButtons[0].DisplayCenterInfoWithID(5000336, new Color(1, 0, 0));
                }
            }
        }

        if (Game.GameApp.Instance.SelfData.Flags.Contains("QuickBattle"))
        {
            // With the QuickBattle flag, the report button, which now starts quick battle, is
            // tinted green.
            var reportBtn = Report.GetComponent<UIImageButton>();
            reportBtn.target.color = new Color(0.03529412f, 1f, 0f);
        }
    }

    /// <summary>
    /// 设置功能按钮
    /// </summary>
    private void SetupBtns()
    {
        // Buttons send their handler by method name, so OnBtnClicked, EnterQuickBattle and
        // ShowReport must keep those names.
        MainUIGeneral.AddUIButtonMessage(EnterBattle, this.gameObject, "OnBtnClicked");
        MainUIGeneral.AddCourseButton(EnterBattle, "battlecheckpage", "enterbattle");
        MainUIGeneral.AddUIButtonSoundPlayer(EnterBattle, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(EnterBattle);

        if (GameApp.Instance.SelfData.Flags.Contains("QuickBattle"))
        {
            bool quickBattleAvailable = Main.Instance.IsAvailableQuickBattle(level.Info.m_ID);
            // With the flag set, the Report widget starts quick battle; otherwise it opens the
            // battle report.
            MainUIGeneral.AddUIButtonMessage(Report, this.gameObject, "EnterQuickBattle");
            MainUIGeneral.AddCourseButton(Report, "battlecheckpage", "quickBattle");
        }
        else
        {
            MainUIGeneral.AddUIButtonMessage(Report, this.gameObject, "ShowReport");
            MainUIGeneral.AddCourseButton(Report, "battlecheckpage", "showreport");
        }

        MainUIGeneral.AddUIButtonSoundPlayer(Report, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(Report);
    }

    /// <summary>
    /// 设置动画
    /// </summary>
    private void SetupAnimations()
    {
        // The component and both clips are added only once; battlePageContentsAni must hold at
        // least two clips, the enter clip first and the leave clip second.
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(battlePageContentsAni[0], "enter");
            contents.animation.AddClip(battlePageContentsAni[1], "leave");
        }
    }

    /// <summary>
    /// 刷新阵容信息
    /// </summary>
    /// <param name="newGroup"></param>
    private void UpdateGroupInfo(int newGroup)
    {
        // Any exception while refreshing is logged and swallowed, so a failure leaves the labels
        // partly updated instead of reaching the selector's callback.
        try
        {
            var cards = GameApp.Instance.SelfData.CardGroupDataList[newGroup];
            UpdateTeamNo(newGroup, cards);
            var groupCards = new List<Card>();
            // The group's list is copied before the helper card is added, so the stored card group
            // is not changed; the helper counts in the totals but not in the cost.
            groupCards.AddRange(cards);
            groupCards.Add(Main.Instance.HelperCard);
            UpdateGroupTotalValues(groupCards);
            UpdateSkillDesc(cards[0], CSkillName, CSkillLV, CSkillDesc);
            UpdateHelper();
            UpdateSkillDesc(Main.Instance.HelperCard, HSkillName, HSkillLV, HSkillDesc);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
        }
    }

    /// <summary>
    /// 刷新队伍编号+队伍COST值
    /// </summary>
    /// <param name="newGroup"></param>
    /// <param name="currentCardGroup"></param>
    private void UpdateTeamNo(int newGroup, List<Card> currentCardGroup)
    {
        // Sums Info.Cost over non-null cards; costs 10, null and 8 with a maximum of 20 give 18
        // and format 5000117, while a total of 25 would use 5000118 and start the blink below.
        int currentCost = 0;
        foreach (Card card in currentCardGroup)
        {
            if (card != null)
            {
                currentCost += card.Info.Cost;
            }
        }

        int maxCost = GameApp.Instance.SelfData.MaxLeadingValue;
        int costColorTextId = currentCost <= maxCost ? 5000117 : 5000118;

        // Built once at TeamNo's position; later calls only replace Contents.
        if (multiLabel == null)
        {
            var multipLabelObj = Resources.Load("UILocal/Prefabs/MultipleLabel") as GameObject;
            multiLabel = NGUITools.AddChild(TeamNo.transform.parent.gameObject, multipLabelObj).GetComponent<UIMultipleLabel>();
            multiLabel.transform.localPosition = TeamNo.transform.localPosition;
            multiLabel.Show(new Vector3(0, 0, -1), TeamNo.transform.localScale, true, new string[]{
                MainUIGeneral.FormatString( 5000113) + (newGroup + 1),
                MainUIGeneral.FormatString( 5000115) + MainUIGeneral.FormatString( 5000114),
                string.Format(MainUIGeneral.FormatString(costColorTextId), currentCost),
                string.Format(MainUIGeneral.FormatString( 5000119), maxCost),
                MainUIGeneral.FormatString( 5000116)});
        }
        else
        {
            multiLabel.Contents = new string[]{
                MainUIGeneral.FormatString( 5000113) + (newGroup + 1),
                MainUIGeneral.FormatString( 5000115) + MainUIGeneral.FormatString( 5000114),
                string.Format(MainUIGeneral.FormatString(costColorTextId), currentCost),
                string.Format(MainUIGeneral.FormatString( 5000119), maxCost),
                MainUIGeneral.FormatString( 5000116)
            };
        }

        // Removes any earlier blink and restores full alpha, so a group that drops back under the
        // limit stops blinking.
        TweenAlpha colorTweener = multiLabel.Labels[2].gameObject.GetComponent<TweenAlpha>();
        if (colorTweener != null)
        {
            Destroy(colorTweener);
            Color tempColor = multiLabel.Labels[2].color;
            tempColor.a = 1.0f; multiLabel.Labels[2].color = tempColor;
        }
        if (currentCost > maxCost)
        {
            // Adds a PingPong alpha tween down to 0.2 over 0.5 seconds on the cost part of the
            // label.
            colorTweener = multiLabel.Labels[2].gameObject.AddComponent<TweenAlpha>();
            colorTweener.duration = 0.5f;
            colorTweener.to = 0.2f;
            colorTweener.style = UITweener.Style.PingPong;
            colorTweener.Reset();
            colorTweener.Play(true);
        }

        // Runs only on the first refresh: TeamNo is hidden and its color is copied to every part
        // of the multi-part label, and after that enabled stays false.
        if (TeamNo.enabled)
        {
            TeamNo.enabled = false;
            for (int i = 0; i < multiLabel.Labels.Count; ++i)
            {
                multiLabel.Labels[i].color = TeamNo.color;
            }
        }
    }

    /// <summary>
    /// 刷新全队数值总和值
    /// </summary>
    /// <param name="groupCards"></param>
    private void UpdateGroupTotalValues(List<Card> groupCards)
    {
        // Per-card attribute sets are summed into one total before the labels are filled.
        CalculateAttr.Attr[] attrs = MainUIGeneral.CalculateGroupsValueAttr(groupCards);
        CalculateAttr.Attr totalGroupValue = new CalculateAttr.Attr();
        for (int i = 0; i < attrs.Length; i++)
        {
            totalGroupValue.Add(attrs[i]);
        }
        int[] labelFormatID = { 5000122, 5000123, 5000124, 5000125, 5001806, 5001807, 5001808, 5001809, 5001810, 5001811, 5001812 };
        int[] values = { totalGroupValue.HealthPoint, totalGroupValue.SKillPoint, totalGroupValue.AttackValue, totalGroupValue.IntPoint,
            totalGroupValue.HP,totalGroupValue.SP,totalGroupValue.Atk,totalGroupValue.MAtk,totalGroupValue.Def,totalGroupValue.MDef
        };
        // Parallel to values; the loop runs over valueLabels, and any label that is null is
        // skipped.
        UILabel[] valueLabels = { VIT, SPIR, STR, INT, HP, SP, PATK, MATK, PDEF, MDEF };
        for (int i = 0; i < valueLabels.Length; ++i)
        {
            if (valueLabels[i] != null)
            {
                valueLabels[i].text = string.Format(MainUIGeneral.FormatString( labelFormatID[i]), values[i]);
            }
        }
    }

    /// <summary>
    /// 刷新card技能信息
    /// </summary>
    /// <param name="skillName"></param>
    /// <param name="skillLV"></param>
    /// <param name="skillDesc"></param>
	private void UpdateSkillDesc(Card captain, UILabel skillName, UILabel skillLV, UILabel skillDesc)
    {
        try
        {
            // Reads the card's first skill; a null result shows the no-skill text with empty level
            // and description.
            var skill = captain.GetSkillLevelInfo(0);
            if (skill != null)
            {
                skillName.text = string.Format(MainUIGeneral.FormatString( 5000219), CommonData.Instance.TranslatedString(skill.m_NameID));
                skillLV.text = CommonData.Instance.TranslatedString( 5000214) + skill.m_Level;
                skillDesc.text = CommonData.Instance.TranslatedString(skill.m_TipID1);
            }
            else
            {
                skillName.text = string.Format(MainUIGeneral.FormatString( 5000219), CommonData.Instance.TranslatedString( 5000224));
                skillDesc.text = skillLV.text = string.Empty;
            }
        }
		catch (System.Exception)
        {
            // The error is logged only when the card exists and has a non-zero first skill ID; a
            // null captain falls back to the no-skill text without a log.
            if (captain != null && captain.Info.m_SkillIDs.Length > 0 && captain.Info.GetSkillID(0) != 0)
            {
                Debug.LogError("Skill error: " + captain.Info.GetSkillID(0));
            }
            skillName.text = string.Format(MainUIGeneral.FormatString( 5000219), CommonData.Instance.TranslatedString( 5000224));
            skillDesc.text = skillLV.text = string.Empty;
        }
    }

    private bool CheckBattleGroupMember()
    {
        // Slots below Common.MaxGeneralCardNum must not hold Equipment cards and slots at or above
        // it must not hold General cards; empty slots are allowed.
        List<Card> group = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID];
        for (int i = 0; i < group.Count; ++i)
        {
            if (group[i] == null)
            {
                continue;
            }
            if ((i < Common.MaxGeneralCardNum && group[i].Info.Type == CardType.Equipment) ||
                (i >= Common.MaxGeneralCardNum && group[i].Info.Type == CardType.General))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 刷新助战卡牌显示
    /// </summary>
    private void UpdateHelper()
    {
        // The helper icon is destroyed and rebuilt on every refresh rather than updated in place.
        HelperName.text = Main.Instance.HelperName;
        if (helperIcon != null)
        {
            Destroy(helperIcon.gameObject);
        }
        helperIcon = NGUITools.AddChild(Helper, cardButtonPrefab).GetComponent<CardButton>();
        helperIcon.transform.localPosition = helperIconPosition;

        // Shows the helper card as normal, not in use, not lock-marked, and with the Rank sort
        // type.
        CardButton.Property prop = new CardButton.Property();
        prop.card = Main.Instance.HelperCard;
        prop.enableState = CardEnable.Normal;
        prop.isUsing = false;
        prop.sortType = SortType.Rank;
        prop.isLockShow = false;
        helperIcon.ShowCardButton(prop);
    }

    #endregion

    private void FakeHiding()
    {
        // Destroys only the contents and leaves the panel and topPage, so LinkedShow can rebuild
        // into the same panel.
        DestroyImmediate(contents);
        CleanPart();
    }

    public void LinkedShow()
    {
        // topPage is null before the first Show and after Hide, and then nothing is shown.
        if (topPage == null)
        {
            return;
        }
        else
        {
            Show(topPage);
        }
    }

    public void LinkedHide()
    {
        FakeHiding();
    }

    /// <summary>
    /// 清理部分内存
    /// </summary>
    private void CleanPart()
    {
        // Drops references into the destroyed contents so SetupUIWidgets rebuilds them instead of
        // reusing dead objects.
        contents = null;
        bgs = null;
        widgetsCollector = null;
        helperIcon = null;
    }

    private void CleanUp()
    {
        CleanPart();
        // Clearing topPage as well makes LinkedShow do nothing until Show is called again.
        panel = null;
        topPage = null;
    }

    private void OnDestroy()
    {
        // Clears all references when the component is destroyed, then calls
        // MRelease.ClearAllObjectPoint on this object.
        CleanUp();
        MRelease.ClearAllObjectPoint(this);
    }
}
