/*
 * Builds the gacha menu page inside a UIPageManager: a panel whose contents come from a prefab,
 * four gacha buttons, an announcements button, and enter and leave animations. A gacha button
 * advances the tutorial course, disables every registered button, selects the matching engine and
 * plays the leave clip. A timed callback then destroys the contents and pushes the process page,
 * which reads the chosen engine through Engine. Destroying only the contents keeps the panel, so a
 * later Show rebuilds the contents into it, while Hide destroys the panel as well. Show also tears
 * the contents down and opens a full-packet dialog when the card album is over capacity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Game;

public class GachaPage : UIPageManager.UIPage, GachaProcessPage.GachaCaller
{
    /// <summary>
    /// Clips 0 and 1 are the enter and leave clips of the plain layout, and 2 and 3 those of the CN
    /// layout.
    /// </summary>
    public AnimationClip[] contentsAni;
    
    /// <summary>
    /// Kept across page visits; a button tap replaces it only when it is not already the matching
    /// engine type.
    /// </summary>
    private GachaProcessPage.GachaEngine engine;
    
    private GameObject panel,contents;
    private WidgetsCollector widgetCollector;
    private UIPageManager manager;
    
    private List<GameObject> pageBtns;
    private GameObject aniTop;

    public GachaProcessPage.GachaEngine Engine {
        get { return engine; }
    }
    
    public override string Name
    {
        get { return "GachaPage"; }
    }

    public override void Show(UIPageManager.UIPage p) {
        SetupUIWidgets(p.PagePanel.gameObject);
        
        // Only a count strictly above capacity triggers the dialog; with 100 cards and capacity
        // 100 the menu stays.
        if (GameApp.Instance.SelfData.CardAlbum.Count > GameApp.Instance.SelfData.CardCapacity)
        {
            FakeHiding();
            PacketFullDialog.Show(PagePanel.gameObject, manager);
        }
    }

    public override void Hide() {
        // The panel is destroyed immediately and the references are then dropped, so the next Show
        // creates a new panel.
        DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel {
        // Reads the panel field, so it is valid only between SetupUIWidgets and Hide.
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager) {
        this.manager = manager;
    }
    
    public void OnBtnClicked(GameObject src) {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        // All page buttons stay disabled until the contents are destroyed, blocking a second
        // choice during the leave clip.
        EnableButton(false);
        
        if (src == FriendGachaBtn) {
            // The as cast gives null when the engine is another type, so the is test fails and a
            // new engine is made, while an engine of the same type is kept; with a GeneralEngine
            // stored, the friend button creates a FriendEngine.
            if(engine == null || !((engine as GachaProcessPage.FriendEngine) is GachaProcessPage.FriendEngine))
                engine = new GachaProcessPage.FriendEngine();
        }
        else if (src == GeneralGachaBtn) {
            if(engine == null || !((engine as GachaProcessPage.GeneralEngine) is GachaProcessPage.GeneralEngine))
                engine = new GachaProcessPage.GeneralEngine();
        }
        else if (src == EquipmentGachaBtn) {
            if(engine == null || !((engine as GachaProcessPage.EquipmentEngine) is GachaProcessPage.EquipmentEngine))
                engine = new GachaProcessPage.EquipmentEngine();
        }
        else if (src == HonorGachaBtn) {
            if(engine == null || !((engine as GachaProcessPage.HonorEngine) is GachaProcessPage.HonorEngine))
                engine = new GachaProcessPage.HonorEngine();
        }
        // OnLeaveCompleted runs 0.25 seconds later through Invoke.
        PlayAnimation("leave","OnLeaveCompleted");
    }

    public void OnLeaveCompleted() {
        // The contents go before the push, so the next page opens over an empty panel.
        FakeHiding();
        manager.PushPage("GachaProcessPage");
    }
    public void OnLeaveCompleted2()
    {
        FakeHiding();
        // Same teardown, but opens the friend search page.
        manager.PushPage("FriendSearchPage");
    }
    
    #region ++++++++++ Convenient Properties ++++++++++
    GameObject FriendGachaBtn {
        // These indices follow the order in the prefab's WidgetsCollector: 0, 1, 7 and 8 are the
        // gacha buttons, 4 and 5 the announcement labels, and SetupMain_CN also reads 9.
        get { return widgetCollector.collects[0] as GameObject; }
    }
    
    GameObject GeneralGachaBtn {
        get { return widgetCollector.collects[1] as GameObject; }
    }

    GameObject EquipmentGachaBtn {
        get { return widgetCollector.collects[7] as GameObject; }
    }

    GameObject HonorGachaBtn {
        get { return widgetCollector.collects[8] as GameObject; }
    }

    UILabel AnnounceTitle {
        get { return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>(); }
    }
    
    UILabel Announcements {
        get { return (widgetCollector.collects[5] as GameObject).GetComponent<UILabel>(); }
    }
    #endregion

    #region ~~~~~~~~ PRIVATE ~~~~~~~~
    
    private void SetupUIWidgets(GameObject parent) {
        // Contents still present means the page is already built, so repeated Show calls do
        // nothing.
        if (contents != null)
            return;
        // The panel survives FakeHiding, so it is created only on the first Show after Hide.
        if (panel == null) {
            panel = NGUITools.AddChild(parent);
            panel.name = "GachaPagePanel";
            panel.AddComponent<UIPanel>();
        }
        //如果需跳出Day Past 動畫
        if (DayPassPage.DayPast && !CourseManager.IsTraining)
            manager.PushPage("DayPassPage");
        
        // This empty child is destroyed at once by SetupMain_CN, which puts the CN prefab in its
        // place.
        contents = NGUITools.AddChild(panel);
        contents.name = "GachaPageContents";
        contents.transform.localPosition = new Vector3(0,0,0);
        
        // Reset before the buttons are set up, since SetupBtn adds each button to it.
        pageBtns = new List<GameObject>();
        
        SetupMain_CN();
        SetupAnimations_CN();
        PlayAnimation("enter",null);
    }
    
    private void PlayAnimation(string clipName, string callback) {
        // The callback is named for Invoke and fires after a fixed 0.25 seconds, not at the end of
        // the clip.
        contents.animation.Play(clipName);
        if(callback != null)
            Invoke(callback, 0.25f);
    }
    
    #region ~~~~~~~~~~ UI Creation ~~~~~~~~~~

    private void SetupAniTop() {
        UIGeneralTopTitle title = UIGeneralTopTitle.ShowTopTitle(contents,
                                     CommonData.Instance.TranslatedString(5000701),
                                     null, null, null, null);
        title.gameObject.name = "Ani_Top";
        aniTop = title.gameObject;
    }
    
    private void SetupMain() {
        // Instantiates the plain layout under contents, whereas SetupMain_CN replaces contents
        // itself.
        widgetCollector =
            NGUITools.AddChild(contents,
                                 Resources.Load("UILocal/Prefabs/GachaPanelContents")as GameObject)
                       .GetComponent<WidgetsCollector>();
        SetupBtn(FriendGachaBtn, 5000702, "friend");
        SetupBtn(GeneralGachaBtn, 5000703, "general");
        SetupBtn(EquipmentGachaBtn, 5000705, "equipment");
        SetupBtn(HonorGachaBtn, 5000706, "honor");
    }

    private void CreatAnnouncements() {
        List<Bulletin> bullet = GameApp.Instance.ActivityData.GetKindOfBulletins(Bulletin.Kind.Gacha, false);

        // With no gacha bulletins, a message box is shown instead of the announcement page.
        if (bullet.Count <= 0)
        {
            UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5021002),
                              MainUIGeneral.FormatString(5000014), null);
            return;
        }

        manager.PushPage("OnlineAnnouncement");
    }
    
    private void SetupMain_CN() {
        Destroy(contents);
        contents = null;
        contents =
            NGUITools.AddChild(panel,
                                 Resources.Load("UILocal/Prefabs/GachaPanelContents_CN")as GameObject);
        widgetCollector = contents.GetComponent<WidgetsCollector>();
        SetupBtn(FriendGachaBtn, 5000702, "friend");
        SetupBtn(GeneralGachaBtn, 5000703, "general");
        SetupBtn(EquipmentGachaBtn, 5000705, "equipment");
        SetupBtn(HonorGachaBtn, 5000706, "honor");
        UIBottomStater.Show(FriendGachaBtn, new Vector3(73, 23,0), StaterManager.Type.FriendGacha);

        // Object 9 is the announcements button; it is not added to pageBtns, so EnableButton
        // leaves it alone.
        GameObject obj = widgetCollector.collects[9] as GameObject;
        obj.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000704);
        MainUIGeneral.AddCourseButton(obj, "gachapage", "announcements");
        MainUIGeneral.AddUIButtonMessage(obj, gameObject, "CreatAnnouncements", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(obj, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(obj);
    }
    
    /// <summary>
    /// Each gacha button routes its click to OnBtnClicked with itself as argument, where it is
    /// compared with the properties to pick the engine; adding it to pageBtns lets EnableButton
    /// disable it.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber) {
        button.transform.FindChild("Label").GetComponent<UILabel>().text =
        	CommonData.Instance.TranslatedString(textID);
        MainUIGeneral.AddCourseButton(button, "gachapage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button,gameObject,"OnBtnClicked",UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
        pageBtns.Add(button);
    }

    private void SetupAnnouncements() {
        AnnounceTitle.text = CommonData.Instance.TranslatedString(5000704);
        List<Bulletin> bullet = GameApp.Instance.ActivityData.GetKindOfBulletins(Bulletin.Kind.Gacha, true);
        // Bulletins sort by ascending start time; the difference is cast to int, so 100 minus 160
        // gives -60 and the earlier one comes first.
        bullet.Sort((a, b) => { return (int)(a.m_StartUnixTime - b.m_StartUnixTime); });
        
        StringBuilder shakes = new StringBuilder();
        bool first = true;
        // A blank line separates bulletins, and <br> tags become newlines.
        foreach(Bulletin b in bullet) {
            if (first) {
                shakes.AppendLine(b.m_Content.Replace("<br>", "\n"));
                first = false;
            } else {
                shakes.AppendLine(string.Empty);
                shakes.AppendLine(b.m_Content.Replace("<br>", "\n"));
            }
        }
        Announcements.text = shakes.ToString();
        
        // The label's collider is resized and recentred to the bounds of the rendered text.
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);
        BoxCollider shit = Announcements.collider as BoxCollider;
        shit.size = bounds.size;
        shit.center = bounds.center;
    }
    
    private void SetupTopLeftUI() {
        OnlineEvent onlineEvent = GameApp.Instance.ActivityData.OnlineEvent;
        // An online event takes precedence; the prepaid gift button appears only when there is
        // none.
        if (onlineEvent != null) {
            OnlineEventUI.Show(aniTop, new Vector3(-440, 210, 0));
        } else if (GameApp.Instance.ActivityData.GetAvailablePrepaidEvent() != null) {
            SetupPrepaidGiftButton(aniTop);
        }
    }
    
    private void SetupPrepaidGiftButton(GameObject parent) {
        PrepaidGiftButton button = PrepaidGiftButton.Show(parent,
                                     new Vector3(-431, 205, 0),
                                     string.Empty);

        MainUIGeneral.AddUIButtonMessage(button.gameObject,
                                         gameObject,
                                         "OnPrepaidGiftClick",
                                         UIButtonMessage.Trigger.OnClick);

        MainUIGeneral.AddCourseButton(button.gameObject,
                                       "gachaPage",
                                       "prePaidGiftBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
        // Registered so that EnableButton disables it together with the gacha buttons.
        pageBtns.Add(button.gameObject);
    }
    
    private void OnPrepaidGiftClick(GameObject src) {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        EnableButton(false);
        // Same leave sequence as the gacha buttons, but it ends in the store gift page.
        PlayAnimation("leave","OnLeaveCompleted_PrepaidGift");
    }
    
    public void OnLeaveCompleted_PrepaidGift() {
        FakeHiding();
        manager.PushPage("StoreGiftPage");
    }
    
    #endregion

    private void SetupAnimations() {
        // Clips are added only once, while contents has no Animation yet.
        if (contents.animation == null) {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(contentsAni[0], "enter");
            contents.animation.AddClip(contentsAni[1], "leave");
        }
    }

    private void SetupAnimations_CN() {
        if (contents.animation == null) {
            contents.AddComponent<Animation>();
            // The CN layout uses clips 2 and 3 under the same names, enter and leave, that
            // PlayAnimation expects.
            contents.animation.AddClip(contentsAni[2], "enter");
            contents.animation.AddClip(contentsAni[3], "leave");
        }
    }

    private void EnableButton(bool enable) {
        foreach (GameObject obj in pageBtns) {
            // Every registered button must carry a BoxCollider; toggling it blocks or allows taps
            // without hiding the button.
            BoxCollider col = obj.GetComponent<BoxCollider>();
            col.enabled = enable;
        }
    }
    #region ~~~~~~~~ Destructors ~~~~~~~~
    
    private void FakeHiding() {
        // Only the contents go; the panel remains for the next Show to rebuild into.
        Destroy(contents);
        CleanPart();
    }
    
    private void CleanPart() {
        contents = null;
        widgetCollector = null;
    }
    
    private void CleanUp() {
        CleanPart();
        // Hide also drops the panel, so the next Show builds a new one.
        panel = null;
    }
    
    #endregion
    #endregion

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
