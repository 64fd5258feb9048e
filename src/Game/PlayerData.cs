/*---------------------------------------------------------------------------*/

using System;
using System.Collections.Generic;
using System.Linq;
using GLib;

using UnityEngine;

/*---------------------------------------------------------------------------*/

namespace Game
{
    /// <summary>
    /// Holds one player's state as read from server JSON: level and experience, stamina and
    /// vitality snapshots, currencies, the card album and deck lists, level and activity records,
    /// mail, PVP and reiki data. Several getters do not return stored values directly. They derive
    /// the current value from a stored snapshot plus the server time elapsed since it was taken, or
    /// from the PlayerLevelDataTable row for the current level in CommonData.
    /// </summary>
    public sealed class PlayerData
    {
        /// <summary>
        /// Every collection starts out empty rather than null, so ContainsKey, TryGetValue, Add and
        /// indexing on the album, records, inbox and event maps work before any server data
        /// arrives. m_EnemyGladiator and m_LevelInstance are not set here and stay null until they
        /// are assigned.
        /// </summary>
        public PlayerData()
        {
            m_CardAlbum = new Dictionary<string, Card>();
            m_FirstTimeGainCards = new Dictionary<string, Card>();
            m_CardGroupList = new List<List<string>>();
            m_LevelRecords = new Dictionary<int, int>();
            m_CardRecords = new Dictionary<int, int>();
            m_MailInbox = new Dictionary<int, Mail>();
            m_Friends = new ContactCollection();
            m_Inviters = new ContactCollection();
            m_Helpers = new List<ContactInfo>();
            m_ActivityRecord = new Dictionary<int, ActivityRecord>();
            m_PrepaidEventRecords = new Dictionary<string, PrepaidEventRecord>();
            m_PVPEventRecords = new Dictionary<string, GladiatorInfo>();
            m_PVPRewardRecords = new Dictionary<string, PVPRewardRecord>();
            m_PVPTopRank = new List<GladiatorInfo>();
            m_PVPTopRange = new List<int>();
            m_FeedCardSettings = new Dictionary<string, Dictionary<string, object>>();
            m_CardReiki = new Dictionary<string, List<Reiki>>();
        }
        public int Account
        {
            get
            {
                return m_Account;
            }
            set
            {
                m_Account = value;
            }
        }
        /// <summary>
        /// Returns the raw stamina snapshot from the last sync, with no regeneration added.
        /// StaminaTotal gives the value with regeneration included.
        /// </summary>
        public int Stamina
        {
            get
            {
                return m_Stamina;
            }
        }
        public ContactCollection Inviters
        {
            get
            {
                return m_Inviters;
            }
            set
            {
                m_Inviters = value;
            }
        }
        public ContactCollection Friends
        {
            get
            {
                return m_Friends;
            }
            set
            {
                m_Friends = value;
            }
        }

        public int CurrentGroupID
        {
            get
            {
                return m_CurrentGroupID;
            }
            set
            {
                m_CurrentGroupID = value;
            }
        }

        public long PromotionTime
        {
            get
            {
                return m_PromotionTime;
            }
            set
            {
                m_PromotionTime = value;
            }
        }

        /// <summary>
        /// Built from m_Account with ToString on every read, so it always follows the current
        /// Account value. An account that was never set gives "0".
        /// </summary>
        public string AccountID
        {
            get
            {
                return m_Account.ToString();
            }
        }

        /// <summary>
        /// Set from onlineGiftReceiveTime in the full (detail != 1) branch of SerializeFromJson.
        /// The partial branch leaves it unchanged.
        /// </summary>
        public long OnlineGiftTimeStamp
        {
            get
            {
                return m_OnlineGiftTimeStamp;
            }
            set
            {
                m_OnlineGiftTimeStamp = value;
            }
        }
        /// <summary>
        /// Set from onlineGiftStep in the full branch of SerializeFromJson only.
        /// </summary>
        public int OnlineGiftIndex
        {
            get
            {
                return m_OnlineGiftIndex;
            }
            set
            {
                m_OnlineGiftIndex = value;
            }
        }
        public bool OnlineGiftNewGot
        {
            get
            {
                return m_OnlineGiftNewGot;
            }
            set
            {
                m_OnlineGiftNewGot = value;
            }
        }

        private int m_Account = 0;              // Account Database ID
        private int m_Level = 0;                // Current level of the player
        private string m_Name = string.Empty;
        private int m_Exp = 0;
        private int m_Stamina = 0;
        private int m_MaxStamina = 0;
        private int m_Vitality = 0;
        private int m_MaxVitality = 0;
        /// <summary>
        /// Server timestamp of the m_Stamina snapshot. StaminaRegeneration counts whole points from
        /// this moment, and a value of 0 or below turns regeneration off.
        /// </summary>
        private long m_StaminaTime = 0;
        /// <summary>
        /// Server timestamp of the m_Vitality snapshot. VitalityRecovered counts recovery from
        /// here, and 0 or below means no recovery is added.
        /// </summary>
        private long m_VitalityUpdateTime = 0;
        private int m_FriendNumExtension = 0;
        private int m_GoldCoin = 0;
        private int m_FriendshipValue = 0;
        private int m_SilverCoin = 0;
        private int m_HonorValue = 0;
        private int m_NextLvExp = 0;
        private int m_CardCapacityExtension = 0;
        private string m_CharacterID = string.Empty;
        private int m_GMLevel = 0;
        private int m_BornType = 0;
        private bool m_IsSelf = false;
        /// <summary>
        /// Keyed by each card's ID, as AddCard writes it. The card group lists refer to cards by
        /// these same keys.
        /// </summary>
        private Dictionary<string, Card> m_CardAlbum = null;
        private Dictionary<string, Card> m_FirstTimeGainCards = null;
        private Instance m_LevelInstance = null;
        /// <summary>
        /// Each inner list is one deck of card IDs. A null or empty ID marks an empty slot.
        /// </summary>
        private List<List<string>> m_CardGroupList = null;
        private Dictionary<int, int> m_LevelRecords = null;
        private Dictionary<int, int> m_CardRecords = null;
        private Dictionary<int, Mail> m_MailInbox = null;
        /// <summary>
        /// ResetMailGotTime writes back this same starting value.
        /// </summary>
        private float m_MailLastGotTime = -30f;
        private int m_SimulationMailCount = 0;
        private long m_PromotionTime = 0;
        private int m_CurrentGroupID = 0;
        private bool m_NewbieGachaRecord = true;
        private HashSet<string> m_Flags = new HashSet<string>();
        private long m_OnlineGiftTimeStamp = 0;
        private int m_OnlineGiftIndex = 0;
        private bool m_OnlineGiftNewGot = false;
        /// <summary>
        /// Both night-notification bounds start at -1 until they are assigned through their
        /// properties.
        /// </summary>
        private int m_NightNotificationStartTime = -1;
        private int m_NightNotificationEndTime = -1;
        private ContactCollection m_Friends;    // List of player friends.
        private ContactCollection m_Inviters;   // List of players that has invited.
        private List<ContactInfo> m_Helpers = null;   // user that has applied for help.
        private Dictionary<int, ActivityRecord> m_ActivityRecord = null;    // int: activityID
        private Dictionary<string, PrepaidEventRecord> m_PrepaidEventRecords = null;    // PrepaidEventInfo: PrepaidEventInfo.eventID
        private GladiatorInfo m_EnemyGladiator = null;
        private Dictionary<string, GladiatorInfo> m_PVPEventRecords = null;    // GladiatorInfo: PVPInfo.eventID
        private Dictionary<string, PVPRewardRecord> m_PVPRewardRecords = null;    // PVPRewardRecord: PVPInfo.eventID
        private List<GladiatorInfo> m_PVPTopRank = null;
        private List<int> m_PVPTopRange = null;
        private Dictionary<string, Dictionary<string, object>> m_FeedCardSettings = null;
        private int m_QuickBattleTimes = 0;
        private long m_QuickBattleUpdateTime = 0;
        private int m_SpiritPower = 0;  // leading value;
        /// <summary>
        /// Card ID to that card's reiki list. AddReikis keeps each list sorted by m_index.
        /// </summary>
        private Dictionary<string, List<Reiki>> m_CardReiki = null;
        private long m_ReikiLootTime = 0;
        private long m_StaminaPackageTime = 0;


