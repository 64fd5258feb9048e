/*
 * Arena reward menu page with four buttons, each opening a sub-page, and a back button. Show
 * creates the panel once, then either shows a message and pops when there are no PVP events, or
 * builds contents, title, buttons and animations and plays "enter". A button click calls the
 * method named after its page. That method disables every button collider, plays "leave", and 0.25
 * s later invokes the underscored method. The underscored method destroys only the contents and
 * pushes the sub-page, leaving the panel for the next Show to rebuild into.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ArenaRewardPage : UIPageManager.UIPage, ArenaInfoPage.Arg
{
    /// <summary>
    /// Must match the length of buttonPageName and the four consecutive text ids starting at
    /// 5001521.
    /// </summary>
    private const int btnCount = 4;

    public AnimationClip[] animationClip;
    private UIPageManager manager;
    private GameObject panel;
    private GameObject contents;
    private List<GameObject> pageButtons;
    /// <summary>
    /// Each name is both the method the button message calls on this object and, through its
    /// underscored twin, the page pushed.
    /// </summary>
    private string[] buttonPageName = { "ArenaRankPage",
                                        "ArenaRankRewardPage",
                                        "ArenaDesignationRewardPage",
                                        "ArenaInfoPage" };

    /// <summary>
    /// As ArenaInfoPage.Arg this page always reports LastWeek.
    /// </summary>
    public ArenaInfoPage.Type type { get { return global::ArenaInfoPage.Type.LastWeek; } }
    public override string Name { get { return "ArenaRewardPage"; } }
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }
    public override void Show(UIPageManager.UIPage topPage)
    {
        if (panel == null)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.name = "ArenaRewardPage";
            panel.AddComponent<UIPanel>();
        }

        if (Game.GameApp.Instance.ActivityData.PVPEventsIsEmpty())
        {
            UIMessageBox.Show(
                new UIMessageBoxInfo
                {
                    title = CommonData.Instance.TranslatedString(5000031),
                    infomation = CommonData.Instance.TranslatedString(5001587),
                    okString = CommonData.Instance.TranslatedString(5000014)
                },
                PagePanel,
                new Action[] { () => { manager.PopPage(); } });
            return;
        }

        // No built-once guard here: every Show that passes the event check adds new contents,
        // while FakeHiding destroys the previous contents before a sub-page is pushed.
        contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ArenaRewardPageContents") as GameObject);
        // The list must exist before SetupAniTop, which adds the back button to it.
        pageButtons = new List<GameObject>();
        SetupAniTop();
        SetupBtn();
        SetupAnimations();
        PlayEnter();
    }
    public override void Hide()
    {
        GameObject.DestroyImmediate(panel);
        panel = null;
        contents = null;
    }
    /// <summary>
    /// Destroys only the contents, keeping the panel and its UIPanel, so when this page shows again
    /// Show can rebuild inside the same panel.
    /// </summary>
    private void FakeHiding()
    {
        GameObject.DestroyImmediate(contents);
        pageButtons = null;
        contents = null;
    }
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    void OnAniTopBtnClicked(bool left)
    {
        if (left)
        {
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            // Disabling colliders blocks further clicks during the 0.25 s before PopPage runs.
            EnableButton(false);
            PlayLeave("PopPage");
        }
    }

    void SetupAniTop()
    {
        UIGeneralTopTitle top = UIGeneralTopTitle.ShowTopTitle(
            contents,
            CommonData.Instance.TranslatedString(5001508),
            CommonData.Instance.TranslatedString(5000011),
            this.OnAniTopBtnClicked,
            null, null
            );
        GameObject go = top.gameObject;
        go.name = "Ani_Top";

        // The back button is tracked with the page buttons, so EnableButton disables it as well.
        pageButtons.Add(top.leftButton.gameObject);
    }

    void SetupBtn()
    {
        GameObject o;
        GameObject prefabBtn = Resources.Load("UILocal/Prefabs/ArenaRewardPageButton") as GameObject;
        // Each button sits 82 units below the previous one, giving y = 97.47, 15.47, -66.53 and
        // -148.53.
        Vector3 startPos = new Vector3(0.94f, 97.47f, 0);
        for (int i = 0; i < btnCount; ++i)
        {
            o = NGUITools.AddChild(contents, prefabBtn);
            o.name = "ArenaRewardPageButton_" + i;
            o.transform.localPosition = startPos;
            startPos.y += -82;
            WidgetsCollector collector = o.GetComponent<WidgetsCollector>();
            (collector.collects[0] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(i + 5001521);
            // The click sends buttonPageName[i] as a message to this page's own GameObject, which
            // reaches the matching method below.
            MainUIGeneral.AddUIButtonMessage(o, base.gameObject, buttonPageName[i], UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(o, "ArenaPage", buttonPageName[i] + "Btn");
            MainUIGeneral.AddUIButtonSoundPlayer(o, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(o);
            pageButtons.Add(o);
        }
    }

    void SetupAnimations()
    {
        contents.AddComponent<Animation>();
        contents.animation.AddClip(animationClip[0], "enter");
        contents.animation.AddClip(animationClip[1], "leave");
    }

    /// <summary>
    /// Underscored methods run through Invoke after the leave clip has started, then tear down the
    /// contents and push the target page.
    /// </summary>
    void _ArenaRankPage()
    {
        FakeHiding();
        manager.PushPage("ArenaRankPage");
    }

    void _ArenaRankRewardPage()
    {
        FakeHiding();
        manager.PushPage("ArenaRankRewardPage");
    }

    void _ArenaDesignationRewardPage()
    {
        FakeHiding();
        manager.PushPage("ArenaDesignationRewardPage");
    }

    void _ArenaInfoPage()
    {
        FakeHiding();
        manager.PushPage("ArenaInfoPage");
    }

    /// <summary>
    /// Click handlers play the leave clip and schedule the underscored method of the same page.
    /// </summary>
    void ArenaRankPage()
    {
        EnableButton(false);
        PlayLeave("_ArenaRankPage");
    }

    void ArenaRankRewardPage()
    {
        EnableButton(false);
        PlayLeave("_ArenaRankRewardPage");
    }

    void ArenaDesignationRewardPage()
    {
        EnableButton(false);
        PlayLeave("_ArenaDesignationRewardPage");
    }

    void ArenaInfoPage()
    {
        EnableButton(false);
        PlayLeave("_ArenaInfoPage");
    }

    /// <summary>
    /// Every tracked button must carry a BoxCollider, or GetComponent returns null here.
    /// </summary>
    void EnableButton(bool enable)
    {
        foreach (GameObject go in pageButtons)
        {
            BoxCollider c = go.GetComponent<BoxCollider>();
            c.enabled = enable;
        }
    }

    void PopPage()
    {
        manager.PopPage();
    }

    /// <summary>
    /// Runs the named method on this component after 0.25 s; an empty name schedules nothing.
    /// </summary>
    void InvokeCallback(string callback)
    {
        if (!string.IsNullOrEmpty(callback))
            Invoke(callback, 0.25f);
    }
    void PlayEnter(string callback = "")
    {
        contents.animation.Play("enter");
        InvokeCallback(callback);
    }
    void PlayLeave(string callback = "")
    {
        contents.animation.Play("leave");
        InvokeCallback(callback);
    }
}
