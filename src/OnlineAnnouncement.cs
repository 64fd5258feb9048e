#region

using System;
using System.Collections;
using System.Collections.Generic;
using Algorithms;
using Game;
using UnityEngine;
using Application = UnityEngine.Application;
using Object = UnityEngine.Object;
using Resources = UnityEngine.Resources;
using WWW = UnityEngine.WWW;

#endregion

/// <summary>
/// A non-null contents marks the announcement as already built; CleanPart and CleanUp clear it so
/// that a later Show rebuilds everything.
/// </summary>
public class OnlineAnnouncement : UIPageManager.UIPage
{
    public AnimationClip[] contentsAni;

    /// <summary>
    /// annTopPos.y (117) is where the first item of each bulletin is placed; annShiftY is a running
    /// y cursor that starts there and grows by the height of each image or link button placed.
    /// </summary>
    private Vector3 annTopPos = new Vector3(0f, 117f, -1f);
    /// <summary>
    /// Records which kind of page opened the announcement; only "BattlePage" makes OnLeaveCompleted
    /// push a page after popping.
    /// </summary>
    private string nextPage;
    private GameObject panel;

    private GameObject contents;
    private WidgetsCollector widgetCollector;
    private GameObject postTexture;
    private GameObject linkButton;
    private UIPageManager manager;
    /// <summary>
    /// Used as a queue: PlayContents shows element 0 and removes it, so Count is the number of
    /// bulletins not yet shown.
    /// </summary>
    private List<Bulletin> bulletin;

    /// <summary>
    /// URLs whose download has not finished. Each completion removes one entry, so a URL that
    /// appears twice still counts down to zero, because Remove drops one occurrence at a time.
    /// </summary>
    private List<string> waitLoading;

    /// <summary>
    /// Downloaded texture per URL, or null when the download failed; a null entry makes
    /// SetupTextureNews skip the image.
    /// </summary>
    private Dictionary<string, Texture> picMap;
    /// <summary>
    /// Saved so that the last finished download can pass the page object on to SetupUIWidgets.
    /// </summary>
    private GameObject topPageRec;

    private Bulletin lastBull;
    /// <summary>
    /// The bulletin on screen now; OnBtnClicked opens its http/https link.
    /// </summary>
    private Bulletin currentBull;

    // 要位置滑上去一點
    private float annShiftY;

    /// <summary>
    /// PlatformKind.None maps to "ALL"; any other kind gives its enum name in upper case.
    /// </summary>
    public static string Platform
    {
        get
        {
            PlatformKind kind = GameApp.Instance.Platform;

            return kind == PlatformKind.None ? "ALL" : kind.ToString().ToUpper();
        }
    }

    public static string Language
    {
        get { return GameApp.Instance.Language; }
    }

    public override string Name
    {
        get { return "OnlineAnnouncement"; }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // 不同的page都有這個公告機制

        if (p is SystemPage)
        {
            nextPage = "SystemPage";
        }
        else if (p is GachaPage)
        {
            nextPage = "GachaPage";
        }
        else
        {
            nextPage = "BattlePage";
        }
        // 已經Show過了
        if (contents != null)
        {
            // When the widgets already exist, only nextPage is refreshed, so a repeated Show keeps
            // the current bulletin on screen.
            return;
        }

        // assign panel
        if (panel == null)
        {
            // The panel is created once and reused until Hide nulls it.
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "OnlineAnnouncementPanel";
            panel.AddComponent<UIPanel>();
        }

        bulletin = GameApp.Instance.ActivityData.GetKindOfBulletins(
            p is GachaPage ? Bulletin.Kind.GACHA : Bulletin.Kind.TOP,
            false);

        if (bulletin.Count <= 0)
        {
            // Clearing lastBull makes IsLastBullEnterPage false, so with no bulletins LeaveCall
            // just pops this page. No clip plays because contents is null, but OnLeaveCompleted
            // still runs 0.25 s later.
            lastBull = null;
            LeaveCall();
            return;
        }

        //掛了後
        Main.Instance.DisabelBottomButton(true);

        //先排序有超連結
        SortList.Sort<Bulletin, int>(bulletin,
            (x) =>
            {
                if (!string.IsNullOrEmpty(x.m_HyperLink) && x.m_HyperLink.Contains("page://"))
                {
                    return 1;
                }
                return 0;
            });

        //去除多餘超連結。
        for (int i = bulletin.Count - 2; i >= 0; i--)
        {
            if (!string.IsNullOrEmpty(bulletin[i].m_HyperLink) && bulletin[i].m_HyperLink.Contains("page://"))
            {
                bulletin[i].m_HyperLink = string.Empty;
            }
        }

        //紀錄最後一筆
        lastBull = bulletin[bulletin.Count - 1];

        // Builds the widgets at once when no bulletin has a picture, otherwise after every picture
        // download has finished.
        LoadBulletinPic(p.PagePanel.gameObject);
    }