        public int Level
        {
            get
            {
                return m_Level;
            }
            set
            {
                m_Level = value;
            }
        }
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }
        public int Exp
        {
            get
            {
                return m_Exp;
            }
            set
            {
                m_Exp = value;
            }
        }
        /// <summary>
        /// Adds the m_RequiredExp of every level row from 1 up to Level - 1, then the Exp already
        /// earned inside the current level. Example: Level 3, rows 1 and 2 requiring 100 and 200,
        /// Exp 50 gives 350. At Level 1 or below the loop does not run and the result is just Exp.
        /// The table is read once per level on every access.
        /// </summary>
        public int AccumulatedExp
        {
            get
            {
                int accumulatedExp = 0 ;
                PlayerLevelData playerLevelData = null;
                for(int i = 1;i<m_Level;i++)
                {
                    playerLevelData = CommonData.Instance.PlayerLevelDataTable.Get(i);
                    accumulatedExp += playerLevelData.m_RequiredExp;
                }
                accumulatedExp += this.Exp;
                return accumulatedExp;
            }
        }
        public int StaminaTotal
        {
            get
            {
                if (m_Stamina >= m_MaxStamina)
                {
                    // 当最大值小于当前值时，直接返回当前值，防止返回值小于当前值
                    return m_Stamina;
                }
                else
                {
                    // Whole regenerated points are added to the snapshot, then the sum is capped
                    // at the maximum. Example: stamina 5, max 20, regeneration 4 gives 9;
                    // regeneration 30 gives 20.
                    int totalStamina = this.StaminaRegeneration + m_Stamina;
                    return totalStamina >= m_MaxStamina ? m_MaxStamina : totalStamina;
                }
            }
        }
        /// <summary>
        /// Stamina and its timestamp must describe the same moment. StaminaRegeneration counts
        /// forward from time on top of stamina, so pairing a fresh value with an old time would
        /// count the elapsed points twice.
        /// </summary>
        public void SetStamina(int stamina, long time)
        {
            m_Stamina = stamina;
            m_StaminaTime = time;
        }
        public int MaxStamina
        {
            get
            {
                return m_MaxStamina;
            }
            set
            {
                m_MaxStamina = value;
            }
        }
        public long StaminaTime
        {
            get
            {
                return m_StaminaTime;
            }
        }
        public int Vitality
        {
            get
            {
                // Unlike StaminaTotal, the result is always clamped to [0, MaxVitality], so a
                // stored value above the maximum reads back as the maximum. Example: raw 8,
                // recovered 5, max 10 gives 10.
                int vitality = VitalityRecovered + m_Vitality;  // 推算当前活力值
                vitality = Mathf.Clamp(vitality, 0, MaxVitality);
                return vitality;
            }
        }
        /// <summary>
        /// The stored snapshot alone, with no recovery and no clamping.
        /// </summary>
        public int RawVitality
        {
            get
            {
                return m_Vitality;
            }
        }
        
        /// <summary>
        /// Replaces the snapshot and its timestamp together. VitalityRecovered measures elapsed
        /// time from time, so both values must belong to the same moment.
        /// </summary>
        public void SetVitality(int vitality, long time)
        {
            m_Vitality = vitality;
            m_VitalityUpdateTime = time;
        }
        public int MaxVitality
        {
            get
            {
                return m_MaxVitality;
            }
            set
            {
                m_MaxVitality = value;
            }
        }
        public long VitalityUpdateTime
        {
            get
            {
                return m_VitalityUpdateTime;
            }
            set
            {
                m_VitalityUpdateTime = value;
            }
        }
        /**
        * 最大统御力
        */
        public int MaxLeadingValue
        {
            get
            {
                // Read fresh from the level table row on every access, so it changes as soon as
                // Level changes.
                PlayerLevelData playerLevelData = CommonData.Instance.PlayerLevelDataTable.Get(m_Level);
                return playerLevelData.m_MaxLeadingCapacity;
            }
        }
        public int FriendNumExtension
        {
            get
            {
                return m_FriendNumExtension;
            }
            set
            {
                m_FriendNumExtension = value;
            }
        }
        public int MaxFriendNum
        {
            get
            {
                // The base friend count for the current level, plus the per-extension amount from
                // the FriendCapacityExtension game setting multiplied by m_FriendNumExtension.
                // Example: base 20, setting 5, extension 2 gives 30.
                PlayerLevelData playerLevelData = CommonData.Instance.PlayerLevelDataTable.Get(m_Level);
                int def = (int)CommonData.Instance.GameSettings.Get("FriendCapacityExtension").n;
                return playerLevelData.m_FriendNum + def * m_FriendNumExtension;
            }
        }
        public int SilverCoin
        {
            get
            {
                return m_SilverCoin;
            }
            set
            {
                m_SilverCoin = value;
            }
        }
        public int NextLvExp
        {
            get
            {
                return m_NextLvExp;
            }
            set
            {
                m_NextLvExp = value;
            }
        }
        public int CardCapacityExtension
        {
            get
            {
                return m_CardCapacityExtension;
            }
            set
            {
                m_CardCapacityExtension = value;
            }
        }
        public int CardCapacity
        {
            get
            {
                // Same scheme as MaxFriendNum: the level's base m_CardCapacity, plus the
                // CardCapacityExtension setting multiplied by m_CardCapacityExtension. Example:
                // base 50, setting 10, extension 3 gives 80.
                PlayerLevelData playerLevelData = CommonData.Instance.PlayerLevelDataTable.Get(m_Level);
                int def = (int)CommonData.Instance.GameSettings.Get("CardCapacityExtension").n;
                return playerLevelData.m_CardCapacity + def * m_CardCapacityExtension;
            }
        }
        public int GoldCoin
        {
            get
            {
                return m_GoldCoin;
            }
            set
            {
                m_GoldCoin = value;
            }
        }
        public int FriendshipValue
        {
            get
            {
                return m_FriendshipValue;
            }
            set
            {
                m_FriendshipValue = value;
            }
        }
        public int HonorValue
        {
            get
            {
                return m_HonorValue;
            }
            set
            {
                m_HonorValue = value;
            }
        }
        public string CharacterID
        {
            get
            {
                return m_CharacterID;
            }
            set
            {
                m_CharacterID = value;
            }
        }
        public int BornType
        {
            get
            {
                return m_BornType;
            }
            set
            {
                m_BornType = value;
            }
        }
        public int GMLevel
        {
            get
            {
                return m_GMLevel;
            }
            set
            {
                m_GMLevel = value;
            }
        }

