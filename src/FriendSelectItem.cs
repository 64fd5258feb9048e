using UnityEngine;

/// <summary>
/// The friends list item (its fields and the look of each list are in StoreSelectItem.cs): setting
/// ContactInfo shows the contact's name and card and makes the item up for its list type.
/// </summary>
public partial class FriendSelectItem
{
	public FriendSelectPage.Type type = FriendSelectPage.Type.FriendSelect;

	private CardButton headIcon;

	/// <summary>
	/// The item's own button: a click on it chooses the contact.
	/// </summary>
	public GameObject Button
	{
		get { return button.gameObject; }
	}

	/// <summary>
	/// Accepts the friend request, in the request list.
	/// </summary>
	public GameObject AcceptButton
	{
		get { return acceptButton.gameObject; }
	}

	/// <summary>
	/// Refuses the friend request, in the request list.
	/// </summary>
	public GameObject DeclineButton
	{
		get { return declineButton.gameObject; }
	}

	private void Show()
	{
		if (headIcon == null)
		{
			headIcon = NGUITools.AddChild(gameObject, headIconPrefab.gameObject).GetComponent<CardButton>();
			headIcon.transform.localPosition = headIconPosition;
		}
		CardButton.Property prop = new CardButton.Property();
		prop.card = contactInfo.CardInfo;
		prop.enableState = CardEnable.Normal;
		prop.isUsing = false;
		prop.sortType = SortType.Rank;
		prop.isLockShow = false;
		headIcon.ShowCardButton(prop);

		labelTitle.text = contactInfo.Name;
		// A list item is made again for each page, so every part the last contact changed is put
		// back first.
		button.isEnabled = true;
		acceptButton.gameObject.SetActive(true);
		declineButton.gameObject.SetActive(true);

		switch (type)
		{
		case FriendSelectPage.Type.BattleSelect:
			MakeBattleSelect();
			break;
		case FriendSelectPage.Type.FriendRequest:
			MakeFriendRequest();
			break;
		case FriendSelectPage.Type.FriendCheck:
			MakeFriendCheck();
			break;
		default:
			MakeFriendSelect();
			break;
		}
	}
}