    public override void Hide()
    {
        // DestroyImmediate removes the panel together with its contents child right away; CleanUp
        // then nulls the references so the next Show creates a fresh panel.
        Object.DestroyImmediate(panel);
        CleanUp();
        Main.Instance.DisabelBottomButton(false);
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    // 按OK按鈕
    public void OnBtnClicked(GameObject src)
    {
        if (currentBull != null && !string.IsNullOrEmpty(currentBull.m_HyperLink))
        {
            if (currentBull.m_HyperLink.Contains("http://") || currentBull.m_HyperLink.Contains("https://"))
            {
                Application.OpenURL(currentBull.m_HyperLink);
            }
        }

        //還有公告要show公告
        if (bulletin.Count > 0)
        {
            // Shows the next queued bulletin; when the queue is empty, the leave sequence starts
            // instead.
            PlayContents();
        }
        else
        {
            LeaveCall();
        }
    }

    private void LeaveCall()
    {
        // Callbacks are invoked by method name, so renaming any OnLeaveCompleted method silently
        // breaks leaving.
        if (IsLastBullEnterPage())
        {
            PlayAnimation("leave", "OnLeaveCompleted3");
        }
        else
        {
            PlayAnimation("leave", "OnLeaveCompleted");
        }
    }

    private bool IsLastBullEnterPage()
    {
        return lastBull != null && !string.IsNullOrEmpty(lastBull.m_HyperLink) &&
               lastBull.m_HyperLink.Contains("page://");
    }

    public void OnLeaveCompleted()
    {
        // Pops this page; when it was opened from a battle context, "BattlePage" is pushed
        // afterwards.
        manager.PopPage();
        if (nextPage == "BattlePage")
        {
            manager.PushPage(nextPage);
        }
    }

    public void OnLeaveCompleted2()
    {
        // Pops pages until SystemPage is on top.
        manager.PopPagesTo("SystemPage");
    }

    public void OnLeaveCompleted3()
    {
        // 在離開時就進去遊戲 
        manager.PopPagesTo(0);
        string pagename = lastBull.m_HyperLink;
        pagename = pagename.Replace("page://", string.Empty);
        manager.PushPage(pagename);
    }

    private void Start()
    {
    }

    
    private GameObject OKBtn
    {
        // These properties read fixed slots of the prefab's WidgetsCollector: 0 OK, 1 back, 2 text
        // label, 3 title, 4 scroll bar. They work only after SetupMain, and the slot order must
        // match the AnnouncementPageContents prefab.
        get { return widgetCollector.collects[0] as GameObject; }
    }

    
    private GameObject BackBtn
    {
        get { return widgetCollector.collects[1] as GameObject; }
    }

    private UILabel Title
    {
        get { return (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>(); }
    }

    private UILabel Announcements
    {
        get { return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>(); }
    }

    private UIScrollBar ScrollBar
    {
        get { return (widgetCollector.collects[4] as GameObject).GetComponent<UIScrollBar>(); }
    }

    private void LoadBulletinPic(GameObject topPage)
    {
        //去除nul與空值。
        List<string> fileURLs = new List<string>();
        foreach (Bulletin item in bulletin)
        {
            // Bulletins without a picture URL are left out of the download list.
            if (!string.IsNullOrEmpty(item.m_PictureURL))
            {
                fileURLs.Add(item.m_PictureURL);
            }
        }

        if (fileURLs.Count <= 0)
        {
            //沒有檔案直接下一步
            SetupUIWidgets(topPage);
            return;
        }

        // Removed again by CheckAllPicDone as downloads finish.
        Main.Instance.ShowUILoadingBox("loadBulletinPic");

        topPageRec = topPage;
        waitLoading = fileURLs;

        picMap = new Dictionary<string, Texture>();

        //開始下載
        foreach (string url in fileURLs)
        {
            // All downloads start together and may finish in any order; whichever empties
            // waitLoading triggers SetupUIWidgets.
            StartCoroutine(LoadWWWPic(url));
        }
    }


    private IEnumerator LoadWWWPic(string fileURL)
    {
        using (WWW www = new WWW(fileURL))
        {
            yield return www;

            // Success and failure both end in CheckAllPicDone, so a failed download never stalls
            // the wait; it only leaves a null entry in picMap.
            if (string.IsNullOrEmpty(www.error))
            {
                picMap[fileURL] = www.texture;
            }
            else
            {
                picMap[fileURL] = null;
            }
            CheckAllPicDone(fileURL);
        }
    }

    private void CheckAllPicDone(string url)
    {
        Main.Instance.RemoveUILoadingBox("loadBulletinPic");

        waitLoading.Remove(url);
        // The last outstanding URL builds the UI on the page saved in topPageRec.
        if (waitLoading.Count <= 0)
        {
            SetupUIWidgets(topPageRec);
        }
    }

    private void SetupUIWidgets(GameObject parent)
    {
        // contents is created under panel first. SetupMain must then fill widgetCollector before
        // SetupContents, whose PlayContents reads widgets through the slot properties.
        contents = NGUITools.AddChild(panel);
        contents.name = "OnlineAnnouncementContents";
        contents.transform.localPosition = new Vector3();

        SetupMain();
        SetupAnimations();
        SetupContents();

        PlayAnimation("enter", null);
    }

    private void PlayAnimation(string clipName, string callback)
    {
        // 如果已經不存在了就不播囉
        if (contents != null && contents.animation != null)
        {
            contents.animation.Play(clipName);
        }

        if (!string.IsNullOrEmpty(callback))
        {
            // The callback is a method name for MonoBehaviour.Invoke and fires 0.25 s later even
            // when no clip played, so leaving works when contents was never built.
            Invoke(callback, 0.25f);
        }
    }

    private void SetupMain()
    {
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/AnnouncementPageContents") as GameObject)
            .GetComponent<WidgetsCollector>();

        Title.text = CommonData.Instance.TranslatedString(5001202); // 公告與告知
        SetupBtn(OKBtn, 5000014, "ok");
        // The back button is hidden, so OK is the only way through the queue.
        NGUITools.SetActive(BackBtn, false);

        if (nextPage == "GachaPage")
        {
            (widgetCollector.collects[5] as GameObject).SetActive(true);
        }
    }

    private void SetupAnimations()
    {
    }

    private void SetupContents()
    {
        annShiftY = annTopPos.y;
        PlayContents();
    }

    private void PlayContents()
    {
        if (postTexture != null)
        {
            // Only the previous image is destroyed; the text label is reused for every bulletin.
            Object.Destroy(postTexture);
        }

        annShiftY = annTopPos.y;
        Bulletin bull = bulletin[0];
        // 純文字
        if (!string.IsNullOrEmpty(bull.m_Content) && string.IsNullOrEmpty(bull.m_PictureURL))
        {
            SetupTextNews(0, bull.m_Content, false, bull.m_ButtonText);
        }
        else if (!string.IsNullOrEmpty(bull.m_PictureURL))
        {
            SetupTextureNews(0, bull.m_PictureURL, bull.m_Content, false);
        }

       if (bulletin.Count == 1)
        {
            // Only the last bulletin in the queue replaces the OK label with its own button text.
            OKBtn.GetComponentInChildren<UILabel>().text = bull.m_ButtonText;
        }
        currentBull = bull;
        // Removal comes after display, so OnBtnClicked's Count check counts the bulletins still
        // waiting.
        bulletin.Remove(bull);
        // Scrolls the content back to the top for the new bulletin.
        Announcements.transform.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    private void SetupTextureNews(int newsCount, string url, string content, bool hasLinkBtn)
    {
        Announcements.enabled = false;

        // The image goes under the label's parent, the scrolled content, centred at the current
        // cursor.
        postTexture = NGUITools.AddChild(Announcements.transform.parent.gameObject,
            Resources.Load("UILocal/Prefabs/SimpleTexture") as GameObject );
        postTexture.GetComponent<UITexture>().pivot = UIWidget.Pivot.Center;
        postTexture.transform.localPosition = new Vector3(0, annShiftY, -1f);

        // The texture is assigned only when its download succeeded; otherwise an empty widget
        // stays in place and the text is still laid out against it.
        if (picMap.ContainsKey(url) && picMap[url] != null)
        {
            UITexture texture = postTexture.GetComponent<UITexture>();
            texture.mainTexture = picMap[url];
            texture.MakePixelPerfect();
            NGUITools.AddWidgetCollider(postTexture);
            postTexture.AddComponent<UIDragPanelContents>();

            if (hasLinkBtn)
            {
                MainUIGeneral.AddUIButtonMessage(postTexture, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddUIButtonSoundPlayer(postTexture, MainUIGeneral.SoundAgree);
                ObjectMarkCount mark = linkButton.AddComponent<ObjectMarkCount>();
                mark.objectCount = newsCount;
            }
            postTexture.AddComponent<UIDragPanelContents>();
            // Moves the cursor by the texture's localScale.y, its height after MakePixelPerfect.
            annShiftY += texture.transform.localScale.y;
        }
        if (!string.IsNullOrEmpty(content))
        {
            Announcements.enabled = true;

            Announcements.text = content;

            // Places the text at the image's bottom-left corner, 10 units lower and in front at z
            // -3. For example, bounds centred at (0, 50) with size (200, 100) put the label at
            // (-100, -10, -3).
            Bounds AnnBound = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform.parent, postTexture.transform);
            Vector3 newPosition = AnnBound.center;
            newPosition.x -= AnnBound.size.x / 2f;
            newPosition.y -= AnnBound.size.y / 2f + 10;
            newPosition.z = -3;
            Announcements.transform.localPosition = newPosition;

            Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);
            BoxCollider collider = Announcements.collider as BoxCollider;
            Vector2 size = bound.size;
            // The collider takes its height and vertical centre from the text bounds, but a fixed
            // width of 32 centred at x 16, so it covers a strip from x 0 to 32. SetupTextNews
            // sizes it the same way.
            size.x = 32f;
            Vector2 center = bound.center;
            center.x = 16f;
            collider.size = size;
            collider.center = center;
        }

        UIScrollBar scrollBar = ScrollBar;
        if (scrollBar != null)
        {
            // Resets the scroll bar to its start for the new item.
            scrollBar.scrollValue = 0f;
        }
    }

    /// <summary>
    /// Downloads the URL itself, fills postTexture, and makes the image a clickable button that
    /// calls OnBtnClicked; postTexture must still exist when the download finishes.
    /// </summary>
    private IEnumerator LoadPostTexture(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        UITexture texture = postTexture.GetComponent<UITexture>();

        texture.mainTexture = www.texture;
        texture.MakePixelPerfect();
        NGUITools.AddWidgetCollider(postTexture);

        MainUIGeneral.AddUIButtonMessage(postTexture, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(postTexture, MainUIGeneral.SoundAgree);
        postTexture.AddComponent<UIDragPanelContents>();
    }

    private void SetupTextNews(int newsCount, string newsText, bool hasLinkBtn, string buttonStr)
    {
        // With hasLinkBtn, a button is added below the text and the cursor is moved past it.
        Announcements.enabled = true;

        Announcements.text = newsText;

        Bounds announcementBound = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);

        if (hasLinkBtn)
        {
            linkButton = NGUITools.AddChild(Announcements.transform.parent.gameObject,
                Resources.Load("UILocal/Prefabs/ImageButton") as GameObject);
            // buttonHeight is half the button's height: the button is placed at annShiftY minus
            // this half, and the cursor then advances by this half plus the other half. A button
            // 60 tall is placed at annShiftY - 30 and moves the cursor by 30 + 30 = 60.
            var buttonHeight = NGUIMath.CalculateRelativeWidgetBounds(linkButton.transform).size.y / 2;
            linkButton.transform.localPosition = new Vector3(0f, annShiftY - buttonHeight, 0f);

            SetupBtn(linkButton, buttonStr, "linkbutton");

            ObjectMarkCount mark = linkButton.AddComponent<ObjectMarkCount>();
            mark.objectCount = newsCount;

            Bounds buttonBound = NGUIMath.CalculateRelativeWidgetBounds(linkButton.transform);
            annShiftY += buttonHeight + buttonBound.size.y / 2;
        }

        Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);
        BoxCollider collider = Announcements.collider as BoxCollider;
        Vector2 size = bound.size;
        size.x = 32f;
        Vector2 center = bound.center;
        center.x = 16f;
        collider.size = size;
        collider.center = center;

        UIScrollBar scrollBar = ScrollBar;
        if (scrollBar != null)
        {
            scrollBar.scrollValue = 0f;
        }
    }

    private void SetupBtn(GameObject button, string text, string courseNumber)
    {
        // Sets the label, registers the button under "onlineAnnouncement" with the given step
        // name, routes clicks to OnBtnClicked and adds the agree sound.
        button.GetComponentInChildren<UILabel>().text = text;
        MainUIGeneral.AddCourseButton(button, "onlineAnnouncement", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        // Translates the text id, then delegates to the string overload.
        SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
    }

    private void FakeHiding()
    {
        // Destroys only contents and keeps the panel, so a later Show builds new contents inside
        // the same panel without removing the page.
        Object.Destroy(contents);

        CleanPart();
        Main.Instance.DisabelBottomButton(false);
    }

    private void CleanPart()
    {
        // Nulling contents is what lets Show run past its already-built check.
        contents = null;
        widgetCollector = null;
    }

    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}

/// <summary>
/// Button built from a prefab whose serialized fields point at its effect object and two labels.
/// </summary>
public class OnlineEventUI : MonoBehaviour
{
    [SerializeField] private GameObject _sfx;
    [SerializeField] private UILabel _time;
    [SerializeField] private UILabel _label;

    private BoxCollider _collider;

    public static OnlineEventUI Show(GameObject parent, Vector3 localPosition)
    {
        // Instantiates the prefab under parent and places it at the given local position.
        var display =
            NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/OnlineEventUI") as GameObject).GetComponent
                <OnlineEventUI>();
        display.name = "OnlineEventUI";
        display.transform.localPosition = localPosition;
        return display;
    }

    private void Start()
    {
        // The countdown starts only after SetupItems has filled the labels.
        SetupItems();
        StartCoroutine(Countdown());
    }

    private void SetupItems()
    {
        _collider = gameObject.GetComponent<BoxCollider>();
        _time.text = string.Empty;
        _label.text = CommonData.Instance.TranslatedString(5025103);
        _sfx.SetActive(false);

        // Clicks go to OnClicked on this same object; the double-click preventer sits in front of
        // the reward request.
        MainUIGeneral.AddUIButtonMessage(gameObject, gameObject, "OnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(gameObject);
    }

    private IEnumerator Countdown()
    {
        // The event is fetched again after every tick, so a replaced event is picked up and a null
        // one ends the loop.
        OnlineEvent oe = GameApp.Instance.ActivityData.OnlineEvent;
        while (oe != null)
        {
            if (oe.SecondsLeft > 0)
            {
                if (_sfx != null && _sfx.activeSelf)
                {
                    _sfx.SetActive(false);
                }
                // A pulse tween left from an earlier ready state, after OnClicked restarted the
                // countdown, is removed and full alpha restored.
                TweenAlpha ta = _label.GetComponent<TweenAlpha>();
                if (ta != null)
                {
                    _label.alpha = 1f;
                    Destroy(ta);
                }
                // Adding 0.5 before the int cast rounds to the nearest second, so 3599.6 becomes
                // 3600, which is exactly one hour.
                TimeSpan ts = new TimeSpan(0, 0, (int) (oe.SecondsLeft + 0.5f));
                // Days and hours are shown one higher than the whole count: 90000 s (1 day 1 h)
                // shows 2 days, and 3700 s (1 h) shows 2 hours. Under an hour, minutes and seconds
                // are shown, e.g. 125 s gives 2 and 5.
                if (ts.Days > 0)
                {
                    _time.text = string.Format(MainUIGeneral.FormatString(5025100), ts.Days + 1);
                }
                else if (ts.Hours > 0)
                {
                    _time.text = string.Format(MainUIGeneral.FormatString(5025101), ts.Hours + 1);
                }
                else
                {
                    _time.text = string.Format(MainUIGeneral.FormatString(5025102), ts.Minutes, ts.Seconds);
                }
                yield return new WaitForSeconds(0.9f);
                oe = GameApp.Instance.ActivityData.OnlineEvent;
            }
            else
            {
                // Ready state: the label pulses between alpha 0.3 and 1, the time is cleared and
                // the effect is shown. The loop then stops, so nothing is polled until a click
                // restarts it.
                _label.text = CommonData.Instance.TranslatedString(5025104);

                _label.alpha = 0.3f;
                TweenAlpha ta = TweenAlpha.Begin(_label.gameObject, 1f, 1f);
                ta.method = UITweener.Method.EaseInOut;
                ta.style = UITweener.Style.PingPong;

                _time.text = string.Empty;
                _sfx.SetActive(true);
                break;
            }

            
        }
    }
    private void OnClicked(GameObject src)
    {
        OnlineEvent oe = GameApp.Instance.ActivityData.OnlineEvent;
        // Clicks before the countdown ends do nothing. The request claims the event's
        // RequiredDayCount, and a failed reply also does nothing.
        if (oe != null && oe.SecondsLeft <= 0)
        {
            GameApp.Instance.MsgHandler.GetOnlineReward(oe.RequiredDayCount,
                (_msg) =>
                {
                    GetOnlineRewardMsg msg = _msg as GetOnlineRewardMsg;
                    if (msg.m_Result)
                    {
                        // refresh mail
                        GameApp.Instance.SelfData.ResetMailGotTime(1);
                        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);

                        UIPageManager.UIPage page = Main.Instance.PageManager.Peek();
                        string itemGotStr = CommonData.Instance.TranslatedString(5001260);
                        string mailGotStr = CommonData.Instance.TranslatedString(5001259);
                        UIMessageBox.Show(page.PagePanel, string.Empty, itemGotStr, mailGotStr,
                                           () =>
                                           {
                                               // The button is removed once the reply carries no
                                               // next online event; otherwise it counts down again.
                                               if (msg.m_OnlineEvent == null)
                                               {
                                                   Destroy(gameObject);
                                               }
                                               else
                                               {
                                                   // The default label text comes back before the
                                                   // countdown restarts; the pulse tween is removed on
                                                   // its first tick.
                                                   _label.text = CommonData.Instance.TranslatedString(5025103);
                                                   StartCoroutine(Countdown());
                                               }
                                           });
                    }
                });
        }
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
