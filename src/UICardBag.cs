/*
 * Wraps the card bag as a page: Show instantiates the card bag prefab under the top page's panel
 * and hooks OnPageLeave to pop this page. On Hide, the collected card ids and values go to the
 * message handler's LockCard before the instance is destroyed.
 */
using UnityEngine;
using Game;

//////////////////////////////////////////////////////////////////////////
// FUNCTION: UI Card Bag Page Manager
public class UICardBag : UIPageManager.UIPage {
	
	
	public override string Name {
		get { return "UICardBag"; }
	}
	
	public override UIPanel PagePanel {
		get { return cardBag.GetComponent<UIPanel>(); }
	}
	
	private UIPageManager mainPageManager;
	private GameObject cardBag;
    private void Start()
    {
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // Repeated Show calls keep the existing instance.
        if (cardBag != null) { return; }

        GameObject cardBagAsset = Resources.Load("UILocal/Prefabs/CardBagManager") as GameObject;
        cardBag = NGUITools.AddChild(topPage.PagePanel.gameObject, cardBagAsset);

        cardBag.GetComponent<CardBagManager>().OnPageLeaveFunction = OnPageLeave;
    }

    public override void Hide(){
		if(cardBag != null)
		{
			CardBagManager card = cardBag.GetComponent<CardBagManager>();
			// LockCard is sent only when the manager exists and both lists are non-empty.
			if(card != null && card.m_CardIDList.Count>0 && card.m_CardValueList.Count>0)
			{
				Game.GameApp.Instance.MsgHandler.LockCard(card.m_CardIDList, card.m_CardValueList);
			}
			
			Object.DestroyImmediate(cardBag);
			// Nulled so the next Show passes its guard and rebuilds the bag.
			cardBag = null;
		}
    }
	public override void Initialize(UIPageManager manager){
		mainPageManager = manager;
	}
	
	private void OnPageLeave(){
		mainPageManager.PopPage();
	}

    private void OnDestroy()
    {
		MRelease.ClearAllObjectPoint(this);
    }
}
