/*
 * Wraps static level and level group info with a run-time status and works out which activities
 * affect them. Level scales its stamina cost by the first available activity that boosts its
 * group. LevelGroup picks a bonus activity (ordered by end time for activity-type groups, first
 * available otherwise) and looks up its opening activity by ID. Every property read queries the
 * global activity data again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;

namespace Game
{
    public class Level
    {
        public Level()
        {
            // Info starts null and must be assigned before StaminaCost or LevelGroupInfo is read,
            // because both dereference it.
            m_Info = null;
            m_Status = LevelStatus.Disabled;
        }

        public LevelInfo Info { get { return m_Info; } set { m_Info = value; } }

        public LevelStatus Status { get { return m_Status; } set { m_Status = value; } }

        public int StaminaCost
        {
            get
            {
                List<Activity> acts = GameApp.Instance.ActivityData.GetTypeOfActivities( ActivityType.LevelStaminaCost );
                foreach( Activity act in acts )
                {
                    // The first matching activity in list order wins, and any later matches are
                    // ignored.
                    if( act.IsBonusLevelGroup( m_Info.LevelGroupID ) && act.IsAvailable )
                    {
                        // BonusFactor is a percentage. A cost of 15 with factor 50 gives 7.5,
                        // which rounds away from zero to 8. Factor 100 leaves the cost unchanged.
                        return (int)( System.Math.Round( (float)m_Info.m_StaminaCost * (float)act.BonusFactor / 100f, System.MidpointRounding.AwayFromZero ) );
                    }
                }
                return m_Info.m_StaminaCost;
            }
        }

        public LevelGroupInfo LevelGroupInfo { get { return CommonData.Instance.LevelGroupTable.Data[ Info.LevelGroupID ]; } }
    
        private LevelInfo m_Info;
        private LevelStatus m_Status;
    }

    public class LevelGroup
    {
        public LevelGroup()
        {
            m_Info = null;
            m_LevelList = new List<Level>();
            m_Status = LevelStatus.Disabled;
        }

        public int OpenActivityID { get { return m_OpenActivityID; } set { m_OpenActivityID = value; } }

        public LevelGroupInfo Info { get { return m_Info; } set { m_Info = value; } }
        public List<Level> LevelList { get { return m_LevelList; } set { m_LevelList = value; } }
        public LevelStatus Status { get { return m_Status; } set { m_Status = value; } }

        public Activity BonusActivity
        {
            get 
            {
                List<Activity> actList = new List<Activity>( GameApp.Instance.ActivityData.Activities.Values );
                if ( Info.Type == LevelGroupType.Activity )
                {
                    DateTimeOffset now = ServerTime.Now;
                    // Keeps only activities that boost this group and have not yet ended.
                    // IsAvailable is not checked on this branch, unlike the other branch.
                    List<Activity> matchList = actList.FindAll( x => x.IsBonusLevelGroup(m_Info.m_ID) && now < x.EndTime );
                    // Ordered by EndTime before the first element is taken. The result is null
                    // when nothing matches.
                    Algorithms.SortList.Sort( matchList, x => x.EndTime );
                    return matchList.Count > 0 ? matchList[0] : null;
                }
                else
                {
                    return actList.FirstOrDefault( x => x.IsBonusLevelGroup(m_Info.m_ID) && x.IsAvailable );
                }
            }
        }

        public Activity OpenActivity
        {
            get
            {
                Activity activity = null;
                // Returns null when m_OpenActivityID is not a key in the activity data.
                GameApp.Instance.ActivityData.Activities.TryGetValue( m_OpenActivityID, out activity );
                return activity;
            }
        }

        private int m_OpenActivityID;
        private LevelGroupInfo m_Info;
        private List<Level> m_LevelList;
        private LevelStatus m_Status;
    }
}
