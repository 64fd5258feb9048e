/*
 * Lists purchasable products in a six-per-page scroll panel. Show records the parent page and
 * requests the list. The reply sorts the products, builds the widgets once and opens page 0. A
 * failed list offers a retry, and an empty list shows a message and leaves. A click asks for
 * confirmation and then sends the purchase. The result updates coin totals and shows a message,
 * and for missing coin it offers a jump to StoreCoinSelectPage. Leaving plays the "leave" clip and
 * calls a completion method by name 0.25 s later.
 */
using System;
using System.Runtime.CompilerServices;
using Algorithms;
using Game;
using System.Collections.Generic;
using UnityEngine;

public class StoreMoneySelectPage : UIPageManager.UIPage
{
	public enum Type
	{
		Combat,
		Store,
	};
	[SerializeField]
	private Type type = Type.Store;
	[SerializeField]
	private string titlePrefab = "UILocal/Prefabs/Top_Ani";
	[SerializeField]
	private string itemPrefab = "UILocal/Prefabs/StoreMoneySelectPageItem";
	[SerializeField]
	private string arrowPrefab = "UILocal/Prefabs/Ani_Arrow";
	[SerializeField]
	private AnimationClip[] coinSelectContentsAni;
	/// <summary>
	/// The grid spacing: items sit at x ±210 and y +120, 0 or -120.
	/// </summary>
	private Vector2 itemUnit = new Vector2(210, 120);
	private float itemYShift = -20f;
	/// <summary>
	/// Holds Time.time of the last successful list fetch, starting at -60.
	/// </summary>
	private float productGotTime = -60;

	private GameObject panel;
	private GameObject contents;
	private GameObject leftArrow;
	private GameObject rightArrow;
	private TouchScrollPanel itemPanel;
	private UIPageManager manager;
	/// <summary>
	/// Holds the parent page from Show until the list arrives, then is cleared so later replies do
	/// not rebuild the widgets.
	/// </summary>
	private UIPageManager.UIPage tmp = null;
	private int page = 0;

	private List<AppStore.Product> productList;
	private AppStore.Product currentSelect = null;

	public override string Name { get { return "StoreMoneySelectPage"; } }
	public List<AppStore.Product> ProductList
	{
		get
		{
			return productList;
		}
		set
		{
			productList = value;
			// Every assignment sorts the new list by each product's Num.
			SortList.Sort<AppStore.Product, int>(productList, (AppStore.Product x) => x.Num);
		}
	}

	public override void Show(UIPageManager.UIPage p)
	{
		if (panel == null)
		{
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = "StoreMoneySelectPagePanel";
			panel.AddComponent<UIPanel>();
		}
		tmp = p;
		// The listener is set before the request so the reply goes to _OnGetProductList.
		GameApp.Instance.MsgHandler.Listener.OnGetItemListPurchaseMoney = _OnGetProductList;
		GameApp.Instance.MsgHandler.GetItemListPurchaseMoney();
	}

	public override void Hide()
	{
		DestroyImmediate(panel);
		CleanUp();
	}

	public override UIPanel PagePanel
	{
		get
		{
			return this.panel.GetComponent<UIPanel>();
		}
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	private void _OnGetProductList(global::WebMsg msg)
	{
		Game.GetItemListPurchaseMoneyMsg gmsg = msg as GetItemListPurchaseMoneyMsg;
		if (gmsg != null)
		{
			// A null list is replaced with an empty one so Count and ToArray work; the later check
			// on gmsg.m_ProductList still detects the failure.
			ProductList = (gmsg.m_ProductList != null) ? gmsg.m_ProductList : new List<AppStore.Product>();

			if (tmp != null)
			{
				SetupUIWidgets(tmp.PagePanel.gameObject);
				EnterPage(0);
				tmp = null;
			}

			if (gmsg.m_ProductList == null)
			{
				// The first button re-registers the listener and requests again; the second pops
				// the page.
				UIMessageBox.Show(PagePanel,CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5000617), CommonData.Instance.TranslatedString(5000024), delegate { 
					GameApp.Instance.MsgHandler.Listener.OnGetItemListPurchaseMoney = _OnGetProductList;
					GameApp.Instance.MsgHandler.GetItemListPurchaseMoney();
				}, CommonData.Instance.TranslatedString(5000023), delegate { manager.PopPage(); });
			}
			else
			{
				productGotTime = Time.time;

				if (ProductList.Count == 0)
				{
					ShowEmptyProductListMessage();
				}
			}
		}
	}

