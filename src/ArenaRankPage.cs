/*
 * Paginated list of the cached top players plus the player's own record for the current PVP event,
 * six per page in a TouchScrollPanel with left and right arrows. Show builds contents once. When
 * no event is available or the cached ranking belongs to another event, it shows a warning whose
 * action pops the page. Otherwise it sets up the title bar, arrows, scroll panel and arrow
 * buttons, then plays "enter". The back button plays "leave" and invokes PopPage by name 0.25
 * seconds later.
 */
using UnityEngine;
using System;
using Game;

/// <summary>
/// 闘技場ランク報酬ページ
/// </summary>
public class ArenaRankPage : UIPageManager.UIPage {
    /// <summary>
    /// 項目１ページ当たりの行数
    /// </summary>
    private const int itemPreRow = 2;
    /// <summary>
    /// 項目１ページ当たりの列数
    /// </summary>
    private const int itemPreCol = 3;

    /// <summary>
    /// １ページ当たりの項目数
    /// </summary>
    private const int itemPrePage = itemPreRow * itemPreCol;

    /// <summary>
    /// Index 0 is the enter clip and index 1 the leave clip.
    /// </summary>
    public AnimationClip[] animationClip;
    #region メンバー
    /// <summary>
    /// ページマネージャ
    /// </summary>
    private UIPageManager manager;
    /// <summary>
    /// パネル
    /// </summary>
    private GameObject panel;
    /// <summary>
    /// 画面コンテンツ
    /// </summary>
    private GameObject contents;
    /// <summary>
    /// 左矢印
    /// </summary>
    private GameObject leftArrow;
    /// <summary>
    /// 右矢印
    /// </summary>
    private GameObject rightArrow;
    #endregion

    #region プロパティ
    /// <summary>
    /// ページ名取得
    /// </summary>
    /// <value></value>
    public override string Name {
        get {
            return "ArenaRankPage";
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
            panel.name = "ArenaRankPage";
            panel.AddComponent<UIPanel>();
        }

        // contents persists until Hide, so a repeated Show leaves the page as it was built.
        if (contents) {
            return;
        }

        // Created before the event check, so on the warning path it stays an empty object and
        // later Shows return early.
        contents = NGUITools.AddChild(panel);
        contents.name = "ArenaRankPageContents";

        PVPEvent pvpEvent = GameApp.Instance.ActivityData.GetAvailablePVPEvent();
        // The ranking cache is filled by ArenaPage; a different event ID means the cached list
        // does not belong to this event.
        if (pvpEvent == null || pvpEvent.m_EventID != Main.Instance.arena.topInfoEventID) { // データがおかしい
            UIMessageBox.Show(
               new UIMessageBoxInfo() {
                   title = CommonData.Instance.TranslatedString(5000031), // 警告
                   infomation = CommonData.Instance.TranslatedString(5001588), // 再取得してください
                   okString = CommonData.Instance.TranslatedString(5000014) // とじる
               }, PagePanel
               , new Action[]{
                   () =>
                   {
                       manager.PopPage();
                   }
               });
        }
        else {
            SetupAniTop();
            // Arrows are looked up before the scroll panel is created so they exist whenever
            // OnPageChanged toggles them.
            SetupArrow();
            var scrollPanel = SetupTouchScrollPanel(pvpEvent);
            // Starts on the first page.
            scrollPanel.Page = 0;
            SetupBtn(scrollPanel.gameObject);
            SetupAnimations();

            PlayEnter(string.Empty);
        }
    }

