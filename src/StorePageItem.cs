/*
 * Shows one store entry. Assigning Data sets the translated label, and when userData is a
 * StoreEvent it turns on the activity label and background plus a start and end date line in
 * month/day form. Any other userData hides those three. The Button property lets StorePage wire
 * the click message.
 */
using UnityEngine;

public class StorePageItem : MonoBehaviour
{
	StorePage.ItemData	itemData;

	[SerializeField]
	UILabel		label = null;
	[SerializeField]
	UIImageButton	button = null;

	[SerializeField]
	UILabel		activityLabel = null;
	[SerializeField]
	UISprite	activityBG = null;
	[SerializeField]
	UILabel		activityTime = null;

	public UIImageButton Button
	{
		get {return button;}
		set {button = value;}
	}
	public StorePage.ItemData	Data
	{
		get { return itemData; }
		set
		{
			itemData = value;
			// Data must not be null, because the setter reads labelID at once.
			label.text = CommonData.Instance.TranslatedString(itemData.labelID);

			if( itemData.userData == null || !(itemData.userData is StoreEvent) )
				DisplayStoreActivity(false);
			else
			{
				StoreEvent e = itemData.userData as StoreEvent;
				DisplayStoreActivity(true);
				activityTime.text = string.Format(MainUIGeneral.FormatString(5010005), e.startTime.ToString("M/d"), e.endTime.ToString("M/d"));
			}
		}
	}

	void DisplayStoreActivity(bool show)
	{
		activityLabel.enabled = show;
		activityBG.enabled    = show;
		activityTime.enabled  = show;
	}

	void OnDestroy()
	{
		itemData	= null;
		label		= null;
		button		= null;
		activityLabel = null;
		activityBG = null;
		activityTime = null;
	}
}
