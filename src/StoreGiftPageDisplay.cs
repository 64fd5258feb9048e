/*
 * Shows a gift reward page on top of another page, which must implement iStoreGiftPage to supply
 * the gold amount, page type and prepaid event. For the Store type it checks whether the added
 * gold crosses a prepaid threshold. If it does, it fetches the personal inbox and then shows a
 * dialog box. If not, it pops itself after 0.1 s. For other types it hides the top bar and bottom
 * buttons and builds an animated contents prefab once, reusing it on later Shows until Hide
 * destroys the panel. Leave and card-info transitions play the "leave" clip and then call a method
 * by name through Invoke.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Game;

public class StoreGiftPageDisplay : UIPageManager.UIPage
{
	public interface iStoreGiftPage
	{
		int m_goldCoin{get;}
		StoreCoinSelectPage.Type m_type{get;}
		PrepaidEvent m_prepaidEvent{get;}
	}

	public override string Name { get { return "StoreGiftPageDisplay"; } }

	public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

	public AnimationClip[] contentsAni;
	public bool block = false;
	private GameObject dialogBox = null;
	private GameObject panel;
	private GameObject fix;
	private GameObject contents;
	private UIPageManager manager;
	/// <summary>
	/// Starts at Num and is set from the top page on every Show; Hide reads it to decide whether
	/// the bars need restoring.
	/// </summary>
	private StoreCoinSelectPage.Type type = StoreCoinSelectPage.Type.Num;
	private Card tmpCard;

	public override void Show(UIPageManager.UIPage topPage)
	{
		// The cast gives null when topPage does not implement iStoreGiftPage, so callers must pass
		// such a page.
		iStoreGiftPage page = topPage as iStoreGiftPage;
		type = page.m_type;
		if (panel == null)
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.name = "StoreGiftPageDisplayPanel";
			panel.AddComponent<UIPanel>();
		}
		if (type == StoreCoinSelectPage.Type.Store)
		{
			if(gotThresholds(page.m_prepaidEvent, page.m_goldCoin))
			{
				// The reply is not read; the callback only uses its arrival to show the dialog
				// box.
				GameApp.Instance.MsgHandler.GetPersonalInbox(_GetPersonalInbox);
			}
			else
			{
				Invoke("_leave",0.1f);
			}
		}
		else
		{
			// Reuses the existing fix object if it survived the last time; only Hide clears it,
			// which forces a rebuild.
			HideOther(true);
			if (fix != null)
			{
				fix.SetActive(true);
				PlayAnimation("enter", null);
				return;
			}
			fix = NGUITools.AddChild(panel);
			contents = NGUITools.AddChild(fix, Resources.Load("UILocal/Prefabs/StoreGiftPageContents") as GameObject);
			Vector3 pos = contents.transform.localPosition;
			// Shifts the contents 25 units down from the prefab's position.
			pos.y-= 25;
			contents.transform.localPosition = pos;
			contents.GetComponent<StoreGiftPageContents>().longPressCallBack = CBLongPress;
			// Gives the contents leave as its close action, so closing plays the leave clip before
			// the page is popped.
			contents.GetComponent<StoreGiftPageContents>().init(gameObject,leave,page.m_prepaidEvent,page.m_goldCoin);
			SetupAnimations();
			PlayAnimation("enter", null);
		}
	}

	public override void Hide()
	{
		DestroyImmediate(panel);
		panel = null;
		fix = null;
		contents = null;
		dialogBox = null;
		// Only non-Store pages hid the bars in Show, so only they restore them here.
		if (type != StoreCoinSelectPage.Type.Store)
			HideOther(false);
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	private void SetupAnimations()
	{
		// contentsAni needs at least two clips: index 0 becomes "enter" and index 1 becomes
		// "leave".
		if (fix.animation == null)
		{
			fix.AddComponent<Animation>();
			fix.animation.AddClip(contentsAni[0], "enter");
			fix.animation.AddClip(contentsAni[1], "leave");
		}
	}
	private void PlayAnimation(string clipName, string callback)
	{
		fix.animation.Play(clipName);
		// The callback is a method name resolved by Invoke after 0.25 s, so renaming _leave or
		// pushUICardInfoPage breaks these transitions without a compile error.
		if (callback != null)
			Invoke(callback, 0.25f);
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
		// The bars come back before the card page is pushed, and the selected card and widget type
		// are put on Main.Instance first.
		HideOther(false);
		Main.Instance.InfoPageCard = tmpCard;
		Main.Instance.InfoPageType = CardInfoExPage.WidgetType.BigPic;
		CardInfoExPage page = Main.Instance.PageManager.PushPage("CardInfoExPage") as CardInfoExPage;
	}
	private void _leave()
	{
		manager.PopPage();
	}
	private void leave()
	{
		PlayAnimation("leave", "_leave");
	}
	private void OnCardButtonLongPress(GameObject go)
	{
		// When block is true, long presses are ignored.
		if (block)
		{
			return;
		}
		CardButton cb = go.GetComponent<CardButton>();
		if (cb.ButtonCard != null)
		{
			tmpCard = cb.ButtonCard;
			PlayAnimation("leave", "pushUICardInfoPage");
		}
	}
	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	private void HideOther (bool hide)
	{
		Main.Instance.HideTopInfoBar(hide);
		Main.Instance.HideBottomButtons(hide);
	}
	private bool gotThresholds(PrepaidEvent _prepaidEvent,int _goldCoin)
	{
		PrepaidEventRecord pe = GameApp.Instance.SelfData.GetCurrentPrepaidEventRecord(_prepaidEvent.id);
		// thresholds[5] acts as the cycle size: the division counts completed cycles and the
		// remainder is progress within the current cycle.
		int oldReward = pe.goldPrepaid / _prepaidEvent.thresholds[5];
		int oldNum = pe.goldPrepaid % _prepaidEvent.thresholds[5];
		int oldG = 6;
		// The gold is added to the record's goldPrepaid before the new values are computed.
		pe.goldPrepaid += _goldCoin;
		int reward = pe.goldPrepaid / _prepaidEvent.thresholds[5] ;
		int num = pe.goldPrepaid % _prepaidEvent.thresholds[5] ;
		int newG = 6;
		// Finds the first tier whose threshold the remainder has not reached; 6 means every tier
		// is reached.
		for(int i = 0;i < 6;i++)
		{
			if(oldNum < _prepaidEvent.thresholds[i])
			{
				oldG = i;
				break;
			}
		}
		for(int i = 0;i < 6;i++)
		{
			if(num < _prepaidEvent.thresholds[i])
			{
				newG = i;
				break;
			}
		}
		// Example with thresholds {10,20,30,40,50,60}: going from 15 to 25 moves the tier from 1
		// to 2, giving true. Going from 55 to 65 wraps a cycle (reward 0 to 1), which also gives
		// true.
		if(reward - oldReward > 0 || newG - oldG > 0)
			return true;
		return false;
	}
	private void _GetPersonalInbox(WebMsg msg)
	{
		// The dialog is created once per panel; later replies only reactivate it and replay its
		// "enter" clip.
		if(dialogBox == null)
		{
			dialogBox = NGUITools.AddChild(panel,Resources.Load("UILocal/Prefabs/StoreGiftPageContentsDialogBox") as GameObject);
			Vector3 temp = dialogBox.transform.localPosition;
			temp.z = -205;
			dialogBox.transform.localPosition = temp;
			// Closing the dialog pops this page through the manager.
			dialogBox.GetComponent<StoreGiftPageContentsDialogBox>().init(manager.PopPage);
		}
		dialogBox.SetActive(true);
		dialogBox.GetComponent<StoreGiftPageContentsDialogBox>().PlayAnimation("enter", null);
	}
}
