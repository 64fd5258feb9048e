using System.Collections.Generic;
using Game;
using UnityEngine;

public class BattlePageDataProvider : UIDataProvider
{
	/// <summary>
	/// parameters[0] is the mode and optional parameters[1] the camp; without a camp, -1 is passed.
	/// </summary>
	public override object[] getData(params object[] parameters)
	{
		List<BattlePageItem.Data> list = new List<BattlePageItem.Data>();
		List<LevelGroup> list2 = new List<LevelGroup>();
		// While a valid training battle is running, its levels replace the mode and camp filter
		// entirely; a missing saved index counts as 0.
		if (CourseManager.Instance.TrainingEnable && CourseManager.Instance.CheckTrainingBattleIndex(CourseManager.TrainingBattleIndex))
		{
			int num = ((!UserSaves.HasKey(CourseManager.TrainingBattleKey)) ? 0 : UserSaves.GetInt(CourseManager.TrainingBattleKey));
			list2 = GameApp.Instance.SelfData.GetAvaliableTrainingLevels(num);
		}
		else if (parameters.Length > 1)
		{
			list2 = GameApp.Instance.SelfData.GetAvaliableLevels((int)parameters[0], (int)parameters[1]);
		}
		else
		{
			list2 = GameApp.Instance.SelfData.GetAvaliableLevels((int)parameters[0], -1);
		}
		for (int i = 0; i < list2.Count; i++)
		{
			BattlePageItem.Data item = new BattlePageItem.Data
			{
				levelGroup = list2[i]
			};
			list.Add(item);
		}
		return list.ToArray();
	}

	public bool CheckAvaliableCampLevel(params object[] parameters)
	{
		return GameApp.Instance.SelfData.CheckAvaliableCampLevel((int)parameters[0], (int)parameters[1]);
	}
}
