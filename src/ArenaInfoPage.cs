/*
 * Shows the player's arena record for either the current or the previous PVP event, choosing which
 * from the Arg type that the top page exposes. Show attaches a panel under the top page and looks
 * up the event. If there is no event it opens a warning box; otherwise CreatContents instantiates
 * the contents prefab and fills it through SetupAniTop, SetupItem, SetupScreenButton and
 * SetupAnimations, in that order, before playing "enter". Closing goes through PopPage, which
 * plays "leave" and calls _PopPage by name 0.25 seconds later. Hide destroys the panel and clears
 * the cached references so the next Show rebuilds everything.
 */
using UnityEngine;
using Game;

/// <summary>
/// 戦績表示ページ.
/// </summary>
public class ArenaInfoPage : UIPageManager.UIPage {
    /// <summary>
    /// Needs at least four clips: indices 0 and 1 are the enter and leave clips for this week, and
    /// 2 and 3 are for last week.
    /// </summary>
    public AnimationClip[] animationClip;

    #region 表示タイプ
    /// <summary>
    /// 表示タイプ
    /// </summary>
    public enum Type {
        LastWeek = 0,
        ThisWeek = 1,
    }
    /// <summary>
    /// Implemented by the page that opens this one; Show reads its type to choose which week to
    /// display.
    /// </summary>
    public interface Arg {
        ArenaInfoPage.Type type { get; }
    }

    #endregion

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
    /// ウジェットコレクター
    /// </summary>
    private WidgetsCollector widgetsCollector;
    #endregion

    #region プロパティ
    /// <summary>
    /// ページ名取得
    /// </summary>
    /// <value></value>
    public override string Name {
        get {
            return "ArenaInfoPage";
        }
    }

    /// <summary>
    /// パネル取得
    /// </summary>
    /// <value></value>
    public override UIPanel PagePanel {
        get {
            // Only valid after Show has created the panel; before that, or after Hide, panel is
            // null.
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
        // The panel is created once and reused until Hide destroys it; it hangs under the top
        // page's own panel.
        if (panel == null) {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);// トップページのパネル
            panel.name = "ArenaInfoPage";
            panel.AddComponent<UIPanel>();
        }

        // The top page must implement Arg, otherwise the as-cast yields null and reading type
        // throws; ArenaPage implements it and always returns ThisWeek.
        if ((topPage as ArenaInfoPage.Arg).type == ArenaInfoPage.Type.ThisWeek) {
            var activityData = GameApp.Instance.ActivityData;
            var pvpEvent = activityData.GetAvailablePVPEvent();
            // そこにはイベントがありません…。
            if (pvpEvent == null) {
                // With no event, the box's action pops this page directly, without a leave
                // animation, because no contents or clips have been set up.
                ShowNoEventMsgBox();
            }
            else {
                // 5001507 is the title string index for this week's view; true makes SetupItem
                // fill the score, gauge and honor labels.
                CreatContents(pvpEvent, 5001507, true);
            }
        }
        else {
            var activityData = GameApp.Instance.ActivityData;
            // The last-week view reads the previous event and uses title 5001524 with thisWeek
            // false, which hides the gauge.
            var pvpEvent = activityData.GetLastPVPEvent();
            // そこにはイベントがありません…。
            if (pvpEvent == null) {
                ShowNoEventMsgBox();
            }
            else {
                CreatContents(pvpEvent, 5001524, false);
            }
        }
    }

