/*
 * Claims and shows the daily online gift. Show builds a panel under the top page and, if Expired
 * says a gift is due, requests it from the server. A newly granted gift builds DailyRewardContents
 * in the RECEIVE state; otherwise the page pops and the announcement page is pushed. In RECEIVE
 * the first click ticks today's box and switches to RETURN; a click in RETURN plays the leave clip
 * and then pops the page.
 */
using UnityEngine;
using Game;
using System;

public class DailyRewardPage : UIPageManager.UIPage
{
    private enum STATE{
        RECEIVE,
        RETURN,
    };
    
    public AnimationClip[] contentsAni;
    
    private GameObject panel;
    private GameObject contents;
    private DailyRewardContents dailyRewardContents;
    private STATE state;
    
    private UIPageManager manager;
    
    #region overrided func
    public override string Name {
        get {
            return "DailyRewardPage";
        }
    }
    
    public override UIPanel PagePanel {
        get {
            return panel.GetComponent <UIPanel> ();
        }
    }
    #endregion
    
    #region Public Static Property
    /// <summary>
    /// True when the TestOnlineGift flag is set, or when the date of the last claim is earlier than
    /// the server's current date. Only calendar dates are compared, not the time of day.
    /// </summary>
    public static bool Expired{
        get{
            if(GameApp.Instance.SelfData.Flags.Contains("TestOnlineGift"))
                return true;
            
            DateTimeOffset lastGetGiftTime = ServerTime.ConvertUnixTime (GameApp.Instance.SelfData.OnlineGiftTimeStamp);
            DateTimeOffset currentServerTime = ServerTime.Now;
            return lastGetGiftTime.Date < currentServerTime.Date;
        }
    }
    #endregion
    
    #region Overrided UIPI interfaces
    public override void Show (UIPageManager.UIPage topPage)
    {
        // The panel is reused across Show calls until Hide destroys it.
        if (!panel) {
            panel = NGUITools.AddChild (topPage.PagePanel.gameObject);
            panel.name = "DailyRewardPagePanel";
            panel.AddComponent<UIPanel> ();
        }
        
        // Contents hidden by CBLongPress or pushUICardInfoPage are reactivated and replay the
        // enter clip without a new server request.
        if (contents) {
            contents.SetActive(true);
            PlayAnimation ("enter", null);
        }
        else if (Expired) {
            GameApp.Instance.MsgHandler.GetOnlineGift(_GetOnlineGiftRecive);
        }
        else
            _onClick();
    }
    
    /// <summary>
    /// DestroyImmediate removes the panel together with the contents under it. Clearing the fields
    /// makes the next Show build everything again.
    /// </summary>
    public override void Hide ()
    {
        GameObject.DestroyImmediate(panel);
        panel = null;
        contents = null;
        dailyRewardContents = null;
    }
    
    public override void Initialize (UIPageManager manager)
    {
        this.manager = manager;
    }
    #endregion
    
    #region UI gameObject show up and hide
    void SetupAnimations ()
    {
        if (contents.animation == null) {
            contents.AddComponent <Animation> ();
            contents.animation.AddClip (contentsAni [0], "enter");
            contents.animation.AddClip (contentsAni [1], "leave");
        }
    }
    
    /// <summary>
    /// callback is a method name on this component, invoked 0.25 s after the clip starts.
    /// </summary>
    void PlayAnimation (string clipName, string callback)
    {
        contents.animation.Play (clipName);
        
        if (callback != null)
            base.Invoke (callback, 0.25f);
    }
    
    #endregion
    
    /// <summary>
    /// Progress becomes the count of boxes that init ticks. The z is first set to the bottom
    /// panel's world z, then reduced by 5 in local space.
    /// </summary>
    void creatContents(int Progress)
    {
        contents = NGUITools.AddChild (panel, Resources.Load ("UILocal/Prefabs/DailyRewardContents") as GameObject);
        dailyRewardContents = contents.GetComponent<DailyRewardContents>();
        dailyRewardContents.progress = Progress;
        dailyRewardContents.DailyRewardPage = this.gameObject;
        dailyRewardContents.longPressCallBack = CBLongPress;
        
        Vector3 tmpPos = contents.transform.position;
        tmpPos.z = Main.Instance.GetBottomPanelPostion().z;
        contents.transform.position = tmpPos;
        
        //DailyRewardContents 往后挪动一下，以便看到tips.
        tmpPos = contents.transform.localPosition;
        tmpPos.z -= 5;
        contents.transform.localPosition = tmpPos;
        
        SetupAnimations ();
        
    }
    
    /// <summary>
    /// Builds contents with OnlineGiftIndex + 1 boxes ticked, starting directly in RETURN.
    /// buttonText is set after the prefab is created but is only read in init, which runs later, so
    /// it still takes effect.
    /// </summary>
    void _GetOnlineGiftReturn()
    {
        creatContents (GameApp.Instance.SelfData.OnlineGiftIndex + 1);
        state = STATE.RETURN;
        dailyRewardContents.buttonText = 5001251;
    }
    
    /// <summary>
    /// If m_NewGot is true, it sets the mail stater and builds contents with OnlineGiftIndex boxes
    /// ticked, leaving today's box for the first click. Otherwise it goes straight to popping the
    /// page.
    /// </summary>
    void _GetOnlineGiftRecive(WebMsg msg)
    {
        GetOnlineGiftMsg ggm = msg as GetOnlineGiftMsg;
        if (ggm.m_NewGot) {
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
            creatContents (GameApp.Instance.SelfData.OnlineGiftIndex);
            state = STATE.RECEIVE;
        } else {
            _onClick();
        }
    }
    
    /// <summary>
    /// Also serves as the name-based Invoke target after the leave clip.
    /// </summary>
    void _onClick ()
    {
        manager.PopPage ();
        Main.Instance.PushAnnouncementPage();
    }
    
    /// <summary>
    /// Reached by name through the UIButtonMessage that DailyRewardContents adds to its button.
    /// </summary>
    void onClick ()
    {
        switch (state) {
        case STATE.RECEIVE:
            dailyRewardContents.tick ();             
            dailyRewardContents.setButtonText (5001251);
            state = STATE.RETURN;
            break;
        case STATE.RETURN:
            PlayAnimation ("leave", "_onClick");
            break;
        }
    }

    void CBLongPress (CardButton cb)
    {
        contents.SetActive(false);
    }
    
    /// <summary>
    /// Holds the long-pressed card between OnCardButtonLongPress and pushUICardInfoPage, which
    /// hands it to Main and then clears it.
    /// </summary>
    Card tmpCard = null;
    void pushUICardInfoPage ()
    {
        contents.SetActive (false);
        
        Main.Instance.InfoPageCard = tmpCard;
        Main.Instance.InfoPageType = CardInfoExPage.WidgetType.BigPic;
        
        CardInfoExPage cp = Main.Instance.PageManager.PushPage ("CardInfoExPage") as CardInfoExPage;
        tmpCard = null;
    }

    /// <summary>
    /// Cards whose ButtonCard is null are ignored.
    /// </summary>
    private void OnCardButtonLongPress (GameObject go)
    {
        CardButton cb = go.GetComponent<CardButton> ();
        if (cb.ButtonCard != null) {
            tmpCard = cb.ButtonCard;
            this.PlayAnimation ("leave", "pushUICardInfoPage");
        }
    }
    
    void OnDestroy ()
    {
        MRelease.ClearAllObjectPoint (this);
    }
}
