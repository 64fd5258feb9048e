/*
 * Binds one store product to a list item widget. Assigning ProductInfo shows or hides the item and
 * fills its title and price labels. Start localizes the purchase label.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class StoreMoneySelectItem : MonoBehaviour
{
	[SerializeField]
	private UILabel labelTitle;
	[SerializeField]
	private UILabel labelBottomLeft;
	[SerializeField]
	private UIImageButton button;
	[SerializeField]
	private UIImageButton purchaseButton;
	[SerializeField]
	private UILabel lablePurchaseText;

	private AppStore.Product productInfo;

		public AppStore.Product ProductInfo
	{
		get
		{
			return this.productInfo;
		}
		set
		{
			this.productInfo = value;
			// A null product hides the whole item, so empty slots in a page disappear.
			if (this.productInfo == null)
			{
				base.gameObject.SetActive(false);
			}
			else
			{
				base.gameObject.SetActive(true);
				this.labelTitle.text = string.Format(MainUIGeneral.FormatString(5000651), productInfo.Num);
				// PriceString is used as is when present. Otherwise the label uses LocalPrice
				// followed by a translated suffix.
				if (string.IsNullOrEmpty(this.productInfo.PriceString))
				{
					this.labelBottomLeft.text = this.productInfo.LocalPrice.ToString() + CommonData.Instance.TranslatedString(5000652);
				}
				else
				{
					this.labelBottomLeft.text = this.productInfo.PriceString;
				}
			}
		}
	}

	public UIImageButton Button
	{
		get
		{
			return this.button;
		}
		set
		{
			this.button = value;
		}
	}

	private void MakeItem()
	{
		this.purchaseButton.gameObject.SetActive(false);
	}
	
	private void Start()
	{
		if (null != lablePurchaseText)
		{
			lablePurchaseText.text = CommonData.Instance.TranslatedString(5000613);
		}
	}

	private void OnDestroy()
	{
		labelTitle = null;
		labelBottomLeft = null;
		button = null;
		purchaseButton = null;
		lablePurchaseText = null;
	}
}
