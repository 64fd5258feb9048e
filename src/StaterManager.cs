using UnityEngine;
using System.Collections.Generic;
using Game;

/// <summary>
/// Keeps the lobby's badge counters: each badge registers with the type it counts, and
/// SetTypeStaterValue works the count out again from the player's data and gives it to every badge
/// of that type, as its text; a count of zero gives an empty text, which hides the badge.
/// </summary>
public class StaterManager : MonoBehaviour
{
	public enum Type
	{
		Mail,
		Friend,
		Battle,
		ActBattle,
		StoreActivity,
		FriendGacha,
	}

	/// <summary>
	/// A badge: shows the value it is given for the type it counts.
	/// </summary>
	public interface StaterComponent
	{
		StaterManager.Type StaterType { get; }
		bool CheckState(StaterManager.Type type);
		void SetValue(string value);
	}

	private static StaterManager instance;

	private List<StaterComponent> components;

	public static StaterManager Instance
	{
		get { return instance; }
		set { instance = value; }
	}

	public void initialize()
	{
		components = new List<StaterComponent>();
	}

	/// <summary>
	/// Adds a badge and gives it its count at once.
	/// </summary>
	public void RegisterComponents(StaterComponent component)
	{
		if (!components.Contains(component))
		{
			components.Add(component);
		}
		component.SetValue(GetValue(component.StaterType));
	}

	public void RemoveComponents(StaterComponent component)
	{
		components.Remove(component);
	}

	/// <summary>
	/// Counts type again and shows it on its badges.
	/// </summary>
	public void SetTypeStaterValue(StaterManager.Type type)
	{
		string value = GetValue(type);
		for (int i = 0; i < components.Count; i++)
		{
			if (components[i].CheckState(type))
			{
				components[i].SetValue(value);
			}
		}
	}

	/// <summary>
	/// Mail: unread mails, with the mails the server has told of and the client not fetched yet.
	/// Friend: friend requests. Battle: new level groups the player can enter, easy and hard.
	/// ActBattle: new level groups of the open activities. StoreActivity: a store event on.
	/// FriendGacha: friend-point draws the player can pay for.
	/// </summary>
	private string GetValue(StaterManager.Type type)
	{
		PlayerData data = GameApp.Instance.SelfData;
		int count = 0;
		switch (type)
		{
		case Type.Mail:
			foreach (Mail mail in data.Inbox.Values)
			{
				if (!mail.IsReaded)
				{
					count++;
				}
			}
			count += data.SimulationMailCount;
			break;
		case Type.Friend:
			count = data.Inviters.ToList().Count;
			break;
		case Type.Battle:
			count = CountNewLevelGroups(data.GetAvaliableLevels(LevelGroupType.Easy))
				+ CountNewLevelGroups(data.GetAvaliableLevels(LevelGroupType.Hard));
			break;
		case Type.ActBattle:
			foreach (Activity activity in GameApp.Instance.ActivityData.GetTypeOfActivities(ActivityType.LevelGroup))
			{
				if (activity.IsAvailable && data.IsNewLevelGroup(activity.Info.m_Parameters[0]))
				{
					count++;
				}
			}
			break;
		case Type.StoreActivity:
			count = GameApp.Instance.ActivityData.GetAvailableStoreEvent() != null ? 1 : 0;
			break;
		case Type.FriendGacha:
			GachaItemData gacha = CommonData.Instance.GetGachaData(GachaType.Friendship);
			int price = gacha != null && gacha.fees.Count > 0 ? gacha.fees[0].price : 0;
			count = price > 0 ? data.FriendshipValue / price : 0;
			break;
		}
		return count > 0 ? count.ToString() : string.Empty;
	}

	private int CountNewLevelGroups(List<LevelGroup> groups)
	{
		int count = 0;
		for (int i = 0; i < groups.Count; i++)
		{
			if (GameApp.Instance.SelfData.IsNewLevelGroup(groups[i].Info.m_ID))
			{
				count++;
			}
		}
		return count;
	}
}