        public bool IsSelf
        {
            get
            {
                return m_IsSelf;
            }
            set
            {
                m_IsSelf = value;
            }
        }

        public Dictionary<string, Card> CardAlbum
        {
            get
            {
                return m_CardAlbum;
            }
            set
            {
                m_CardAlbum = value;
            }
        }

        /// <summary>
        /// Holds cards that AddCard added while their InfoID had no card record yet. Only the first
        /// card seen of each info type lands here.
        /// </summary>
        public Dictionary<string, Card> FirstTimeGainCards
        {
            get
            {
                return m_FirstTimeGainCards;
            }
            set
            {
                m_FirstTimeGainCards = value;
            }
        }

        public Instance LevelInstance
        {
            get
            {
                return m_LevelInstance;
            }
            set
            {
                m_LevelInstance = value;
            }
        }

        public List<List<string>> AllCardGroupList
        {
            get
            {
                return m_CardGroupList;
            }
            set
            {
                m_CardGroupList = value;
            }
        }
        /// <summary>
        /// Turns every deck of IDs into a deck of Card objects and keeps each slot's position.
        /// Empty IDs become null. IDs missing from the album log a warning and also become null, so
        /// index i in the ID list still matches index i in the result. Example: ["a", "", "x"] with
        /// no "x" in the album gives [card a, null, null] and one warning.
        /// </summary>
        public List<List<Card>> AllCardGroupDataList
        {
            get
            {
                List<List<Card>> result = new List<List<Card>>(m_CardGroupList.Count);
                for (int i = 0; i < this.m_CardGroupList.Count; i++)
                {
                    List<string> group = this.m_CardGroupList[i];
                    List<Card> groupdata = new List<Card>(group.Count);
                    foreach (string cardID in group)
                    {
                        if (!string.IsNullOrEmpty(cardID))
                        {
                            if (m_CardAlbum.ContainsKey(cardID))
                            {
                                groupdata.Add(m_CardAlbum[cardID]);
                            }
                            else
                            {
                                UnityEngine.Debug.LogWarning(string.Format("CardID:{0} does not exist in yuor card album.", cardID));
                                groupdata.Add(null);
                            }
                        }
                        else
                        {
                            groupdata.Add(null);
                        }
                    }
                    result.Add(groupdata);
                }
                return result;
            }
        } 
        public List<List<string>> CardGroupList
        {
            get
            {
                // When there are more than Common.MaxLevelCardGroupNum decks, returns a new outer
                // list holding the first that many, via GetRange. Otherwise returns a fresh empty
                // list. The inner lists are the stored ones, not copies, so editing a returned
                // deck changes the player's deck.
                return this.m_CardGroupList != null && this.m_CardGroupList.Count > Common.MaxLevelCardGroupNum ? 
                    this.m_CardGroupList.GetRange(0, Common.MaxLevelCardGroupNum) : new List<List<string>>();
            }
        }
        public List<List<Card>> CardGroupDataList
        {
            get
            {
                // Resolves decks the same way as AllCardGroupDataList, but only for indexes 0 to
                // MaxLevelCardGroupNum - 1. It indexes m_CardGroupList directly, so it expects at
                // least that many decks to be present.
                List<List<Card>> result = new List<List<Card>>(Common.MaxLevelCardGroupNum);
                for (int i = 0; i < Common.MaxLevelCardGroupNum; i++)
                {
                    List<string> group = this.m_CardGroupList[i];
                    List<Card> groupdata = new List<Card>(group.Count);
                    foreach (string cardID in group)
                    {
                        if (!string.IsNullOrEmpty(cardID))
                        {
                            if (m_CardAlbum.ContainsKey(cardID))
                            {
                                groupdata.Add(m_CardAlbum[cardID]);
                            }
                            else
                            {
                                UnityEngine.Debug.LogWarning(string.Format("CardID:{0} does not exist in yuor card album.", cardID));
                                groupdata.Add(null);
                            }
                        }
                        else
                        {
                            groupdata.Add(null);
                        }
                    }
                    result.Add(groupdata);
                }
                return result;
            }
        }

        public List<string> PVPCardGroup
        {
            get
            {
                // Returns the stored deck at Common.ArenaGroupIndex when the list reaches that
                // index. Otherwise it returns a new empty list, which makes PVPCardGroupData empty
                // too.
                return m_CardGroupList.Count > Common.ArenaGroupIndex ? m_CardGroupList[Common.ArenaGroupIndex] : new List<string>();
            }
        }

        public List<Card> PVPCardGroupData
        {
            get
            {
                // Resolves the arena deck slot by slot with the same null-for-empty or missing
                // rule as the other deck resolvers, so positions are preserved.
                List<string> group = this.PVPCardGroup;
                List<Card> groupdata = new List<Card>(group.Count);
                foreach (string cardID in group)
                {
                    if (!string.IsNullOrEmpty(cardID))
                    {
                        if (m_CardAlbum.ContainsKey(cardID))
                        {
                            groupdata.Add(m_CardAlbum[cardID]);
                        }
                        else
                        {
                            UnityEngine.Debug.LogWarning(string.Format("CardID:{0} does not exist in yuor card album.", cardID));
                            groupdata.Add(null);
                        }
                    }
                    else
                    {
                        groupdata.Add(null);
                    }
                }
                return groupdata;
            }
        }

        /// <summary>
        /// Level ID to best record value. SetLevelRecord only ever raises a value, and a missing
        /// key reads as -1 through GetLevelRecord.
        /// </summary>
        public Dictionary<int, int> LevelRecords
        {
            get
            {
                return m_LevelRecords;
            }
            set
            {
                this.m_LevelRecords = value;
            }
        }
        /// <summary>
        /// Card info ID to a marker value of 1. Only the key's presence matters, to AddCardRecord
        /// and CheckCardRecord.
        /// </summary>
        public Dictionary<int, int> CardRecords
        {
            get
            {
                return m_CardRecords;
            }
            set
            {
                this.m_CardRecords = value;
            }
        }
        public Dictionary<int, Mail> Inbox
        {
            get
            {
                return m_MailInbox;
            }
            set
            {
                this.m_MailInbox = value;
            }
        }
        public float MailLastGotTime
        {
            get
            {
                return m_MailLastGotTime;
            }
            set
            {
                this.m_MailLastGotTime = value;
            }
        }
        public int SimulationMailCount
        {
            get
            {
                return m_SimulationMailCount;
            }
        }
        public void ResetMailGotTime(int simulationCount = 0)
        {
            // Restores the starting value of m_MailLastGotTime. The simulation count grows across
            // calls until ResetSimulationMailCount clears it. Example: calls with 2 and then 3
            // leave the count at 5.
            m_MailLastGotTime = -30f;
            m_SimulationMailCount += simulationCount;
        }
        public void ResetSimulationMailCount()
        {
            m_SimulationMailCount = 0;
        }

        public bool NewbieGachaRecord
        {
            get
            {
                return m_NewbieGachaRecord;
            }
            set
            {
                m_NewbieGachaRecord = value;
            }
        }

