using UnityEngine;
using System.Collections.Generic;
using Game;

/// <summary>
/// The team menu of the card screens: the buttons to the card pages, and one team at a time with
/// its general slots (the first is the leader) or its equipment slots, with buttons to reset the
/// team and to go to the team before or after it. A click on a slot tells the owner which slot it
/// was and leaves, for the owner to show its card picker.
/// </summary>
public class CardMenu : UIPageControl
{
	/// <summary>
	/// The slots shown: the generals of the team or its equipment.
	/// </summary>
	public enum InfoScreenType
	{
		General,
		Equipment,
	}

	public delegate void CardMenuDelegate(CardMenu cardMenu);

	public GameObject cardButtonPrefab;
	public GameObject[] menuButtons;
	public GameObject[] generalSlots;
	public GameObject[] equipmentSlots;
	public GameObject screenButton;
	public GameObject resetButton;
	public GameObject prevGroupButton;
	public GameObject nextGroupButton;
	public UILabel groupLabel;

	public List<CardMenuManager.MenuBtnDelegate> btnClickCallBack;
	public CardMenuDelegate OnMainGroupMemberClick;
	public CardMenuDelegate OnNonMainGroupMemberClick;
	public CardMenuDelegate OnEquipmentClickFunction;
	public CardMenuDelegate OnResetBtnFunction;
	public CardMenuDelegate OnGroupChange;
	public UIPageEventHandler OnShowSelectCardPage;

	private const float animationDuration = 0.25f;

	private int currentGroup = 0;
	private InfoScreenType currentScreen = InfoScreenType.General;
	private int groupMemberIndex = 0;
	private CardButton[] generalButtons;
	private CardButton[] equipmentButtons;

	public int CurrentGroup
	{
		get { return currentGroup; }
	}

	public InfoScreenType CurrentScreen
	{
		get { return currentScreen; }
	}

	/// <summary>
	/// The slot clicked last, counted over the whole team: generals first, then equipment.
	/// </summary>
	public int GroupMemberIndex
	{
		get { return groupMemberIndex; }
	}

	public void ShowCardMenuPage(int group)
	{
		ShowCardMenuPage(group, InfoScreenType.General);
	}

	public void ShowCardMenuPage(int group, InfoScreenType type)
	{
		currentGroup = group;
		currentScreen = type;
		SetupButtons();
		UpdateTeamGroupInfo(group);
		ShowGroupEquipment();
		ShowScreen();
		StartFunction(null, animationDuration);
	}

	/// <summary>
	/// Shows the generals of group.
	/// </summary>
	public void UpdateTeamGroupInfo(int group)
	{
		currentGroup = group;
		if (groupLabel != null)
		{
			groupLabel.text = MainUIGeneral.FormatString(5000113) + (group + 1).ToString();
		}
		List<Card> cards = GameApp.Instance.SelfData.AllCardGroupDataList[group];
		for (int i = 0; i < generalButtons.Length; i++)
		{
			generalButtons[i].ShowNonLabelButton(i < cards.Count ? cards[i] : null, string.Empty, false);
		}
	}

	/// <summary>
	/// Shows the equipment of the current group.
	/// </summary>
	public void ShowGroupEquipment()
	{
		List<Card> cards = GameApp.Instance.SelfData.AllCardGroupDataList[currentGroup];
		for (int i = 0; i < equipmentButtons.Length; i++)
		{
			int index = Common.MaxGeneralCardNum + i;
			equipmentButtons[i].ShowNonLabelButton(index < cards.Count ? cards[index] : null, string.Empty, false);
		}
	}

	/// <summary>
	/// Plays the leave transition and calls fn after it; the menu is gone then.
	/// </summary>
	public void LeaveCardMenuPage(UIPageEventHandler fn)
	{
		LeaveFunction(fn, animationDuration);
	}

	private void SetupButtons()
	{
		if (generalButtons != null)
		{
			return;
		}
		for (int i = 0; i < menuButtons.Length; i++)
		{
			AddButton(menuButtons[i], "OnMenuBtnClicked");
		}
		generalButtons = AddCardButtons(generalSlots);
		equipmentButtons = AddCardButtons(equipmentSlots);
		AddButton(screenButton, "OnScreenBtnClicked");
		AddButton(resetButton, "OnResetBtnClicked");
		AddButton(prevGroupButton, "OnPrevGroupClicked");
		AddButton(nextGroupButton, "OnNextGroupClicked");
	}

	private void AddButton(GameObject button, string functionName)
	{
		if (button == null)
		{
			return;
		}
		MainUIGeneral.AddUIButtonMessage(button, gameObject, functionName, UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	private CardButton[] AddCardButtons(GameObject[] slots)
	{
		CardButton[] buttons = new CardButton[slots.Length];
		for (int i = 0; i < slots.Length; i++)
		{
			GameObject button = NGUITools.AddChild(slots[i], cardButtonPrefab);
			button.transform.localPosition = new Vector3(0f, 0f, -1f);
			buttons[i] = button.GetComponent<CardButton>();
			AddButton(button, "OnSlotClicked");
		}
		return buttons;
	}

	private void ShowScreen()
	{
		for (int i = 0; i < generalSlots.Length; i++)
		{
			NGUITools.SetActive(generalSlots[i], currentScreen == InfoScreenType.General);
		}
		for (int i = 0; i < equipmentSlots.Length; i++)
		{
			NGUITools.SetActive(equipmentSlots[i], currentScreen == InfoScreenType.Equipment);
		}
	}

	void OnMenuBtnClicked(GameObject src)
	{
		int index = System.Array.IndexOf(menuButtons, src);
		if (btnClickCallBack != null && index >= 0 && index < btnClickCallBack.Count && btnClickCallBack[index] != null)
		{
			btnClickCallBack[index]();
		}
	}

	void OnSlotClicked(GameObject src)
	{
		CardButton button = src.GetComponent<CardButton>();
		int general = System.Array.IndexOf(generalButtons, button);
		if (general >= 0)
		{
			groupMemberIndex = general;
			CardMenuDelegate click = general == 0 ? OnMainGroupMemberClick : OnNonMainGroupMemberClick;
			if (click != null)
			{
				click(this);
			}
		}
		else
		{
			groupMemberIndex = Common.MaxGeneralCardNum + System.Array.IndexOf(equipmentButtons, button);
			if (OnEquipmentClickFunction != null)
			{
				OnEquipmentClickFunction(this);
			}
		}
		LeaveCardMenuPage(OnShowSelectCardPage);
	}

	void OnScreenBtnClicked(GameObject src)
	{
		currentScreen = currentScreen == InfoScreenType.General ? InfoScreenType.Equipment : InfoScreenType.General;
		ShowScreen();
	}

	void OnResetBtnClicked(GameObject src)
	{
		if (OnResetBtnFunction != null)
		{
			OnResetBtnFunction(this);
		}
	}

	void OnPrevGroupClicked(GameObject src)
	{
		ChangeGroup(-1);
	}

	void OnNextGroupClicked(GameObject src)
	{
		ChangeGroup(1);
	}

	/// <summary>
	/// Goes round the teams: after the last comes the first.
	/// </summary>
	private void ChangeGroup(int step)
	{
		int count = GameApp.Instance.SelfData.CardGroupList.Count;
		if (count <= 0)
		{
			return;
		}
		currentGroup = (currentGroup + step + count) % count;
		if (OnGroupChange != null)
		{
			OnGroupChange(this);
		}
		UpdateTeamGroupInfo(currentGroup);
		ShowGroupEquipment();
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
