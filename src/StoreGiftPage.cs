/*
 * Shows the prepaid gift store as a UIPageManager page. Show hides the top info bar and bottom
 * buttons, builds a panel under the top page's panel, and places the StoreGiftPageContents prefab
 * inside a holder object, fix, whose Animation plays the enter and leave clips. Each exit goes
 * through PlayAnimation, which starts the leave clip and Invokes a named method 0.25 seconds
 * later. That method then pops the page, pushes the coin store or pushes the card info page. Hide
 * destroys the whole panel, so the next Show rebuilds everything.
 */
using UnityEngine;
using Game;

public class StoreGiftPage : UIPageManager.UIPage
{
	public AnimationClip[] contentsAni;
	
	private GameObject panel;
	private GameObject fix;
	private GameObject contents;
	private UIPageManager manager;
	private Card tmpCard;
	
	public override string Name { get { return "StoreGiftPage"; } }
	public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }
	
	public override void Show( UIPageManager.UIPage topPage)
	{
		HideOther(true);
		
		// The panel is destroyed only by Hide, so it is created on the first Show after a Hide and
		// reused otherwise.
		if( !panel ) {
			panel = NGUITools.AddChild( topPage.PagePanel.gameObject);
			panel.name = "StoreGiftPagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		// fix still exists only when pushUICardInfoPage deactivated it, so reactivating it keeps
		// the contents and their bar state instead of rebuilding them.
		if (fix) {
			fix.SetActive(true);
			PlayAnimation("enter", null);
			return;
		}
		
		fix = NGUITools.AddChild(panel);
		contents = NGUITools.AddChild(fix, Resources.Load("UILocal/Prefabs/StoreGiftPageContents") as GameObject);
		
		Vector3 pos = contents.transform.localPosition;
		pos.y -= 25.0f;
		contents.transform.localPosition = pos;
		
		contents.GetComponent<StoreGiftPageContents>().longPressCallBack = this.CBLongPress;
		// Passing 0 as the gold amount adds no new ingots to the record. leave is handed over as
		// the pop action that the contents' return button and message box call.
		contents.GetComponent<StoreGiftPageContents>().init(gameObject, leave, GameApp.Instance.ActivityData.GetAvailablePrepaidEvent(), 0);
		// The store button sends a message to this page's gameObject naming the method
		// StoreCoinSelectPage, which plays the leave clip before pushing the coin page.
		contents.GetComponent<StoreGiftPageContents>().setupStore(gameObject, "StoreCoinSelectPage");
		
		SetupAnimations();
		PlayAnimation("enter", null);
	}
	
	public override void Hide()
	{
		DestroyImmediate(panel);
		panel = null;
		fix = null;
		contents = null;
		HideOther(false);
	}
	
	public override void Initialize( UIPageManager manager)
	{
		this.manager = manager;
	}
	
	/// <summary>
	/// Needs at least two clips in contentsAni: index 0 becomes enter and index 1 becomes leave.
	/// PlayAnimation relies on this having run on the current fix.
	/// </summary>
	private void SetupAnimations()
	{
		if (fix.animation == null) {
			fix.AddComponent<Animation>();
			fix.animation.AddClip(contentsAni[0], "enter");
			fix.animation.AddClip(contentsAni[1], "leave");
		}
	}
	
	/// <summary>
	/// callback names a method of this component, and it runs after a fixed 0.25 second delay
	/// whatever the clip length.
	/// </summary>
	private void PlayAnimation(string clipName, string callback)
	{
		fix.animation.Play(clipName);
		if (callback != null) {
			Invoke(callback, 0.25f);
		}
	}
	
	private void CBLongPress(CardButton cb)
	{
		fix.SetActive(false);
		Main.Instance.HideTopInfoBar(false);
		Main.Instance.HideBottomButtons(true);
	}
	
	private void pushUICardInfoPage()
	{
		fix.SetActive(false);
		HideOther(false);
		Main.Instance.InfoPageCard = tmpCard;
		Main.Instance.InfoPageType = CardInfoExPage.WidgetType.BigPic;
		CardInfoExPage btnPage = Main.Instance.PageManager.PushPage("CardInfoExPage") as CardInfoExPage;
	}
	
	private void pushStoreCoinSelectPage()
	{
		// Unlike the card info path, this destroys fix, so Show rebuilds the contents when this
		// page comes back on top.
		DestroyImmediate(fix);
		fix = null;
		contents = null;
		HideOther(false);
		manager.PushPage("StoreCoinSelectPage");
	}
	
	private void _leave()
	{
		manager.PopPage();
	}
	
	private void leave()
	{
		PlayAnimation("leave", "_leave");
	}
	
	private void StoreCoinSelectPage()
	{
		PlayAnimation("leave", "pushStoreCoinSelectPage");
	}
	
	/// <summary>
	/// Buttons without a ButtonCard are ignored. Otherwise the card is kept in tmpCard for
	/// pushUICardInfoPage to hand to Main.Instance.
	/// </summary>
	private void OnCardButtonLongPress(GameObject go)
	{
		CardButton tmp = go.GetComponent<CardButton>();
		if (tmp.ButtonCard == null) 
			return;
		tmpCard = tmp.ButtonCard;
		
		PlayAnimation("leave", "pushUICardInfoPage");
	}
	
	// 釋放資源
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	private void HideOther( bool hide)
	{
		Main.Instance.HideTopInfoBar(hide);
		Main.Instance.HideBottomButtons(hide);
	}
}
