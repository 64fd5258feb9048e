/*
 * Shows the arena designation rewards for the currently available PVP event as a paged list with
 * three entries per page. Show builds the panel once. If no event exists, it only shows a message
 * box whose OK button pops the page. Otherwise it builds the title bar, the arrow buttons and a
 * TouchScrollPanel fed with one Data entry per designation that has a reward group. The scroll
 * panel calls back into LayoutPage, MakeItem and OnPageChanged, while the arrows send PrevPage and
 * NextPage messages to it. Hide destroys everything and clears the references, so the next Show
 * rebuilds from scratch.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using System;

public class ArenaDesignationRewardPage : UIPageManager.UIPage
{
    #region Pages
    const int itemPreRow = 1;
    const int itemPreCol = 3;
    /// <summary>
    /// Items per scroll page: one column of three rows, so entries 0-2 form page 0, entries 3-5
    /// form page 1, and so on.
    /// </summary>
    const int itemPrePage = itemPreRow * itemPreCol;
    #endregion

    #region Animations
    /// <summary>
    /// Must hold at least two clips, because SetupAnimations registers index 0 as "enter" and index
    /// 1 as "leave".
    /// </summary>
    public AnimationClip[] animationClip;
    #endregion


    /// <summary>
    /// One reward entry, handed to ArenaDesignationRewardPageItem.SetupItem through MakeItem.
    /// </summary>
    public class Data
    {
        public enum TYPE
        {
            GOT,
            NONEGOT,
        }

        /// <summary>
        /// Position in the event's rank reward group list, not in the built Data list, because
        /// entries without a reward group are skipped.
        /// </summary>
        public int DesignationIdx;
        public List<PVPReward> rewards;
        public int rankRange;
        /// <summary>
        /// GOT when the designation index is at or below the player's current designation index
        /// from GetDesignationIdx, otherwise NONEGOT.
        /// </summary>
        public TYPE type = TYPE.NONEGOT;
    }
    #region UI Pages
    private UIPageManager manager;
    private GameObject panel;
    private GameObject contents;
    private GameObject leftArrow, rightArrow;
    #endregion

    #region UIPage Overrides
    // from UIPage
    public override string Name
    {
        get
        {
            return "ArenaDesignationRewardPage";
        }
    }

    // from UIPage
    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    // from UIPage
    public override void Show(UIPageManager.UIPage topPage)
    {
        // create
        if (panel == null)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.name = "ArenaDesignationRewardPage";
            panel.AddComponent<UIPanel>();       
        }

        // Contents already exist, so the page is left as it is; only Hide clears this reference
        // and allows a rebuild.
        if (contents)
            return;

        PVPEvent pvpEvent = GameApp.Instance.ActivityData.GetAvailablePVPEvent();
        // With no available event, only the message box is shown and contents stays null, so a
        // later Show tries again.
        if (pvpEvent == null)
        {
            UIMessageBox.Show(new UIMessageBoxInfo()
            {
                title = CommonData.Instance.TranslatedString(5000031),
                infomation = CommonData.Instance.TranslatedString(5001590),
                okString = CommonData.Instance.TranslatedString(5000014)
            },
            PagePanel,
            new System.Action[] {
                () =>
                {
                    manager.PopPage();
                }
            });

            return;
        }

        // add contents
        contents = NGUITools.AddChild(panel);
        contents.name = "ArenaDesignationRewardPageContents";
        SetupAniTop();
        SetupArrow();
        TouchScrollPanel scrollPanel = SetupTouchScrollPanel(pvpEvent);
        SetupBtn(scrollPanel.gameObject);

        SetupAnimations();

        // play animation
        PlayEnter();
    }

    // from UIPage
    public override void Hide()
    {
        // DestroyImmediate removes the panel and all its children at once, and nulling the
        // references makes the next Show create panel and contents anew.
        GameObject.DestroyImmediate(panel);
        panel = null;
        contents = null;
        leftArrow = null;
        rightArrow = null;
    }

    // from UIPage
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }
    #endregion

    #region Underlying functions
    private void OnAniTopBtnClicked(bool left)
    {
        // Only the left (back) button acts: the leave animation plays and PopPage runs 0.25
        // seconds later through InvokeCallback.
        if (left)
        {
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            PlayLeave("PopPage");

        }
    }

    private void SetupAniTop()
    {
        UIGeneralTopTitle top = UIGeneralTopTitle.ShowTopTitle(
            contents,
            CommonData.Instance.TranslatedString(5001523),
            CommonData.Instance.TranslatedString(5000011),
            OnAniTopBtnClicked
            );
        GameObject topObj = top.gameObject;

        topObj.name = "Ani_Top";
        Vector3 ttmp = top.title.transform.localPosition;
        ttmp.z = -5.0f;
        top.title.transform.localPosition = ttmp;

        ttmp = top.leftBtnLabel.transform.localPosition;
        ttmp.z = -5.0f;
        top.leftBtnLabel.transform.localPosition = ttmp;
    }

    private void SetupArrow()
    {
        GameObject arrow = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        arrow.name = "Ani_Arrow";

        // The arrow references are kept so OnPageChanged can show or hide them and SetupBtn can
        // wire them.
        leftArrow = arrow.transform.FindChild("LButton").gameObject;
        rightArrow = arrow.transform.FindChild("RButton").gameObject;

        Vector3 ttmp = arrow.transform.localPosition;
        ttmp.y = -6.3f;
        arrow.transform.localPosition = ttmp;
    }

    private void LayoutPage(GameObject[] items)
    {
        // Entries stack downward from the anchor, 125.4964 units apart. With one column, dPage is
        // always 0 and x stays -267.7; for idx 2, y is 81 - 2 * 125.4964 = -169.9928.
        Vector3 anchorPoint = new Vector3(-267.7f, 81f, 0f);
        Vector3 itemPos;
        float page_distance = 0f;
        float item_distance = -125.4964f;
        for (int dPage = 0; dPage < itemPreRow; dPage++)
            for (int idx = 0; idx < itemPreCol; idx++)
            {
                itemPos = anchorPoint;
                itemPos.x += dPage * page_distance;
                itemPos.y += idx * item_distance;
                // items must hold at least itemPrePage objects, indexed row by row.
                items[dPage * itemPreCol + idx].transform.localPosition = itemPos;
            }
    }

    private void MakeItem(GameObject item, object data, string callbackAdapter)
    {
        // data comes from sp_props.Data; the as-cast yields null for anything that is not a Data.
        item.GetComponent<ArenaDesignationRewardPageItem>().SetupItem(data as Data);
    }

    private void OnPageChanged(TouchScrollPanel src)
    {
        // Index of the last page, ceiling(count / 3) - 1: 7 entries give 2 + 0 = 2 and 6 entries
        // give 2 - 1 = 1. The left arrow hides on page 0 and the right arrow hides on the last
        // page.
        int lastPage = src.Data.Length / itemPrePage + (src.Data.Length % itemPrePage == 0 ? -1 : 0);
        leftArrow.SetActive(src.Page != 0);
        rightArrow.SetActive(src.Page < lastPage);
    }

    private TouchScrollPanel SetupTouchScrollPanel(PVPEvent pvpEvent)
    {
        TouchScrollPanel.Properties sp_props = new TouchScrollPanel.Properties();
        sp_props.itemPrefab = Resources.Load("UILocal/Prefabs/ArenaDesignationRewardPageItem") as GameObject;
        sp_props.pageDistance = 1024.0f;
        List<int> rankRewardGroups = pvpEvent.m_RankRewardGroups;
        List<int> rankRange = CommonData.Instance.GameSettings.GetRankRange();
        int score = GameApp.Instance.SelfData.GetPVPScoreRecord(pvpEvent.m_EventID).Score;
        int rankIdx, designationAcquireScore;
        // rankIdx is the player's designation index for this event's score; every entry at or
        // below it is marked GOT.
        rankIdx = Main.Instance.arena.GetDesignationIdx(ref score, out designationAcquireScore);

        List<Data> data = new List<Data>();
        Data item;
        for(int i = 0; i< rankRewardGroups.Count; ++i)
        {
            // A group value of -1 means the designation has no reward and gets no entry. rankRange
            // must have an entry for every index i used here.
            if (rankRewardGroups[i] == -1) continue;
            item = new Data();
            item.DesignationIdx = i;
            item.rewards = pvpEvent.m_RewardGroups[rankRewardGroups[i]];
            item.type = i <= rankIdx ? Data.TYPE.GOT : Data.TYPE.NONEGOT;
            item.rankRange = rankRange[i];
            data.Add(item);
        }
        
        sp_props.Data = data.ToArray();
        sp_props.layoutCallback = LayoutPage;
        sp_props.makeItemCallback = MakeItem;
        sp_props.itemsPerPage = itemPrePage;
        sp_props.scrollPageChanged = OnPageChanged;

        TouchScrollPanel sp = TouchScrollPanel.CreatePanel(contents,
            Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, 
            sp_props);
        
        // Finds the page to open: viewIdx is the one-based position of the first NONEGOT entry, or
        // the count when every entry is GOT.
        int viewIdx = data.Count;
        for (int i = 0; i < data.Count; ++i)
            if (data[i].type == Data.TYPE.NONEGOT)
            {
                viewIdx = i+1;
                break;
            }

        // Uses the same ceiling(viewIdx / 3) - 1 formula as OnPageChanged. A first NONEGOT at
        // index 4 gives viewIdx 5, so the page is 5 / 3 + 0 = 1, which holds entries 3-5.
        sp.Page = viewIdx / itemPrePage + (viewIdx%itemPrePage == 0 ? -1 : 0);

        return sp;
    }

    private void SetupBtn(GameObject touchScrollPanel)
    {
        // The arrows send PrevPage and NextPage as messages to the scroll panel's object rather
        // than calling it directly.
        MainUIGeneral.AddUIButtonMessage(leftArrow, touchScrollPanel, "PrevPage");
        MainUIGeneral.AddCourseButton(leftArrow, "ArenaRankRewardPage", "LeftArrowBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(leftArrow);

        MainUIGeneral.AddUIButtonMessage(rightArrow, touchScrollPanel, "NextPage");
        MainUIGeneral.AddCourseButton(rightArrow, "ArenaRankRewardPage", "RightArrowBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(rightArrow);
    }

    private void SetupAnimations()
    {
        contents.AddComponent<Animation>();
        contents.animation.AddClip(animationClip[0], "enter");
        contents.animation.AddClip(animationClip[1], "leave");
    }

    private void PopPage()
    {
        manager.PopPage();
    }

    private void InvokeCallback(string callback)
    {
        // Invoke calls the method of this name on this object after 0.25 seconds, so the string
        // must match a method of this class, such as PopPage.
        if (!string.IsNullOrEmpty(callback))
            Invoke(callback, 0.25f);
    }

    private void PlayEnter(string callback = "")
    {
        contents.animation.Play("enter");
        InvokeCallback(callback);
    }

    private void PlayLeave(string callback = "")
    {
        contents.animation.Play("leave");
        InvokeCallback(callback);
    }
    #endregion
}