        public List<ContactInfo> Helpers
        {
            get
            {
                return m_Helpers;
            }
            set
            {
                m_Helpers = value;
            }
        }

        public Dictionary<int, ActivityRecord> ActivityRecord
        {
            get
            {
                return m_ActivityRecord;
            }
            set
            {
                m_ActivityRecord = value;
            }
        }

        public Dictionary<string, PrepaidEventRecord> PrepaidEventRecords
        {
            get
            {
                return m_PrepaidEventRecords;
            }
            set
            {
                m_PrepaidEventRecords = value;
            }
        }

        public GladiatorInfo EnemyGladiator
        {
            get
            {
                return m_EnemyGladiator;
            }
            set
            {
                m_EnemyGladiator = value;
            }
        }
        public Dictionary<string, GladiatorInfo> PVPEventRecords
        {
            get 
            {
                return m_PVPEventRecords;
            }
            set 
            {
                m_PVPEventRecords = value;
            }
        }
        public Dictionary<string, PVPRewardRecord> PVPRewardRecords
        {
            get 
            {
                return m_PVPRewardRecords;
            }
            set 
            {
                m_PVPRewardRecords = value;
            }
        }
        public List<GladiatorInfo> PVPTopRank
        {
            get
            {
                return m_PVPTopRank;
            }
            set
            {
                m_PVPTopRank = value;
            }
        }
        public List<int> PVPTopRange
        {
            get
            {
                return m_PVPTopRange;
            }
            set
            {
                m_PVPTopRange = value;
            }
        }

        public Dictionary<string, Dictionary<string, object>> FeedCardSettings
        {
            get
            {
                return m_FeedCardSettings;
            }
            set
            {
                m_FeedCardSettings = value;
            }
        }

        /// <summary>
        /// The stored count with no day check. QuickBattleTimes is the version that resets on a new
        /// day.
        /// </summary>
        public int RawQuickBattleTimes
        {
            get
            {
                return m_QuickBattleTimes;
            }
            set
            {
                m_QuickBattleTimes = value;
            }
        }
        public long QuickBattleUpdateTime
        {
            get
            {
                return m_QuickBattleUpdateTime;
            }
            set
            {
                m_QuickBattleUpdateTime = value;
            }
        }
        public int QuickBattleTimes
        {
            get
            {
                // With no timestamp, 0 or below, the count reads as 0. Otherwise the stored count
                // is only returned while the update time falls on the same calendar date as
                // ServerTime.Now or a later one, compared through DateTimeOffset.Date. An earlier
                // date reads as 0.
                if (m_QuickBattleUpdateTime > 0)
                {
                    DateTimeOffset date = ServerTime.ConvertUnixTime(m_QuickBattleUpdateTime);
                    DateTimeOffset now = ServerTime.Now;
                    // 检查是否跨天以更新每日首次扫荡
                    return date.Date < now.Date ? 0 : m_QuickBattleTimes;
                }
                return 0;
            }
        }
        public int SpiritPower
        {
            get
            {
                return m_SpiritPower;
            }
            set
            {
                m_SpiritPower = value;
            }
        }
        public Dictionary<string, List<Reiki>> CardReiki
        {
            get
            {
                return m_CardReiki;
            }
            set
            {
                m_CardReiki = value;
            }
        }
        public long ReikiLootTime
        {
            get
            {
                return m_ReikiLootTime;
            }
            set
            {
                m_ReikiLootTime = value;
            }
        }
        public bool ReikiLootFree
        {
            get
            {
                // Free when no loot time was ever recorded, or when the last loot fell on an
                // earlier calendar date than ServerTime.Now.
                if (m_ReikiLootTime > 0)
                {
                    DateTimeOffset date = ServerTime.ConvertUnixTime(m_ReikiLootTime);
                    DateTimeOffset now = ServerTime.Now;
                    // 检查是否跨天以恢复每日免费次数
                    return date.Date < now.Date;
                }
                return true;
            }
        }
        public long StaminaPackageTime
        {
            get
            {
                return m_StaminaPackageTime;
            }
            set
            {
                m_StaminaPackageTime = value;
            }
        }

        public void AddCards(List<Card> cards)
        {
            // Null entries are skipped, and each remaining card goes through AddCard with its
            // first-time and reiki handling.
            foreach (Card card in cards)
            {
                if (card == null) continue;
                AddCard(card);
            }
        }
        public void AddCard(Card card)
        {
            if (card != null)
            {
                // Inserts or overwrites by card ID, so adding the same ID again replaces the
                // stored card object.
                this.m_CardAlbum[card.ID] = card;
                // AddCardRecord returns true only on the first sighting of this InfoID. A second
                // copy of the same info type is stored in the album but not in
                // m_FirstTimeGainCards.
                if (AddCardRecord(card.InfoID))
                {
                    if (!m_FirstTimeGainCards.ContainsKey(card.ID))
                        m_FirstTimeGainCards.Add(card.ID, card);
                }
                // Reikis that arrived before their card are attached to it now. FindReikis returns
                // an empty list when there are none, so the loop simply runs zero times.
                List<Reiki> reikis = FindReikis(card.ID);
                foreach(Reiki reiki in reikis)
                {
                    if (reiki == null)
                        continue;

                    AddReikiToCard(reiki);
                }
            }
        }

