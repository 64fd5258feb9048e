/*
 * Fills one coin store entry from an AppStore product and shows the text for any available store
 * bonus event. Setting ProductInfo does all the work. A null product hides the entry, and any
 * other product refreshes the title, price, icon and bonus text, so the item can be reused by
 * assigning a new product. OnDestroy drops the serialized widget references.
 */
using System;
using UnityEngine;

///ストアのコイン選択項目の実装
public class StoreCoinSelectItem : MonoBehaviour {

	[SerializeField]
	UILabel labelTitle;
	[SerializeField]
	UILabel labelBottomLeft;

	[SerializeField]
	UIImageButton button;

	[SerializeField]
	UIImageButton purchaseButton;

	[SerializeField]
	UILabel lablePurchaseText;

	[SerializeField]
	UILabel activityInfo;
	[SerializeField]
	UISprite activityLogo;
	[SerializeField]
	UILabel activityLabel;

	[SerializeField]
	UITexture icon;

	AppStore.Product productInfo;

	public AppStore.Product ProductInfo {
		get {
			return productInfo;
		}
		set {
			productInfo = value;
			// A null product hides the whole item and leaves its labels unchanged.
			if( null == productInfo ) {
				gameObject.SetActive( false );
				return;
			}
			gameObject.SetActive(true);

			{
				labelTitle.text = String.Format( MainUIGeneral.FormatString(5000611/*プリズム{0}個*/), productInfo.Num );

				{
					// Without a price string, the local price is shown after a translated prefix.
					if ( string.IsNullOrEmpty(productInfo.PriceString) ) {
						//first time it don't be have price
						labelBottomLeft.text = CommonData.Instance.TranslatedString(5000612) + productInfo.LocalPrice.ToString();
					} else {
						//after first
						labelBottomLeft.text = productInfo.PriceString;
					}

				}

                // Falls back to "gold" when the product has no icon name and loads the texture
                // from Resources under UILocal/Texture.
                string iconName =
                    string.IsNullOrEmpty(productInfo.Icon) ?
                    "gold" : productInfo.Icon;
                icon.mainTexture =
                    Resources.Load("UILocal/Texture/" + iconName) as Texture;
            }

            StoreEvent storeEvent = Game.GameApp.Instance.ActivityData.GetAvailableStoreEvent();
            if (storeEvent == null) {
				activityInfo.enabled = false;
				activityLogo.enabled = false;
				activityLabel.enabled = false;
            } else {
				activityInfo.enabled = true;
				activityLogo.enabled = false;
				activityLabel.enabled = false;

                if (activityLabel.enabled) {
					int ratio = Convert.ToInt32(storeEvent.ratio * 100d);
					activityLabel.text = String.Format( @"{0:+#;-#}%", ratio );
                }

                // The bonus count is Num times ratio, truncated and raised to at least 1: Num 100
                // with ratio 0.15 gives 15, and Num 3 with ratio 0.1 gives 0, which becomes 1.
                int num = (int)(ProductInfo.Num * storeEvent.ratio);
                num = (num <= 0) ? 1 : num;
                // Money events use one format string ID and every other kind uses another.
                int format = (storeEvent.kind == StoreEventKind.Money) ? 5010003 : 5010009;
    			activityInfo.text = String.Format( MainUIGeneral.FormatString(format/*ボーナス*/), num );
            }
		}
	}

	public UIImageButton Button {
		get {
			return button;
		}
		set {
			button = value;
		}
	}

	void MakeItem() {
		///カウントUI
		purchaseButton.gameObject.SetActive(false);
	}

	void Start() {
		// The purchase label may be left unassigned, so it is checked before use.
		if ( null != lablePurchaseText ) {
			lablePurchaseText.text = CommonData.Instance.TranslatedString(5000613)/*デバッグ用*/;
		}
	}

	void OnDestroy() {
		labelTitle = null;
		labelBottomLeft = null;
		button = null;
		purchaseButton = null;
		lablePurchaseText = null;
		activityInfo = null;
		activityLogo = null;
		activityLabel = null;
		icon = null;
	}
}
