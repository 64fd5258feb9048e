/*
 * Holds arena state: a cached top-rank list with its fetch times and refresh intervals in seconds.
 * It writes the player's and the gladiator's battle inputs into the cross-scene object table and
 * maps a score to a designation tier.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class Arena
{
	public const float	topRankPerTime		= 60.0f;
	public const float 	gladiatorPerTime	= 3600.0f;
	
	public string							topInfoEventID;
	public List<Game.GladiatorInfo>			topInfoList;
	
	/// <summary>
	/// Both times start at the lowest float value.
	/// </summary>
	public float		topRankGotTime		= -float.MaxValue;
	public float		gladiatorGotTime	= -float.MaxValue;
	
	public void SetupBattleDate() {

		int generalMax = Game.Common.MaxGeneralCardNum;
		int equiMax = Game.Common.MaxEquipmentCardNum;
		
		List<Card> cards = Game.GameApp.Instance.SelfData.PVPCardGroupData;
		Game.Instance self = Game.GameApp.Instance.SelfData.LevelInstance;
		
		// 將我方卡片資料寫入
		BattleInputData battleData = new BattleInputData();
		battleData.LevelID = self.m_InfoID;
		// Only slot 0 of the character array is filled; the remaining generalMax slots stay null.
		battleData.Characters = new Game.Card[generalMax + 1];
		battleData.Characters[0] = cards[0];
		// Equipment cards are stored after the first generalMax entries of the PVP card group.
		battleData.Equipments = cards.GetRange(generalMax, equiMax).ToArray();
		battleData.helperInfo = null;
		CrossSceneDataModel.Instance.objectTable["BattleData"] = battleData;
		
		// 角鬥士卡片組
		BattleInputData enemyData = new BattleInputData();
		enemyData.LevelID = self.m_InfoID;
		enemyData.Characters = new Game.Card[generalMax + 1];
		enemyData.Characters[0] = self.m_GladiatorCard;
		enemyData.Equipments = self.m_GladiatorEquis.ToArray();
		enemyData.helperInfo = null;
		CrossSceneDataModel.Instance.objectTable["EnemyData"] = enemyData;
	}
	
	/// <summary>
	/// Finds the tier whose threshold the score has reached, and rewrites score as the progress
	/// within that tier. Example with table {0, 100, 300} and score 150: index 1, score 50,
	/// rankRange 200. A score at or above the last threshold gives the last index with rankRange 0.
	/// </summary>
	public int GetDesignationIdx(ref int score, out int rankRange) {
		
		rankRange = 0;
		
		int index = 0;
		List<int> table = CommonData.Instance.GameSettings.GetRankRange();
		
		for (int ii=1;ii<table.Count;++ii) {
			if (score >= table[ii]) {
				continue;
			}
			index = ii-1;
			score = score - table[index];
			rankRange = table[ii] - table[index];
			
			return index;
		}
		
		index = table.Count - 1;
		score = score - table[index];
		rankRange = 0;
		
		return index;
	}
	
	public int GetDesignationUIContent(int index) {
		// Tier index becomes a string ID by adding a fixed offset.
		return index + 5001600;
	}
}