        public void AddReikis(List<Reiki> reikis)
        {
            // Collects the card IDs touched in this batch, so each affected list is sorted once
            // after all merges instead of after every insert.
            HashSet<string> ids = new HashSet<string>();
            foreach (Reiki reiki in reikis)
            {
                if (reiki == null)
                    continue;

                if (!m_CardReiki.ContainsKey(reiki.CardID))
                {
                    m_CardReiki[reiki.CardID] = new List<Reiki>();
                }
                // A reiki whose m_index matches an existing entry for the same card replaces that
                // entry in place. Otherwise it is appended.
                int index = m_CardReiki[reiki.CardID].FindIndex(r => reiki.m_index == r.m_index);
                if (index == -1)
                {
                    m_CardReiki[reiki.CardID].Add(reiki);
                }
                else
                {
                    m_CardReiki[reiki.CardID][index] = reiki;
                }
                ids.Add(reiki.CardID);

                // Also written into the card's own OrigenReikis. If the card is not in the album
                // yet, this only logs a warning, and AddCard attaches the reiki later from
                // m_CardReiki.
                AddReikiToCard(reiki);
            }
            foreach (string id in ids)
            {
                // Sorts each touched list ascending by m_index.
                m_CardReiki[id].Sort((Reiki r1, Reiki r2) => r1.m_index > r2.m_index ? 1 : -1);
            }
        }
        public void AddReikiToCard(Reiki reiki)
        {
            string cardID = reiki.CardID;
            Card card = null;
            // A null or empty card ID, or a card absent from the album, logs a warning and leaves
            // everything unchanged.
            if (string.IsNullOrEmpty(cardID) || !CardAlbum.TryGetValue(cardID, out card))
            {
                UnityEngine.Debug.LogWarning(string.Format("Card ID is Null, Empty or card dosen't exist. CardID : {0}", cardID));
                return;
            }
            // Stored at the reiki's m_index, overwriting whatever that card held at the same
            // index.
            card.OrigenReikis[reiki.m_index] = reiki;
        }
        public void RemoveCardReikis(List<string> cardIDs)
        {
            foreach(string cardID in cardIDs)
            {
                // Only the stored reiki lists are dropped. Cards still in the album keep the
                // reikis already written into their OrigenReikis, and IDs with no list are
                // ignored.
                m_CardReiki.Remove(cardID);
            }
        }
        public List<Reiki> FindReikis(string cardID)
        {
            List<Reiki> reikis = null;
            if (m_CardReiki.TryGetValue(cardID, out reikis))
            {
                // The stored list itself is returned, so changes the caller makes to it change
                // m_CardReiki.
                return reikis;
            }
            // 卡牌灵魂可为空列表
            return new List<Reiki>();
        }
        public Card FindCard(string id)
        {
            Card instance = null;
            // Returns null when no card has this ID.
            return this.m_CardAlbum.TryGetValue(id, out instance) ? instance : null;
        }
        public void RemoveCards(List<string> list)
        {
            // Removes the cards from the album and the first-time map only. Card records in
            // CardRecords and reiki lists in m_CardReiki are left as they are.
            list.ForEach(i => m_CardAlbum.Remove(i));
            list.ForEach(i => m_FirstTimeGainCards.Remove(i));
        }
        public void RemoveCard(string id)
        {
            m_CardAlbum.Remove(id);
            m_FirstTimeGainCards.Remove(id);
        }
        /// <summary>
        /// Returns true only when the info ID was not recorded before, and records it with the
        /// value 1. Later calls for the same ID return false and change nothing.
        /// </summary>
        public bool AddCardRecord(int id)
        {
            if (!CardRecords.ContainsKey(id))
            {
                CardRecords.Add(id, 1);
                return true;
            }
            return false;
        }
        public bool CheckCardRecord(int id)
        {
            return CardRecords.ContainsKey(id);
        }
        /// <summary>
        /// Keeps the highest value per level and returns true whenever something was stored.
        /// Example: an existing 2 with val 3 stores 3 and returns true; val 2 returns false and
        /// keeps 2. A new level ID is always stored.
        /// </summary>
        public bool SetLevelRecord(int levelID, int val)
        {
            bool record = false;
            if (m_LevelRecords.ContainsKey(levelID))
            {
                if (val > m_LevelRecords[levelID])
                {
                    m_LevelRecords[levelID] = val;
                    record = true;
                }
                
            }
            else
            {
                m_LevelRecords.Add(levelID, val);
                record = true;
            }
            return record;
        }
        public int GetLevelRecord(int levelID, LevelRecordType type = LevelRecordType.Normal)
        {
            int result = -1;
            // Returns -1 for a level with no record. IsNewLevel and CheckLevelGroupRank rely on
            // that value.
            return m_LevelRecords.TryGetValue(levelID, out result) ? result : -1;
        }
        public bool IsLevelClear(int levelID)
        {
            // Cleared means a record above 0. A stored 0 counts as neither clear nor new.
            return GetLevelRecord(levelID, LevelRecordType.Normal) > 0;
        }
        /**
         * 通过关卡id来判断是否为新关卡
         * */
        public bool IsNewLevel(int levelID)
        {
            return GetLevelRecord(levelID, LevelRecordType.Normal) == -1;
        }
        public bool IsNewLevelGroup(int groupID)
        {
            // True as soon as one level of the group has no record and passes EnterLevelCheck. An
            // unknown group, or one with no levels, gives false.
            bool isNewGroup = false;
            LevelGroupInfo levelGroup = null;
            CommonData.Instance.LevelGroupTable.Data.TryGetValue(groupID, out levelGroup);
            if (levelGroup != null && levelGroup.m_Levels.Count > 0)
            {
                EnterLevelResult rst;
                foreach (LevelInfo level in levelGroup.m_Levels)
                {
                    //判断是新关卡 然后再判断这个关卡是否可达到
                    if ( IsNewLevel(level.m_ID) && EnterLevelCheck(level,out rst))
                    {
                        isNewGroup = true;
                        break;
                    }
                }
            }
            return isNewGroup;
        }
        public bool GetLevelGroupRecord(int groupID, out Dictionary<int, int> records, LevelRecordType type = LevelRecordType.Normal)
        {
            // Takes every record whose key lies in [MakeID(groupID, 0), MakeID(groupID, MAX_ID)),
            // which relies on a group's level IDs falling in that range. The out dictionary is a
            // new copy, and the result is true when it holds at least one record.
            int min = LevelInfo.MakeID(groupID, 0);
            int max = LevelInfo.MakeID(groupID, LevelInfo.MAX_ID);
            records = this.m_LevelRecords.Where(w => w.Key >= min && w.Key < max).ToDictionary(t => t.Key, t => t.Value);
            return records.Count > 0;
        }

