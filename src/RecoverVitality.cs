/*
 * Handles buying a full vitality recovery and the message boxes around it. canRecover compares
 * gold coins with the recovery price. Recover registers _OnPurchaseProduct as the purchase
 * listener and sends the request. The response decides which box appears. Every box opens on
 * pagePanel and is then passed to editPos. enterStore and endRecover are bound to box buttons.
 */
using Game;

public class RecoverVitality
{
	UIPanel pagePanel;
	System.Action enterStore;
	System.Action endRecover;
	System.Action<UIMessageBox> editPos;
	
	public RecoverVitality(UIPanel pagePanel, System.Action enterStore,System.Action endRecover,System.Action<UIMessageBox> editPos = null)
	{
		this.pagePanel = pagePanel;
		this.enterStore = enterStore;
		this.endRecover = endRecover;
		
		if (editPos == null)
		{
			// A no-op default lets every Show method call editPos without a null check.
			this.editPos = (result)=>
			{
				return;
			};
		}
		else
		{
			this.editPos = editPos;
		}
	}
	
	
	/// <summary>
	/// Equal counts as enough: with a price of 50 and 50 gold coins, this returns true.
	/// </summary>
	public bool canRecover
	{
		get
		{
			if(Game.GameApp.Instance.SelfData.GoldCoin >= CommonData.Instance.GameSettings.GetVitalityRecoveryPrice())
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	
	private void _OnPurchaseProduct(WebMsg msg)
	{
		Game.PurchaseProductMsg getMsg = msg as Game.PurchaseProductMsg;
		// A network error shows the failure box. With an OK code, a result not listed below shows
		// no box.
		if(getMsg.ErrorCode == Net.Msg.ErrorCode.OK)
		{
			// A Duplicated result is handled like a success: it is tracked, user info is refreshed
			// and the success box is shown.
			if(getMsg.m_Result == PurchaseProductResult.Succeed || 
				getMsg.m_Result == PurchaseProductResult.Duplicated)
			{
				ValuePotion.Instance.TrackEvent("recover_vitality", getMsg.m_Price);
				Main.Instance.RefreshUserInfo();
				ShowRecoverSuccess();

			}
			else if(getMsg.m_Result == PurchaseProductResult.MaxCapacity)
			{
				ShowVitalityIsFull();
			}
			else if(getMsg.m_Result == PurchaseProductResult.NotEnoughtCoin)
			{
				ShowGoldCoinNotEnought();
			}
		}
		else
		{
			ShowRecoverFail();
		}
	}
	
	public void Recover()
	{
		// Assigning the listener replaces any callback that was set before.
		Game.GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = new MsgListener.Callback(_OnPurchaseProduct);
		Game.GameApp.Instance.MsgHandler.PurchaseProduct(ProductType.RecoverAllVitality, GLib.GUtTime.TimeStamp);
	}
	
	public void ShowGoldCoinNotEnought()
	{
		UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();
		boxInfo.title = CommonData.Instance.TranslatedString(5000031);
		boxInfo.infomation = CommonData.Instance.TranslatedString(5000624);
		boxInfo.okString = CommonData.Instance.TranslatedString(5001112);
		boxInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
		// OK opens the store through enterStore, and cancel runs endRecover.
		UIMessageBox msgPage = UIMessageBox.Show(boxInfo, pagePanel, enterStore, endRecover);
		editPos(msgPage);
	}
	
	public void ShowVitalityNotEnought(System.Action ok,System.Action cancel)
	{
		int price = CommonData.Instance.GameSettings.GetVitalityRecoveryPrice();
		
		UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();
		boxInfo.title = CommonData.Instance.TranslatedString(5000031);
		// The text is formatted with the current recovery price. The caller's ok and cancel
		// actions are bound to the buttons.
		boxInfo.infomation = string.Format(MainUIGeneral.FormatString(5001551), price);
		boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
		boxInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
		UIMessageBox msgPage = UIMessageBox.Show(boxInfo, pagePanel, ok, cancel);
		editPos(msgPage);
	}
	
	public void ShowRecoverPrice(System.Action ok, System.Action cancel)
	{
		int price = CommonData.Instance.GameSettings.GetVitalityRecoveryPrice();
		
		UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();
		boxInfo.title = CommonData.Instance.TranslatedString(5000031);
		boxInfo.infomation = string.Format(MainUIGeneral.FormatString(5001554), price);
		boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
		boxInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
		UIMessageBox msgPage = UIMessageBox.Show(boxInfo, pagePanel, ok, cancel);
		editPos(msgPage);
	}
	
	public void ShowVitalityIsFull()
	{
		UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();
		boxInfo.title = CommonData.Instance.TranslatedString(5000031);
		boxInfo.infomation = CommonData.Instance.TranslatedString(5001553);
		boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
		// No cancel label is set, and only endRecover is passed.
		UIMessageBox msgPage = UIMessageBox.Show(boxInfo, pagePanel, endRecover);
		editPos(msgPage);
	}
	
	private void ShowRecoverFail()
	{
		UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();
		boxInfo.title = CommonData.Instance.TranslatedString(5000031);
		boxInfo.infomation = CommonData.Instance.TranslatedString(5000615);
		boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
		UIMessageBox msgPage = UIMessageBox.Show(boxInfo, pagePanel, endRecover);
		editPos(msgPage);
	}
	
	private void ShowRecoverSuccess()
	{
		UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();
		boxInfo.title = CommonData.Instance.TranslatedString(5000031);
		boxInfo.infomation = CommonData.Instance.TranslatedString(5001552);
		boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
		UIMessageBox msgPage = UIMessageBox.Show(boxInfo, pagePanel, endRecover);
		editPos(msgPage);
	}
}
