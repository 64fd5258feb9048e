using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// One level of a skill: a row of Table/Skill (card skills) or Table/ReikiUpgrade (reiki
    /// skills). Columns: SkillID, Level, Type (SkillType), NameID, TipID1, TipID2, IconName,
    /// Target (TargetType), Codition1 (CoditionType), Codition2 (its value, e.g. a combo count),
    /// LvUpExp (exp from this level to the next), FeedExp (skill exp given as feed material),
    /// then three functions of five columns each: the function id (0 = none) and its four
    /// parameters.
    /// </summary>
    public class SkillLvInfo : GUtEntry
    {
        /// <summary>
        /// Values of m_Type: Ability skills of a group's cards add to every card's attributes,
        /// Reiki skills are those of a card's reiki.
        /// </summary>
        public static class SkillType
        {
            public const int Ability = 3;
            public const int Reiki = 4;
        }

        /// <summary>
        /// Values of m_Target: the cards a skill works on. The four camps double as camp numbers.
        /// </summary>
        public static class TargetType
        {
            public const int ALL = 0;
            public const int WEI = 1;
            public const int SHOT = 2;
            public const int HYOUSYOU = 3;
            public const int NANMAN = 4;
            public const int EQUP = 5;
            public const int SPEAR = 6;
            public const int Sword = 7;
            public const int Punch = 8;
            public const int Heavy = 9;
            public const int Pair = 10;
            public const int WEI_NANMAN = 11;
            public const int SHOT_NANMAN = 12;
            public const int HYOUSYOU_NANMAN = 13;
            public const int ONLYSELF = 14;
        }

        /// <summary>
        /// When a skill works (m_Codition[0]); Influence's CoditionType extends it with the
        /// battle conditions (HP, combo, scene...). ALL works under any condition.
        /// </summary>
        public enum CoditionType
        {
            AllPass = 0,
            ALL = AllPass,
        }

        public class Function
        {
            public static int MAX_PARAMETER_NUM = 4;

            public Function()
            {
                parameter = new int[MAX_PARAMETER_NUM];
            }

            public int id;
            public int[] parameter;
        }

        public static int MAX_CODITION_NUM = 2;
        public static int MAX_FUNCTION_NUM = 3;

        public SkillLvInfo()
        {
            m_Codition = new int[MAX_CODITION_NUM];
            m_Function = new Function[MAX_FUNCTION_NUM];
        }

        public override void Serialize(string[] row)
        {
            int col = -1;
            m_ID = _ToInt32(row, ++col, 0);
            m_Level = _ToInt32(row, ++col, 0);
            m_Type = _ToInt32(row, ++col, 0);
            m_NameID = _ToInt32(row, ++col, 0);
            m_TipID1 = _ToInt32(row, ++col, 0);
            m_TipID2 = _ToInt32(row, ++col, 0);
            m_IconName = ++col < row.Length ? row[col] : string.Empty;
            m_Target = _ToInt32(row, ++col, 0);
            for (int i = 0; i < m_Codition.Length; i++)
            {
                m_Codition[i] = _ToInt32(row, ++col, 0);
            }
            m_LvUpExp = _ToInt32(row, ++col, 0);
            m_FeedExp = _ToInt32(row, ++col, 0);
            for (int i = 0; i < m_Function.Length; i++)
            {
                Function function = new Function();
                function.id = _ToInt32(row, ++col, 0);
                for (int j = 0; j < function.parameter.Length; j++)
                {
                    function.parameter[j] = _ToInt32(row, ++col, 0);
                }
                m_Function[i] = function;
            }
        }

        public int m_ID;
        public int m_Level;
        public int m_Type;
        public int m_NameID;
        public int m_TipID1;
        public int m_TipID2;
        public string m_IconName = string.Empty;
        public int m_Target;
        public int[] m_Codition;
        public int m_LvUpExp;
        public int m_FeedExp;
        public Function[] m_Function;
    }

    /// <summary>
    /// Skill levels by skill id, then by level.
    /// </summary>
    public class SkillLvTable : GUtTable
    {
        public SkillLvTable(string fn) : base(fn)
        {
            OnEntryUpdate = this._ParseRow;
        }

        /// <summary>
        /// A repeated skill id and level keeps the first row.
        /// </summary>
        private bool _ParseRow(string[] row)
        {
            SkillLvInfo info = new SkillLvInfo();
            info.Serialize(row);
            Dictionary<int, SkillLvInfo> levels = null;
            if (!m_Data.TryGetValue(info.m_ID, out levels))
            {
                levels = new Dictionary<int, SkillLvInfo>();
                m_Data.Add(info.m_ID, levels);
            }
            if (!levels.ContainsKey(info.m_Level))
            {
                levels.Add(info.m_Level, info);
            }
            return true;
        }

        public Dictionary<int, Dictionary<int, SkillLvInfo>> Data
        {
            get { return m_Data; }
        }

        private Dictionary<int, Dictionary<int, SkillLvInfo>> m_Data = new Dictionary<int, Dictionary<int, SkillLvInfo>>();
    }

    /// <summary>
    /// The levels of the reiki skills (Table/ReikiUpgrade, in the columns of Table/Skill).
    /// </summary>
    public class ReikiUpgradeTable : SkillLvTable
    {
        public ReikiUpgradeTable(string fn) : base(fn)
        {
        }
    }

    /// <summary>
    /// Looks skill levels up: card skills in m_SkillLVTable, reiki skills in
    /// m_ReikiUpgradeTable (both set by CommonData once the tables are loaded).
    /// </summary>
    public class SkillTable
    {
        public SkillLvTable m_SkillLVTable;
        public ReikiUpgradeTable m_ReikiUpgradeTable;

        public SkillTable()
        {
        }

        /// <summary>
        /// Null when the skill or the level is not in the table (skill id 0 is no skill).
        /// </summary>
        public SkillLvInfo GetLvInfo(int skillID, int level)
        {
            return _GetLvInfo(m_SkillLVTable, skillID, level);
        }

        public SkillLvInfo GetMaxLvInfo(int skillID)
        {
            return _GetLvInfo(m_SkillLVTable, skillID, GetSkillMaxLv(skillID));
        }

        /// <summary>
        /// The highest level of a skill; 0 for a skill not in the table.
        /// </summary>
        public int GetSkillMaxLv(int skillID)
        {
            int maxLevel = 0;
            Dictionary<int, SkillLvInfo> levels = null;
            if (m_SkillLVTable != null && m_SkillLVTable.Data.TryGetValue(skillID, out levels))
            {
                foreach (int level in levels.Keys)
                {
                    if (level > maxLevel)
                    {
                        maxLevel = level;
                    }
                }
            }
            return maxLevel;
        }

        /// <summary>
        /// The reiki in a card's slot, with the skill of its level (null when the reiki table
        /// lacks it).
        /// </summary>
        public Reiki CreateReiki(string cardID, int index, int skillID, int level)
        {
            Reiki reiki = new Reiki();
            reiki.CardID = cardID;
            reiki.m_index = index;
            reiki.m_skill_id = skillID;
            reiki.m_level = level;
            reiki.m_skillLvInfo = _GetLvInfo(m_ReikiUpgradeTable, skillID, level);
            return reiki;
        }

        private static SkillLvInfo _GetLvInfo(SkillLvTable table, int skillID, int level)
        {
            Dictionary<int, SkillLvInfo> levels = null;
            SkillLvInfo info = null;
            if (table != null && table.Data.TryGetValue(skillID, out levels))
            {
                levels.TryGetValue(level, out info);
            }
            return info;
        }
    }
}
