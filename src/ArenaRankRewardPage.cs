/*
 * Shows the top-rank reward tiers of the currently available PVP event, two per page, in a
 * swipeable TouchScrollPanel with left and right arrows. Show creates the panel once and then
 * checks for an event. With no event it shows a message box and pops itself; otherwise it builds
 * the contents once: title bar, arrows, scroll panel, arrow buttons and animations. Leaving plays
 * the "leave" clip and calls PopPage 0.25 s later by name through Invoke. Hide destroys everything
 * and clears the fields, so the next Show rebuilds from scratch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

public class ArenaRankRewardPage : UIPageManager.UIPage
{
    /// <summary>
    /// Two items per row and one per column give itemPrePage = 2; LayoutPage and OnPageChanged both
    /// depend on this product.
    /// </summary>
    private const int itemPreRow = 2;
    private const int itemPreCol = 1;
    private const int itemPrePage = itemPreRow * itemPreCol;

    public AnimationClip[] animationClip;
    private UIPageManager manager;
    private GameObject panel;
    private GameObject contents;
    private GameObject leftArrow;
    private GameObject rightArrow;

    public override string Name { get { return "ArenaRankRewardPage"; } }
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }
    public override void Show(UIPageManager.UIPage topPage)
    {
        // The panel is parented under the top page's panel and survives repeated Show calls until
        // Hide clears it.
        if (panel == null)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.name = "ArenaRankRewardPage";
            panel.AddComponent<UIPanel>();
        }

        PVPEvent avPvpEvent = GameApp.Instance.ActivityData.GetAvailablePVPEvent();
        // With no available event, nothing below is built; the OK action pops this page off the
        // manager.
        if(avPvpEvent == null)
        {
            UIMessageBox.Show(
                new UIMessageBoxInfo
                {
                    title = CommonData.Instance.TranslatedString(5000031),
                    infomation = CommonData.Instance.TranslatedString(5001589),
                    okString = CommonData.Instance.TranslatedString(5000014)
                },
                PagePanel,
                new Action[] { () => { manager.PopPage();
                } });
            return;
        }

        // Non-null contents means the page was already built, so a repeated Show does not add a
        // second set of children.
        if (contents != null)
            return;
        contents = NGUITools.AddChild(panel);
        contents.name = "ArenaRankRewardPageContents";
        // SetupArrow must run before the scroll panel and SetupBtn, because OnPageChanged and the
        // button wiring use leftArrow and rightArrow.
        SetupAniTop();
        SetupArrow();
        TouchScrollPanel tsp = SetupTouchScrollPanel(avPvpEvent);
        tsp.Page = 0;
        SetupBtn(tsp.gameObject);
        SetupAnimations();
        PlayEnter();
    }
    public override void Hide()
    {
        // DestroyImmediate removes the panel and all children at once, and the nulled fields make
        // Show's null checks rebuild everything.
        GameObject.DestroyImmediate(panel);
        panel = null;
        contents = null;
        leftArrow = null;
        rightArrow = null;
    }
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    void OnAniTopBtnClicked(bool left)
    {
        // Only the left (back) button is handled: the leave clip plays and PopPage runs after the
        // InvokeCallback delay.
        if (left)
        {
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            PlayLeave("PopPage");
        }
    }

    void SetupAniTop()
    {
        UIGeneralTopTitle top = UIGeneralTopTitle.ShowTopTitle(
            contents,
            CommonData.Instance.TranslatedString(5001522),
            CommonData.Instance.TranslatedString(5000011),
            this.OnAniTopBtnClicked,
            null, null
            );
        GameObject go = top.gameObject;
        go.name = "Ani_Top";

        Vector3 pos = top.title.transform.localPosition;
        pos.z = -5;
        top.title.transform.localPosition = pos;
        pos = top.leftBtnLabel.transform.localPosition;
        pos.z = -5;
        top.leftBtnLabel.transform.localPosition = pos;
    }

    void SetupArrow()
    {
        GameObject o = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        o.name = "Ani_Arrow";
        leftArrow = o.transform.FindChild("LButton").gameObject;
        rightArrow = o.transform.FindChild("RButton").gameObject;

        Vector3 pos = o.transform.localPosition;
        pos.y = -6.3f;
        o.transform.localPosition = pos;
    }
    
    /// <summary>
    /// Places the items of one page. Item index is i * itemPreCol + j, which is simply i here. For
    /// example, item 0 sits at x = -300.4259 and item 1 at -300.4259 + 432.0892 = 131.6633. The y
    /// offset is always multiplied by 0, so both items share the same y. items must hold at least
    /// itemPrePage entries.
    /// </summary>
    void LayoutPage(GameObject[] items)
    {
        Vector3 topLeftEdge = new Vector3(-300.4259f, 55.95648f, 0);
        Vector3 itemPosition;

        for (int i = 0; i < itemPreRow; ++i)
        {
            for (int j = 0; j < itemPreCol; ++j)
            {
                itemPosition = topLeftEdge;
                itemPosition.x += i * 432.0892f;
                itemPosition.y += j * 0;
                items[i * itemPreCol + j].transform.localPosition = itemPosition;
            }
        }
    }

    void MakeItem(GameObject item, object data, string callbackAdapter)
    {
        // The scroll panel hands back entries from prop.Data, which are Data objects; each one
        // fills one reward item.
        Data gd = data as Data;
        item.GetComponent<ArenaRankRewardPageItem>().SetupCardBtn(gd);
    }
    void OnPageChanged(TouchScrollPanel src)
    {
        // Index of the last page. With 5 tiers: 5 / 2 = 2 and the remainder is 1, so lastPage = 2.
        // With 4 tiers: 2 - 1 = 1. With 0 tiers it is -1, so the right arrow stays hidden.
        int lastPage = src.Data.Length / itemPrePage + (src.Data.Length % itemPrePage == 0 ? -1 : 0);
        leftArrow.SetActive(!(src.Page == 0));
        rightArrow.SetActive(src.Page < lastPage);
    }

    TouchScrollPanel SetupTouchScrollPanel(PVPEvent pvpEvent)
    {
        TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();
        prop.itemPrefab = Resources.Load("UILocal/Prefabs/ArenaRankRewardPageItem") as GameObject;
        prop.pageDistance = 1024;

        // topRange holds rank boundaries, and tier i covers topRange[i] through topRange[i + 1] -
        // 1, so it needs one more entry than m_TopRewardGroups. For example, boundaries 1, 2, 4
        // give ranks 1–1 and 2–3.
        List<int> topRange = Game.GameApp.Instance.SelfData.PVPTopRange;
        var tempData = new Data[pvpEvent.m_TopRewardGroups.Count];
        for(int i=0;i<tempData.Length;++i)
        {
            tempData[i] = new Data();
            // Each top reward group entry is an index into m_RewardGroups, which holds that tier's
            // reward list.
            tempData[i].rewards = pvpEvent.m_RewardGroups[pvpEvent.m_TopRewardGroups[i]];
            tempData[i].start = topRange[i];
            tempData[i].end = topRange[i + 1] - 1;
        }

        prop.Data = tempData;
        prop.layoutCallback = this.LayoutPage;
        prop.makeItemCallback = this.MakeItem;
        prop.itemsPerPage = itemPrePage;
        prop.scrollPageChanged = this.OnPageChanged;
        TouchScrollPanel tsp = TouchScrollPanel.CreatePanel(
            contents,
            Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject,
            prop);
        return tsp;
    }

    void SetupBtn(GameObject touchScrollPanel)
    {
        // Clicking an arrow sends PrevPage or NextPage to the scroll panel's GameObject.
        MainUIGeneral.AddUIButtonMessage(
            leftArrow,
            touchScrollPanel,
            "PrevPage",
            UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(leftArrow, "ArenaRankRewardPage", "LeftArrowBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(leftArrow);

        MainUIGeneral.AddUIButtonMessage(
            rightArrow,
            touchScrollPanel,
            "NextPage",
            UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(rightArrow, "ArenaRankRewardPage", "RightArrowBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(rightArrow);
    }

    void SetupAnimations()
    {
        contents.AddComponent<Animation>();
        contents.animation.AddClip(animationClip[0], "enter");
        contents.animation.AddClip(animationClip[1], "leave");
    }

    void PopPage()
    {
        manager.PopPage();
    }

    /// <summary>
    /// Invoke looks up the method on this component by name after 0.25 s, so the callback string
    /// must match a method name here exactly; an empty string schedules nothing.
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
    /// <summary>
    /// One reward tier: the rewards it grants and its inclusive rank range from start to end.
    /// </summary>
    public class Data
    {
        public List<PVPReward> rewards;

        public int start;
        public int end;
    }
}
