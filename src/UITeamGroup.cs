/*
 * Shows a team as three card buttons. They are created on the first TeamCards assignment and
 * placed by the layout that type selects: 0 uses one set of offsets, any other value the other.
 * Clicks, drags and presses on the buttons are forwarded by SendMessage to btnFunctionTarget,
 * using the method names in memberClicked, memberDragged and memberPressed. Drags and presses are
 * dropped while CourseManager reports TrainingEnable. Start fills the two title labels with
 * formatted strings that also depend on type.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class UITeamGroup : MonoBehaviour
{
	public GameObject cardButtonPrefab;
	public string memberDragged;
	public string memberPressed;
	public string[] memberClicked = new string[3];
	public GameObject btnFunctionTarget;
	public GameObject captainTitle;
	public GameObject memberTitle;
	public GameObject captainBG;
	public GameObject memberBG;
	public int type;

	public string catagory = string.Empty;
	private float yShift = -2f;
	private float yShiftV2 = -7f;
	/// <summary>
	/// Per-slot x offsets for type 0; xShiftV2 and yShiftV2 are used for any other type.
	/// </summary>
	private float[] xShift = new float[] {-133,46,169};
	private float[] xShiftV2 = new float[] {-152,30,153};
	private float zShift = -1;

	private CardButton[] cardButtons = new CardButton[3];
	private List<CardEnable> _enableState;
	private bool isDisplayEquiCard = false;
	private List<Card> teamCards;
	
	void Start ()
	{
		if (null != captainTitle)
		{
			UILabel label = null;
			if (CGameObjectUtil.FindComponentWithName(captainTitle.transform, "CaptainTitle", typeof(UILabel), ref label, true))
			{
				label.text = MainUIGeneral.FormatString(type == 0 ? 5000155 : 5000111);
			}
		}
		
		if (null != memberTitle)
		{
			UILabel label = null;
			if (CGameObjectUtil.FindComponentWithName(memberTitle.transform, "TeamTitle", typeof(UILabel), ref label, true))
			{
				label.text = MainUIGeneral.FormatString(type == 0 ? 5000156 : 5000112);
			}
		}
	}
	
	/// <summary>
	/// The list must hold at least three cards. Buttons are built once and reused, reactivated if
	/// hidden, and redrawn as normal, unlocked and rank-sorted. Set IsDisplayEquiCard first for it
	/// to take effect here.
	/// </summary>
	public List<Card> TeamCards
	{
		set
		{
			teamCards = value;
			for (int i=0; i<3; i++)
			{
				if (cardButtons[i] == null)
				{
					CardButton card = NGUITools.AddChild(gameObject, cardButtonPrefab).GetComponent<CardButton>();
					card.transform.localPosition = type == 0 ? new Vector3 (xShift[i], yShift, zShift) : new Vector3 (xShiftV2[i], yShiftV2, zShift);
					card.OnButtonDrag = OnDrag;
					card.OnButtonPress = OnPress;
					MainUIGeneral.AddCourseButton(card.gameObject, catagory + "teamgroup", i.ToString());
					MainUIGeneral.AddUIButtonMessage(card.gameObject, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
					MainUIGeneral.AddDoubleClickPreventer(card.gameObject);
					cardButtons[i] = card;
				}
				if (!cardButtons[i].gameObject.activeSelf)
					cardButtons[i].gameObject.SetActive(true);
				CardButton.Property prop = new CardButton.Property();
				prop.card = teamCards[i];
				prop.enableState = CardEnable.Normal;
				prop.isUsing = false;
				prop.sortType = SortType.Rank;
				prop.isLockShow = false;
				cardButtons[i].ShowCardButton(prop);
				if (isDisplayEquiCard)
				{
					cardButtons[i].DisplayEquiCard();
				}
			}
		}
	}
	
	public List<CardEnable> EnableState
	{
		get
		{
			return _enableState;
		}
		// Pads the caller's own list with Normal up to three entries, so a one-item list gains
		// two. The buttons must already exist, so TeamCards has to be set first.
		set
		{
			_enableState = value;
			if (_enableState.Count < cardButtons.Length)
			{
				for (int j = _enableState.Count; j < cardButtons.Length; j ++)
				{
					_enableState.Add(CardEnable.Normal);
				}
			}
			for (int i=0; i<cardButtons.Length; i++)
			{
				cardButtons[i].ShowEnableCardState(_enableState[i]);
			}
		}
	}
	
	public bool IsDisplayEquiCard
	{
		set
		{
			isDisplayEquiCard = value;
		}
	}
	
	public CardButton[] CardButtons
	{
		get{ return cardButtons; }
	}
	
	/// <summary>
	/// The slot index of the clicked button selects which memberClicked name is sent.
	/// CourseManager.NextStep receives the button's CourseButton before the message goes out.
	/// </summary>
	public void OnBtnClicked(GameObject src)
	{
		for (int i=0; i<cardButtons.Length; i++)
		{
			if (cardButtons[i] != null && cardButtons[i].gameObject == src)
			{
				CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
				if (btnFunctionTarget != null)
				{
					btnFunctionTarget.SendMessage(memberClicked[i], src);
				}
			}
		}
	}
	
	private void OnDrag(Vector2 delta)
	{
		if (btnFunctionTarget != null && !CourseManager.Instance.TrainingEnable)
		{
			btnFunctionTarget.SendMessage(memberDragged, delta);
		}
	}
	
	private void OnPress(bool isDown)
	{
		if (btnFunctionTarget != null && !CourseManager.Instance.TrainingEnable)
		{
			btnFunctionTarget.SendMessage(memberPressed, isDown);
		}
	}

	void OnDestroy()
	{
		teamCards = null;
		MRelease.ClearAllObjectPoint(this);
	}
}
