/*
 * Runs the friend hub page inside a UIPageManager. Show builds a panel holding a contents object
 * with the top title, a prefab of hub buttons and an optional event or prepaid gift button, then
 * plays the enter clip. A click disables every hub button and plays the leave clip. After 0.25
 * seconds only the contents is destroyed, and the friend list, request list, search or store gift
 * page is pushed. The invite button instead opens a web page. The panel survives, so a later Show
 * rebuilds the contents into it; Hide destroys the panel and clears all references.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FriendPage : UIPageManager.UIPage, FriendSelectPage.FriendSelectPageCaller {
  [SerializeField]
  private AnimationClip[] friendPageContentsAni;	
  
  private GameObject panel;
  private GameObject contents;
  
  private WidgetsCollector widgetCollector;
  
  private UIPageManager manager;


  public override string Name {
    get { return "FriendPage"; }
  }
  
  public override void Show(UIPageManager.UIPage p) {
    SetupUIWidgets(p.PagePanel.gameObject);
  }


  public override void Hide() {
    DestroyImmediate(panel);
    CleanUp();
  }
  
  public override UIPanel PagePanel {
    get {
      return panel.GetComponent<UIPanel>();
    }
  }
  
  public override void Initialize(UIPageManager manager) {
    this.manager = manager;
  }
  
  private FriendSelectPage.Type pageToShow;
  
  /// <summary>
  /// Set by OnBtnClicked to FriendSelect or FriendRequest just before FriendSelectPage is pushed.
  /// </summary>
  public FriendSelectPage.Type PageToShow {
    get {
      return pageToShow;
    }
  }
  
  /// <summary>
  /// The hub buttons are taken by position from the prefab's WidgetsCollector: 0 search, 1 request,
  /// 2 list and, only when the collection has more than three entries, 3 invite.
  /// </summary>
  GameObject ListButton {
    get {
      return widgetCollector.collects[2] as GameObject;
    }
  }
  
  GameObject SearchButton {
    get {
      return widgetCollector.collects[0] as GameObject;
    }
  }
  
  GameObject RequestButton {
    get {
      return widgetCollector.collects[1] as GameObject;
    }
  }
  
  GameObject RequestNewLabel {
    get {
      return RequestButton.transform.FindChild("ClearNew").gameObject;
    }
  }

  GameObject InviteButton {
    get {
      return widgetCollector.collects.Length > 3 ? widgetCollector.collects[3] as GameObject : null;
    }
  }
  
  private void SetupUIWidgets(GameObject parent) {
    // An existing contents means the hub is already built, so a repeated Show does nothing.
    if (contents != null) {
      return;
    }

    if (panel == null) {
      panel = NGUITools.AddChild(parent);
      panel.name = "FriendPagePanel";
      panel.AddComponent<UIPanel>();
    }

    // DayPassPage is pushed on top when DayPassPage.DayPast is set and CourseManager.IsTraining is
    // not.
    if (DayPassPage.DayPast && !CourseManager.IsTraining) {
      manager.PushPage("DayPassPage");
    }
    
    contents = NGUITools.AddChild(panel);
    contents.name = "FriendPageContents";
    contents.transform.localPosition = Vector3.zero;
    
    // The list is recreated on each build, so EnableButton only touches the buttons of the current
    // contents.
    pageBtns = new List<GameObject>();
    
    SetupAniTop();
    SetupMain();
    
    SetupAnimations();
    SetupTopLeftUI();
    

    // aniTop is needed only as a parent during SetupTopLeftUI, so it is cleared once setup is
    // done.
    aniTop = null;  
    
    PlayAnimation("enter", null);
  }
  
  void PlayAnimation(string clipName, string callback) {
    contents.animation.Play(clipName);
    if (callback != null) {
      Invoke(callback, 0.25f);
    }
  }
  
  GameObject aniTop;
  
  void SetupAniTop() {
    UIGeneralTopTitle title = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000901), null, null, null, null);
    title.gameObject.name = "Ani_Top";
    aniTop = title.gameObject;
  }
  
  void SetupMain() {
    // The online build uses a separate prefab, and SetupAnimations picks the matching clips 2 and
    // 3 instead of 0 and 1.
    GameObject prefab = Game.GameApp.Instance.IsOnNet ? Resources.Load("UILocal/Prefabs/FriendPagePanelContents_KR") as GameObject : Resources.Load("UILocal/Prefabs/FriendPagePanelContents") as GameObject;
    widgetCollector = NGUITools.AddChild(contents, prefab).GetComponent<WidgetsCollector>();
    
    SetupBtn(ListButton, 5000902, "list");
    SetupBtn(SearchButton, 5000903, "search");
    SetupBtn(RequestButton, 5000904, "request");
    
    if (InviteButton != null) {
      SetupBtn(InviteButton, 5000905, "invite");
    }
    
    // The request badge shows only when there are pending inviters. Any old TweenAlpha is removed
    // first, and a new one pulses the badge's alpha down to zero and back.
    bool hasRequest = Game.GameApp.Instance.SelfData.Inviters.ToList().Count > 0;
    
    RequestNewLabel.GetComponent<UISprite>().enabled = hasRequest;
    TweenAlpha ta = RequestNewLabel.GetComponent<TweenAlpha>();
    if (ta != null) {
      Destroy(ta);
    }
    
    if (hasRequest) {
      ta = RequestNewLabel.AddComponent<TweenAlpha>();
      ta.to = 0.0f;
      ta.style = UITweener.Style.PingPong;
    }
  }
  
  void SetupBtn(GameObject button, int textID, string courseNumber) {
    button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
		MainUIGeneral.AddCourseButton(button, "friendpage", courseNumber);
    MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    MainUIGeneral.AddDoubleClickPreventer(button);
		
    pageBtns.Add(button);
  }
  
	private void SetupTopLeftUI() {
    OnlineEvent oe = Game.GameApp.Instance.ActivityData.OnlineEvent;
    // An online event takes priority; the prepaid gift button appears only when there is no event
    // and a prepaid event is available.
    if(oe != null) {
      OnlineEventUI.Show(aniTop, new Vector3(-440, 210.0f, 0.0f));
    } else if (Game.GameApp.Instance.ActivityData.GetAvailablePrepaidEvent() != null) {
      SetupPrepaidGiftButton(aniTop);
    }
  }
  
  private void SetupPrepaidGiftButton(GameObject parent) {
    PrepaidGiftButton btn = PrepaidGiftButton.Show(parent, 
      new Vector3(-431, 205, 0), string.Empty);
    MainUIGeneral.AddUIButtonMessage(btn.gameObject, this.gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
    MainUIGeneral.AddCourseButton(btn.gameObject, "frientPage", "prePaidGiftBtn");
    MainUIGeneral.AddUIButtonSoundPlayer(btn.gameObject, MainUIGeneral.SoundAgree);
    MainUIGeneral.AddDoubleClickPreventer(btn.gameObject);
    
    pageBtns.Add(btn.gameObject);
  }
  
  void OnPrepaidGiftClick(GameObject src) {
    // The course step advances with this button's CourseButton before the page leaves.
    CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

    EnableButton(false);
    PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
  }
  
  public void OnLeaveCompleted_PrepaidGift() {
    FakeHiding();

    manager.PushPage("StoreGiftPage");
  }

  void SetupAnimations() {
    if (contents.animation == null) {
      contents.AddComponent<Animation>();
      if (Game.GameApp.Instance.IsOnNet) {
        contents.animation.AddClip(friendPageContentsAni[2], "enter");
        contents.animation.AddClip(friendPageContentsAni[3], "leave");
      } else {
        contents.animation.AddClip(friendPageContentsAni[0], "enter");
        contents.animation.AddClip(friendPageContentsAni[1], "leave");
      }
    }
  }
  
  List<GameObject> pageBtns; 
  
  private void EnableButton(bool enable) {
    foreach (GameObject btn in pageBtns) {
      // Each registered button needs a BoxCollider; toggling it blocks or restores clicks on that
      // button.
      BoxCollider bc = btn.GetComponent<BoxCollider>();
      bc.enabled = enable;
    }
  }
  
  public void OnBtnClicked(GameObject src) {
    // The invite branch enables the buttons again after opening the URL, since the hub stays on
    // screen.
    EnableButton(false);
  
    if (src == SearchButton) {
      PlayAnimation("leave", "OnLeaveCompleted2");
    } else if (src == ListButton) {
      pageToShow = FriendSelectPage.Type.FriendSelect;
      PlayAnimation("leave", "OnLeaveCompleted");
    } else if (src == RequestButton) {
			pageToShow = FriendSelectPage.Type.FriendRequest;
      PlayAnimation("leave", "OnLeaveCompleted");
		} else {
      // Reached by the invite button or any other source. The address is a translated base URL
      // followed by a query string holding the player's account as uid.
      Dictionary<string, object> parms = new Dictionary<string, object>();
      parms.Add("uid", Game.GameApp.Instance.SelfData.Account);
      string url = CommonData.Instance.TranslatedString(5000906) + "?" + CWebCommon.BuildQueryString(parms);
      Application.OpenURL(url);
      EnableButton(true);
    }
  }
  
  void FakeHiding() {
    // Contents is removed at once and its references are cleared before the next page is pushed,
    // so the next Show finds no contents and builds a fresh set.
    DestroyImmediate(contents);
    CleanPart();
  }
  
  public void OnLeaveCompleted() {
    FakeHiding();

    manager.PushPage("FriendSelectPage");
  }

  public void OnLeaveCompleted2() {
    FakeHiding();
    
    manager.PushPage("FriendSearchPage");
  }

  void CleanPart() {
    contents = null;
    widgetCollector = null;
  }
  
  void CleanUp() {
    CleanPart();
    panel = null;
  }
  
  void OnDestroy() {
    CleanUp();
    MRelease.ClearAllObjectPoint(this);
  }
}
