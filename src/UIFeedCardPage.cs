/*
 * Shows the card feeding screen inside its own panel under the top page, and keeps the cards
 * chosen there across a detour to a store page. The store callbacks copy the manager's
 * IncreaseCard and FeedCard into fields, destroy only the feeding view and push a store page. The
 * next Show rebuilds the view and hands the saved values back. When Main.Instance.CardForJump is
 * set, Show takes it once as the card to increase.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

public class UIFeedCardPage : UIPageManager.UIPage 
{	
    public override string Name { get { return "UIFeedCardPage"; } }
    public override UIPanel PagePanel { get { return this.panel.GetComponent<UIPanel>(); } }
	
	UIPageManager mainPageManager;
    GameObject feedCardPage;
	GameObject panel;
    Card currentIncress;
    List<Card> currentFeeds;

	void Start () 
	{
	}

    public override void Show ( UIPageManager.UIPage topPage ) 
	{	
        if ( this.feedCardPage != null ) {
            return;
        }
        // The panel is created once and kept across store detours. Only Hide destroys it.
        if(this.panel == null)
        {
            this.panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            this.panel.AddComponent<UIPanel>();
        }
        GameObject feedCardManager = Resources.Load ( "UILocal/Prefabs/FeedCardManager" ) as GameObject;
        this.feedCardPage = NGUITools.AddChild ( this.panel, feedCardManager );
        FeedCardManager manager = this.feedCardPage.GetComponent<FeedCardManager>();
        manager.OnBackFn = LeaveFeedCardPage;
        manager.OnEnterStoreFn = EnterStoreBuyMoneyPage;
        manager.OnEnterGoldStoreFn = EnterBuyGoldPage;

        // A jump card replaces a card saved from a store detour. It is cleared so a later Show
        // does not reuse it.
        if(Main.Instance.CardForJump != null)
        {
            this.currentIncress = Main.Instance.CardForJump;
            Main.Instance.CardForJump = null;
        }
        // Each saved value is handed over once and then cleared, so the view only gets it on the
        // Show right after it was stored.
        if ( this.currentIncress != null ) {
            manager.IncreaseCard = this.currentIncress;
            this.currentIncress = null;
        }
        if ( this.currentFeeds != null ) {
            manager.FeedCard = this.currentFeeds;
            this.currentFeeds = null;
        }
    }

	public override void Hide( )
	{
        // The feeding view is a child of the panel, so destroying the panel below also removes it.
        // Only the field needs clearing here.
        this.feedCardPage = null;
        this.currentIncress = null;
		if ( this.panel != null ) 
		{
            GameObject.DestroyImmediate ( this.panel );
			this.panel = null;
		}
	}
	
	public override void Initialize ( UIPageManager manager ) 
	{
		this.mainPageManager = manager;
	}
	
	public void LeaveFeedCardPage ( ) 
	{
        this.mainPageManager.PopPage();
	}

    public void EnterStoreBuyMoneyPage ( )
    {
        // The selection is read before the view is destroyed, because Show restores the view from
        // these fields when this page is shown again.
        this.currentIncress = this.feedCardPage.GetComponent<FeedCardManager>().IncreaseCard;
        this.currentFeeds = this.feedCardPage.GetComponent < FeedCardManager>().FeedCard;
        GameObject.DestroyImmediate ( this.feedCardPage );
        this.feedCardPage = null;
        this.mainPageManager.PushPage ( "StoreMoneySelectPage" );
    }

    void EnterBuyGoldPage()
    {
        this.currentIncress = this.feedCardPage.GetComponent<FeedCardManager>().IncreaseCard;
        this.currentFeeds = this.feedCardPage.GetComponent < FeedCardManager>().FeedCard;
        GameObject.DestroyImmediate(this.feedCardPage);
        this.feedCardPage = null;
        this.mainPageManager.PushPage("StoreCoinSelectPage");
    }
}
