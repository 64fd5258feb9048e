/*
 * Fills a contact row's labels for several modes. Battle select shows the level and a friend or
 * stranger tag with a value of 0 once the contact's value was got today, else 10 for friends and 5
 * for others. Friend select shows the level and the time since the contact was last alive; friend
 * request shows fixed text and disables the main button; friend check is friend select with that
 * button disabled. Setting ContactInfo stores it and calls Show at once.
 */
using UnityEngine;

public partial class FriendSelectItem : MonoBehaviour
{
	[SerializeField]
	CardButton headIconPrefab = null;

	[SerializeField]
	UILabel labelTitle = null;

	[SerializeField]
	UILabel labelTopRight = null;
	[SerializeField]
	UILabel labelBottomLeft = null;
	[SerializeField]
	UIImageButton button = null;
	[SerializeField]
	UIImageButton acceptButton = null;
	[SerializeField]
	UIImageButton declineButton = null;

	Game.ContactInfo contactInfo = null;

	public Game.ContactInfo ContactInfo
	{
		get {return contactInfo;}
		set {contactInfo = value; Show();}
	}

	public bool IsFriend
	{
		get {return ContactInfo.IsFriend;}
	}

	[SerializeField]
	Vector3 headIconPosition = Vector3.zero;

	/// <summary>
	/// String IDs for days, hours and minutes, in the order MakeFriendSelect picks them.
	/// </summary>
	static int[] timeFormat = new int[] { 5000821, 5000822, 5000823 };
	private void MakeBattleSelect()
	{
		labelTopRight.text = CommonData.Instance.TranslatedString(5000322) + contactInfo.Level.ToString();
		if( IsFriend )
			labelBottomLeft.text = (( "[ffff00]" + CommonData.Instance.TranslatedString(5000323) + "[-] " +
			        string.Format(MainUIGeneral.FormatString(5000325),contactInfo.IsValueGotToday?"0":"10")) );
		else
			labelBottomLeft.text = (( "[ffffff]" + CommonData.Instance.TranslatedString(5000324) + "[-] " +
			        string.Format(MainUIGeneral.FormatString(5000325),contactInfo.IsValueGotToday?"0":"5")) );
		acceptButton.gameObject.SetActive(false);
		declineButton.gameObject.SetActive(false);
	}

	private void MakeFriendSelect()
	{
		labelTopRight.text = CommonData.Instance.TranslatedString(5000322) + contactInfo.Level.ToString();                         
		// Seconds since last alive, by the server clock. Over 86400 shows whole days, over 3600
		// whole hours, else whole minutes. For example, 7300 s shows 2 hours and 3599 s shows 59
		// minutes; exactly 86400 falls into hours and shows 24.
		long sec = ServerTime.TimeStamp - contactInfo.LastAliveTime;

		if( sec > 86400L ) {
			sec /= 86400L;
			labelBottomLeft.text = string.Format(MainUIGeneral.FormatString(timeFormat[0]), sec);
		}
		else if( sec > 3600L ) {
			sec /= 3600L;
			labelBottomLeft.text = string.Format(MainUIGeneral.FormatString(timeFormat[1]), sec);
		}
		else {
			sec /= 60L;
			labelBottomLeft.text = string.Format(MainUIGeneral.FormatString(timeFormat[2]), sec);
		}

		acceptButton.gameObject.SetActive(false);
		declineButton.gameObject.SetActive(false);

	}

	private void MakeFriendRequest()
	{
		labelBottomLeft.text = CommonData.Instance.TranslatedString(5000931);
		// Only x and z change; y keeps the layout's value.
		labelBottomLeft.transform.localPosition = new Vector3(-78.0f, 
			labelBottomLeft.transform.localPosition.y, 
			-1.0f);
		labelTopRight.text = "";
		button.isEnabled = false;
	}

	private void MakeFriendCheck()
	{
		MakeFriendSelect();
		button.isEnabled = false;
	}
		    

	void Start () {
	
	}

	void OnDestroy()
	{
		headIconPrefab	= null;
		labelTitle		= null;
		labelTopRight	= null;
		labelBottomLeft	= null;
		button			= null;
		acceptButton    = null;
		declineButton   = null;
		contactInfo		= null;
	}
}
