/*
 * Builds the list of entries for an activity battle page from three sources, in this order:
 * purchases the player already has available, level-group activities, then purchase activities not
 * yet bought, which are marked as store items. Each entry wraps a LevelGroup that GetLevelGroup
 * builds fresh from the level-group table, keeping only levels that pass the player's entry check.
 * Output order follows the three loops.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class ActivityPageDataProvider : UIDataProvider {
	
	public override object[] getData(params object [] parameters) {
		
		System.Collections.Generic.List<Game.Activity> levelGroupActivities = 
			Game.GameApp.Instance.ActivityData.GetTypeOfActivities(Game.ActivityType.LevelGroup);
		
		System.Collections.Generic.List<Game.Activity> activities =
			Game.GameApp.Instance.ActivityData.GetTypeOfActivities(Game.ActivityType.Purchase);
		
		System.Collections.Generic.List<BattlePageItem.Data> datas = new System.Collections.Generic.List<BattlePageItem.Data>();
		System.Collections.Generic.List<Game.ActivityPurchase> avaliches = Game.GameApp.Instance.ActivityData.GetAvaliablePurchases();
		foreach (Game.ActivityPurchase purch in avaliches) {
			Game.Activity purchAct = activities.Find(x => x.Info.m_ID == purch.m_ActivityID);
			
			// checkState is false here, so a closed purchased activity still yields a group; its
			// status then becomes Locked, not Open.
			Game.LevelGroup levelGrp = GetLevelGroup(purchAct, false);
			if (levelGrp == null) {
				continue;
			}
			
			BattlePageItem.Data data = new BattlePageItem.Data();
			data.levelGroup = levelGrp;
			data.activity = purchAct;
			datas.Add(data);
		}
		
		// 活動給的訓練關卡
		foreach (Game.Activity activity in levelGroupActivities) {
			Game.LevelGroup levelGrp = GetLevelGroup(activity);
			if (levelGrp == null) {
				continue;
			}
			
			// 活動檢查次數
			int passCount = activity.Info.m_Parameters[1];
			// Despite its name, this becomes true when at least one level has been passed fewer
			// times than the limit. Example: limit 3, records {3, 1} gives true, so the group is
			// shown.
			bool isAllFull = false;
			
			// 檢查關卡已經跑過幾次? (GetActivityRecordPassTimes)
			bool hasCheck = passCount != 0;
			if (hasCheck) {
				foreach (Game.Level level in levelGrp.LevelList) {
					int nRecords = GameApp.Instance.SelfData.GetActivityRecordPassTimes(activity.Info.m_ID, level.Info.m_ID);
					// 如果發現有個沒超過，那才顯示
					if (nRecords < passCount) {
						isAllFull = true;
					}
				}
			}
		
			// 沒設定的話，直接顯示
			// 有設定的話，判斷
			if (!hasCheck || isAllFull) {
				BattlePageItem.Data data = new BattlePageItem.Data();
				data.levelGroup = levelGrp;
				datas.Add(data);
			}
		}

		// 付費活動
		foreach (Game.Activity activity in activities) {
			
			// Activities already listed by the first loop are skipped so they do not appear twice.
			Game.ActivityPurchase found = avaliches.Find(x => x.m_ActivityID == activity.Info.m_ID);
			if (found != null)
			{
				continue;
			}
			
			// 時間檢查
			if (!activity.IsAvailable) {
				continue;
			}
			
			// Only parameter 4 values 1 and 2 reach the entry below; any other value skips the
			// activity.
			switch (activity.Info.m_Parameters[4]) {
				case 1: 	break;
				// 派遣任務完成
				case 2:		break;
				
				default: continue;
			}

			
			Game.LevelGroup levelGrp = GetLevelGroup(activity);
			if (levelGrp == null) {
				continue;
			}
			
			BattlePageItem.Data data = new BattlePageItem.Data();
			data.levelGroup = levelGrp;
			data.activity = activity;
			data.type = BattlePageItem.ItemType.Store;
			datas.Add(data);
		}

		return datas.ToArray();
	}
	
	/// <summary>
	/// Parameter 0 of the activity is the key into the level-group table. The closed check runs
	/// only when checkState is true.
	/// </summary>
	private Game.LevelGroup GetLevelGroup(Game.Activity activity, bool checkState = true) {
		
		Game.Activity.StatusKind status = activity.CheckStatus;
		
		// 確定有該關卡
		if(checkState && status == Game.Activity.StatusKind.Closed) { 
			return null;
		}
		
		// 關卡群組
		Game.LevelGroup levelGrp = new Game.LevelGroup();
		levelGrp.Info = CommonData.Instance.LevelGroupTable.Data[activity.Info.m_Parameters[0]];
		// Only an Available activity opens the group; every other status, including Closed when
		// the check is skipped, gives Locked.
		levelGrp.Status = status == Game.Activity.StatusKind.Available ? Game.LevelStatus.Open : Game.LevelStatus.Locked;
		levelGrp.OpenActivityID = activity.Info.m_ID;
		
		// 給所有訓練關卡
		foreach (Game.LevelInfo levelInfo in levelGrp.Info.m_Levels) {
			
			// 基本過濾器
			Game.EnterLevelResult result;
			// Levels that fail the entry check are left out entirely. Levels that pass with a
			// result other than Valid are kept but Locked.
			if(!Game.GameApp.Instance.SelfData.EnterLevelCheck(levelInfo, out result)) {
				continue;
			}
			
			// 轉換成關卡實體
			Game.Level level = new Game.Level();
			level.Info = levelInfo;
			level.Status = result == Game.EnterLevelResult.Valid ? Game.LevelStatus.Open : Game.LevelStatus.Locked;
			
			levelGrp.LevelList.Add(level);
		}
		
		return levelGrp;
	}
}
