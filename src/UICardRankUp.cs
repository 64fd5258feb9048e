/*
 * Wraps card rank-up as a page. Show builds a panel and the rank-up prefab under the top page,
 * hooks the leave and store callbacks, and hands the manager a card to show. A card left in
 * Main.Instance.CardForJump takes precedence and is consumed; otherwise the card saved before a
 * store visit is used. The store callbacks save the current card, destroy the prefab and push a
 * store page, so a later Show can restore the same card.
 */
using UnityEngine;
using Game;
public class UICardRankUp : UIPageManager.UIPage {
		
	public override string Name {
		get { return "UICardRankUp"; }
	}
	
	public override UIPanel PagePanel {
		get { return panel.GetComponent<UIPanel>(); }
	}
	
	private UIPageManager mainPageManager;
	private GameObject cardRankUp;
	private GameObject panel;
	
	private Card currentRankupCard;
    private void Start()
    {
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // Repeated Show calls keep an existing prefab instance.
        if (cardRankUp != null) { return; }

        // The panel is kept across store visits; only the prefab is rebuilt.
        if (panel == null)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.AddComponent<UIPanel>();
        }

        GameObject cardRankUpAsset = Resources.Load("UILocal/Prefabs/CardRankUpManager") as GameObject;
        cardRankUp = NGUITools.AddChild(panel, cardRankUpAsset);

        CardRankUpManager crum = cardRankUp.GetComponent<CardRankUpManager>();
        crum.OnCardRankUpLeave = LeaveCardRankUp;
        crum.OnEnterStoreFn = EnterStoreBuyMoneyPage;
        crum.OnEnterGoldStoreFn = EnterStoreBuyGoldPage;

        
        if (Main.Instance.CardForJump != null)
        {
            currentRankupCard = Main.Instance.CardForJump;
            Main.Instance.CardForJump = null;
        }
        // The card is handed over once and then cleared, so it is not passed again on a later
        // Show.
        if (currentRankupCard != null)
        {
            crum.CardOnRankUp = currentRankupCard;

            currentRankupCard = null;
        }
    }

    public override void Hide(){
		if(panel != null)
		{
			Object.DestroyImmediate(panel);
			panel = null;
		}
	}
	
	public override void Initialize(UIPageManager manager){
		mainPageManager = manager;
	}
	
	public void LeaveCardRankUp(CardRankUpManager manager){
		mainPageManager.PopPage();
	}
	
	public void EnterStoreBuyMoneyPage(CardRankUpManager manager)
	{
		currentRankupCard = cardRankUp.GetComponent<CardRankUpManager>().CardOnRankUp;
		
		// Destroyed immediately and nulled so that the next Show passes its guard and rebuilds.
		Object.DestroyImmediate(cardRankUp);
		cardRankUp = null;
		
        
		mainPageManager.PushPage("StoreMoneySelectPage");
	}
	
	public void EnterStoreBuyGoldPage(CardRankUpManager manager)
	{
		currentRankupCard = cardRankUp.GetComponent<CardRankUpManager>().CardOnRankUp;
		
		Object.DestroyImmediate(cardRankUp);
		cardRankUp = null;
		
		mainPageManager.PushPage("StoreCoinSelectPage");
	}
}