    /// <summary>
    /// ページの非表示
    /// </summary>
    public override void Hide() {
        // DestroyImmediate also removes the contents and screen button, since they are children of
        // the panel; nulling the fields lets Show and CreatContents rebuild them.
        GameObject.DestroyImmediate(panel);
        panel = null;
        contents = null;
        widgetsCollector = null;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="manager">ページマネージャ</param>
    public override void Initialize(UIPageManager manager) {
        this.manager = manager;
    }

    /// <summary>
    /// トップメーターのボタンが押された時の処理
    /// </summary>
    /// <param name="left">左が押されたか</param>
    private void OnAniTopBtnClicked(bool left) {
        // Only the left (back) button is handled; a press on any other button is ignored.
        if (left) {
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            PopPage();
        }
    }

    /// <summary>
    /// トップメーターの設置
    /// </summary>
    /// <param name="title">タイトルのインデックス</param>
    private void SetupAniTop(int title) {
        // The back label is string 5000011, and the callback routes presses to OnAniTopBtnClicked.
        var ret = UIGeneralTopTitle.ShowTopTitle(contents
            , CommonData.Instance.TranslatedString(title)
            , CommonData.Instance.TranslatedString(5000011)     // 戻る
            , new UIGeneralTopTitle.BtnCallBack(OnAniTopBtnClicked));
        
        GameObject aniTop = ret.gameObject;
        aniTop.name = "Ani_Top";
    }

    /// <summary>
    /// アイテムの設置
    /// </summary>
    /// <param name="pvpEvent">イベント</param>
    /// <param name="thisWeek">今週かどうか</param>
    private void SetupItem(PVPEvent pvpEvent, bool thisWeek) {
        var arena = Main.Instance.arena;

        var info = GameApp.Instance.SelfData.GetPVPScoreRecord(pvpEvent.m_EventID);
        var score = info.Score;

        int designationThreshold;
        // score is passed by ref, so GetDesignationIdx may change it; the later gauge math uses
        // that value, while label 5 shows the unchanged info.Score. The threshold serves as the
        // target score, and 0 marks the top rank.
        var designationIdx = arena.GetDesignationIdx(ref score, out designationThreshold);

        var honorValue = GameApp.Instance.SelfData.HonorValue;
        var maxHonorValue = CommonData.Instance.GameSettings.GetMaxHonorValue();
        var isTopRank = designationThreshold == 0;

        (widgetsCollector.collects[0] as GameObject).GetComponent<UILabel>().text =
            string.Format(MainUIGeneral.FormatString(5001561), // 称号：{0}
                CommonData.Instance.TranslatedString(arena.GetDesignationUIContent(designationIdx)));

        (widgetsCollector.collects[1] as GameObject).GetComponent<UILabel>().text =
            CommonData.Instance.TranslatedString(5001562) + " " + // 戦績
            string.Format(MainUIGeneral.FormatString(5001532), info.BattleCount) + " " + // 遂行数：{0}
            string.Format(MainUIGeneral.FormatString(5001533), info.Victory); // 勝利数：{0}

        // Rank 0 means unranked and shows string 5001568 instead of a numbered rank.
        if (info.Rank == 0) {
            (widgetsCollector.collects[4] as GameObject).GetComponent<UILabel>().text =
                CommonData.Instance.TranslatedString(5001568); // 順位：未入賞
        }
        else {
            (widgetsCollector.collects[4] as GameObject).GetComponent<UILabel>().text =
                string.Format(MainUIGeneral.FormatString(5001563), info.Rank); // 順位：{0}
        }

        // Only this week's view fills collects 5 to 9. With threshold 500 and score 320, the
        // change label shows 180 and the slider is 0.64; at top rank the label shows the threshold
        // (0) and the slider is full.
        if (thisWeek) {
            (widgetsCollector.collects[5] as GameObject).GetComponent<UILabel>().text =
                string.Format(MainUIGeneral.FormatString(5001564), info.Score);
                // 誉功：{0}

            (widgetsCollector.collects[6] as GameObject).GetComponent<UILabel>().text =
                string.Format(MainUIGeneral.FormatString(5001565)
                    , isTopRank ? designationThreshold : designationThreshold - score);
                // 変動幅：{0}

            (widgetsCollector.collects[7] as GameObject).GetComponent<UILabel>().text =
                string.Format(MainUIGeneral.FormatString(5001566), honorValue);
                // 名誉値：{0}

            (widgetsCollector.collects[8] as GameObject).GetComponent<UILabel>().text =
                string.Format(MainUIGeneral.FormatString(5001567), maxHonorValue);
                // 名誉値修正値：{0}

            (widgetsCollector.collects[9] as GameObject).GetComponent<UISlider>().sliderValue =
                isTopRank ? 1.0f : (float)score / (float)designationThreshold;
        }
        else {
            // The last-week view has no gauge: the score label root moves to the midpoint of its
            // own x and the slider's x (for example -100 and 200 give 50), then the slider is
            // hidden.
            var score_label_root = widgetsCollector.collects[10] as GameObject;
            var honor_slider = widgetsCollector.collects[11] as GameObject;

            // 無理くり、ゲージを消す。てか、位置固定できねぇのか
            Vector3 pos = score_label_root.transform.localPosition;
            pos.x += honor_slider.transform.localPosition.x;
            pos.x *= 0.5f;
            score_label_root.transform.localPosition = pos;
            honor_slider.SetActive(false);
        }
    }

    /// <summary>
    /// スクリーンボタンが押されたときの処理
    /// </summary>
    /// <param name="screenBtn">画面ボタン</param>
    private void OnScreenBtnClicked(GameObject screenBtn) {
        // Destroying the button first stops further taps during the 0.25 second leave delay.
        GameObject.Destroy(screenBtn);
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        PopPage();
    }

    /// <summary>
    /// 画面ボタンを設置する
    /// </summary>
    private void SetupScreenButton() {

        // A full-screen 1136 by 960 collider, so a tap anywhere on the contents closes the page.
        GameObject screenBtn = NGUITools.AddChild(contents);
        BoxCollider collider = NGUITools.AddWidgetCollider(screenBtn);
        collider.size = new Vector3(1136, 960, 1);
        // The click reaches OnScreenBtnClicked on this page's game object by method name, so
        // renaming that method breaks the link.
        MainUIGeneral.AddUIButtonMessage(screenBtn, gameObject, "OnScreenBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(screenBtn, Name, "ScreenBtn");
        MainUIGeneral.AddDoubleClickPreventer(screenBtn);
    }

    /// <summary>
    /// アニメーションの設置
    /// </summary>
    /// <param name="thisWeek">今週か</param>
    private void SetupAnimations(bool thisWeek) {
        // Clips are registered as "enter" and "leave" so PlayEnter and PlayLeave can play them by
        // name regardless of the week.
        contents.AddComponent<Animation>();
        if (thisWeek) {
            contents.animation.AddClip(animationClip[0], "enter");
            contents.animation.AddClip(animationClip[1], "leave");
        }
        else {
            contents.animation.AddClip(animationClip[2], "enter");
            contents.animation.AddClip(animationClip[3], "leave");
        }
    }

    /// <summary>
    /// ページを閉じる
    /// </summary>
    private void _PopPage() {
        manager.PopPage();
    }

    private void PopPage() {
        // "_PopPage" must match the method name exactly, because Invoke resolves it by string.
        PlayLeave("_PopPage");
    }
    #endregion

    #region アニメーション操作
    private void InvokeCallback(string callback) {
        // A null or empty name skips Invoke, so PlayEnter(string.Empty) only plays the clip; the
        // 0.25 second delay is fixed and does not depend on the clip length.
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

    private void ShowNoEventMsgBox() {
        // The box is parented to this page's panel, and its single action pops the page when the
        // close button (string 5000014) is pressed.
        UIMessageBox.Show(
            new UIMessageBoxInfo() {
                title = CommonData.Instance.TranslatedString(5000031), // 警告
                infomation = CommonData.Instance.TranslatedString(5001586), // そこにはイベントがありません…。
                okString = CommonData.Instance.TranslatedString(5000014) // とじる
            }, PagePanel
            , new System.Action[]{
                    () => manager.PopPage(),
                });
    }

    /// <summary>
    /// 戦績画面の作成
    /// </summary>
    /// <param name="pvpEvent">イベント</param>
    /// <param name="title">タイトルのインデックス</param>
    /// <param name="thisWeek">今週かどうか</param>
    private void CreatContents(PVPEvent pvpEvent, int title, bool thisWeek) {
        // The prefab root must carry a WidgetsCollector whose collects indices match those used in
        // SetupItem.
        contents = NGUITools.AddChild(panel
                                      , Resources.Load("UILocal/Prefabs/ArenaInfoPageContents") as GameObject);
        widgetsCollector = contents.GetComponent<WidgetsCollector>();
        // Order matters: contents and widgetsCollector must be set before the setup calls, and the
        // clips must be added before PlayEnter plays "enter".
        SetupAniTop(title);
        SetupItem(pvpEvent, thisWeek);
        SetupScreenButton();
        SetupAnimations(thisWeek);

        PlayEnter(string.Empty);

    }
}