        public bool IsLevelGroupClear(int groupID)
        {
            // True only when the group exists, has levels, and every one of them is cleared. An
            // unknown or empty group is not clear.
            bool clear = false;
            LevelGroupInfo levelGroup = null;
            CommonData.Instance.LevelGroupTable.Data.TryGetValue(groupID, out levelGroup);
            if (levelGroup != null && levelGroup.m_Levels.Count > 0)
            {
                clear = true;
                foreach (LevelInfo level in levelGroup.m_Levels)
                {
                    if (!this.IsLevelClear(level.m_ID))
                    {
                        clear = false;
                        break;
                    }
                }
            }
            return clear;
        }
        public bool EnterLevelGroupCheck(LevelGroupInfo group, out EnterLevelResult result)
        {
            // Null gives UnknownFault. LevelGroupCompleted treats m_ConditionValue as a group ID
            // and LevelCompleted treats it as a level ID. Any other limit type compares the
            // player's Level against it. The return value is true exactly when result is OK.
            if (null == group)
            {
                result = EnterLevelResult.UnknownFault;
                return false;
            }
            else if (group.m_LimitType == LevelGroupLimit.None)
            {
                result = EnterLevelResult.OK;
            }
            else if (group.m_LimitType == LevelGroupLimit.LevelGroupCompleted)
            {
                result = this.IsLevelGroupClear(group.m_ConditionValue) ? EnterLevelResult.OK : EnterLevelResult.LevelNotOpened;
            }
            else if (group.m_LimitType == LevelGroupLimit.LevelCompleted)
            {
                result = this.IsLevelClear(group.m_ConditionValue) ? EnterLevelResult.OK : EnterLevelResult.LevelsAreNotAllCompeted;
            }
            else
            {
                result = this.Level >= group.m_ConditionValue ? EnterLevelResult.OK : EnterLevelResult.LvNotReady;
            }
            return result == EnterLevelResult.OK;
        }
        public bool EnterLevelCheck(LevelInfo level, out EnterLevelResult result)
        {
            if (null == level)
            {
                result = EnterLevelResult.UnknownFault;
                return false;
            }
            // For levels that need the level before them, the sequence number comes from the level
            // ID. A level with sequence 3 in group G opens once MakeID(G, 2) holds a record above
            // 0, sequence 1 is always open, and sequence 0 or below gives UnknownFault.
            if (level.m_OpenType == OpenType.ForeLevelRequired)
            {
                int sequenceID = LevelInfo.ToSquenceNO(level.m_ID);
                if (sequenceID > 1)
                {
                    result = this.IsLevelClear(LevelInfo.MakeID(level.LevelGroupID, sequenceID-1)) ? EnterLevelResult.OK : EnterLevelResult.LevelNotOpened;
                }
                else if (sequenceID == 1)
                {
                    result = EnterLevelResult.OK;
                }
                else
                {
                    result = EnterLevelResult.UnknownFault;
                }
            }
            else if (level.m_OpenType >= (OpenType)LevelInfo.MAX_ID)
            {
                result = EnterLevelResult.OK;
            }
            else
            {
                result = EnterLevelResult.OK;
            }
            return result == EnterLevelResult.OK;
        }
        public bool CheckLevelGroupRank(int groupID, int rank)
        {
            // True only when every level of the group has a record of at least rank. A level with
            // no record reads as -1, so it fails for any rank of 0 or more. An unknown or empty
            // group gives false.
            bool isRanked = false;
            LevelGroupInfo levelGroup = null;
            CommonData.Instance.LevelGroupTable.Data.TryGetValue(groupID, out levelGroup);
            if (levelGroup != null && levelGroup.m_Levels.Count > 0)
            {
                isRanked = true;
                foreach (LevelInfo level in levelGroup.m_Levels)
                {
                    if (this.GetLevelRecord(level.m_ID, LevelRecordType.Normal) < rank)
                    {
                        isRanked = false;
                        break;
                    }
                }
            }
            return isRanked;
        }
        public int GetCardGroupLeadingValue(int groupID)
        {
            // Builds every deck through CardGroupDataList on each call, so groupID has to be below
            // Common.MaxLevelCardGroupNum. Null slots add nothing to the total, and filled slots
            // add their Info.Cost.
            List<Card> group = CardGroupDataList[groupID];
            int lv = 0;
            foreach (Card card in group)
            {

                if (card != null)
                {
                    lv += card.Info.Cost;
                }
            }
            return lv;
        }
        public int GetActivityRecordPassTimes(int activityID, int levelID)
        {
            int times = 0;
            // Returns 0 when either the activity or the level inside it has no record.
            if (this.m_ActivityRecord.ContainsKey(activityID) && this.m_ActivityRecord[activityID].m_RecordList.ContainsKey(levelID))
            {
                times = this.m_ActivityRecord[activityID].m_RecordList[levelID];
            }
            return times;
        }
        public bool GetActivityLevelGroup(int levelGroupID, ref Activity activity)
        {
            bool status = false;
            // Takes the first LevelGroup-type activity whose first parameter equals the group ID.
            // When nothing matches, activity is left as the caller passed it and the result is
            // false.
            List<Activity> datalist = GameApp.Instance.ActivityData.GetTypeOfActivities(ActivityType.LevelGroup);
            foreach (Activity ac in datalist)
            {
                if (ac.Info.m_Parameters[0] == levelGroupID)
                {
                    activity = ac;
                    status = true;
                    break;
                }
            }
            return status;
        }
        public bool SetActivityRecord(int activityID, int levelID, int passTimes)
        {
            // Activity and level IDs of 0 or below, and negative pass counts, are rejected with
            // false before anything is created.
            if(activityID <= 0 || levelID <= 0 || passTimes < 0)
            {
                return false;
            }
            if(!m_ActivityRecord.ContainsKey(activityID))
            {
                m_ActivityRecord[activityID] = new ActivityRecord();
            }
            if(null == m_ActivityRecord[activityID].m_RecordList)
            {
                m_ActivityRecord[activityID].m_RecordList = new Dictionary<int, int>();
            }
            // Overwrites the stored pass count rather than adding to it. The record and its inner
            // dictionary are created first when missing.
            m_ActivityRecord[activityID].m_RecordList[levelID] = passTimes;
            return true;
        }
        public bool CheckIDInCardGroup(string cardID)
        {
            // Searches every stored deck, including those beyond Common.MaxLevelCardGroupNum such
            // as the arena deck.
            foreach (List <string> group in this.AllCardGroupList)
            {
                if (group.Contains(cardID))
                {
                    return true;
                }
            }
            return false;
        }
        public void SerializeFromJson(JSONObject jso,int detail)
        {
            GUtJsSerializeRead jsread = new GUtJsSerializeRead(jso);
            // detail == 1 is a partial update. It leaves account, name, the friend and card
            // extensions, element type, promotion time, current group and online gift fields
            // untouched. Any other detail value reads the full set. Missing keys fall back to the
            // given defaults, so an absent level reads as 1.
            if (detail == 1)
            {
                this.m_Level = jsread.ReadInteger("level", 1);
                this.m_Stamina = jsread.ReadInteger("stamina", 1);
                this.m_Exp = jsread.ReadInteger("exp", 0);
                this.m_StaminaTime = jsread.ReadLong("staminaLastUpdateTime", 0L);
                this.m_SilverCoin = jsread.ReadInteger("silverCoin", 0);
                this.m_GoldCoin = jsread.ReadInteger("goldCoin", 0);
                this.m_FriendshipValue = jsread.ReadInteger("friendshipValue", 0);
                this.m_Vitality = jsread.ReadInteger("vitality", 1);
                this.m_VitalityUpdateTime = jsread.ReadLong("vitalityLastUpdateTime", 0L);
                this.m_HonorValue = jsread.ReadInteger("honorValue", 0);
                this.m_QuickBattleTimes = jsread.ReadInteger("quickBattleTimes", 0);
                this.m_QuickBattleUpdateTime = jsread.ReadLong("quickBattleUpdateTime", 0L);
                this.m_SpiritPower = jsread.ReadInteger("spiritPower", 0);
                this.m_ReikiLootTime = jsread.ReadLong("reikiLootTime", 0L);
                this.m_StaminaPackageTime = jsread.ReadLong("staminaPackageTime", 0L);
            }
            else
            {
                this.m_Level = jsread.ReadInteger("level", 1);
                this.m_Account = jsread.ReadInteger("account", 0);
                string hexName = string.Empty;
                hexName = jsread.ReadString("name", string.Empty);
                // The name arrives as a hex-encoded UTF-8 string and is decoded here before it is
                // stored.
                this.m_Name = GUtJsSerializeRead.HexUTF8Decode(hexName);
                this.m_Stamina = jsread.ReadInteger("stamina", 1);
                this.m_Exp = jsread.ReadInteger("exp", 0);
                this.m_StaminaTime = jsread.ReadLong("staminaLastUpdateTime", 0L);
                this.m_FriendNumExtension = jsread.ReadInteger("maxFriend", 10);
                this.m_SilverCoin = jsread.ReadInteger("silverCoin", 0);
                this.m_CardCapacityExtension = jsread.ReadInteger("maxCard", 10);
                this.m_GoldCoin = jsread.ReadInteger("goldCoin", 0);
                this.m_FriendshipValue = jsread.ReadInteger("friendshipValue", 0);
                this.m_BornType = jsread.ReadInteger("elementType", 0);
                this.m_PromotionTime = jsread.ReadLong("promotionTime", 0L);
                this.m_CurrentGroupID = jsread.ReadInteger("cardGroupID", 0);
                this.m_OnlineGiftTimeStamp = jsread.ReadLong("onlineGiftReceiveTime", 0L);
                this.m_OnlineGiftIndex = jsread.ReadInteger("onlineGiftStep", 0);
                this.m_Vitality = jsread.ReadInteger("vitality", 1);
                this.m_VitalityUpdateTime = jsread.ReadLong("vitalityLastUpdateTime", 0L);
                this.m_HonorValue = jsread.ReadInteger("honorValue", 0);
                this.m_QuickBattleTimes = jsread.ReadInteger("quickBattleTimes", 0);
                this.m_QuickBattleUpdateTime = jsread.ReadLong("quickBattleUpdateTime", 0L);
                this.m_SpiritPower = jsread.ReadInteger("spiritPower", 0);
                this.m_ReikiLootTime = jsread.ReadLong("reikiLootTime", 0L);
                this.m_StaminaPackageTime = jsread.ReadLong("staminaPackageTime", 0L);
            }
            // Runs after both branches, so max stamina, next level experience and max vitality
            // always come from the table row of the level just read.
            PlayerLevelData playerLevelData = CommonData.Instance.PlayerLevelDataTable.Get(this.m_Level);
            this.m_MaxStamina = playerLevelData.m_StaminaMax;
            this.m_NextLvExp = playerLevelData.m_RequiredExp;
            this.m_MaxVitality = playerLevelData.m_MaxVitality;
        }
        /**
         * 计算当前已经获得的实力值
         */
        public int StaminaRegeneration
        {
            get
            {
                // 未获取到时间信息
                if (m_StaminaTime <= 0)
                    return 0;

                // Whole points only: seconds since the snapshot divided by
                // Common.RegenSecondsPerStamina, truncated. A clock behind the snapshot gives 0,
                // and the count is not capped here; StaminaTotal does the capping. Example: 700 s
                // elapsed at 300 s per point gives 2.
                long timeOffset = ServerTime.TimeStamp - m_StaminaTime;
                return timeOffset > 0 ? (int)(timeOffset / Common.RegenSecondsPerStamina) : 0 ;
            }
        }
        /**
         * 恢复满共计需要的时间
         */
        public int StaminaFullRegenSeconds
        {
            get
            {
                // The remaining wait is the missing points times the interval, minus the seconds
                // already accrued toward the next point. Example: 3 missing, 300 s per point, 700
                // s elapsed gives a remainder of 100 and 900 - 100 = 800.
                int value = MaxStamina - this.StaminaTotal;
                if (value <= 0)
                {
                    return 0;
                }
                long timeOffset = ServerTime.TimeStamp - m_StaminaTime;
                if (timeOffset > 0)
                {
                    long remainder = timeOffset % Common.RegenSecondsPerStamina;
                    return value * Common.RegenSecondsPerStamina - (int)remainder;
                }
                else
                {
                    return value * Common.RegenSecondsPerStamina;
                }
            }
        }
        /**
         * 下一点自动回复倒计时
         */
        public int StaminaRegenSeconds
        {
            get
            {
                // Countdown to the next single point: the interval minus the seconds already
                // accrued toward it, or 0 when stamina is full. Example: 300 s per point and 700 s
                // elapsed gives 200.
                int value = MaxStamina - this.StaminaTotal;
                if (value <= 0)
                {
                    return 0;
                }
                long timeOffset = ServerTime.TimeStamp - m_StaminaTime;
                if(timeOffset>0)
                {
                    long remainder = timeOffset % Common.RegenSecondsPerStamina;
                    return Common.RegenSecondsPerStamina - (int)remainder;
                }
                else
                {
                    return Common.RegenSecondsPerStamina;
                }
            }
        }
        public long StaminaFullTime
        {
            get
            {
                // This adds StaminaFullRegenSeconds, so the result is when stamina is full.
                return ServerTime.TimeStamp + this.StaminaFullRegenSeconds;
            }
        }
        /**
         * 计算自上次服务器通信以来，自动恢复的活力值
         */
        public int VitalityRecovered
        {
            get
            {
                if (m_VitalityUpdateTime > 0)
                {
                    // Elapsed time is clamped at 0. Recovery grants m_VitalityRecovery for each
                    // full m_VitalityRecoveryTime seconds and is not capped here; Vitality clamps
                    // it. Example: 2 per 600 s with 1500 s elapsed gives 2 * 2 = 4.
                    long t = ServerTime.TimeStamp - m_VitalityUpdateTime;
                    t = System.Math.Max(t, 0);
                    PlayerLevelData lvData = CommonData.Instance.PlayerLevelDataTable.Get(m_Level);
                    return lvData.m_VitalityRecovery * (int)(t / (long)lvData.m_VitalityRecoveryTime);
                }
                return 0;
            }
        }
        public long FullVitalityTime
        {
            get
            {
                // Missing vitality times the recovery interval, minus the seconds already accrued
                // toward the next step. An interval of 0 or below, or a negative result, gives 0.
                // Example: 3 missing, 600 s interval, 1500 s gap leaves a remainder of 300 and
                // 1800 - 300 = 1500.
                int vitalityArea = MaxVitality - Vitality;
                PlayerLevelData lvData = CommonData.Instance.PlayerLevelDataTable.Get(m_Level);
                long gap = ServerTime.TimeStamp - m_VitalityUpdateTime;
                long time = 0;
                if (lvData.m_VitalityRecoveryTime > 0)
                {
                    time = vitalityArea * (long)lvData.m_VitalityRecoveryTime - gap % (long)lvData.m_VitalityRecoveryTime;
                }
                return time > 0 ? time : 0;
            }
        }


