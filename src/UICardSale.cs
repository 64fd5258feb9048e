/*
 * Wraps card sale as a page: Show instantiates the sale prefab under the top page's panel and
 * hooks its leave callback to pop this page. Hide destroys the instance and clears the reference
 * so a later Show rebuilds it.
 */
using UnityEngine;

//////////////////////////////////////////////////////////////////////////
// FUNCTION: UI Card Sale Page Manager
public class UICardSale : UIPageManager.UIPage {
			
	public override string Name {
		get { return "UICardSale"; }
	}
	
	public override UIPanel PagePanel {
		get { return cardSale.GetComponent<UIPanel>(); }
	}
	
	private UIPageManager mainPageManager;
	private GameObject cardSale;

    private void Start()
    {
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // Repeated Show calls keep the existing instance.
        if (cardSale != null) { return; }

        GameObject CardSaleAsset = Resources.Load("UILocal/Prefabs/CardSaleManager") as GameObject;
        cardSale = NGUITools.AddChild(topPage.PagePanel.gameObject,CardSaleAsset);

        CardSaleManager card = cardSale.GetComponent<CardSaleManager>();
        card.OnCardSalePageLeave = OnCardSalePageLeave;
    }

    public override void Hide(){
		if(cardSale != null)
		{
			Object.DestroyImmediate(cardSale);
			cardSale = null;
		}
    }
	public override void Initialize(UIPageManager manager){
		mainPageManager = manager;
	}
	
	private void OnCardSalePageLeave(){
		mainPageManager.PopPage();
	}

    private void OnDestroy()
    {
		MRelease.ClearAllObjectPoint(this);
    }
}
