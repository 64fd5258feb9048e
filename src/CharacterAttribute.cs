/*
 * Holds a character's type, camp and weapon settings, the flags and feedback values derived from
 * them, and its core stats. Each stat in Kind is stored encoded through SimpleCypt in
 * specialValues, and lastValues keeps the decoded value last written. Every setter first calls
 * CheckCheat, which flags a cheat in the main controller and in the cross-scene data when the
 * stored value no longer decodes to that last value. PvP factors and cheat flags go through an
 * ABFMainController found by the main_control tag. Shields are separate Shield components sized
 * from MaxHP.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 永远别新增变量，需要特殊处理(防加速作弊)的传入specialValues
/// </summary>
public class CharacterAttribute : MonoBehaviour
{
    /// <summary>
    /// Cached after the first successful tag lookup. While no object has that tag, each use
    /// searches again.
    /// </summary>
    private ABFMainController m_pMainController;

	public string _sIcon = string.Empty;
	public string _sBody = string.Empty;
	public int _Name_UIContentID;

	public int index;

    [System.NonSerialized]
	public int _bBoss;
	public int _iMonserID;
	public bool _bPvp;
	public int _iLv;
	public int _iCharType;
	public int _iCamp = 0;
	public int _iWeaponType;
   // 剑气技能
    public Game.SkillLvInfo.Function _pSkill;
	public int _iAtkType;

	public float _fAtkSpeed = 1.0f;
	public float _fMoveSpeed = 1.0f;

    /// <summary>
    /// 角色有攻击判断时，此参数调整攻击判断密度，越大判断越密集。默认为1.0f。
    /// </summary>
	public float _fAtkRate = 1.0f;

    //pvp用参数，不同种情况的伤害加成
    public float PvpAtkFactor
    {
        get
        {
            // Returns a neutral 1.0 when no main controller can be found.
            if (m_pMainController == null)
            {
                GameObject MainObj = GameObject.FindGameObjectWithTag("main_control");
                if (MainObj != null)
                {
                    m_pMainController = MainObj.GetComponent<ABFMainController>();
                }
            }
            if (m_pMainController != null)
            {
                return m_pMainController.TestMode.PvpATKFactor;
            }
            else
            {
                return 1.0f;
            }
        }
    }

    public float PvpINTFactor
    {
        get
        {
            // Uses the same lookup and 1.0 fallback, reading the INT factor.
            if (m_pMainController == null)
            {
                GameObject MainObj = GameObject.FindGameObjectWithTag("main_control");
                if (MainObj != null)
                {
                    m_pMainController = MainObj.GetComponent<ABFMainController>();
                }
            }
            if (m_pMainController != null)
            {
                return m_pMainController.TestMode.PvpINTFactor;
            }
            else
            {
                return 1.0f;
            }
        }
    }

	// 受伤害
	public bool _bPlayHitSFX = true;
	public bool _bPlayHitSound = true;
	public float musoAwakeDamageRate = 1.0f;
	// For Character
	public int _DropCardIndex = -1;
	public List<int> _liRandomDropIndex = new List<int>();

	// 攻击被打退效果,滞空效果
	public float HitFeedBack
	{
		get
		{
			// Checks weapon groups in order and scales by attack speed: type 5 with _fAtkSpeed 1.2
			// gives 0.12 * 1.2 = 0.144. Type 0, or anything outside 1..15, falls through to 1.0 *
			// _fAtkSpeed.
			if(IsSpear)
				return 0.15f * _fAtkSpeed;
			if(IsSword)
				return 0.12f * _fAtkSpeed;
			if(IsPunch)
				return 0.1f * _fAtkSpeed;
			if(IsHeavy)
				return 0.08f * _fAtkSpeed;
			if(IsPair)
				return 0.18f * _fAtkSpeed;
			return 1.00f * _fAtkSpeed;
		}
	}

	// 此数值持续时间，1为正常伤害，时间不可超过0.12s。
	public float HitFeedBackTime
	{
		get
		{
			return 0.1f;
		}
	}

	// 作为玩家
	public bool IsPC
	{
		get { return _iCharType == 0; }
	}
	
	// 作为友方 (AI_NPC)
	public bool IsFriend
	{
		get { return _iCharType == 1; }
	}
	
	// 作为敌方 （攻击玩家）
	public bool IsEnemy
	{
		get { return _iCharType == 2; }
	}

	// 场景障碍物
	public bool IsSceneObj
	{
		get{return _iCharType == 3;}
	}

	// 阵营 opinion:强制 不重用
	// 无阵营
	public bool IsNoCamp
	{
		get { return _iCamp == 0; }
	}
	
	// 魏
	public bool IsWei
	{
		get { return _iCamp == 1; }
	}
	
	// 蜀
	public bool IsShu
	{
		get { return _iCamp == 2; }
	}
	
	// 吴
	public bool IsWu
	{
		get { return _iCamp == 3; }
	}
	
	// 汉
	public bool IsHan
	{
		get { return _iCamp == 4; }
	}

	// Animation
	
	//默认动作 (玩家模型=>徒手动作)
	public bool IsEquip
	{
		get { return _iWeaponType == 0; }
	}

	//上标枪
	public bool IsSpear
	{
		// Weapon types come in groups of three consecutive values (1-3, 4-6, 7-9, 10-12, 13-15),
		// and each property here tests one group.
		get {return _iWeaponType > 0 && _iWeaponType < 4;}
	}
	//上标剑
	public bool IsSword
	{
		get {return _iWeaponType > 3 && _iWeaponType < 7;}
	}
	//上标拳
	public bool IsPunch
	{
		get {return _iWeaponType > 6 && _iWeaponType < 10;}
	}
	//上标重
	public bool IsHeavy
	{
		get {return _iWeaponType > 9 && _iWeaponType < 13;}
	}
	//上标双刀
	public bool IsPair
	{
		get {return _iWeaponType > 12 && _iWeaponType < 16;}
	}


	// Attributes

	public enum Kind
	{
		/// <summary>
		/// Values index specialValues and lastValues, both sized by Max. Inserting or reordering
		/// members changes which serialized slot each stat reads.
		/// </summary>
		HP = 0,
		MaxHP = 1,
		TotalSP = 2,
		SP = 3,
		MaxSP = 4,
		Atk = 5,
		MAtk = 6,
		Def = 7,
		MDef = 8,
		Card_HealthPoint = 9,// healty
		Card_SKillPoint = 10,// skill
		Card_AttackValue = 11,// attack
		Card_IntPoint = 12,// int
		HitBackResistace = 13, // 阻挡击退能力
		HitUpResistace = 14, // 阻挡击飞能力
		HitFlyResistace = 15, // 阻挡击浮空能力
		EarthShockResistace = 16, // 阻挡地震
		NoiseResistace = 17, // 阻挡音波
		FireResistace = 18, // 阻挡火焰
		SleepResistace = 19, // 阻挡沉睡
		Invincible = 20,	// 无敌 
		Max,
	};
	public int HP
	{
		get { return GetAntiCheatValue(Kind.HP); }
		set
		{
            // Runs before the new value is stored, so it compares the current stored value against
            // what the previous setter call recorded.
            CheckCheat(Kind.HP);
            SetAntiCheatValue(Kind.HP, value); 
        }
	}
	public int MaxHP
    {
		get { return GetAntiCheatValue(Kind.MaxHP); }
		set
		{
            CheckCheat(Kind.MaxHP);
            SetAntiCheatValue(Kind.MaxHP, value);
        }
	}
	public int SP
    {
		get { return GetAntiCheatValue(Kind.SP); }
		set
		{
            CheckCheat(Kind.SP);
            SetAntiCheatValue(Kind.SP, value);
        }
	}
    /// <summary>
    /// Reads the plain _iCamp field, which is neither encoded nor checked.
    /// </summary>
    public int Camp
    {
        get { return _iCamp; }
    }
	public int MaxSP
    {
		get { return GetAntiCheatValue(Kind.MaxSP); }
		set
		{
            CheckCheat(Kind.MaxSP);
            SetAntiCheatValue(Kind.MaxSP, value);
        }
	}
	public int TotalSP
    {
		get { return GetAntiCheatValue(Kind.TotalSP); }
		set
		{
            CheckCheat(Kind.TotalSP);
            SetAntiCheatValue(Kind.TotalSP, value);
        }
	}
	public int Atk
    {
		get { return GetAntiCheatValue(Kind.Atk); }
		set
		{
            CheckCheat(Kind.Atk);
            SetAntiCheatValue(Kind.Atk, value);
        }
	}
	public int MAtk
	{
		get { return GetAntiCheatValue(Kind.MAtk); }
		set
		{
            CheckCheat(Kind.MAtk);
            SetAntiCheatValue(Kind.MAtk, value);
        }
	}
	public int Def
    {
		get { return GetAntiCheatValue(Kind.Def); }
		set
		{
            CheckCheat(Kind.Def);
            SetAntiCheatValue(Kind.Def, value);
        }
	}
	public int MDef
    {
		get { return GetAntiCheatValue(Kind.MDef); }
		set
		{
            CheckCheat(Kind.MDef);
            SetAntiCheatValue(Kind.MDef, value);
        }
	}
	public int Card_HealthPoint
    {
		get { return GetAntiCheatValue(Kind.Card_HealthPoint); }
		set
		{
            CheckCheat(Kind.Card_HealthPoint);
            SetAntiCheatValue(Kind.Card_HealthPoint, value);
        }
	}
	public int Card_SKillPoint
    {
		get { return GetAntiCheatValue(Kind.Card_SKillPoint); }
		set
		{
            CheckCheat(Kind.Card_SKillPoint);
            SetAntiCheatValue(Kind.Card_SKillPoint, value);
        }
	}
	public int Card_AttackValue
    {
		get { return GetAntiCheatValue(Kind.Card_AttackValue); }
		set
		{
            CheckCheat(Kind.Card_AttackValue);
            SetAntiCheatValue(Kind.Card_AttackValue, value);
        }
	}
	public int Card_IntPoint
    {
		get { return GetAntiCheatValue(Kind.Card_IntPoint); }
		set
		{
            CheckCheat(Kind.Card_IntPoint);
            SetAntiCheatValue(Kind.Card_IntPoint, value);
        }
	}
	public int HitBackResistace // 阻挡击退能力
    {
		get { return GetAntiCheatValue(Kind.HitBackResistace); }
		set
		{
            CheckCheat(Kind.HitBackResistace);
            SetAntiCheatValue(Kind.HitBackResistace, value);
        }
	}
	public int HitUpResistace // 阻挡击飞能力
    {
		get { return GetAntiCheatValue(Kind.HitUpResistace); }
		set
		{
            CheckCheat(Kind.HitUpResistace);
            SetAntiCheatValue(Kind.HitUpResistace, value);
        }
	}
	public int HitFlyResistace // 阻挡击浮空能力
    {
		get { return GetAntiCheatValue(Kind.HitFlyResistace); }
		set
		{
            CheckCheat(Kind.HitFlyResistace);
            SetAntiCheatValue(Kind.HitFlyResistace, value);
        }
	}
	public int EarthShockResistace // 阻挡地震
    {
		get { return GetAntiCheatValue(Kind.EarthShockResistace); }
		set
		{
            CheckCheat(Kind.EarthShockResistace);
            SetAntiCheatValue(Kind.EarthShockResistace, value);
        }
	}
	public int NoiseResistace // 阻挡音波
    {
		get { return GetAntiCheatValue(Kind.NoiseResistace); }
		set
		{
            CheckCheat(Kind.NoiseResistace);
            SetAntiCheatValue(Kind.NoiseResistace, value);
        }
	}
	public int FireResistace // 阻挡火焰
    {
		get { return GetAntiCheatValue(Kind.FireResistace); }
		set
		{
            CheckCheat(Kind.FireResistace);
            SetAntiCheatValue(Kind.FireResistace, value);
        }
	}
	public int SleepResistace // 阻挡沉睡
    {
		get { return GetAntiCheatValue(Kind.SleepResistace); }
		set
		{
            CheckCheat(Kind.SleepResistace);
            SetAntiCheatValue(Kind.SleepResistace, value);
        }
	}
	public int Invincible // 无敌
    {
		get { return GetAntiCheatValue(Kind.Invincible); }
		set
		{
            CheckCheat(Kind.Invincible);
            SetAntiCheatValue(Kind.Invincible, value);
        }
	}

    /// <summary>
    /// 脚本周期外永久的属性修改将注册在这里的数组中。
    /// </summary>
    [UnityEngine.SerializeField]
    int[] specialValues = new int[(int)Kind.Max];

    void CheckCheat(Kind kind)
    {
        // A slot is checked only after a value has been recorded; -1 means none yet, and a last
        // write below -1 also skips the check. A mismatch means specialValues changed without
        // going through SetAntiCheatValue.
        if (lastValues[(int)kind] > -1 && lastValues[(int)kind] != GetAntiCheatValue(kind))
        {
            if (m_pMainController == null)
            {
                GameObject MainObj = GameObject.FindGameObjectWithTag("main_control");
                if (MainObj != null)
                {
                    m_pMainController = MainObj.GetComponent<ABFMainController>();
                }
            }
            if(m_pMainController != null)
            {
                // Marks this stat in the controller's AttrCheats and sets the cross-scene "cheat"
                // entry to 2. Nothing is flagged when no main controller is found.
                m_pMainController.AttrCheats[(int)kind] = true;
                CrossSceneDataModel.Instance.intTable["cheat"] = 2;
            }
        }
    }

    //记录本次的保存值
    void UpdateCheckValue(Kind kind)
    {
        // Records the value read back from storage rather than the raw input, so later comparisons
        // match SimpleCypt's round trip.
        lastValues[(int)kind] = GetAntiCheatValue(kind);
    }


    /// <summary>
    /// Plain copy, per Kind, of the last value each store recorded; only CheckCheat reads it.
    /// </summary>
    int[] lastValues = new int[(int)Kind.Max];
    /// <summary>
    /// 加密存储某个属性的值
    /// </summary>
    /// <param name="k"></param>
    /// <param name="val"></param>
    void SetAntiCheatValue(Kind k, int val)
    {
        // The encoded write must land before UpdateCheckValue reads it back.
        specialValues[(int)k] = SimpleCypt.Cypt(val);
        UpdateCheckValue(k);
    }

    /// <summary>
    /// 根据某个属性名称，查询被存储的属性
    /// </summary>
    /// <param name="k"></param>
    /// <returns></returns>
    int GetAntiCheatValue(Kind k)
    {
        return SimpleCypt.Decypt(specialValues[(int)k]);
    }

    public CharacterAttribute()
    {
        //初始化
        for(int i = 0; i < (int)Kind.Max; ++i)
        {
            // -1 marks every slot as never written, so the first write to each stat skips the
            // cheat check.
            lastValues[i] = -1;
        }

        // HP and SP keep -1 in lastValues until first set. All other stats are stored as 0 and are
        // checked from then on.
        ResetAttribute();
    }

    public void ResetAttribute()
    {
        for (Kind i = 0; i < Kind.Max; ++i )
        {
            if(i == Kind.HP || i == Kind.SP)
            {
                continue;
            }
            // Goes straight to SetAntiCheatValue, so a reset never runs the cheat check and
            // refreshes lastValues for each zeroed stat.
            SetAntiCheatValue(i, 0);
        }
    }

    void OnDestroy()
    {
        _pSkill = null;
        MRelease.ClearAllObjectPoint(this);
    }

	#region Shield

	//罩子信息
	[System.NonSerialized]
	public Shield shield;
	
	/// <summary>
	/// 添加罩子
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="value">Value.</param>
	public void AddShield(Shield.Type type, int value, int rate, int aistateId)
	{
		//百分比转换为数值
	    value = (int)(value * MaxHP * 0.01f);
		// value arrives as a percentage of MaxHP, so 20 with MaxHP 5000 becomes 1000. Each call
		// adds another Shield component, and shield points only at the newest one.
		shield = gameObject.AddComponent<Shield>();
		shield.Init (type, value, rate, aistateId);
	}

	/// <summary>
	/// 去除罩子
	/// </summary>
	public void RemoveShield()
	{
		// Destroys only the Shield that shield currently refers to.
		Destroy(shield);
		shield = null;
	}

	#endregion
}