	private void ShowEmptyProductListMessage()
	{
		UIMessageBox.Show(new UIMessageBoxInfo ()
		{
			title = string.Empty,
			infomation = CommonData.Instance.TranslatedString(5000618),
			okString = CommonData.Instance.TranslatedString(5000014),
		}, contents, PlayAndLeave );
	}

	public void OnBtnClicked(GameObject src)
	{
		// The product comes from the StoreMoneySelectItem on the clicked button's parent.
		currentSelect = src.transform.parent.GetComponent<StoreMoneySelectItem>().ProductInfo;
		Debug.Log(string.Format("Select Product {0}.!!!!", currentSelect.ID));
		UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(5000659), currentSelect.Num, currentSelect.LocalPrice), CommonData.Instance.TranslatedString(5000660), delegate
		{
			GameApp.Instance.MsgHandler.Listener.OnPurchaseMoney = _HandlePurchaseResult;
			GameApp.Instance.MsgHandler.PurchaseMoney(currentSelect.ID);

		}, CommonData.Instance.TranslatedString(5000661), delegate
		{

		});
	}

	private void _HandlePurchaseResult(WebMsg msg)
	{
		PurchaseMoneyMsg msgInfo = msg as PurchaseMoneyMsg;

		Debug.Log(string.Format("PurchaseMoney {0}, {1}", msgInfo.m_Result == PurchaseMoneyResult.OK ? "not ok" : "ok", msgInfo.m_sProductID));

		UIMessageBoxInfo msgBoxInfo = new UIMessageBoxInfo();

		switch (msgInfo.m_Result)
		{
		// On success, m_Price is taken from GoldCoin and m_Number is added to SilverCoin locally.
		case PurchaseMoneyResult.OK:
		{
			ValuePotion.Instance.TrackEvent("purchase_coin",msgInfo.m_Price);
			GameApp.Instance.SelfData.GoldCoin -= msgInfo.m_Price;
			GameApp.Instance.SelfData.SilverCoin += (int)msgInfo.m_Number;
			// Reads currentSelect, so it must still be set when the reply arrives; it is cleared
			// right after.
			msgBoxInfo.infomation = string.Format(MainUIGeneral.FormatString(5000654), currentSelect.Num);
			break;
		}

		case PurchaseMoneyResult.MaxCapacity:
			msgBoxInfo.infomation = CommonData.Instance.TranslatedString(5000655);
			break;

		case PurchaseMoneyResult.NotEnoughtCoin:
			msgBoxInfo.infomation = CommonData.Instance.TranslatedString(5000624);
			// Only this case sets a cancel string, which adds a second button.
			msgBoxInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5006007);
			break;
		case PurchaseMoneyResult.Error:
			msgBoxInfo.infomation = CommonData.Instance.TranslatedString(5000655);
			break;
		}

		currentSelect = null;
		msgBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
		msgBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);

		// For example, NotEnoughtCoin gives count 2: OK calls OnConfirm and cancel calls
		// LeaveToBuyGoldPage. All other results give a single OK.
		int count = string.IsNullOrEmpty(msgBoxInfo.cancelBtnstring) ? 1 : 2;

		Action[] callback = new Action[count];
		callback[0] = OnConfirm;
		if (callback.Length > 1)
		{
			callback[1] = () => {
				LeaveToBuyGoldPage();
			};
		}

		UIMessageBox.Show(msgBoxInfo, PagePanel, callback);
	}

	public void OnLeaveCompleted()
	{
		// Contents are destroyed before the pop, while the panel is kept.
		FakeHiding();
		manager.PopPage();
	}

	public void OnCombatLeaveCompleted()
	{
		// Combat exits spawn the HUD_ContinueGame prefab before popping.
		GameObject o = Instantiate(Resources.Load("UILocal/HUD/HUD_ContinueGame")) as GameObject;
		o.name = "HUD_ContinueGame";
		manager.PopPage();
	}
	public void OnLeaveCompleted2()
	{
		manager.PopPage();
	}

	public void OnConfirm()
	{
		if(type == Type.Store)
			Main.Instance.RefreshUserInfo();
	}

	private void LeaveToBuyGoldPage()
	{
		PlayAnimation ("leave", "EnterBuyGoldPage");
	}

	private void EnterBuyGoldPage ()
	{
		// Runs 0.25 s after the leave clip. It drops the contents and shows the bottom buttons,
		// then pushes the coin page over this one.
		FakeHiding();
		Main.Instance.HideBottomButtons(false);
		manager.PushPage("StoreCoinSelectPage");
	}

	public void OnBackClicked(bool left)
	{
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
		PlayAnimation("leave");
		// Invoke resolves the method by name, so these strings must match the method names.
		Invoke(type == Type.Store?"OnLeaveCompleted2":"OnCombatLeaveCompleted", 0.25f);
	}

	private void SetupUIWidgets(GameObject parent)
	{
		// The widgets are built only once until FakeHiding or Hide clears contents.
		if (contents != null)
		{
			return;
		}

		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "StoreMoneySelectPagePanel";
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild(panel);
		contents.name = "StoreMoneySelectPagePanelContents";
		// Combat places the contents at z -200.
		contents.transform.localPosition = type == Type.Combat? new Vector3(0,0,-200) : Vector3.zero;

		SetupAniTop();
		SetupItems();
		SetupArrow();
		SetupAnimations();
		PlayAnimation("enter");
	}
	private void PlayAnimation(string clipName)
	{
		// This overload skips playing when no Animation exists; the two-argument one below
		// requires it.
		itemPanel.ExtractItems();
		if (contents.animation != null)
			contents.animation.Play(clipName);
	}
	private void PlayAnimation(string clipName, string callback)
	{
		itemPanel.ExtractItems();
		contents.animation.Play(clipName);
		if (callback != null)
			Invoke(callback, 0.25f);
	}
	private void PlayAndLeave()
	{
		PlayAnimation("leave");
		Invoke(type == Type.Store ? "OnLeaveCompleted2" : "OnCombatLeaveCompleted", 0.25f);
	}
	private void SetupAniTop()
	{
		UIGeneralTopTitle gtop = UIGeneralTopTitle.ShowCustomTopTitle(contents, titlePrefab, CommonData.Instance.TranslatedString(5000656), CommonData.Instance.TranslatedString(5000011), OnBackClicked, null, null);
		gtop.gameObject.name = "Ani_Top";
	}

	/// <summary>
	/// Items start with no data; EnterPage later supplies the product array.
	/// </summary>
	private void SetupItems()
	{
		TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();
		prop.itemPrefab = Resources.Load(itemPrefab) as GameObject;
		prop.pageDistance = 1024;
		prop.Data = new object[0];
		prop.layoutCallback = LayoutItems;
		prop.makeItemCallback = MakeItem;
		prop.itemsPerPage = 6;
		prop.btnClickedCallback = OnBtnClicked;
		prop.scrollPageChanged = OnPageChanged;
		itemPanel = TouchScrollPanel.CreatePanel(contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, prop);
	}

	private void LayoutItems(GameObject[] aniItems)
	{
		// i/3 picks the column (0–2 left, 3–5 right) and i%3 picks the row. For example, i=4 gives
		// x=210, y=0-20=-20. aniItems needs at least six entries.
		for (int i = 0; i < 6; i++)
		{
		    Vector3 pos;
		    pos = new Vector3();
		    if (i / 3 == 0)
		    {
		        pos.x = -itemUnit.x;
		    }
		    else
		    {
		        pos.x = itemUnit.x;
		    }
		    if (i % 3 == 0)
		    {
		        pos.y = itemUnit.y;
		    }
		    else if (i % 3 == 2)
		    {
		        pos.y = -itemUnit.y;
		    }
		    pos.y += itemYShift;
		    aniItems[i].transform.localPosition = pos;
		}
	}

	private void MakeItem(GameObject aniItem, System.Object data, string callbackAdapter)
	{
		StoreMoneySelectItem item = aniItem.GetComponent<StoreMoneySelectItem>();
		item.ProductInfo = data as AppStore.Product;
		//Add Event Callback
		if(item.Button.GetComponent<UIButtonMessage>() == null)
		{
			MainUIGeneral.AddUIButtonMessage(item.Button.gameObject, itemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddUIButtonSoundPlayer(item.Button.gameObject,MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(item.Button.gameObject);
		}
	}

	private void SetupArrow()
	{
		GameObject o = (GameObject)NGUITools.AddChild(contents, Resources.Load(arrowPrefab) as GameObject);
		o.name = "Ani_Arrow";
		leftArrow = o.transform.FindChild("LButton").gameObject;
		if(  type == Type.Store)
			MainUIGeneral.AddCourseButton(leftArrow, "storecoinselectpage_switch", "prev");
		MainUIGeneral.AddUIButtonMessage(leftArrow, this.gameObject, "EnterPreviousPage", global::UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(leftArrow,MainUIGeneral.SoundAgree);
		// Both arrows start hidden; UpdateArrows shows them after a page change.
		leftArrow.SetActive(false);
		rightArrow = o.transform.FindChild("RButton").gameObject;
		if(type == Type.Store)
			MainUIGeneral.AddCourseButton(rightArrow, "storecoinselectpage_switch", "next");
		MainUIGeneral.AddUIButtonMessage(rightArrow, this.gameObject, "EnterNextPage", global::UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(rightArrow,MainUIGeneral.SoundAgree);
		rightArrow.SetActive(false);
		o.transform.localPosition = new Vector3(0, itemYShift, -1);
	}


	private void SetupAnimations()
	{
		// With fewer than two clips, no Animation is added and "enter" or "leave" does nothing.
		if (contents.animation == null && coinSelectContentsAni.Length > 1)
		{
			contents.AddComponent<Animation>();
			contents.animation.AddClip(coinSelectContentsAni[0], "enter");
			contents.animation.AddClip(coinSelectContentsAni[1], "leave");
		}
	}

	public void EnterPreviousPage()
	{
		itemPanel.PrevPage();
		UpdateArrows();
	}

	public void EnterNextPage()
	{
		itemPanel.NextPage();
		UpdateArrows();
	}

	private void EnterPage(int to)
	{
		page = to;
		// Data is assigned before Page so the page index applies to the new items.
		itemPanel.Data = productList.ToArray();
		itemPanel.Page = to;
	}

	private void OnPageChanged(TouchScrollPanel src)
	{
		page = itemPanel.Page;
		UpdateArrows();
	}

	private void UpdateArrows()
	{
		// The last page index: 6 products give 0 and 7 give 1. An empty list gives -1, which keeps
		// the right arrow hidden.
		int maxPage = ProductList.Count / 6 + (ProductList.Count % 6 == 0 ? -1 : 0);

		if (page == 0)
		{
			leftArrow.SetActive(false);
		}
		else
		{
			leftArrow.SetActive(true);
		}

		if (page >= maxPage)
		{
			rightArrow.SetActive(false);
		}
		else
		{
			rightArrow.SetActive(true);
		}
	}

	private void FakeHiding()
	{
		// Destroy is deferred, unlike the DestroyImmediate in Hide. The references are cleared now
		// so SetupUIWidgets would rebuild.
		UnityEngine.Object.Destroy(contents);
		CleanPart();
	}

	private void CleanPart()
	{
		contents = null;
		leftArrow = null;
		rightArrow = null;
		itemPanel = null;
	}

	private void CleanUp()
	{
		// A full reset that also forgets the list, the page index and the pending selection.
		CleanPart();
		productList = null;
		panel = null;
		page = 0;
		currentSelect = null;
		tmp = null;
	}

	private void OnDestroy()
	{
		coinSelectContentsAni = null;
		itemPrefab = null;
		arrowPrefab = null;
		panel = null;
		contents = null;
		leftArrow = null;
		rightArrow = null;
		itemPanel = null;
		manager = null;
		tmp = null;
		productList = null;
		currentSelect = null;
	}
}
