/*
 * Wraps the card menu as a page. Show creates a panel under the top page and, when missing, the
 * menu prefab, and gives it five callbacks: edit group, feed, rank up, bag and sale. Each callback
 * stores its target page name in pushPage. If the menu has a current sub-menu, that menu's leave
 * is played and PushSubPage does the push; otherwise the menu is destroyed and the page is pushed
 * at once. Hide destroys the panel and clears both references.
 */
using UnityEngine;

//////////////////////////////////////////////////////////////////////////
// FUNCTION: UI Card Menu Page Manager
public class UICardMenu : UIPageManager.UIPage {
		
	public int CurrentGroup{
		get{ return _currentGroup; }
		set{ _currentGroup = value; }
	}
	
	public override string Name {
		get { return "UICardMenu"; }
	}
	
	public override UIPanel PagePanel {
		get { return cardMenuPanel.GetComponent<UIPanel>(); }
	}
	
	private UIPageManager mainPageManager;
	private GameObject cardMenu;
	private GameObject cardMenuPanel;
	private int _currentGroup;
	/// <summary>
	/// Name of the page to push after the sub-menu leaves; read later by PushSubPage.
	/// </summary>
	private string pushPage = string.Empty;
	
	private void Start(){
	}
	
    public override void Show(UIPageManager.UIPage topPage)
    {
        // The panel survives FakeHiding, so a later Show reuses it and only rebuilds the menu.
        if (cardMenuPanel == null)
        {
            cardMenuPanel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            cardMenuPanel.name = "CardMenuPanel";
            cardMenuPanel.AddComponent<UIPanel>();
        }
        if (cardMenu != null) { return; }

            GameObject cardMenuAsset = Resources.Load("UILocal/Prefabs/CardMenuManager") as GameObject;
            cardMenu = NGUITools.AddChild(cardMenuPanel, cardMenuAsset);

            CardMenuManager cmm = cardMenu.GetComponent<CardMenuManager>();

            // A new list replaces any callbacks the prefab held, in the order edit, feed, rank up,
            // bag, sale.
            cmm.MenuBtnFunction = new System.Collections.Generic.List<CardMenuManager.MenuBtnDelegate>();
            cmm.MenuBtnFunction.Add(ShowEditCardGroup);
            cmm.MenuBtnFunction.Add(ShowFeedCardPage);
            cmm.MenuBtnFunction.Add(ShowCardRankUpPage);
            cmm.MenuBtnFunction.Add(ShowCardBag);
            cmm.MenuBtnFunction.Add(ShowCardSale);

        // Cleared on every Show so that a target from an earlier visit is not reused.
        pushPage = string.Empty;
    }

    public override void Hide(){
		if(cardMenuPanel != null)
		{
			Object.DestroyImmediate(cardMenuPanel);
		}
	
		CleanUp();
	}
	
	public override void Initialize(UIPageManager manager){
		mainPageManager = manager;		
	}
	
	private void ShowEditCardGroup(){
		if(cardMenu == null 
			|| cardMenu.GetComponent<CardMenuManager>() == null)
		{
			// The group id falls back to 0 when there is no menu manager to read it from.
			Game.GameApp.Instance.SelfData.CurrentGroupID = 0;
		}
		else
		{
			Game.GameApp.Instance.SelfData.CurrentGroupID = cardMenu.GetComponent<CardMenuManager>().CurrentGroup;
		}		

		pushPage = "UIEditGroup";
		
		if(cardMenu.GetComponent<CardMenuManager>().CurrentMenu != null)
		{
			// The leave call receives PushSubPage, which hides the menu and does the push once the
			// sub-menu has left.
			cardMenu.GetComponent<CardMenuManager>().CurrentMenu.GetComponent<CardMenu>().LeaveCardMenuPage(PushSubPage);
		}
		else
		{
			FakeHiding();
			mainPageManager.PushPage(pushPage);
		}
	}
	
	private void ShowFeedCardPage(){
		pushPage = "UIFeedCardPage";
		
		if(cardMenu.GetComponent<CardMenuManager>().CurrentMenu != null)
		{
			cardMenu.GetComponent<CardMenuManager>().CurrentMenu.GetComponent<CardMenu>().LeaveCardMenuPage(PushSubPage);
		}
		else
		{
			FakeHiding();
			mainPageManager.PushPage(pushPage);
		}
	}	
	
	private void ShowCardRankUpPage(){
		pushPage = "UICardRankUp";			
		
		if(cardMenu.GetComponent<CardMenuManager>().CurrentMenu != null)
		{
			cardMenu.GetComponent<CardMenuManager>().CurrentMenu.GetComponent<CardMenu>().LeaveCardMenuPage(PushSubPage);
		}
		else
		{
			FakeHiding();
			mainPageManager.PushPage(pushPage);
		}
	}	
	
	
	private void ShowCardBag(){
		pushPage = "UICardBag";		
		
		if(cardMenu.GetComponent<CardMenuManager>().CurrentMenu != null)
		{
			cardMenu.GetComponent<CardMenuManager>().CurrentMenu.GetComponent<CardMenu>().LeaveCardMenuPage(PushSubPage);
		}
		else
		{
			FakeHiding();
			mainPageManager.PushPage(pushPage);
		}		
	}	
	
	private void ShowCardSale(){
		pushPage = "UICardSale";		
		
		if(cardMenu.GetComponent<CardMenuManager>().CurrentMenu != null)
		{
			cardMenu.GetComponent<CardMenuManager>().CurrentMenu.GetComponent<CardMenu>().LeaveCardMenuPage(PushSubPage);
		}
		else
		{
			FakeHiding();
			mainPageManager.PushPage(pushPage);
		}		
	}
	
	/// <summary>
	/// Pushes whichever page the most recent menu callback stored in pushPage.
	/// </summary>
	private void PushSubPage(UIPageAnimation uiPageAnim){
		FakeHiding();
		mainPageManager.PushPage(pushPage);
	}
	
	
	/// <summary>
	/// Removes only the menu and keeps cardMenuPanel.
	/// </summary>
	private void FakeHiding(){
		Destroy(cardMenu);
		cardMenu = null;
	}
	
	private void CleanUp(){
		cardMenuPanel = null;
		cardMenu = null;
	}
}
