/*
 * Loads level groups, levels and rounds from table rows and links them through arithmetic on their
 * IDs. Each Serialize walks the row from left to right with a column counter that starts at -1 and
 * is incremented before each read, so the column order in the table must match the order of reads
 * exactly. A level ID is groupID*10+n and a round ID is levelID*100+n, so each round ID carries
 * its level and group. LevelGroupTable and LevelTable store entries in dictionaries under the key
 * given to _MakeEntry. Each Copy is a shallow MemberwiseClone.
 */
using System;
using System.Collections.Generic;

namespace Game {
    /// <summary>
    /// The group type codes run from 0 to 3, and MaxNum is 4, one past the last code.
    /// </summary>
    public static class LevelGroupType {
        private static int _Easy = 0;
        public static int Easy {
            get { return _Easy; }
        }
        private static int _Hard = 1;
        public static int Hard {
            get { return _Hard; }
        }
        private static int _Activity = 2;
        public static int Activity {
            get { return _Activity; }
        }
        private static int _NewBie = 3;
        public static int NewBie {
            get { return _NewBie; }
        }
        private static int _MaxNum = 4;
        public static int MaxNum {
            get { return _MaxNum; }
        }
    }

    /// <summary>
    /// A slot counts as a real reward in anyClearReward only when kind is not NullKind and amount
    /// is above zero.
    /// </summary>
    public class ClearReward {
        public RewardKind kind;
        public uint amount;
    }

