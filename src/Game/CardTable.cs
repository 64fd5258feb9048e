/*
 * Holds the card system's static data and the per-copy card state built on it. CardInfo and
 * RankupData are each filled from one table row by Serialize, reading columns in a fixed order.
 * The level and gold-price tables instead parse whole rows through their OnEntryUpdate handlers.
 * CardTable keys CardInfo by ID and builds Card objects from CreateCardInfo. A Card pairs a shared
 * CardInfo with its own level, experience, skill levels, surpass count and reiki slots. From
 * these, through the CommonData singleton's level and skill tables, it derives stats, experience
 * totals, and feeding costs and rewards.
 */
using UnityEngine;
using System;
using System.Linq;
using GLib;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// 卡片的靜態資料
    /// </summary>
    public sealed class CardInfo : GUtEntry
    {
        /// <summary>
        /// 卡片編號
        /// </summary>
        public int m_ID;

        /// <summary>
        /// 卡片名
        /// </summary>
        private int m_NameID;

        /// <summary>
        /// 卡片簡稱
        /// </summary>
        public int m_ShortNameID;

        /// <summary>
        /// 陣營
        /// </summary>
        private int m_Camp;

        /// <summary>
        /// 兵種
        /// </summary>
        private int m_WeaponType;

        /// <summary>
        /// 用途
        /// </summary>
        private int m_Usage;

        /// <summary>
        /// 基礎稀有度
        /// </summary>
        private int m_Rank;

        /// <summary>
        /// 最高稀有度
        /// </summary>
        private int m_MaxRank;

        /// <summary>
        /// 品質
        /// </summary>
        private int m_Quality;

        /// <summary>
        /// 最高等级
        /// </summary>
        private int m_MaxLevel;

        /// <summary>
        /// 生命力最小值
        /// </summary>
        public int m_HPMin;

        /// <summary>
        /// 攻撃最小值
        /// </summary>
        public int m_AtkMin;

        /// <summary>
        /// 智力最小值
        /// </summary>
        public int m_IntMin;

        /// <summary>
        /// 技力最小值
        /// </summary>
        public int m_SPMin;

        /// <summary>
        /// 生命力最大值
        /// </summary>
        public int m_HPMax;

        /// <summary>
        /// 攻撃最大值
        /// </summary>
        public int m_AtkMax;

        /// <summary>
        /// 智力最大值
        /// </summary>
        public int m_IntMax;

        /// <summary>
        /// 技力最大值
        /// </summary>
        public int m_SPMax;

        /// <summary>
        /// 生命力成長值
        /// </summary>
        public int m_HPFactor;

        /// <summary>
        /// 攻撃成長值
        /// </summary>
        public int m_AtkFactor;

        /// <summary>
        /// 智力成長值
        /// </summary>
        public int m_IntFactor;

        /// <summary>
        /// 技力成長值
        /// </summary>
        public int m_SPFactor;

        /// <summary>
        /// 合戦値
        /// </summary>
        private int m_Cost;

        /// <summary>
        /// 攻撃エフェクトにかかる攻撃速度
        /// </summary>
        public int m_AttackSpeed;

        /// <summary>
        /// 合戦時のスキル
        /// </summary>
        public int[] m_SkillIDs;

        /// <summary>
        /// 重ね強化時のスキル
        /// </summary>
        public int[] m_UpgradeSkillIDs;

        /// <summary>
        /// 重ね強化時のスキルレベル
        /// </summary>
        public int[] m_UpgradeSkillLevels;

        /// <summary>
        /// 経験値タイプ
        /// </summary>
        public int m_ExpType;

        /// <summary>
        /// 餌Type
        /// </summary>
        public int m_FedType;

        /// <summary>
        /// 餌の場合、武将に合戦經驗を與える
        /// </summary>
        public int m_FedGeneralExp;
        
        /// <summary>
        /// 餌の場合、装備に合戦經驗を與える
        /// </summary>
        public int m_FedEquipmentExp;
        
        /// <summary>
        /// 売却値段
        /// </summary>
        public int m_SalePrice;

        /// <summary>
        /// 防御：反撃
        /// </summary>
        public int m_DefHitBack;

        /// <summary>
        /// 防御：空中敵
        /// </summary>
        public int m_DefAir;

        /// <summary>
        /// 防御：飛行
        /// </summary>
        public int m_DefFly;

        /// <summary>
        /// 防御：地震
        /// </summary>
        public int m_DefEarthshock;

        /// <summary>
        /// 防御：騷音
        /// </summary>
        public int m_DefNoise;

        /// <summary>
        /// 防御：火
        /// </summary>
        public int m_DefFire;

        /// <summary>
        /// 防御：睡眠
        /// </summary>
        public int m_DefSleep;

        /// <summary>
        /// 売却による霊力増加値
        /// </summary>
        private int m_SoldSpiritPower;

        /// <summary>
        /// 霊力の種類
        /// </summary>
        private int m_ReikiType;

        /// <summary>
        /// 攻撃の種類
        /// </summary>
        public int m_AtkType;

        /// <summary>
        /// 卡片名稱
        /// </summary>
        private string m_Name = string.Empty;

        /// <summary>
        /// 卡片簡稱
        /// </summary>
        private string m_ShortName = string.Empty;

        /// <summary>
        /// Stays None until Serialize reads the type column.
        /// </summary>
        private CardType m_Type = CardType.None;
        private CardAppearance m_Appearance;

        public string m_SFXname = string.Empty;

        /// <summary>
        /// Sets the length of all three skill arrays in the constructor, and so how many
        /// consecutive columns Serialize reads for each of them. It is a mutable static, and arrays
        /// already built keep the length they had when created.
        /// </summary>
        public static int MAX_SKILL_NUM = 2;

        /// <summary>
        /// Allocates the skill arrays before Serialize runs, because Serialize fills them by index
        /// and takes their lengths from these arrays.
        /// </summary>
        public CardInfo()
        {
            m_SkillIDs = new int[MAX_SKILL_NUM];
            m_UpgradeSkillIDs = new int[MAX_SKILL_NUM];
            m_UpgradeSkillLevels = new int[MAX_SKILL_NUM];
        }

        #region GET/SET Property

        /// <summary>
        /// 卡片名稱
        /// </summary>
        public string Name
        {
            get
            {
                // The translated name is looked up on first read and cached. If the translation
                // comes back empty, the lookup is repeated on every read.
                if (string.IsNullOrEmpty(m_Name))
                {
                    m_Name = CommonData.Instance.TranslatedString(m_NameID);
                }
                return m_Name;
            }
        }

        /// <summary>
        /// 卡片簡稱(應該只有會戦時方法中用)
        /// </summary>
        public string ShortName
        {
            get
            {
                // Same lazy lookup and caching as Name, keyed by the short-name ID.
                if (string.IsNullOrEmpty(m_ShortName))
                {
                    m_ShortName = CommonData.Instance.TranslatedString(m_ShortNameID);
                }
                return m_ShortName;
            }
        }

        public CardType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public int Camp
        {
            get { return m_Camp; }
            set { m_Camp = value; }
        }

        public int WeaponType
        {
            get { return m_WeaponType; }
            set { m_WeaponType = value; }
        }

        public int Usage
        {
            get { return m_Usage; }
            set { m_Usage = value; }
        }

        public int Rank
        {
            get { return m_Rank; }
            set { m_Rank = value; }
        }

        public int MaxRank
        {
            get { return m_MaxRank; }
            set { m_MaxRank = value; }
        }

        public int Quality
        {
            get { return m_Quality; }
            set { m_Quality = value; }
        }

        public int MaxLevel
        {
            get { return m_MaxLevel; }
            set { m_MaxLevel = value; }
        }

        public CardAppearance Appearance
        {
            get { return m_Appearance; }
            set { m_Appearance = value; }
        }

        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public int Cost
        {
            get { return m_Cost;  }
        }

        /// <summary>
        /// Returns 0 for every card, whatever the table data.
        /// </summary>
        public int No
        {
            get { return 0; }
        }

        public int GetSkillID(int n)
        {
            // An out-of-range slot returns 0, the same value an empty slot holds, so callers
            // cannot tell the two apart.
            if (n >= 0 && n < m_SkillIDs.Length)
                return m_SkillIDs[n];
            else
                return 0;
        }

        public int GetUpgradeSkillID(int n)
        {
            if (n >= 0 && n < m_UpgradeSkillIDs.Length)
                return m_UpgradeSkillIDs[n];
            else
                return 0;
        }

        public int GetUpgradeSkillLevel(int n)
        {
            if (n >= 0 && n < m_UpgradeSkillLevels.Length)
                return m_UpgradeSkillLevels[n];
            else
                return 0;
        }

        public bool IsSkillBook
        {
            // True only when every battle skill slot is 0 and at least one upgrade skill slot is
            // nonzero. For example, skills {0,0} with upgrade skills {12,0} gives true.
            get { return (!HasSkill && HasUpgradeSkill); }
        }

        public bool HasSkill
        {
            get
            {
                bool flag = false;
                // Scans every slot without stopping early; any nonzero ID makes the result true.
                foreach(int id in m_SkillIDs)
                {
                    if (id != 0)
                        flag = true;

                }
                return flag;
            }
        }

        public bool HasUpgradeSkill
        {
            get
            {
                bool flag = false;
                foreach (int id in m_UpgradeSkillIDs)
                {
                    if (id != 0)
                        flag = true;
                }
                return flag;
            }
        }

        public int SoldSpiritPower
        {
            get { return m_SoldSpiritPower; }
        }

        #endregion

        /// <summary>
        /// Columns are consumed strictly left to right, so the table's column order must match this
        /// sequence exactly. Inserting a column shifts every later field.
        /// </summary>
        public override void Serialize(string[] row)
        {
            // Starting at -1 lets each ++i produce the next column index, with the first read
            // taking column 0. Every read passes 0 as its default.
            int i = -1;
            m_ID = _ToInt32(row, ++i, 0);
            m_NameID = _ToInt32(row, ++i, 0);
            m_ShortNameID = _ToInt32(row, ++i, 0);
            m_Type = (CardType)_ToInt32(row, ++i, 0);
            m_Camp = _ToInt32(row, ++i, 0);
            m_WeaponType = _ToInt32(row, ++i, 0);
            m_Usage = _ToInt32(row, ++i, 0);
            m_Rank = _ToInt32(row, ++i, 0);
            m_MaxRank = _ToInt32(row, ++i, 0);
            m_Quality = _ToInt32(row, ++i, 0);
            m_MaxLevel = _ToInt32(row, ++i, 0);
            m_HPMin = _ToInt32(row, ++i, 0);
            m_AtkMin = _ToInt32(row, ++i, 0);
            m_IntMin = _ToInt32(row, ++i, 0);
            m_SPMin = _ToInt32(row, ++i, 0);
            m_HPMax = _ToInt32(row, ++i, 0);
            m_AtkMax = _ToInt32(row, ++i, 0);
            m_IntMax = _ToInt32(row, ++i, 0);
            m_SPMax = _ToInt32(row, ++i, 0);
            m_HPFactor = _ToInt32(row, ++i, 0);
            m_AtkFactor = _ToInt32(row, ++i, 0);
            m_IntFactor = _ToInt32(row, ++i, 0);
            m_SPFactor = _ToInt32(row, ++i, 0);
            m_Cost = _ToInt32(row, ++i, 0);
            m_AttackSpeed = _ToInt32(row, ++i, 0);
            // Each skill array takes MAX_SKILL_NUM columns in a row. With the value 2, columns
            // 25–26 are battle skills, 27–28 upgrade skills and 29–30 upgrade levels.
            for (int j = 0; j < m_SkillIDs.Length; j++)
                m_SkillIDs[j] = _ToInt32(row, ++i, 0);
            for (int j = 0; j < m_UpgradeSkillIDs.Length; j++)
                m_UpgradeSkillIDs[j] = _ToInt32(row, ++i, 0);
            for (int j = 0; j < m_UpgradeSkillIDs.Length; j++)
                m_UpgradeSkillLevels[j] = _ToInt32(row, ++i, 0);
            m_ExpType = _ToInt32(row, ++i, 0);
            m_FedType = _ToInt32(row, ++i, 0);
            m_FedGeneralExp = _ToInt32(row, ++i, 0);
            m_FedEquipmentExp = _ToInt32(row, ++i, 0);
            m_SalePrice = _ToInt32(row, ++i, 0);
            m_DefHitBack = _ToInt32(row, ++i, 0);
            m_DefAir = _ToInt32(row, ++i, 0);
            m_DefFly = _ToInt32(row, ++i, 0);
            m_DefEarthshock = _ToInt32(row, ++i, 0);
            m_DefNoise = _ToInt32(row, ++i, 0);
            m_DefFire = _ToInt32(row, ++i, 0);
            m_DefSleep = _ToInt32(row, ++i, 0);
            m_SoldSpiritPower = _ToInt32(row, ++i, 0);
            m_ReikiType = _ToInt32(row, ++i, 0);
            m_AtkType = _ToInt32(row, ++i, 0);
        }

    }


    /// <summary>
    /// Indexes CardInfo rows by their key for lookup and card creation.
    /// </summary>
    public class CardTable : GUtTable
    {
        private Dictionary<int, CardInfo> m_Data = new Dictionary<int, CardInfo>();

        public CardTable(string fileName) : base(fileName) { }

        protected override GUtEntry _MakeEntry(int iKey)
        {
            // Only the first row seen for a key gets a CardInfo. A later row with the same key
            // gets null, and m_Data keeps the earlier entry.
            if (m_Data.ContainsKey(iKey))
            {
                return null;
            }
            else
            {
                CardInfo info = new CardInfo();
                m_Data.Add(iKey, info);

                return info;
            }
        }

        public Dictionary<int, CardInfo> Data { get { return m_Data; } }

        /// <summary>
        /// 以卡片生成資訊來創造卡片
        /// </summary>
        /// <param name="createInfo">卡片生成資訊</param>
        /// <returns>生成的卡片</returns>
        public Card CreateCard(CreateCardInfo createInfo)
        {
            // Checks only that the ID has the length of a GUID in its standard 36-character text
            // form; its characters are not checked. A wrong length yields null.
            if (createInfo.CardID.Length !=
                Guid.Empty.ToString().Length)
            {
                return null;
            }

            CardInfo cardInfo = null;
            // An InfoID missing from m_Data also yields null, so callers must handle both
            // rejections.
            if (m_Data.TryGetValue(createInfo.InfoID, out cardInfo))
            {
                // The new card shares this table's CardInfo instance and starts with 0 experience
                // at the requested level.
                return new Card
                {
                    ID = createInfo.CardID,
                    Info = cardInfo,
                    Level = createInfo.Level,
                    Exp = 0
                };
            }
            return null;
        }
    }

    /// <summary>
    /// 卡片屬性
    /// </summary>
    public sealed class Card
    {
        private CardInfo m_Info;
        private int m_Level;
        private int m_Exp;
        /// <summary>
        /// Index n holds the level of the skill in CardInfo slot n, so both arrays must line up
        /// slot for slot.
        /// </summary>
        private int[] m_SkillLevelList;
        private bool m_Valuable;
        private bool m_NewGot;
        private int[] m_SkillExpList;
        private string m_ID = string.Empty;
        /// <summary>
        /// 0 means no acquisition time is stored; GotDateTime then reports the current time.
        /// </summary>
        private long m_GotTime = 0;
        private int m_SurpassTimes = 0;
        private Reiki[] m_ReikiList = null; // 霊気リスト
		
        /// <summary>
        /// The integer values of these members index the growth divisor table in
        /// caculateSurpassValue. This order differs from the HP/Atk/Int/SP order
        /// CaculateSkillUpdrade uses for its attribute array.
        /// </summary>
        private enum AttributeType
        {
            AttackValue = 0,
            HealPoint,
            SkillPoint,
            IntPoint,
        };

        public Card()
        {
            // Two skill slots, matching ToJSONObject, which reads indices 0 and 1 directly.
            m_SkillLevelList = new int[2];
            m_SkillExpList = new int[2];
            for (int i = 0; i < m_SkillLevelList.Length; i++)
            {
                m_SkillLevelList[i] = 0;
                m_SkillExpList[i] = 0;
            }
            // Three reiki slots, all starting empty.
            m_ReikiList = new Reiki[3];
            for (int i = 0; i < m_ReikiList.Length; i++)
            {
                m_ReikiList[i] = null;
            }
        }

        #region GET/SET Property
        
        public CardInfo Info
        {
            get { return m_Info; }
            set { m_Info = value; }
        }

        public string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public int Level
        {
            get { return m_Level; }
            set { m_Level = value; }
        }

        public bool IsMaxLevel
        {
            // Uses MaxLV, so the limit rises with each surpass. For example, a base max of 50 plus
            // 10 surpass levels makes level 55 not yet max.
            get { return (MaxLV <= m_Level); }
        }

        public bool IsBasicMaxLevel
        {
            // Compares against the table's base maximum only, ignoring surpass levels.
            get { return Info.MaxLevel <= m_Level; }
        }

        public int Exp
        {
            get { return m_Exp; }
            set { m_Exp = value; }
        }

        public int[] SkillLevelList
        {
            get { return m_SkillLevelList; }
            set { m_SkillLevelList = value; }
        }

        public int[] SkillExpList
        {
            get { return m_SkillExpList; }
            set { m_SkillExpList = value; }
        }

        public Reiki[] OrigenReikis
        {
            // Returns the stored array even when reiki is locked, unlike ReikiList.
            get { return m_ReikiList; }
            set { m_ReikiList = value; }
        }
        /// <summary>
        /// レイキ解放チェック
        /// </summary>
        public Reiki[] ReikiList
        {
            get 
            {
                // While reiki is not open for the player, a fresh array of three nulls is
                // returned. Writes into that array do not reach m_ReikiList; the setter still
                // replaces it.
                if (GameApp.Instance.SelfData.IsReikiOpen())
                    return m_ReikiList;
                else
                {
                    Reiki[] reiki = new Reiki[3];
                    for (int i = 0; i < reiki.Length; i++)
                    {
                        reiki[i] = null;
                    }
                    return reiki;    
                }        
            }
            set { m_ReikiList = value; }
        }

        #endregion

        #region EXTERN METHOD

        public int GetSkillLevel(int n)
        {
            if (n >= 0 && n < m_SkillLevelList.Length)
                return m_SkillLevelList[n];
            else
                return 0;
        }

        public int GetSkillExp(int n)
        {
            if (n >= 0 && n < m_SkillExpList.Length)
                return m_SkillExpList[n];
            else
                return 0;
        }

        /// <summary>
        /// 指定されたスキルレベルのスキル情報取得
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public SkillLvInfo GetSkillLevelInfo(int n)
        {
            // Looks up the skill table entry for the skill ID in slot n at the card's current
            // level in that slot.
            int skillID = Info.GetSkillID(n);
            int skillLv = GetSkillLevel(n);

            SkillLvInfo skillInfo = CommonData.Instance.SkillTable.GetLvInfo(skillID, skillLv);
            return skillInfo;
        }

        /// <summary>
        /// スキルの最大レベル取得
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public int GetMaxSkillLevel(int n)
        {
            SkillLvInfo skillInfo = CommonData.Instance.SkillTable.GetMaxLvInfo(Info.GetSkillID(n));
            // Reads the level from the skill's highest-level entry and falls back to 0 when the
            // skill table has none.
            return skillInfo != null ? skillInfo.m_Level : 0;
        }

        /// <summary>技能是否已经满等级</summary>
        public bool IsSkillMaxLevel(int n)
        {
            int currentSkill = GetSkillLevel(n);
            int maxSkill = GetMaxSkillLevel(n);
            // For an empty slot both sides are 0, so the slot counts as maxed.
            return currentSkill >= maxSkill;
        }

        public bool Valuable
        {
            get { return m_Valuable; }
            set { m_Valuable = value; }
        }

        public bool NewGot
        {
            get { return m_NewGot; }
            set { m_NewGot = value; }
        }

        public int InfoID
        {
            // Reads straight from m_Info, so Info must be set first.
            get { return m_Info.m_ID; }
        }

        public long GotTime
        {
            set { m_GotTime = value; }
        }

        public DateTime GotDateTime
        {
            get
            {
                // Converts the stored timestamp to local time only when it is positive.
                if (m_GotTime > 0)
                {
                    return GUtTime.TimeStampToLocalTime(m_GotTime);
                }
                else
                {
                    return DateTime.Now;
                }
            }
        }

        public int SurpassTimes
        {
            get { return m_SurpassTimes; }
            set { m_SurpassTimes = value; }
        }

        public int SurpassLevel
        {
            // A linear bonus. For example, with a setting of 5 levels per surpass and SurpassTimes
            // 2, this gives 10.
            get { return CommonData.Instance.GameSettings.GetSurpassLevelPerTimes() * SurpassTimes ; }
        }

        /// <summary>
        /// 上限突破した武将の次の上限
        /// </summary>
        public int MaxLV
        {
            // Base maximum plus surpass bonus. For example, 50 + 10 = 60.
            get { return Info.MaxLevel + SurpassLevel; }
        }

        public bool IsSpear()
        {
            // Weapon types form bands of three: 1–3 spear, 4–6 sword, 7–9 punch, 10–12 heavy,
            // 13–15 pair. Any other value matches none of these checks.
            if (m_Info.WeaponType > 0 && m_Info.WeaponType < 4)
                return true;

            return false;
        }

        public bool IsSword()
        {
            if (m_Info.WeaponType > 3 && m_Info.WeaponType < 7)
                return true;

            return false;
        }

        public bool IsPunch()
        {
            if (m_Info.WeaponType > 6 && m_Info.WeaponType < 10)
                return true;

            return false;
        }

        public bool IsHeavy()
        {
            if (m_Info.WeaponType > 9 && m_Info.WeaponType < 13)
                return true;

            return false;
        }

        public bool IsPair()
        {
            if (m_Info.WeaponType > 12 && m_Info.WeaponType < 16)
                return true;

            return false;
        }

        /// <summary>
        /// 霊力値増加（吸収用）
        /// </summary>
        public int SoldSpiritPower
        {
            // Forwards to the shared CardInfo, so every copy of one card reports the same value.
            get { return Info.SoldSpiritPower; }
        }

        #endregion

        #region STATIC METHOD

        public static int CalculateFeedFee(Card target, List<Card> materials)
        {
            float rank = target.Info.Rank;
            float quality = target.Info.Quality;
            // The power is truncated to an integer before multiplying by 25. For example, rank 3
            // and quality 2 give 3.5^1.1 ≈ 3.97, truncated to 3, so a base fee of 75.
            int baseFee = (int)(Math.Pow(rank + 0.5f, 1.0f + 0.05f * quality)) * 25;
            // Null entries in the list are not counted as materials.
            int num = 0;
            foreach (Card material in materials)
            {
                if (material != null)
                {
                    num++;
                }
            }
            // The fee scales with the target's level and the material count. For example, 75 ×
            // level 10 × 2 materials = 1500; an empty or all-null list costs 0.
            return baseFee * target.Level * num;
        }

        public static int CalculateFeedExp(Card target, List<Card> materials)
        {
            int exp = 0;
            foreach (Card material in materials)
            {
                if (material != null)
                {
                    // General targets take the material's general feed value; every other type
                    // takes its equipment feed value.
                    int feedExp = target.Info.Type == CardType.General
                        ? material.Info.m_FedGeneralExp
                        : material.Info.m_FedEquipmentExp;

                    // The feed value is multiplied by the material's level. For example, 100 ×
                    // level 5 = 500.
                    double feedResult = 
                        Convert.ToDouble(feedExp * material.Level);
                    // Materials from the target's camp give 1.5 times as much, so 500 becomes 750.
                    feedResult *=
                        (target.Info.Camp == material.Info.Camp)
                        ? 1.5 : 1.0;

                    // Each material is rounded to an integer separately before being added to the
                    // total.
                    exp += Convert.ToInt32(feedResult);
                }
            }
            return exp;
        }

        /// <summary>
        /// カード合成の時にもらえるスキル経験値の計算
        /// </summary>
        public static List<int> CalculateFeedSkExp(Card target, List<Card> materials)
        {
            // Always returns exactly two entries, one per skill slot, starting at 0.
            int skillCount = 2;
            List<int> skillExpList = new List<int>();
            for (int i = 0; i < skillCount; i++)
            {
                skillExpList.Add(0);
            }
            
            for (int i = 0; i < skillCount; i++)
            {
                int targetSkillID = target.Info.GetSkillID(i);
                // A target slot with no skill gains nothing, whatever materials are offered.
                if (targetSkillID <= 0)
                {
                    continue;
                }
                foreach (Card material in materials)
                {
                    if (material == null || material.Info == null)
                    {
                        continue;
                    }
                    int materialUpSkillID = material.Info.GetUpgradeSkillID(i);
                    // A material helps a slot only when its upgrade skill in the same slot index
                    // matches the target's skill. A match in the other slot does not count.
                    if (targetSkillID != materialUpSkillID)
                    {
                        continue;
                    }
                    // The material's own skill level is used when nonzero; otherwise the upgrade
                    // level from its table row.
                    int lvl = material.GetSkillLevel(i) == 0 ? material.Info.GetUpgradeSkillLevel(i) : material.GetSkillLevel(i);

                    // Several matching materials add up. An unknown skill/level pair in the skill
                    // table adds nothing.
                    SkillLvInfo skillInfo = CommonData.Instance.SkillTable.GetLvInfo(materialUpSkillID, lvl);
                    if (skillInfo != null)
                    {
                        skillExpList[i] += skillInfo.m_FeedExp;
                    }
                }
            }

            return skillExpList;
        }
        #endregion

        #region Properties

        /// <summary>
        /// 累積経験値
        /// </summary>
        public int AccumulatedExp
        {
            get 
            {
                // Starts from experience gained within the current level.
                int exp = Exp;
                // Adds the requirement of every completed level, 1 through Level−1. For example,
                // Level 3 with Exp 40 and requirements 100 and 150 gives 290. Level 1 returns Exp
                // alone.
                for (int lv = 1; lv < this.Level; ++lv)
                {
                    exp += CommonData.Instance.CardLevelTable.RequiredExp(
                        lv, m_Info.m_ExpType);
                }
                return exp;
            }
        }

        public int SoldPrice
        {
            // For example, a sale price of 50 at level 10 gives 500.
            get { return Info.m_SalePrice * this.Level; }
        }

        public int RequiredExp
        {
            get
            {
                // Indexed by the current level and the card's experience type column.
                return CommonData.Instance.CardLevelTable.RequiredExp(
                    this.Level, m_Info.m_ExpType);
            }
        }

        public int ExpToNextLV
        {
            get 
            {
                // Clamped at 0, so Exp at or above the requirement reports 0 instead of a negative
                // value.
                return (RequiredExp - Exp) >= 0 ? RequiredExp - Exp : 0;
            }
        }

        /// <summary>
        /// 按等級以二次曲線計算屬性值（超過最高等級時以最高等級計算）
        /// </summary>
        private int calculateValue(int lv, int maxLv, int min, int max, int mid)
        {
            int res = 0;
            // Levels below 1 yield 0 rather than a value extrapolated below min.
            if (lv < 1)
            {
                res = 0;
            }
            else if (maxLv > 1)
            {
                // Levels above the base maximum are clamped, so the curve never goes past max;
                // growth beyond it comes only from caculateSurpassValue.
                if (lv > maxLv)
                {
                    lv = maxLv;
                }
                // With t = (lv−1)/(maxLv−1), the result is (1−t)²·min + 2t(1−t)·mid + t²·max,
                // truncated. For example, min 100, mid 300, max 500, maxLv 11, lv 6 gives t = 0.5
                // and 25 + 150 + 125 = 300.
                double para0 = Math.Pow((1 - (double)(lv - 1) / (double)(maxLv - 1)), 2) * min;
                double para1 = 2 * (double)(lv - 1) / (double)(maxLv - 1) * (1 - (double)(lv - 1) / (double)(maxLv - 1)) * mid;
                double para2 = Math.Pow((double)(lv - 1) / (double)(maxLv - 1), 2) * max;
                res = (int)(para0 + para1 + para2);
            }
            else
            {
                // With maxLv of 1 or less, t would divide by zero, so min is returned.
                res = min;
            }
            return res;
        }

        /// <summary>
        /// 上限を超えた分の計算
        /// </summary>
        private int caculateSurpassValue(int lv, int maxLv, int max, AttributeType type)
        {
            int result = 0;
            if (lv > maxLv)
            {
                // Divisors indexed by AttributeType: attack, HP and Int use 600, skill points use
                // 750.
                int[] groth = new int[4] { 600, 600, 750, 600 };

                // 超えているレベル
                int surLv = lv - maxLv;
                // The cast to float makes this a fractional division.
                double factor = (float)max / groth[(int)type];
                double q_1 = (1.5 * (Info.Quality + 1)) + (0.5 * Info.Rank);
                // Grows linearly per level above the base maximum. For example, max 1200 for
                // attack gives factor 2.0. Quality 2 and rank 3 give q_1 = 4.5 + 1.5 = 6, and 5
                // surplus levels give 2 × 6 × 5 = 60.
                result = Convert.ToInt32(Math.Round(factor * q_1 * surLv,0, MidpointRounding.AwayFromZero));
            }
            return result;
        }

        /// <summary>
        /// 攻撃値
        /// </summary>
        public int AttackValue
        {
            get
            {
                // Curve value capped at the base max level, plus the surpass bonus for levels
                // beyond it. The other three stats follow the same pattern.
                return calculateValue(this.Level, Info.MaxLevel, Info.m_AtkMin, Info.m_AtkMax, Info.m_AtkFactor)
                    + caculateSurpassValue(this.Level, Info.MaxLevel, Info.m_AtkMax, AttributeType.AttackValue);
            }
        }
        /// <summary>
        /// 生命力
        /// </summary>
        public int HealthPoint //"H.P."
        {
            get
            {
                return calculateValue(this.Level, Info.MaxLevel, Info.m_HPMin, Info.m_HPMax, Info.m_HPFactor)
                    + caculateSurpassValue(this.Level, Info.MaxLevel, Info.m_HPMax, AttributeType.HealPoint);
            }
        }
        /// <summary>
        /// 智力
        /// </summary>
        public int IntPoint
        {
            get
            {
                return calculateValue(this.Level, Info.MaxLevel, Info.m_IntMin, Info.m_IntMax, Info.m_IntFactor)
                    + caculateSurpassValue(this.Level, Info.MaxLevel, Info.m_IntMax, AttributeType.IntPoint);
            }
        }

        /// <summary>
        /// 技力
        /// </summary>
        public int SKillPoint
        {
            get
            {
                return calculateValue(this.Level, Info.MaxLevel, Info.m_SPMin, Info.m_SPMax, Info.m_SPFactor)
                    + caculateSurpassValue(this.Level, Info.MaxLevel, Info.m_SPMax, AttributeType.SkillPoint);
            }
        }
        /// <summary>剧情战斗时出场武将亮相对白</summary>
        public string GetCardSFX()
        {
            return m_Info.m_SFXname;
        }
        /// <summary>身上的技能的说明ID</summary>
        public int GetSkillDescriptionID(int i)
        {
            // Bounded by MAX_SKILL_NUM, since the arrays are indexed directly here.
            if (i < 0 || i >= CardInfo.MAX_SKILL_NUM)
            {
                return 0;
            }
            // Prefers the battle skill in the slot and falls back to the upgrade skill, so
            // skill-book cards still have an ID to describe.
            return m_Info.m_SkillIDs[i] != 0
                ? m_Info.m_SkillIDs[i]
                : m_Info.m_UpgradeSkillIDs[i];
        }

        /// <summary>技能从当前lv到下一级需要多少经验</summary>
        public int GetSkillRequiredExp(int i)
        {
            int skillID = Info.GetSkillID(i);
            int curLv = GetSkillLevel(i);
            // Returns 0 for an unlearned slot, an empty slot, or a skill already at the skill
            // table's maximum level.
            if (curLv <= 0 || skillID <= 0 || curLv >= CommonData.Instance.SkillTable.GetSkillMaxLv(skillID))
            {
                return 0;
            }
            SkillLvInfo info = CommonData.Instance.SkillTable.GetLvInfo(skillID, curLv);
            // The cost to leave the current level is stored on that level's own entry.
            return info != null ? info.m_LvUpExp : 0;
        }

        /// <summary>技能距离下一级还需多少经验</summary>
        public int GetSkillExpToNextLV(int i)
        {
            int requiredExp = GetSkillRequiredExp(i);
            int exp = GetSkillExp(i);
            // Clamped at 0 when stored experience already meets the requirement.
            return requiredExp - exp > 0 ? requiredExp - exp : 0;
        }

        #endregion

        #region 卡片属性计算

        /// <summary>
        /// Returns an all-zero CardDataUpgrade unless the skill exists, targets this card and its
        /// first condition matches type. The default type is the enum value 0.
        /// </summary>
        public CardDataUpgrade CaculateSkillUpdrade(
            SkillLvInfo skillInfo, Card skillcard, SkillLvInfo.CoditionType type = 0)
        {
            CardDataUpgrade data = new CardDataUpgrade();

            if (skillInfo != null &&
                CompareSkillTarget(this, skillInfo, skillcard) &&
                CompareSkillCodition((SkillLvInfo.CoditionType)skillInfo.m_Codition[0], type))
            {
                // This array is ordered HP, attack, Int, SP, and function parameter[0] indexes
                // into it. That differs from the AttributeType order.
                int[] attrs = 
				{
					this.HealthPoint, 
					this.AttackValue, 
					this.IntPoint, 
					this.SKillPoint
				};
                int[] changes = new int[] { 0, 0, 0, 0 };
                for (int i = 0; i < skillInfo.m_Function.Length; i++)
                {
                    if (skillInfo.m_Function[i].id != 0)
                    {
                        // Function ID 1 applies only to General cards and ID 2 only to Equipment
                        // cards; other IDs are ignored.
                        if (skillInfo.m_Function[i].id == 1 && Info.Type == CardType.General)
                        {
                            float f = attrs[skillInfo.m_Function[i].parameter[0]];
                            // When parameter[2] is 0, parameter[1] is a percentage of the current
                            // stat; otherwise it is a flat amount. For example, attack 800 with
                            // parameter {1, 10, 0} gives 80. A later function on the same
                            // attribute overwrites the earlier change instead of adding to it.
                            changes[skillInfo.m_Function[i].parameter[0]] = skillInfo.m_Function[i].parameter[2] == 0
                                ? Mathf.RoundToInt(f * skillInfo.m_Function[i].parameter[1] * 0.01f)
                                : skillInfo.m_Function[i].parameter[1];
                        }
                        else if(skillInfo.m_Function[i].id == 2 && Info.Type == CardType.Equipment)
                        {
                            float f = attrs[skillInfo.m_Function[i].parameter[0]];
                            changes[skillInfo.m_Function[i].parameter[0]] = skillInfo.m_Function[i].parameter[2] == 0
                                ? Mathf.RoundToInt(f * skillInfo.m_Function[i].parameter[1] * 0.01f)
                                : skillInfo.m_Function[i].parameter[1];
                        }
                    }
                }

                // Copies changes from the array's HP/Atk/Int/SP order into the named fields.
                data.m_HealthPoint = changes[0];
                data.m_AttackValue = changes[1];
                data.m_IntValue = changes[2];
                data.m_SkillPoint = changes[3];
            }

            return data;
        }

        public static bool CompareSkillCodition(SkillLvInfo.CoditionType skillType, SkillLvInfo.CoditionType currentType)
        {
            // A skill conditioned on ALL matches every situation; otherwise the two values must be
            // equal.
            return skillType == SkillLvInfo.CoditionType.ALL || skillType == currentType;
        }

        public static bool CompareSkillTarget(Card card, SkillLvInfo skill, Card skillCard)
        {
            bool flag = false;
            // A null card or skill never matches.
            if (card != null && skill != null)
            {
                switch (skill.m_Target)
                {
                    case SkillLvInfo.TargetType.ALL:
                        flag = true;
                        break;
                    case SkillLvInfo.TargetType.WEI:
                    case SkillLvInfo.TargetType.SHOT:
                    case SkillLvInfo.TargetType.HYOUSYOU:
                    case SkillLvInfo.TargetType.NANMAN:
                        // Single-camp targets compare the card's Camp with the target's integer
                        // value, so those enum values must equal the camp numbers.
                        if (card.Info.Camp == (int)skill.m_Target)
                        {
                            flag = true;
                        }
                        break;
                    case SkillLvInfo.TargetType.EQUP:
                        if (card.Info.Type == CardType.Equipment)
                        {
                            flag = true;
                        }
                        break;
                    case SkillLvInfo.TargetType.SPEAR:
                        if (card.IsSpear())
                        {
                            flag = true;
                        }
                        break;
                    case SkillLvInfo.TargetType.Sword:
                        if (card.IsSword())
                        {
                            flag = true;
                        }
                        break;
                    case SkillLvInfo.TargetType.Punch:
                        if (card.IsPunch())
                        {
                            flag = true;
                        }
                        break;
                    case SkillLvInfo.TargetType.Heavy:
                        if (card.IsHeavy())
                        {
                            flag = true;
                        }
                        break;
                    case SkillLvInfo.TargetType.Pair:
                        if (card.IsPair())
                        {
                            flag = true;
                        }
                        break;
                    case SkillLvInfo.TargetType.WEI_NANMAN:
                        // Combined targets accept their own camp or camp 4. For example, a card of
                        // camp 4 satisfies all three combined targets.
                        if (card.Info.Camp == 1 || card.Info.Camp == 4)
                        {
                            flag = true;
                        }
                        break;
                    case SkillLvInfo.TargetType.SHOT_NANMAN:
                        if (card.Info.Camp == 2 || card.Info.Camp == 4)
                        {
                            flag = true;
                        }
                        break;
                    case SkillLvInfo.TargetType.HYOUSYOU_NANMAN:
                        if (card.Info.Camp == 3 || card.Info.Camp == 4)
                        {
                            flag = true;
                        }
                        break;
                    case SkillLvInfo.TargetType.ONLYSELF:
                        // Reference comparison, so only the exact Card instance passed as
                        // skillCard matches, not a copy.
                        if (card == skillCard)
                        {
                            flag = true;
                        }
                        break;
                }
            }

            return flag;
        }

        public bool CheckReikiList()
        {
            bool result = false;
            // Reads through ReikiList, so the result is false whenever reiki is locked, even if
            // stored slots are filled.
            for (int i = 0; i < ReikiList.Length; i++)
            {
                if (ReikiList[i] != null)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        #endregion

        #region Caculate
        public void IncreaseExp(int exp)
        {
            // Spends gained experience level by level until it runs out or the level limit is
            // reached.
            while (exp > 0)
            {
                // Stops at MaxLV, which includes surpass levels. Experience left over at the limit
                // is discarded.
                if (this.IsMaxLevel)
                {
                    break;
                }
                // Enough to level up: subtract the remainder, advance, and start the new level at
                // 0. For example, Level 1 with Exp 30 and requirement 100 gives ExpToNextLV 70.
                // Gaining 100 reaches level 2 with 30 left to spend.
                if (exp - this.ExpToNextLV >= 0)
                {
                    exp -= this.ExpToNextLV;
                    this.Level++;
                    this.Exp = 0;
                }
                else
                {
                    // Not enough for the next level, so the rest is kept as partial progress.
                    this.Exp += exp;
                    break;
                }
            }
        }
        #endregion

        #region Misc

        public void CopyTo(ref Card targetCard)
        {
            // Replaces whatever the caller's reference held with a new Card.
            targetCard = new Card();
            targetCard.m_Level = m_Level;
            // The CardInfo is shared by reference, while the skill level and experience arrays are
            // copied element by element.
            targetCard.m_Info = m_Info;
            targetCard.m_ID = m_ID;
            targetCard.m_Exp = m_Exp;
            targetCard.m_SkillLevelList = new int[m_SkillLevelList.Length];
            for (int i = 0; i < m_SkillLevelList.Length; i++)
            {
                targetCard.m_SkillLevelList[i] = m_SkillLevelList[i];
            }
            targetCard.m_Valuable = m_Valuable;
            targetCard.m_NewGot = m_NewGot;
            targetCard.SkillExpList = new int[SkillExpList.Length];
            for (int i = 0; i < SkillExpList.Length; i++)
            {
                targetCard.SkillExpList[i] = SkillExpList[i];
            }
            targetCard.m_GotTime = m_GotTime;
            // Assigned through the property, which only stores the value.
            targetCard.SurpassTimes = SurpassTimes;
        }

        public JSONObject ToJSONObject()
        {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
            // Serializes only these fields, under fixed key names.
            obj.AddField("id", ID);
            obj.AddField("infoID", InfoID);
            obj.AddField("level", Level);
            obj.AddField("experience", Exp);
            // Assumes both skill arrays have at least two entries.
            obj.AddField("skillLevel1", SkillLevelList[0]);
            obj.AddField("skillLevel2", SkillLevelList[1]);
            obj.AddField("valuable", Valuable);
            obj.AddField("newGot", NewGot);
            obj.AddField("skillExp1", SkillExpList[0]);
            obj.AddField("skillExp2", SkillExpList[1]);
            // The timestamp is written as a double.
            obj.AddField("gotTime", (double)m_GotTime);
            obj.AddField("surpassTimes", m_SurpassTimes);
            return obj;
        }
        
        #endregion
    }

    /// <summary>
    /// 卡片生成資訊，用來產生新卡片使用
    /// </summary>
    public sealed class CreateCardInfo
    {
        /// <summary>
        /// 由Guid生成的字串代表卡片的流水號
        /// </summary>
        public string CardID;

        /// <summary>
        /// 卡片編號
        /// </summary>
        public int InfoID;

        /// <summary>
        /// 卡片等級
        /// </summary>
        public int Level;

        public CreateCardInfo()
        {
            // Defaults to an empty ID, which CardTable.CreateCard rejects because its length does
            // not match.
            CardID = string.Empty;
            InfoID = 0;
            Level = 0;
        }

        public CreateCardInfo(string cardID, int infoID, int level)
        {
            CardID = cardID;
            InfoID = infoID;
            Level = level;
        }

        public override string ToString()
        {
            // Lists serial ID, card number and level in a readable string.
            return string.Format("卡片流水號:{0}, 卡片編號:{1}, 等級:{2}", CardID, InfoID, Level);
        }
    }

    /// <summary>
    /// 卡片昇級資料
    /// </summary>
    public sealed class RankupData : GUtEntry
    {
        /// <summary>
        /// 昇級前的卡片編號
        /// </summary>
        public int m_CurrentRankInfoID;

        /// <summary>
        /// 昇級後的卡片編號
        /// </summary>
        public int m_NextRankInfoID;

        /// <summary>
        /// ジード徴収
        /// </summary>
        public int m_Charge;

        private string m_DisplayPic;

        /// <summary>
        /// 所需素材
        /// </summary>
        public List<int> m_Materials;

        /// <summary>
        /// 所需的舊卡片等級
        /// 昇級後也將會得到相同等級的新卡
        /// </summary>
        private List<int> m_LevelRequiredData;

        public RankupData()
        {
            // Chained assignment sets all three IDs and charge to 0.
            m_CurrentRankInfoID = m_NextRankInfoID = m_Charge = 0;
            m_DisplayPic = string.Empty;
            // Fixed-length lists of zeros, so Serialize can fill them by index and lookups can
            // compare whole lists.
            m_Materials = Enumerable.Repeat(0, Common.MaxCardMaterialNum).ToList();
            m_LevelRequiredData = Enumerable.Repeat(0, Common.MaxCardMaterialNum).ToList();
        }

        #region GET/SET Property

        public int CurrentRankInfoID
        {
            get { return m_CurrentRankInfoID; }
            set { m_CurrentRankInfoID = value; }
        }

        public int NextRankInfoID
        {
            get { return m_NextRankInfoID; }
            set { m_NextRankInfoID = value; }
        }

        public int Charge
        {
            get { return m_Charge; }
            set { m_Charge = value; }
        }

        public string DisplayPic
        {
            get { return m_DisplayPic; }
            set { m_DisplayPic = value; }
        }

        public List<int> Materials
        {
            get { return m_Materials; }
            set { m_Materials = value; }
        }

        public static void SortMaterials(List<int> materials)
        {
            // Sorts in place, largest ID first. For example, [0, 3002, 1005] becomes [3002, 1005,
            // 0], so non-negative IDs push empty slots to the end.
            materials.Sort((int x, int y) => { return y - x; });
        }

        public List<int> LevelRequiredData
        {
            get { return m_LevelRequiredData; }
            set { m_LevelRequiredData = value; }
        }

        #endregion

        public override void Serialize(string[] row)
        {
            // Same column-walking scheme as CardInfo.Serialize, starting at column 0.
            int i = -1;
            m_CurrentRankInfoID = _ToInt32(row, ++i, 0);
            m_NextRankInfoID = _ToInt32(row, ++i, 0);
            m_Charge = _ToInt32(row, ++i, 0);
            // The picture name is taken as raw text from its column, without conversion or a
            // default.
            m_DisplayPic = row[++i];
            // Reads exactly Common.MaxCardMaterialNum material columns after the picture column.
            for (int count = 0; count < m_Materials.Count; ++count)
                m_Materials[count] = _ToInt32(row, ++i, 0);
            // Sorting at load time lets FindRankupData match any material order supplied by the
            // caller.
            SortMaterials(m_Materials);
        }
    }

    /// <summary>昇級情報テーブル</summary>
    public class RankupDataTable : GUtTable
    {
        /// <summary>
        /// Maps a key to every row that used it, in load order.
        /// </summary>
        public Dictionary<int, List<RankupData>> m_RankupDataListMap = new Dictionary<int, List<RankupData>>();

        public RankupDataTable(string fn) : base(fn) { }

        /// <summary>
        /// Unlike CardTable, a repeated key is kept: each row gets a new entry appended to that
        /// key's list.
        /// </summary>
        protected override GUtEntry _MakeEntry(int iKey)
        {
            RankupData data = new RankupData();
            if (m_RankupDataListMap.ContainsKey(iKey))
            {
                m_RankupDataListMap[iKey].Add(data);
            }
            else
            {
                List<RankupData> rankupDataList = new List<RankupData>();
                rankupDataList.Add(data);
                m_RankupDataListMap.Add(iKey,rankupDataList);
            }
            return data;
        }

        /// <summary>
        /// Returns the earliest row loaded for the key, or null when the key has no rows.
        /// </summary>
        public RankupData GetFirstRankupData(int id)
        {
            RankupData data = null;
            if (m_RankupDataListMap.ContainsKey(id))
            {
                data = (m_RankupDataListMap.Count > 0) 
                    ? m_RankupDataListMap[id].First() : null;
            }
            return data;
        }

        /// <summary>元のランクに基づいて、素材のリストを降順にソートし検索エントリ</summary>
        public RankupData FindRankupData(int id, List<int> materials)
        {
            // Sorts the caller's list in place, so their material order changes after the call.
            RankupData data = null;
            if (m_RankupDataListMap.ContainsKey(id))
            {
                RankupData.SortMaterials(materials);
                // Both lists are sorted descending, so any arrangement of the same IDs matches.
                // Counts must also agree, including zero padding up to the fixed length. Returns
                // the first matching row, or null.
                data = m_RankupDataListMap[id].Find(x => { return x.Materials.SequenceEqual(materials); });
            }
            return data;
        }
    }
    /// <summary>
    /// 合戦などに使う卡片のレベル情報
    /// </summary>
    public class CardLevelDataTable : GUtTable
    {
        /// <summary>
        /// Outer index is the level, in row load order. Inner index is the experience type, one
        /// column per type.
        /// </summary>
        private List<List<int>> m_Data = new List<List<int>>();

        public CardLevelDataTable(string fileName) : base(fileName)
        {
            OnEntryUpdate = _ParseCardLevelData;
        }

        /// <summary>
        /// Every cell becomes an integer, with 0 as the default, and the whole row is appended.
        /// </summary>
        private bool _ParseCardLevelData(string[] row)
        {
            List<int> lst = new List<int>();
            foreach (string cell in row)
            {
                lst.Add(ReadInt32(cell, 0));
            }
            m_Data.Add(lst);

            return true;
        }

        public int RequiredExp(int lv, int type)
        {
            // No bounds check: a level or type beyond the loaded rows or columns throws from the
            // list indexer.
            return m_Data[lv][type];
        }
    }

    /// <summary>ガチャ毎の卡片売却金</summary>
    public class CardGoldPriceTable : GUtTable
    {
        /// <summary>
        /// Maps each key to its gold price.
        /// </summary>
        private Dictionary<int, int> m_Data = new Dictionary<int, int>();

        public CardGoldPriceTable(string fileName) : base(fileName)
        {
            OnEntryUpdate = _ParseData;
        }

        /// <summary>
        /// Reads the key from column 0 and the price from column 1, with -1 as the price default.
        /// Dictionary.Add throws if a key appears twice.
        /// </summary>
        private bool _ParseData(string[] row)
        {
            int i = -1;
            int key = ReadInt32(row[++i], 0);
            int price = ReadInt32(row[++i], -1);
            m_Data.Add(key, price);
            return true;
        }

        /// <summary>指定した卡片編成によって卡片を売却した場合に得られる金を調査する</summary>
        public int FindGoldPrice(int id)
        {
            // Indexer lookup: an ID missing from the table throws KeyNotFoundException instead of
            // returning a default.
            return m_Data[id];
        }

        #region GET/SET
        public Dictionary<int, int> Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }
        #endregion

    }

}