        /// <summary>
        /// 推送设置
        /// </summary>
        //推送开关
        public HashSet<string> Flags
        {
            get
            {
                return m_Flags;
            }
            set
            {
                m_Flags = value;
            }
        }

        //起始免打扰时间
        public int NightNotificationStartTime
        {
            get
            {
                return m_NightNotificationStartTime;
            }
            set
            {
                m_NightNotificationStartTime = value;
            }
        }

        //结束免打扰时间
        public int NightNotificationEndTime
        {
            get
            {
                return m_NightNotificationEndTime;
            }
            set
            {
                m_NightNotificationEndTime = value;
            }
        }
        public LevelGroup GetLevelGroup(int groupID)
        {
            LevelGroup levelGroup = null;
            // Returns null for an unknown group ID. Unlike GetAvaliableLevels, it does not apply
            // EnterLevelGroupCheck; it only filters the group's levels through EnterLevelCheck.
            if (CommonData.Instance.LevelGroupTable.Data.ContainsKey(groupID))
            {
                levelGroup = new LevelGroup();
                levelGroup.Info = CommonData.Instance.LevelGroupTable.Data[groupID];
                levelGroup.Status = LevelStatus.Enabled;

                EnterLevelResult rst;
                foreach (LevelInfo level in levelGroup.Info.m_Levels)
                {
                    if (EnterLevelCheck(level,  out rst))
                    {
                        Level lvl = new Level();
                        lvl.Info = level;
                        lvl.Status = LevelStatus.Enabled;
                        levelGroup.LevelList.Add(lvl);
                    }
                }
            }
            return levelGroup;
        }
        public List<LevelGroup> GetAvaliableLevels(int levelType, int camp = -1)
        {
            List<LevelGroup> levelGroups = new List<LevelGroup>();
            // A levelType outside [Easy, MaxNum) returns an empty list. Otherwise groups are
            // filtered by type, by camp (-1 means any camp) and by EnterLevelGroupCheck.
            if (levelType < LevelGroupType.Easy || levelType >= LevelGroupType.MaxNum)
            {
                return levelGroups;
            }

            foreach (LevelGroupInfo lg in CommonData.Instance.LevelGroupTable.Data.Values)
            {
                if (lg.Type != levelType)
                {
                    continue;
                }

                if(camp > -1 && lg.m_Camp != camp)
                {
                    continue;
                }

                EnterLevelResult rst;
                if (!EnterLevelGroupCheck(lg, out rst))
                {
                    continue;
                }

                LevelGroup levelGroup = new LevelGroup();
                levelGroup.Info = lg;
                levelGroup.Status = LevelStatus.Enabled;

                foreach (LevelInfo level in lg.m_Levels)
                {
                    if (EnterLevelCheck(level,  out rst))
                    {
                        Level lvl = new Level();
                        lvl.Info = level;
                        lvl.Status = LevelStatus.Enabled;
                        levelGroup.LevelList.Add(lvl);
                    }

                }
                // A group is added even when none of its levels passed EnterLevelCheck, in which
                // case its LevelList stays empty.
                levelGroups.Add(levelGroup);
            }
            return levelGroups;
        }

