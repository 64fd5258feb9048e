/*
 * Arena entry page: a countdown to the current PVP event's end, up to three top-ranked players,
 * and four buttons opening the group, info, reward and battle pages. Show refreshes the shared
 * ranking cache in Main.Instance.arena when it is over 60 seconds old, then builds contents
 * through CreatContents. Each button calls a method named after its target page, which locks all
 * page buttons and plays "leave". 0.25 seconds later the underscored twin runs FakeHiding and
 * pushes the target. FakeHiding keeps the panel but drops the contents, so returning here rebuilds
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;

/// <summary>
/// エントリーページ.
/// </summary>
public class ArenaPage : UIPageManager.UIPage, ArenaInfoPage.Arg {
    /// <summary>
    /// ボタン数
    /// </summary>
    private const int btnCount = 4;

    /// <summary>
    /// Index 0 is the enter clip and index 1 the leave clip.
    /// </summary>
    public AnimationClip[] animationClip;

    #region メンバー

    /// <summary>
    /// パネル
    /// </summary>
    private GameObject panel;
    /// <summary>
    /// 画面コンテンツ
    /// </summary>
    private GameObject contents;
    /// <summary>
    /// ページマネージャ
    /// </summary>
    private UIPageManager manager;
    /// <summary>
    /// 全てのボタンリスト
    /// </summary>
    private List<GameObject> pageButtons;

    /// <summary>
    /// Parent for the top-left event UI; it is set only during CreatContents, which clears it right
    /// after SetupTopLeftUI.
    /// </summary>
    private GameObject aniTop;

    /// <summary>
    /// Indexed by button position. Each entry is both the method name a button's click calls and
    /// the base of its course button ID, so it must stay in step with the private methods below and
    /// hold btnCount entries.
    /// </summary>
    private string[] buttonPageName = new string[]{
        "ArenaGroupPage",
        "ArenaInfoPage",
        "ArenaRewardPage",
        "ArenaBattlePage"
    };
    #endregion

    #region プロパティ
    /// <summary>
    /// 情報タイプ取得
    /// </summary>
    /// <value></value>
    public ArenaInfoPage.Type type {
        get {
            // Always ThisWeek, so ArenaInfoPage opened from here shows the current event.
            return global::ArenaInfoPage.Type.ThisWeek;
        }
    }

    /// <summary>
    /// ページ名取得
    /// </summary>
    /// <value></value>
    public override string Name {
        get {
            return "ArenaPage";
        }
    }

    /// <summary>
    /// パネル取得
    /// </summary>
    /// <value></value>
    public override UIPanel PagePanel {
        get {
            return panel.GetComponent<UIPanel>();
        }
    }
    #endregion

    #region 実装

    /// <summary>
    /// ページの表示
    /// </summary>
    /// <param name="topPage">最上位ページの所有者</param>
    public override void Show(UIPageManager.UIPage topPage) {
        if (panel == null) {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);// トップページのパネル
            panel.name = "ArenaPagePanel";
            panel.AddComponent<UIPanel>();
        }

        // 日付が変わったら
        if (DayPassPage.DayPast) {
            // DayPassPage is pushed on top, but Show carries on, so the contents are still built
            // underneath it.
            manager.PushPage("DayPassPage");
        }

        // Contents survive while this page stays shown; Hide and FakeHiding clear them so the next
        // Show rebuilds.
        if (contents != null) {
            return;
        }

        // The ranking is cached for 60 seconds. With a fetch at 100 s, a Show at 150 s reuses the
        // cache, while one at 161 s requests it again and builds the contents only in _GetTopRank.
        if (Time.time > Main.Instance.arena.topRankGotTime + 60F) {
            GameApp.Instance.MsgHandler.GetTopRank(new System.Action<WebMsg>(_GetTopRank));
        }
        else {
            CreatContents();
        }
    }

    /// <summary>
    /// ページの非表示
    /// </summary>
    public override void Hide() {
        // Destroys the panel along with all contents; StopAllCoroutines ends the Clock countdown
        // that writes to a label inside it.
        GameObject.DestroyImmediate(panel);
        panel = null;
        contents = null;
        StopAllCoroutines();
    }

    void FakeHiding() {
        // Unlike Hide, keeps the panel and clears only the contents and the button list, so Show
        // later rebuilds the contents under the same panel.
        GameObject.DestroyImmediate(contents);
        pageButtons = null;
        contents = null;
        StopAllCoroutines();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="manager">ページマネージャ</param>
    public override void Initialize(UIPageManager manager) {
        // Also replaces the shared Main.Instance.arena with a new Arena, discarding any ranking
        // cache that ArenaInfoPage and ArenaRankPage read from it.
        this.manager = manager;

		// Main.Initなど行われず、Instanceがなく、
		// 呼び出しタイミングに問題があるので１つずつ現在実装。
		Main.Instance.arena = new Arena();
    }

    private void _GetTopRank(WebMsg msg) {
        // Treats the reply as a GetTopRankMsg; its event ID and list, stamped with the current
        // time, form the cache that Show, CreatContents and ArenaRankPage check.
        var getTopRankMsg = msg as GetTopRankMsg;

        Main.Instance.arena.topInfoEventID = getTopRankMsg.PlayerInfo.EventID;
        Main.Instance.arena.topInfoList = getTopRankMsg.TopInfoList;
        Main.Instance.arena.topRankGotTime = Time.time;

        CreatContents();
    }

    /// <summary>
    /// イベント終了まで
    /// </summary>
    /// <param name="label">文字部品</param>
    /// <param name="offset">終了までの時間</param>
    private IEnumerator Clock(UILabel label, System.TimeSpan offset) {
        // 10,000,000 ticks of 100 nanoseconds each make one second.
        System.TimeSpan Second = new System.TimeSpan(10000000);
        // Shows only the largest nonzero unit: 1 day 3 hours shows 1 in the day format, and 0 days
        // 5 hours shows 5 in the hour format. If offset starts at zero or below, the loop never
        // runs and the label keeps its old text.
        while (offset.Ticks > 0) {
            if (offset.Days > 0) {
                label.text = string.Format(MainUIGeneral.FormatString(5001502), offset.Days);
            }
            else if (offset.Hours > 0) {
                label.text = string.Format(MainUIGeneral.FormatString(5001503), offset.Hours);
            }
            else if (offset.Minutes > 0) {
                label.text = string.Format(MainUIGeneral.FormatString(5001504), offset.Minutes);
            }
            else if (offset.Seconds > 0) {
                label.text = string.Format(MainUIGeneral.FormatString(5001505), offset.Seconds);
            }
            else {
                // Reached only when under a second remains but Ticks is still positive; the next
                // subtraction ends the loop and leaves this text showing.
                label.text = CommonData.Instance.TranslatedString(5001516); // 更新されました
            }
            // Counts down in one-second steps of scaled game time, without rereading the server
            // clock.
            yield return new WaitForSeconds(1.0F);

            offset -= Second;
        }
    }

    /// <summary>
    /// トップメーターの設置
    /// </summary>
    /// <param name="pvpEvent">イベント</param>
    private void SetupAniTop(PVPEvent pvpEvent) {
        // The title bar gets title 5001501 and no button texts or callbacks.
        var ret = UIGeneralTopTitle.ShowTopTitle(contents
                  , CommonData.Instance.TranslatedString(5001501), null, null, null, null);

        aniTop = ret.gameObject;
        aniTop.name = "Ani_Top";
        Vector3 pos = new Vector3(466, 191, -5);
        if (pvpEvent == null) {
            // Without an event, string 5001581 replaces the countdown.
            ret.rightSmallLabel.text = CommonData.Instance.TranslatedString(5001581);
        }
        else {
            // The remaining time is measured once against the server clock, and Clock then counts
            // it down locally.
            System.TimeSpan fromTime = pvpEvent.m_EndTime - ServerTime.Now;
            StartCoroutine(Clock(ret.rightSmallLabel, fromTime));
        }
        ret.rightSmallLabel.pivot = UIWidget.Pivot.Right;
        ret.rightSmallLabel.color = new Color(0.875f, 0.87109375f, 0.65625f);
        ret.rightSmallLabel.transform.localPosition = pos;
        pos = ret.title.transform.localPosition;
        pos.z = -5;
        ret.title.transform.localPosition = pos;

        // The left button joins pageButtons so EnableButton locks it during transitions;
        // pageButtons must already exist, which CreatContents ensures.
        pageButtons.Add(ret.leftButton.gameObject);
    }

    /// <summary>
    /// 左上のUIを表示する
    /// </summary>
    void SetupTopLeftUI()
    {
        var activityData = GameApp.Instance.ActivityData;
        var onlineEvent = activityData.OnlineEvent;
        // The online event UI takes precedence; the prepaid gift button appears only when there is
        // no online event and a prepaid event is available.
        if (onlineEvent != null)
        {
            OnlineEventUI.Show(aniTop, new UnityEngine.Vector3(-440, 210, 0));
        }
        else if (GameApp.Instance.ActivityData.GetAvailablePrepaidEvent() != null)
        {
            SetupPrepaidGiftButton(aniTop);
        }
    }

    /// <summary>
    /// 前払いするギフトボタンを表示する
    /// </summary>
    /// <param name="parent">親ゲームオブジェクト</param>
    void SetupPrepaidGiftButton(GameObject parent)
    {
        // Parented to aniTop, so it is destroyed together with the contents.
        var prepaidButton = PrepaidGiftButton.Show(parent, new Vector3(-431, 205, 0), string.Empty);
        MainUIGeneral.AddUIButtonMessage(prepaidButton.gameObject, gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(prepaidButton.gameObject, Name, "prePaidGiftBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(prepaidButton.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(prepaidButton.gameObject);
        // Added to pageButtons so EnableButton covers it too.
        pageButtons.Add(prepaidButton.gameObject);
    }

    /// <summary>
    /// 前払いギフトボタンクリック時
    /// </summary>
    /// <param name="src">クリックしたゲームオブジェクト</param>
    void OnPrepaidGiftClick(GameObject src)
    {
        // Advances the course using this button's CourseButton before the leave animation starts.
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        PlayLeave("OnLeaveCompleted_PrepaidGift");
    }

    /// <summary>
    /// 前払いギフトボタンクリック時の実際の処理
    /// </summary>
    void OnLeaveCompleted_PrepaidGift()
    {
        // Runs by name 0.25 seconds after OnPrepaidGiftClick starts the leave animation.
        FakeHiding();
        manager.PushPage("StoreGiftPage");
    }

    /// <summary>
    /// アイテムの設置
    /// </summary>
    private void SetupItem() {
        /// 項目作成[開始]

        GameObject items = NGUITools.AddChild(contents);
        items.name = "Items";

        GameObject item = null;
        GameObject res = Resources.Load("UILocal/Prefabs/ArenaPageItem") as GameObject;
        // Rows step down by 125 from y 112.15, giving 112.15, -12.85 and -137.85.
        Vector3 pos = new Vector3(-72.4F, 112.1534F, 0);
        float inc = -125F;
        GameObject cardBtnRes = Resources.Load("UILocal/Prefabs/CardButton") as GameObject;
        
        // One property object is reused for every card; only its card changes per row.
        CardButton.Property card_property = new CardButton.Property();
        card_property.sortType = SortType.Rank;

        int count = 3;
        int topCount = Main.Instance.arena.topInfoList.Count;
        // Takes min(3, topCount): a list of 2 yields two rows, and a list of 10 yields three.
        count = topCount > count ? count : topCount;

        for (int i = 0; i < count; i++) {
            item = NGUITools.AddChild(items, res);
            item.name = "ArenaPageItem_" + i;
            item.transform.localPosition = pos;
            pos.y += inc;

            // Row i shows entry i of the cached list with that entry's own Rank value.
            var info = Main.Instance.arena.topInfoList[i];
            WidgetsCollector collector = item.GetComponent<WidgetsCollector>();
            (collector.collects[0] as GameObject).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001585), info.Rank); // {0}位

            var cardBtn = NGUITools.AddChild(item, cardBtnRes);
            cardBtn.transform.localPosition = new Vector3(194.765F, -12.80936F, -3f);
            card_property.card = info.Card;
            cardBtn.GetComponent<CardButton>().ShowCardButton(card_property);

            (collector.collects[1] as GameObject).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001531), info.Level); // {0} lv.
            (collector.collects[2] as GameObject).GetComponent<UILabel>().text = info.Name;
            (collector.collects[3] as GameObject).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001564), info.Score); // 誉功：{0}
        }

        /// 項目作成[終了]
    }

    /// <summary>
    /// ボタンの設置
    /// </summary>
    private void SetupButton() {
        GameObject btns = NGUITools.AddChild(contents);
        btns.name = "Buttons";

        GameObject btn = null;
        GameObject res = Resources.Load("UILocal/Prefabs/ArenaPageButton") as GameObject;
        // Buttons step down by 87 from y 112.5, giving 112.5, 25.5, -61.5 and -148.5.
        Vector3 pos = new Vector3(-260.4F, 112.5F, 0);
        float inc = -87F;

        WidgetsCollector co = null;
        for (int i = 0; i < btnCount; i++) {
            btn = NGUITools.AddChild(btns, res);
            btn.name = "ArenaPageButton_" + i;
            btn.transform.localPosition = pos;
            pos.y += inc;

            // Button i gets label string 5001506 + i, so 5001506 to 5001509 follow buttonPageName
            // order.
            co = btn.GetComponent<WidgetsCollector>();
            (co.collects[0] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(i + 5001506);// ラベル文作成
            // Clicks call the method named buttonPageName[i] on this page; for example, button 1
            // calls ArenaInfoPage().
            MainUIGeneral.AddUIButtonMessage(btn, gameObject, buttonPageName[i], UIButtonMessage.Trigger.OnClick);// ボタンのメッセージ設置
            MainUIGeneral.AddCourseButton(btn
                 , Name
                 , buttonPageName[i] + "Btn");                              // ボタンを指定する
            MainUIGeneral.AddUIButtonSoundPlayer(btn, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(btn);
            pageButtons.Add(btn);
        }

        // Looks up the first activity of either PVP bonus type.
        List<Game.ActivityType> types = new List<Game.ActivityType>();
        types.Add(Game.ActivityType.PVPHonorValue);
        types.Add(Game.ActivityType.PVPScore);

		Game.Activity pvpEventActivity = GameApp.Instance.ActivityData.GetFirstTypeOfActivity(types);

        if (pvpEventActivity != null) {
            // co still refers to the last button's collector (index 3, ArenaBattlePage), so the
            // notice appears only on that button.
            GameObject arenaPageButtonNotice = (co.collects[1] as GameObject);
            arenaPageButtonNotice.SetActive(true);
            // The string index is offset from 5001517 by the type's distance from PVPHonorValue,
            // so PVPHonorValue uses 5001517. The first parameter is divided by 100, so 150 shows
            // 1.5.
            arenaPageButtonNotice.GetComponent<UILabel>().text = string.Format(
                MainUIGeneral.FormatString((int)pvpEventActivity.Type - ((int)Game.ActivityType.PVPHonorValue) + 5001517)
                , pvpEventActivity.Info.m_Parameters[0] / 100f);
                // * pt増加
                // * 誉功増加
        }

        // btn is also the last button, so only it gets one fixed sprite for all three states;
        // isEnabled is switched off and back on, leaving it enabled.
        UIImageButton def_UIImageButton = btn.GetComponent<UIImageButton>();
        def_UIImageButton.normalSprite = "k02_p40_2";
        def_UIImageButton.hoverSprite = "k02_p40_2";
        def_UIImageButton.pressedSprite = "k02_p40_2";
        def_UIImageButton.isEnabled = false;
        def_UIImageButton.isEnabled = true;
    }

    /// <summary>
    /// アナウンスの設置
    /// </summary>
    /// <param name="index">文章インデックス</param>
    private void SetupAnnouncement(int index) {
        // Uses the WidgetsCollector on the contents root, separate from the collectors on each
        // button and item; collects[0] is activated and the two labels are filled.
        var collector = contents.GetComponent<WidgetsCollector>();
        (collector.collects[0] as GameObject).SetActive(true);
        (collector.collects[1] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001582);  // 「らじかるチャレンジ」、複数回のチャレンジ可
        (collector.collects[2] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(index);
    }

    /// <summary>
    /// アニメーションの設置
    /// </summary>
    private void SetupAnimations() {
        contents.AddComponent<Animation>();
        contents.animation.AddClip(animationClip[0], "enter");
        contents.animation.AddClip(animationClip[1], "leave");
    }

    private void CreatContents() {
        // Created first because SetupAniTop, SetupTopLeftUI and SetupButton all add to it.
        pageButtons = new List<GameObject>();

        // ServerTimeによって結構不具合がおこるかもしれない。
        var activityData = GameApp.Instance.ActivityData;
        var pvpEvent = activityData.GetAvailablePVPEvent();

        /// ページ作成[開始]

        contents = NGUITools.AddChild(panel
                                      , Resources.Load("UILocal/Prefabs/ArenaPageContents") as GameObject);

        // SetupTopLeftUI needs the aniTop set here, so these calls must stay in this order before
        // aniTop is cleared.
        SetupAniTop(pvpEvent);
        SetupTopLeftUI();
        aniTop = null;
        SetupButton();


        // 没イベント。新規イベントが開催され次第データ本更新　or　没イベント。
        if (pvpEvent == null) {
            // No available event: announcement 5001584 replaces the ranking.
            SetupAnnouncement(5001584);
        }
        // 開催期間中もしくはランキングが取れていない。
        else {
            // The cached ranking belongs to another event, so announcement 5001583 is shown; an
            // empty ranking below gets the same text.
            if (pvpEvent.m_EventID != Main.Instance.arena.topInfoEventID) {
                SetupAnnouncement(5001583);
            }
            else {
                if (Main.Instance.arena.topInfoList.Count > 0) {
                    SetupItem();
                }
                else {
                    SetupAnnouncement(5001583);
                }
            }
        }

        SetupAnimations();

        /// ページ作成[終了]

        PlayEnter(string.Empty);

        // When the card album exceeds its capacity, the freshly built contents are dropped at once
        // and PacketFullDialog is shown on this page's panel with the manager.
        if (GameApp.Instance.SelfData.CardAlbum.Count > GameApp.Instance.SelfData.CardCapacity) {
            FakeHiding();
            PacketFullDialog.Show(PagePanel.gameObject, manager);
        }
    }

    #region ボタンメソッド

    /// <summary>
    /// ミッション一覧ページを開く
    /// </summary>
    private void _ArenaGroupPage() {
        // The underscored methods run by Invoke 0.25 seconds after the matching leave animation
        // starts.
        FakeHiding();
        manager.PushPage("ArenaGroupPage");
    }

    /// <summary>
    /// 戦績表示ページを開く
    /// </summary>
    private void _ArenaInfoPage() {
        FakeHiding();
        manager.PushPage("ArenaInfoPage");
    }

    /// <summary>
    /// 報酬表示ページを開く
    /// </summary>
    private void _ArenaRewardPage() {
        FakeHiding();
        manager.PushPage("ArenaRewardPage");
    }
    
    /// <summary>
    /// 闘技場に参加することを決定する
    /// </summary>
    private void _ArenaBattlePage() {
        FakeHiding();
        manager.PushPage("ArenaBattlePage");
    }

    /// <summary>
    /// 闘技場に参加することを決定する
    /// </summary>
    private void ArenaBattlePage() {
        // Colliders are disabled first so no second button can start another transition during the
        // delay; they are not re-enabled, because FakeHiding then destroys them.
        EnableButton(false);
        PlayLeave("_ArenaBattlePage");
    }

    /// <summary>
    /// 戦績表示ページを開く
    /// </summary>
    private void ArenaInfoPage() {
        EnableButton(false);
        PlayLeave("_ArenaInfoPage");
    }

    /// <summary>
    /// 報酬表示ページを開く
    /// </summary>
    private void ArenaRewardPage() {
        EnableButton(false);
        PlayLeave("_ArenaRewardPage");
    }

    /// <summary>
    /// 再挑戦するためのグループに参加する。
    /// </summary>
    private void ArenaGroupPage() {
        EnableButton(false);
        PlayLeave("_ArenaGroupPage");
    }

    /// <summary>
    /// ページ切り替えの際にボタンを使うかどうか
    /// </summary>
    /// <param name="enable">使うか</param>
    private void EnableButton(bool enable) {
        // Every entry needs a BoxCollider for this to succeed.
        foreach (var btn in pageButtons) {
            var col = btn.GetComponent<BoxCollider>();
            col.enabled = enable;
        }
    }
    #endregion

    #region アニメーション操作
    private void InvokeCallback(string callback) {
        // A null or empty name skips Invoke, so PlayEnter(string.Empty) only plays the clip; the
        // delay is a fixed 0.25 seconds.
        if (!string.IsNullOrEmpty(callback)) {
            Invoke(callback, 0.25F);
        }
    }

    private void PlayEnter(string callback = "") {
        contents.animation.Play("enter");
        InvokeCallback(callback);
    }

    private void PlayLeave(string callback = "") {
        contents.animation.Play("leave");
        InvokeCallback(callback);
    }
    #endregion
    #endregion
}
