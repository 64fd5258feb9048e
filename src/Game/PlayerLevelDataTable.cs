using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// One row of Table/PlayerLevelData: what a player of a level has. Columns: Level,
    /// RequiredExp (exp from this level to the next), StaminaMax, StaminaBonus (stamina given on
    /// reaching the level), MaxVitality, VitalityRecovery (points a step), VitalityRecoveryTime
    /// (seconds a step), MaxLeadingCapacity, CardCapacity, FriendNum.
    /// </summary>
    public class PlayerLevelData : GUtEntry
    {
        public PlayerLevelData()
        {
        }

        public override void Serialize(string[] row)
        {
            int col = -1;
            m_Level = _ToInt32(row, ++col, 0);
            m_RequiredExp = _ToInt32(row, ++col, 0);
            m_StaminaMax = _ToInt32(row, ++col, 0);
            m_StaminaBonus = _ToInt32(row, ++col, 0);
            m_MaxVitality = _ToInt32(row, ++col, 0);
            m_VitalityRecovery = _ToInt32(row, ++col, 0);
            m_VitalityRecoveryTime = _ToInt32(row, ++col, 0);
            m_MaxLeadingCapacity = _ToInt32(row, ++col, 0);
            m_CardCapacity = _ToInt32(row, ++col, 0);
            m_FriendNum = _ToInt32(row, ++col, 0);
        }

        public int m_Level;
        public int m_RequiredExp;
        public int m_StaminaMax;
        public int m_StaminaBonus;
        public int m_MaxVitality;
        public int m_VitalityRecovery;
        public int m_VitalityRecoveryTime;
        public int m_MaxLeadingCapacity;
        public int m_CardCapacity;
        public int m_FriendNum;
    }

    /// <summary>
    /// The player levels, indexed by level: m_PlayerLevelData[3] is level 3, and index 0 and any
    /// level missing from the table hold null.
    /// </summary>
    public class PlayerLevelDataTable : GUtTable
    {
        public PlayerLevelDataTable(string fn) : base(fn)
        {
        }

        protected override GUtEntry _MakeEntry(int iKey)
        {
            if (iKey <= 0 || Get(iKey) != null)
            {
                return null;
            }

            while (m_PlayerLevelData.Count <= iKey)
            {
                m_PlayerLevelData.Add(null);
            }
            PlayerLevelData entry = new PlayerLevelData();
            m_PlayerLevelData[iKey] = entry;
            return entry;
        }

        /// <summary>
        /// Null for a level the table does not hold.
        /// </summary>
        public PlayerLevelData Get(int level)
        {
            return level >= 0 && level < m_PlayerLevelData.Count ? m_PlayerLevelData[level] : null;
        }

        public int GetMaxLevel()
        {
            return m_PlayerLevelData.Count > 0 ? m_PlayerLevelData.Count - 1 : 0;
        }

        public List<PlayerLevelData> m_PlayerLevelData = new List<PlayerLevelData>();
    }
}