    public sealed class LevelGroupInfo
                        : GUtEntry
                       ,IComparable<LevelGroupInfo> {
        public static int MAX_LEVEL_NUM = 20;

        public LevelGroupInfo() {
            m_Levels = new List<LevelInfo>();
        }

        public int Type {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Reads 12 columns in this order: ID, title string ID, name string ID, type, then a kind
        /// and amount pair for each of the two clear-reward slots, then limit type, condition
        /// value, camp and reset type.
        /// </summary>
        public override void Serialize(string[] row) {
            int col=-1;
            m_ID = _ToInt32(row, ++col, 0);
            m_TitleStringID = _ToInt32( row, ++col, 0 );
            m_NameStringID = _ToInt32 (row, ++col, 0);
            m_Type = _ToInt32(row, ++col, 0);

            for (int i=0; i<m_ClearRewards.Length; ++i) {
                ClearReward cr = new ClearReward();
                cr.kind = (RewardKind)_ToInt32(row, ++col, 0);
                cr.amount = _ToUInt32(row, ++col, 0);
                m_ClearRewards[i] = cr;
            }
            m_LimitType = (LevelGroupLimit)_ToInt32(row, ++col, 0);
            m_ConditionValue = _ToInt32(row, ++col, 0);
            m_Camp = _ToInt32(row, ++col, 0);
            m_ResetType = _ToInt32(row, ++col, 0);
        }

        /// <summary>
        /// Orders groups by ascending m_ID: 5 compared with 8 gives -3, so 5 sorts first.
        /// </summary>
        public int CompareTo(LevelGroupInfo other) {
            return this.m_ID - other.m_ID;
        }

        public string Name {
            get {
                // The translation is cached only when it is non-empty; an empty result is looked
                // up again on the next access.
                if (string.IsNullOrEmpty(m_Name))
                    m_Name = CommonData.Instance.TranslatedString(m_NameStringID);
                return m_Name;
            }
        }
        public string Title {
            get {
                if (string.IsNullOrEmpty(m_Title))
                    m_Title = CommonData.Instance.TranslatedString(m_TitleStringID);
                return m_Title;
            }
        }

        /// <summary>
        /// Becomes true as soon as one slot has a real kind and a positive amount. Only Serialize
        /// fills the slots, so this must not be read before a row is loaded.
        /// </summary>
        public bool anyClearReward {
            get {
                bool notReward = false;
                foreach (ClearReward reward in m_ClearRewards) {
                    if (reward.kind != RewardKind.NullKind && reward.amount > 0) {
                        notReward = true;
                        break;
                    }
                }

                return notReward;
            }
        }

        public int m_ID;
        private int m_NameStringID;
        private string m_Name;
        public int m_TitleStringID;
        private string m_Title;
        private int m_Type;
        public LevelGroupLimit m_LimitType;
        public int m_ConditionValue;
        public int m_Camp;
        public int m_ResetType;
        /// <summary>
        /// Two slots, matching the two reward column pairs that Serialize reads.
        /// </summary>
        public ClearReward[] m_ClearRewards = new ClearReward[2];
        /// <summary>
        /// Created empty here, and Serialize does not fill it.
        /// </summary>
        public List<LevelInfo> m_Levels;

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares m_ClearRewards and m_Levels with this
        /// entry, and a change made through one is seen through the other.
        /// </summary>
        public LevelGroupInfo Copy() {
            return this.MemberwiseClone() as LevelGroupInfo;
        }
    }

    public class LevelGroupTable : GUtTable {
        public LevelGroupTable(string fn) : base(fn) {
        }

        /// <summary>
        /// A key that is already present yields null and leaves the first entry in place; otherwise
        /// the new entry is stored before it is returned.
        /// </summary>
        protected override GUtEntry _MakeEntry(int iKey) {
            if (m_Data.ContainsKey(iKey)) {
                return null;
            }

            LevelGroupInfo entry = new LevelGroupInfo();

            m_Data.Add(iKey, entry);
            return entry;
        }

        public Dictionary<int, LevelGroupInfo> Data {
            get { return m_Data; }
        }

        /// <summary>
        /// Returns null when the ID is absent.
        /// </summary>
        public LevelGroupInfo GetInfo(int id) {
            LevelGroupInfo info = null;
            m_Data.TryGetValue(id, out info);
            return info;
        }

        private Dictionary<int, LevelGroupInfo> m_Data = new Dictionary<int,LevelGroupInfo>();
    }

    public sealed class LevelInfo : GUtEntry {
        /// <summary>
        /// A level ID packs the group ID and a sequence number: MakeID(3, 2) is 32,
        /// ToLevelGroupID(32) is 3, ToSquenceNO(32) is 2, and ToIndex(32) turns that 1-based number
        /// into index 1. The sequence number must stay from 1 to 9, because MakeID(3, 10) gives 40,
        /// which reads back as group 4, sequence 0.
        /// </summary>
        public static int MAX_ID = 10;
        public static int ToLevelGroupID(int levelID) {
            return levelID / MAX_ID;
        }
        public int LevelGroupID {
            get { return ToLevelGroupID(this.m_ID); }
        }
        public static int ToSquenceNO(int levelID) {
            return levelID % MAX_ID;
        }
        public static int ToIndex(int levelID) {
            return ToSquenceNO(levelID) - 1;
        }
        public static int MakeID(int levelGroupID, int n) {
            return levelGroupID*MAX_ID + n;
        }

        private const int MAX_COMMON_ENEMY_NUM = 2;

        public LevelInfo() {
            m_Rounds = new List<RoundInfo>();
            // Fixed at two slots, each filled by Serialize from three columns.
            m_CommonEnemyList = new CommonEnemy[MAX_COMMON_ENEMY_NUM];
        }

        public RoundInfo FindRoundInfo(int infoID) {
            // Linear search that returns null when no round has that ID.
            return this.m_Rounds.Find(i => { return i.m_ID == infoID; });
        }

        public string Name {
            get {
                if (string.IsNullOrEmpty(m_Name))
                    m_Name = CommonData.Instance.TranslatedString(m_NameStringID);
                return m_Name;
            }
        }

        /// <summary>
        /// Reads 28 columns: twelve scalar values, then ID, chance and AI for each of the two
        /// common enemies, then ten more values.
        /// </summary>
        public override void Serialize(string[] row) {
            int col=-1;
            m_ID = _ToInt32(row, ++col, 0);
            m_NameStringID = _ToInt32(row, ++col, 0);
            m_StaminaCost = _ToInt32(row, ++col, 0);
            m_OpenType = (OpenType)_ToInt32( row, ++col, 0 );
            m_Exp = _ToInt32(row, ++col, 0);
            m_Money = _ToInt32(row, ++col, 0);
            m_DropMoneyMin = _ToInt32(row, ++col, 0);
            m_DropMoneyMax = _ToInt32(row, ++col, 0);
            m_TotalDropMoneyMax = _ToInt32(row, ++col, 0);
            m_ChestDropMode = _ToInt32( row, ++col, 0 );
            m_ChestDropParam = _ToInt32( row, ++col, 0 );
            m_Strength = _ToFloat(row, ++col, 0);

            for (int i = 0; i < m_CommonEnemyList.Length; ++i) {
                CommonEnemy ce = new CommonEnemy();
                ce.m_ID = _ToInt32(row, ++col, 0);
                ce.m_Chance = _ToFloat( row, ++col, 0.0f);
                ce.m_AI = _ToInt32(row, ++col, 0);
                m_CommonEnemyList[i] = ce;
            }

            m_BornCondition = _ToInt32( row, ++col, 0 );
            // The scene file and BGM are taken from the row as raw strings, so the row must be
            // long enough to reach these indexes.
            m_SceneFile = row[++col];
            m_PCStartPos = _ToInt32(row, ++col, 999);
            m_BGM = row[++col];
            m_DescriptionID = _ToInt32(row, ++col, 0);
            m_HintID = _ToInt32(row, ++col, 0);
            m_RandomMobChance = _ToInt32(row, ++col, 0);
            m_RandomMobID = _ToInt32(row, ++col, 0);
            m_RandomMobDropID = _ToInt32(row, ++col, 0);
            m_Difficulty = _ToInt32(row, ++col, 0);
        }

        public class CommonEnemy {
            public int m_ID;                                //怪物ID
            public float m_Chance;                          //机率
            public int m_AI;                                //AI
        }

        public int m_ID;
        private string m_Name;
        private int m_NameStringID;
        public int m_StaminaCost;
        public OpenType m_OpenType;
        public int m_Exp;
        public int m_Money;
        public int m_DropMoneyMin;
        public int m_DropMoneyMax;
        public int m_TotalDropMoneyMax;
        public int m_ChestDropMode;
        public int m_ChestDropParam;
        public string m_SceneFile = string.Empty;
        public string m_BGM = string.Empty;
        public float m_Strength;
        public CommonEnemy[] m_CommonEnemyList;
        public int m_BornCondition;
        public int m_PCStartPos;
        public int m_DescriptionID;
        public int m_HintID;
        public int m_RandomMobChance;
        public int m_RandomMobID;
        public int m_RandomMobDropID;
        public int m_Difficulty;
        /// <summary>
        /// Empty after construction, and Serialize does not fill it; FindRoundInfo searches it.
        /// </summary>
        public List<RoundInfo> m_Rounds;

        /// <summary>
        /// Shallow copy, so the enemy array and the round list stay shared with this entry.
        /// </summary>
        public LevelInfo Copy() {
            return this.MemberwiseClone() as LevelInfo;
        }
    }

    public class LevelTable : GUtTable {
        public LevelTable(string fn) : base(fn) {
        }

        /// <summary>
        /// A duplicate key yields null and keeps the first entry; otherwise the new entry is stored
        /// and returned.
        /// </summary>
        protected override GUtEntry _MakeEntry(int iKey) {
            if (m_Data.ContainsKey(iKey)) {
                return null;
            }

            LevelInfo entry = new LevelInfo();

            m_Data.Add(iKey, entry);
            return entry;
        }

        public Dictionary<int, LevelInfo> Data {
            get { return m_Data; }
        }

        /// <summary>
        /// Returns null when the ID is absent.
        /// </summary>
        public LevelInfo FindLevelInfo(int infoID) {
            return Data.ContainsKey(infoID) ? Data[infoID] : null;
        }

        private Dictionary<int, LevelInfo> m_Data = new Dictionary<int, LevelInfo>();
    }

    public sealed class RoundInfo : GUtEntry {
        /// <summary>
        /// A round ID carries its level ID: MakeID(32, 5) is 3205. LevelID gives 3205/100 = 32,
        /// LevelGroupID gives 3205/100/10 = 3, and ToSquenceNO gives 5. Round numbers must stay
        /// below 100 for this to work both ways.
        /// </summary>
        public static int MAX_ID = 100;
        public const int MAX_MISSION_PARAMETER_NUM = 3;
        public const int MAX_DESCRIPTION_NUM = 3;

        /// <summary>
        /// Values of m_AVG: BLANK is a round without a story.
        /// </summary>
        public enum RoundHUDAVG {
            BLANK = 0,
        }

        public int LevelID {
            get { return (int)(this.m_ID / RoundInfo.MAX_ID); }
        }
        public int LevelGroupID {
            get { return (int)(this.m_ID / RoundInfo.MAX_ID / LevelInfo.MAX_ID); }
        }

        public static int MakeID(int levelID, int roundN) {
            return levelID*RoundInfo.MAX_ID + roundN;
        }
        public static int ToSquenceNO(int roundID) {
            return roundID % MAX_ID;
        }

        public RoundInfo() {
            m_EnemyGroup = new List<EnemyInfo>();
            m_MissionParams = new int[MAX_MISSION_PARAMETER_NUM];
            m_DescriptionIDs = new int[MAX_DESCRIPTION_NUM];
        }

        /// <summary>
        /// Reads 16 columns: ID, AVG, enemy group, chest drop ID and count, drop ID and count,
        /// three mission parameters, limited time, three description IDs, the BGM as a raw string,
        /// and the trap ID.
        /// </summary>
        public override void Serialize(string[] row) {
            int col=-1;
            m_ID = _ToInt32(row, ++col, 0);
            m_AVG = _ToInt32(row, ++col, 0);
            m_EnemyGroupID = _ToInt32(row, ++col, 0);
            m_ChestDropID = _ToInt32(row, ++col, 0);
            m_ChestDropNum = _ToInt32(row, ++col, 0);
            m_DropID = _ToInt32(row, ++col, 0);
            m_DropNum = _ToInt32(row, ++col, 0);
            for (int i = 0; i < m_MissionParams.Length; ++i) {
                m_MissionParams[i] = _ToInt32(row, ++col, 0);
            }
            m_LimitedTime = _ToInt32(row, ++col, 0);
            for (int i = 0; i < m_DescriptionIDs.Length; ++i) {
                m_DescriptionIDs[i] = _ToInt32(row, ++col, 0);
            }
            m_BGM = row[++col];
            m_TrapID = _ToInt32(row, ++col, 0);
        }

        public int m_ID;
        public string m_BGM = string.Empty;

        public int m_AVG;
        public int m_EnemyGroupID;
        public int m_ChestDropID;
        public int m_ChestDropNum;
        public int m_DropID;
        public int m_DropNum;
        public int[] m_MissionParams;
        public int m_LimitedTime;
        public int[] m_DescriptionIDs;
        public int m_TrapID;
        /// <summary>
        /// Created empty, and Serialize does not fill it.
        /// </summary>
        public List<EnemyInfo> m_EnemyGroup;

        /// <summary>
        /// Shallow copy, so the mission, description and enemy collections stay shared with this
        /// entry.
        /// </summary>
        public RoundInfo Copy() {
            return this.MemberwiseClone() as RoundInfo;
        }
    }
}
