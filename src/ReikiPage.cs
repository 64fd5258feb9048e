/*
 * A page for UIPageManager that lists cards in a CardSelector. When no enable list is supplied,
 * album cards failing CheckReikiList are disabled. Picking a card opens a CardSampleInfoPage, and
 * its OK pushes CardInfoExPage in Reiki mode. Show builds the panel and contents. Hide destroys
 * the panel and nulls the references, so the next Show builds them again. Back plays the cancel
 * sound and pops the page.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReikiPage : UIPageManager.UIPage
{
	public AnimationClip[] contentsAni;
	
	private GameObject panel;
	private GameObject contents;
	private UIPageManager manager;

	private CardSelector _cardSelector;
	private CardSampleInfoPage _cardSampleInfo;

	private List<Game.Card> albumCards;
	
	private Game.Card card;
	
	public override string Name 
	{
		get { return "ReikiPage"; }
	}
	
	public override void Show (UIPageManager.UIPage p)
	{
		// While contents exist, Show does nothing.
		if (contents != null)
			return;
		
		if (panel == null)
		{
			// After Hide, panel is null, so a new panel with its own UIPanel is made.
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = "ReikiPagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		contents = NGUITools.AddChild(panel);
		contents.name = "ReikiPageContents";
		
		SetupUIWidget();
	}
	
	public override void Hide ()
	{
		// Destroying the panel destroys contents and the selector under it. CleanUp then nulls the
		// fields.
		DestroyImmediate(panel);
		CleanUp();
	}
	
	public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel> (); } }
	
	public override void Initialize (UIPageManager manager)
	{
		this.manager = manager;
	}

	public List<Game.Card> AlbumCards
	{
		get{
			// The album list is fetched once and cached until CleanUp.
			if(albumCards == null)
			{
				albumCards = MainUIGeneral.GetCardAlbumList();
			}
			return albumCards;
		}
	}

	// Use this for initialization
	void Start () 
	{
	
	}

	private void SetupUIWidget()
	{
		SetupCardSelector(MainUIGeneral.FormatString(5001714), (CardSelector cardSelector)=> {	// "可用练气术符的卡牌一览"
				GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
				manager.PopPage();
		}, 
		                  (Game.Card cardBtnOnSelect, UILabel bottomLeft, UILabel bottomRight)=>{	// "卡牌按键点击后的响应函数"
					card = cardBtnOnSelect;

					// This does nothing while _cardSampleInfo is still set.
					SetupCardSampleInfo(card, (UIPageAnimation onFinish)=>{ //"点击确定"
						ShowCardInfoPage();
					}, (UIPageAnimation onFinish)=>{ //"点击取消"
					});

		}, (List<Game.Card> cardOnSelect, Dictionary<string, CardEnable> enableList)=>{	// "根据什么状态决定卡牌可选择性"

					return GetEnableList(cardOnSelect, enableList);

				}, null);
	}

	void SetupCardSelector(string title, CardSelector.CardSelectorEvent onBack, CardSelector.CardSelect onSelect, 
	                                     CardSelector.CardEnableEvent enableFN, List<Game.Card> cardListShow)
	{
		// Only one selector is created while the field is set.
		if(_cardSelector != null)
			return;

		// Collects every non-null card from all card groups.
		List<Game.Card> cardsInUsing = new List<Game.Card>();
		List<List<Game.Card>> cardListGroup = Game.GameApp.Instance.SelfData.AllCardGroupDataList;
		for(int i=0; i<cardListGroup.Count; ++i)
		{
			for(int j=0; j<cardListGroup[i].Count; ++j)
			{
				if(cardListGroup[i][j] != null)
					cardsInUsing.Add(cardListGroup[i][j]);
			}
		}
		
		CardSelector.SingleProperties property = new CardSelector.SingleProperties();
		property.titleStr = title;
		property.OnBackFN = onBack;
		property.OnCardSelect = onSelect;
		property.cardsInUsing = cardsInUsing;
		property.GetEnableListFN = enableFN;
		property.cardListShow = cardListShow;
		
		_cardSelector = CardSelector.Show(contents, Vector3.zero, property);
	}
		
	void SetupCardSampleInfo(Game.Card card, UIPageEventHandler onOK, UIPageEventHandler onCancel)	
	{
		if(_cardSampleInfo != null)
			return;

		_cardSampleInfo = CardSampleInfoPage.Show(contents, new Vector3(0.0f, 0.0f, -5.0f));
		_cardSampleInfo.OnOKFunction = onOK;
		_cardSampleInfo.OnCancelFunction = onCancel;
		_cardSampleInfo.ShowCardSamplePage(card, string.Empty);
	}

	Dictionary<string, CardEnable> GetEnableList(List<Game.Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
	{
		Dictionary<string, CardEnable> enableList = new Dictionary<string, CardEnable>();
		
		// With no list supplied, only failing album cards get an entry keyed by ID, set to
		// Disable. A supplied list is returned unchanged.
		if(enableCardList == null)
		{
			List<Game.Card> _cards = AlbumCards.FindAll(
				delegate (Game.Card card){
					if(card.CheckReikiList())
					return false;
					return true;
				}
			);
			foreach(Game.Card _card in _cards)
			{
				enableList[_card.ID] = CardEnable.Disable;
			}
		}
		else
		{
			enableList = enableCardList;
		}

		return enableList;
	}

	private void ShowCardInfoPage()
	{
		// The card and type are set before PushPage, so the pushed page can read them.
		Main.Instance.InfoPageCard = card;
		Main.Instance.InfoPageType = CardInfoExPage.WidgetType.Reiki;
		CardInfoExPage page = Main.Instance.PageManager.PushPage("CardInfoExPage") as CardInfoExPage;
	}

	private void CleanUp()
	{
		panel = null;
		albumCards = null;
		CleanPart();
	}
	
	private void CleanPart()
	{
		contents = null;
		_cardSelector = null;
		_cardSampleInfo = null;
	}
	
	/// <summary>
	/// Removes the selector and contents but keeps the panel and the album cache. CleanPart then
	/// clears the fields so Show can rebuild.
	/// </summary>
	private void FakeHiding()
	{
		if(_cardSelector != null)
			DestroyImmediate(_cardSelector);
		
		if(contents != null)
			DestroyImmediate(contents);
		
		CleanPart();
	}
}
