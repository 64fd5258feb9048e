/*
 * Turns the player's available level groups into BattlePageItem.Data entries for BattlePage's
 * scroll panel, switching to training levels while training is enabled.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

public class BattlePageDataProvider : UIDataProvider
{
	public override object[] getData(params object[] parameters)
	{
		List<BattlePageItem.Data> items = new List<BattlePageItem.Data>();
		List<LevelGroup> levelGroups = new List<LevelGroup>();
		if (CourseManager.Instance.TrainingEnable && CourseManager.Instance.CheckTrainingBattleIndex(CourseManager.TrainingBattleIndex))
		{
			// Saved training battle index, or 0 when none is stored.
			int trainingBattle = ((!UserSaves.HasKey(CourseManager.TrainingBattleKey)) ? 0 : UserSaves.GetInt(CourseManager.TrainingBattleKey));
			levelGroups = GameApp.Instance.SelfData.GetAvaliableTrainingLevels(trainingBattle);
		}
		else if (parameters.Length > 1)
		{
			// Expects ints: parameters[0] is the mode and parameters[1] the camp.
			levelGroups = GameApp.Instance.SelfData.GetAvaliableLevels((int)parameters[0], (int)parameters[1]);
		}
		else
		{
			// With only a mode given, camp is passed as −1.
			levelGroups = GameApp.Instance.SelfData.GetAvaliableLevels((int)parameters[0], -1);
		}
		for (int i = 0; i < levelGroups.Count; i++)
		{
			BattlePageItem.Data item = new BattlePageItem.Data
			{
				levelGroup = levelGroups[i]
			};
			items.Add(item);
		}
		return items.ToArray();
	}

	public bool CheckAvaliableCampLevel(params object[] parameters)
	{
		return GameApp.Instance.SelfData.CheckAvaliableCampLevel((int)parameters[0], (int)parameters[1]);
	}
}