    /// <summary>
    /// ページの非表示
    /// </summary>
    public override void Hide() {
        GameObject.DestroyImmediate(panel);
        panel = null;
        contents = null;
        leftArrow = null;
        rightArrow = null;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="manager">ページマネージャ</param>
    public override void Initialize(UIPageManager manager) {
        this.manager = manager;
    }

    /// <summary>
    /// トップメーターのボタンが押されたときの処理
    /// </summary>
    /// <param name="left">左のボタンか</param>
    private void OnAniTopBtnClicked(bool left) {
        if (left) {
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            // "PopPage" is invoked by name 0.25 seconds after the leave clip starts.
            PlayLeave("PopPage");
        }
    }

    /// <summary>
    /// トップメーターの設置
    /// </summary>
    private void SetupAniTop() {
        // Title string 5001521 and back label 5000011, with presses routed to OnAniTopBtnClicked.
        var ret = UIGeneralTopTitle.ShowTopTitle(contents
                  , CommonData.Instance.TranslatedString(5001521) // 報酬
                  , CommonData.Instance.TranslatedString(5000011) // 戻る
                  , new UIGeneralTopTitle.BtnCallBack(OnAniTopBtnClicked), null, null);
        GameObject aniTop = ret.gameObject;
        aniTop.name = "Ani_Top";
        var pos = ret.title.transform.localPosition;
        pos.z = -5;
        ret.title.transform.localPosition = pos;
        pos = ret.leftBtnLabel.transform.localPosition;
        pos.z = -5;
        ret.leftBtnLabel.transform.localPosition = pos;
    }

    /// <summary>
    /// 項目を１ページ分作成する
    /// </summary>
    /// <param name="items">項目リスト</param>
    private void LayoutPage(GameObject[] items) {
        // Items fill two columns of three: i shifts x by 421.9 and j shifts y by -124.82, so items
        // 0 to 2 sit at x -540.4 and items 3 to 5 at x -118.5, each at y 110.90, -13.93 and
        // -138.75. items needs at least six entries.
        Vector3 pos = new Vector3(-540.40F, 110.8978F, 0);
        float incX = 421.9F;
        float incY = -124.82295F;

        for (int i = 0; i < itemPreRow; i++) {
            for (int j = 0; j < itemPreCol; j++) {
                Vector3 pos2 = pos;
                pos2.x += i * incX;
                pos2.y += j * incY;
                items[i * itemPreCol + j].transform.localPosition = pos2;
            }
        }
    }

    /// <summary>
    /// 項目を作成する
    /// </summary>
    /// <param name="item">項目</param>
    /// <param name="data">データ</param>
    /// <param name="callbackAdapter">Invokeで呼ぶ文字列</param>
    private void MakeItem(GameObject item, object data, string callbackAdapter) {
        // Each data entry is cast to GladiatorInfo, which matches the array built in
        // SetupTouchScrollPanel.
        item.GetComponent<ArenaRankPageItem>().SetupItem(data as GladiatorInfo);
    }

    /// <summary>
    /// ページ変更
    /// </summary>
    /// <param name="src">ページが変更されたスクロールパネル</param>
    private void OnPageChanged(TouchScrollPanel src) {
        // maxPage is the last zero-based page: 13 entries give 2 + 0 = 2 (pages 0 to 2), and 12
        // entries give 2 - 1 = 1.
        int maxPage = src.Data.Length / itemPrePage + (src.Data.Length % itemPrePage == 0 ? -1 : 0);

        // The left arrow is hidden on the first page and the right arrow on the last.
        leftArrow.SetActive(src.Page != 0);
        rightArrow.SetActive(src.Page < maxPage);
    }

    /// <summary>
    /// 矢印の設置
    /// </summary>
    private void SetupArrow() {
        var arrow = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        arrow.name = "Ani_Arrow";
        // The arrow prefab must have children named LButton and RButton.
        leftArrow = arrow.transform.FindChild("LButton").gameObject;
        rightArrow = arrow.transform.FindChild("RButton").gameObject;

        var pos = arrow.transform.localPosition;
        pos.y = -6.3F;
        arrow.transform.localPosition = pos;
    }

    /// <summary>
    /// 移動パネルの設置
    /// </summary>
    /// <param name="pvpEvent">イベント</param>
    /// <returns>設置した移動パネル</returns>
    private TouchScrollPanel SetupTouchScrollPanel(PVPEvent pvpEvent) {
        TouchScrollPanel.Properties property = new TouchScrollPanel.Properties();
        property.itemPrefab = Resources.Load("UILocal/Prefabs/ArenaRankPageItem") as GameObject;
        property.pageDistance = 1024;
        var gladiatorInfo = GameApp.Instance.SelfData.GetPVPScoreRecord(pvpEvent.m_EventID);
        var topInfo = Main.Instance.arena.topInfoList;
        // One slot longer than the ranking so the player's own record goes last; with 3 top
        // entries the panel holds 4 items on a single page.
        var array = new GladiatorInfo[topInfo.Count + 1];
        for (int i = 0; i < topInfo.Count; ++i) {
            array[i] = topInfo[i];
        }
        array[topInfo.Count] = gladiatorInfo;
        property.Data = array;
        property.layoutCallback = LayoutPage;
        property.makeItemCallback = MakeItem;
        property.itemsPerPage = itemPrePage;
        property.scrollPageChanged = OnPageChanged;

        var scrollPanel = TouchScrollPanel.CreatePanel(contents
                          , Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject
                          , property);
        return scrollPanel;
    }

    /// <summary>
    /// ボタンをセットアップする
    /// </summary>
    /// <param name="touchScrollPanel">移動パネル</param>
    private void SetupBtn(GameObject touchScrollPanel) {
        // The arrows send PrevPage and NextPage to the scroll panel object, not to this page, and
        // their course IDs are registered under "ArenaRankRewardPage" rather than Name.
        MainUIGeneral.AddUIButtonMessage(leftArrow, touchScrollPanel, "PrevPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(leftArrow
        , "ArenaRankRewardPage"
        , "LeftArrowBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(leftArrow);

        MainUIGeneral.AddUIButtonMessage(rightArrow, touchScrollPanel, "NextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(rightArrow
        , "ArenaRankRewardPage"
        , "RightArrowBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(rightArrow);
    }

    /// <summary>
    /// アニメーションの設置
    /// </summary>
    private void SetupAnimations() {
        contents.AddComponent<Animation>();
        contents.animation.AddClip(animationClip[0], "enter");
        contents.animation.AddClip(animationClip[1], "leave");
    }

    /// <summary>
    /// ページを閉じる
    /// </summary>
    private void PopPage() {
        // Reached only by name through PlayLeave's Invoke, after the leave clip has started.
        manager.PopPage();
    }
    #endregion

    #region アニメーション
    private void InvokeCallback(string callback) {
        // A null or empty name skips Invoke, so PlayEnter(string.Empty) only plays the clip.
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
}