        public bool CheckAvaliableCampLevel(int levelType, int camp)
        {
            // Returns false as soon as a group that passes EnterLevelGroupCheck has the given
            // camp. Returns true when none does, when camp is -1, or when levelType is out of
            // range.
            if (levelType < LevelGroupType.Easy || levelType >= LevelGroupType.MaxNum)
            {
                return true;
            }

            foreach (LevelGroupInfo lg in CommonData.Instance.LevelGroupTable.Data.Values)
            {
                EnterLevelResult rst;
                if (!EnterLevelGroupCheck(lg, out rst))
                {
                    continue;
                }

                if(camp > -1 && lg.m_Camp == camp)
                {
                    return false;
                }
            }

            return true;
        }

        public List<LevelGroup> GetAvaliableTrainingLevels(int index)
        {
            List<LevelGroup> levelGroups = new List<LevelGroup>();
            List<int> levelIDs = CommonData.Instance.GameSettings.GetTrainingLevelGroupID(GameApp.Instance.PlayerTrainingDataKey);
            // An index past the end of the training list falls back to its last entry. Example:
            // with IDs [a, b, c], index 5 picks c. The result holds at most one group, and is
            // empty when the picked ID is not in the table.
            int id = index < levelIDs.Count ? levelIDs[index] : levelIDs[levelIDs.Count - 1];
            if (CommonData.Instance.LevelGroupTable.Data.ContainsKey(id))
            {
                LevelGroupInfo info = CommonData.Instance.LevelGroupTable.Data[id];
                LevelGroup levelGroup = new LevelGroup();
                levelGroup.Info = info;
                levelGroup.Status = LevelStatus.Enabled;

                EnterLevelResult rst;
                foreach (LevelInfo level in info.m_Levels)
                {
                    if (EnterLevelCheck(level, out rst))
                    {
                        Level lvl = new Level();
                        lvl.Info = level;
                        lvl.Status = LevelStatus.Enabled;
                        levelGroup.LevelList.Add(lvl);
                    }
                }
                levelGroups.Add(levelGroup);
            }
            return levelGroups;
        }

        public PrepaidEventRecord GetCurrentPrepaidEventRecord(string eventID)
        {
            // A missing event gets an empty record that is stored, so later calls return the same
            // instance.
            if (PrepaidEventRecords.ContainsKey(eventID))
            {
                return PrepaidEventRecords[eventID];
            }

            // 不存在则直接添加一个空的
            PrepaidEventRecords[eventID] = new PrepaidEventRecord(eventID);
            return PrepaidEventRecords[eventID];
        }
        public PVPRewardRecord GetPVPRewardRecord(string eventID)
        {
            // Returns null for an unknown event, unlike GetPVPScoreRecord.
            if(m_PVPRewardRecords.ContainsKey(eventID))
            {
                return m_PVPRewardRecords[eventID];
            }
            return null;
        }
        public GladiatorInfo GetPVPScoreRecord(string eventID)
        {
            if (m_PVPEventRecords.ContainsKey(eventID))
            {
                // Reading the score record also refreshes the shown card to the first arena deck
                // slot, which may be null. An empty arena deck sets it to null.
                m_PVPEventRecords[eventID].Card = PVPCardGroupData.FirstOrDefault();
                return m_PVPEventRecords[eventID];
            }
            // For an unknown event, the new GladiatorInfo is returned without being added to
            // m_PVPEventRecords.
            return new GladiatorInfo();
        }
        public void AddPVPBattleResult(string eventID, int score, bool win)
        {
            // Adds the score delta, counts one battle and counts a victory when win is true.
            // Events with no record are ignored.
            if (m_PVPEventRecords.ContainsKey(eventID))
            {
                m_PVPEventRecords[eventID].Score += score;
                m_PVPEventRecords[eventID].BattleCount += 1;
                m_PVPEventRecords[eventID].Victory += win ? 1 : 0;
            }
        }
        public void UpdatePVPScoreRank(string eventID, int score, int rank = -1)
        {
            if (m_PVPEventRecords.ContainsKey(eventID))
            {
                // Sets the score as an absolute value, not a delta. The rank changes only when
                // rank is 0 or more, so the default -1 keeps the old rank.
                m_PVPEventRecords[eventID].Score = score;
                if (rank >= 0)
                {
                    m_PVPEventRecords[eventID].Rank = rank;
                }
            }
        }

        public int GetGoldFeedCardCost()
        {
            // Reads the GoldFee entry under GoldCoin in FeedCardSettings and converts it to int.
            // Both keys must be present, or the dictionary indexer throws.
            return System.Convert.ToInt32(FeedCardSettings["GoldCoin"]["GoldFee"]);
        }

        /// <summary>
        /// 精灵功能是否开放
        /// </summary>
        public bool IsReikiOpen()
        {
            Function.Setting setting;
            // Checks the Reiki entry of the game settings through CheckFunctionState. The setting
            // it returns is not used here.
            return CheckFunctionState("Reiki", out setting);
        }
        /// <summary>
        /// 检查指定功能是否开放
        /// </summary>
        public bool CheckFunctionState(string funcID, out Function.Setting setting)
        {
            Dictionary<string, Function.Setting> datas = CommonData.Instance.GameSettings.Settings;
            setting = null;
            // A function with no settings entry counts as open, and setting stays null. A listed
            // function is open only when ConditionCompare passes, and its setting is returned
            // either way.
            if (datas.ContainsKey(funcID))
            {
                setting = datas[funcID];
                if (!ConditionCompare(setting.m_Condition, setting.m_Value))
                {
                    return false;
                }
            }
            return true;
        }
        public bool ConditionCompare(Function.Condition condition, int value)
        {
            // Rank compares the player's Level with value, Level needs that level ID cleared, and
            // LevelGroup needs that group cleared. Any other condition always passes.
            if (condition == Function.Condition.Rank)
            {
                return Level >= value;
            }
            if (condition == Function.Condition.Level)
            {
                return IsLevelClear(value);
            }
            if (condition == Function.Condition.LevelGroup)
            {
                return IsLevelGroupClear(value);
            }
            return true;
        }
    }
}
/*---------------------------------------------------------------------------*/
