/*
 * Works out per-card battle attributes for the cards in group. Each card has a table of Arg
 * bonuses, indexed by source (Reiki or Skill) and by attribute, each holding a percent and a flat
 * amount. AddSkill adds qualifying skill functions into that table, and Reset zeroes it. GetAttr
 * applies the Reiki and then the Skill bonuses to the card's base stats, derives HP, SP, Atk, Def,
 * MAtk and MDef from fixed formulas, and clamps the results. The expected order is Reset, then
 * AddSkill calls, then GetAttr.
 */
using System;
using Game;

/// <summary>
/// 计算一场战斗的属性
/// </summary>
public class CalculateAttr
{
	/// <summary>
	/// 计算完成之后的属性
	/// </summary>
	public struct Attr
	{
		public int HealthPoint;	// 体力
		public int SKillPoint;	// SKill Point
		public int AttackValue;	// Attack points
		public int IntPoint;	// 知力
		public int HP;			// HP
		public int SP;			// SP
		public int Atk;			// 物攻
		public int Def;			// 物防
		public int MAtk;		// 魔攻
		public int MDef;		// 魔防
		
		/// <summary>
		/// 将一个属性加入到自己身上
		/// </summary>
		public void Add( Attr attr )
		{
			// Add changes the struct it is called on, so calling it on a temporary copy has no
			// lasting effect.
			HealthPoint += attr.HealthPoint;
			SKillPoint += attr.SKillPoint;
			AttackValue += attr.AttackValue;
			IntPoint += attr.IntPoint;
			HP += attr.HP;
			SP += attr.SP;
			Atk += attr.Atk;
			Def += attr.Def;
			MAtk += attr.MAtk;
			MDef += attr.MDef;
		}
	};
	
	/// <summary>
	/// 参数数组的类型
	/// </summary>
	public enum ArgArrayKind
	{
		//灵力
		Reiki = 0,
		//技能
		Skill,
		
		/// <summary>
		/// Count is not a kind; it sizes the middle level of arg, as ArgKind.Count sizes the last.
		/// </summary>
		Count,
	}
	
	/// <summary>
	/// 参数应用的属性类型
	/// </summary>
	public enum ArgKind
	{
		//体力
		HealthPoint = 0,
		//勇猛值
		AttackValue,
		//知力
		IntPoint,
		//技术值
		SKillPoint,
		//生命值
		HP,
		//法力值
		SP,
		//攻击
		Atk,
		//魔法攻击
		MAtk,
		//防御
		Def,
		//魔法防御
		MDef,
		
		Count,
	}
	
	/// <summary>
	/// Kinds of extra bonus on an attribute; CardInfoExPage names it as the key of its
	/// AttrDictionary, and no code names a kind.
	/// </summary>
	public enum ExtraBonus
	{
	}
	
	private class Arg
	{
		private enum ValueType
		{
			//倍数
			Multiples = 0,
			//固定值
			Fixed,
			
			Count,
		}
		
		/// <summary>
		/// Index 0 is a percent multiplier and index 1 a flat amount, each summed over every added
		/// skill function.
		/// </summary>
		public int[] value = new int[(int)ValueType.Count];
		
		public Arg()
		{
		}
		
		public void Reset()
		{
			for( int i = 0; i < value.Length; ++i )
			{
				value[i] = 0;
			}
		}
		
		//公式计算之后的结果
		public int CalculateArg( int _value )
		{
			// Returns only the bonus: with a percent of 20, a flat amount of 5 and _value 150, the
			// result is (int)(150*20/100f) + 5 = 35.
			return (int)( _value * value[(int)ValueType.Multiples] / 100f ) + value[(int)ValueType.Fixed];
		}
	}
	
	//战术MAP上的卡片
	Game.Card[] group;
	//卡片上的参数信息
	Arg[][][] arg;
	
	/// <summary>
	/// Allocates group.Length × 2 × 10 zeroed Args, indexed [card][ArgArrayKind][ArgKind].
	/// </summary>
	private CalculateAttr( Game.Card[] group )
	{
		this.group = group;
		arg = new Arg[group.Length][][];
		for( int n = 0; n < group.Length; ++n )
		{
			arg[n] = new Arg[ (int)ArgArrayKind.Count ][];
			for( int i = 0; i < (int)ArgArrayKind.Count; ++i )
			{
				arg[n][i] = new Arg[(int)ArgKind.Count];
				for( int j = 0; j < (int)ArgKind.Count; ++j )
				{
					arg[n][i][j] = new Arg();
				}
			}
		}
	}
	
	/// <summary>
	/// 实例化一个计算一场战斗属性的对象。
	/// </summary>
	/// <returns>计算属性的对象。</returns>
	/// <param name="group">卡片在战术MAP上的数据 将会用来计算卡片的数量。</param>
	public static CalculateAttr Create( Game.Card[] group )
	{
		//战术MAP上没有就有没有卡片没有卡片计算个屁
		if( group == null )
		{
			return null;
		}
		
		return new CalculateAttr( group );
	}
	
	/// <summary>
	/// 将公式的参数加入到属性中
	/// </summary>
	void AddArg( int effectCardIndex, int argArrayKind, Game.SkillLvInfo.Function function )
	{
		// parameter[0] picks the ArgKind, [1] the amount and [2] the ValueType (0 percent, 1
		// flat). None is range-checked, so a bad index throws IndexOutOfRangeException.
		int kind = function.parameter[0];
		int _value = function.parameter[1];
		int valueKind = function.parameter[2];
		
		arg[effectCardIndex][argArrayKind][kind].value[valueKind] += _value;
	}
	
	/// <summary>
	/// 将技能加入到计算属性中
	/// </summary>
	/// <param name="skillInfo">卡片的技能.</param>
	/// <param name="skillOwner">产生技能的卡片.</param>
	/// <param name="effectCardIndex">影响技能的卡片在战术MAP中的下标.</param>
	/// <param name="type">技能触发的时机.</param>
	public void AddSkill( Game.SkillLvInfo skillInfo, Game.Card skillOwner, int effectCardIndex, Game.SkillLvInfo.CoditionType type )
	{
		// A card index past the end, an empty slot or a null skill adds nothing. So does a skill
		// whose target or first condition does not match this card and trigger time.
		if( effectCardIndex >= group.Length )
		{
			return;
		}
		
		Game.Card effectCard = group[effectCardIndex];
		if( effectCard == null )
		{
			return;
		}
		if( skillInfo == null )
		{
			return;
		}
		if( !Game.Card.CompareSkillTarget( effectCard, skillInfo, skillOwner ) )
		{
			return;
		}
		if( !Game.Card.CompareSkillCodition( (SkillLvInfo.CoditionType)skillInfo.m_Codition[0], type ) )
		{
			return;
		}
		
		//对不同的技能进行分类
		for( int i = 0; i < skillInfo.m_Function.Length; ++i )
		{
			SkillLvInfo.Function func = skillInfo.m_Function[i];
			switch(func.id)
			{
			//卡牌类型
			case 1:
				if( effectCard.Info.Type != CardType.General )
				{
					continue;
				}
				// Skills with m_Type 4 go to the Reiki table and all others to Skill. Id 1 applies
				// only to General cards, id 2 only to Equipment, and other ids are ignored.
				AddArg( effectCardIndex, skillInfo.m_Type == 4 ? (int)ArgArrayKind.Reiki : (int)ArgArrayKind.Skill, func );
				break;
				//装备类型
			case 2:
				if( effectCard.Info.Type != CardType.Equipment )
				{
					continue;
				}
				AddArg( effectCardIndex,skillInfo.m_Type == 4 ? (int)ArgArrayKind.Reiki : (int)ArgArrayKind.Skill, func );
				break;
			}
		}
	}
	
	/// <summary>
	/// 重置参数
	/// </summary>
	public void Reset()
	{
		for( int n = 0; n < arg.Length; ++n )
		{
			for( int i = 0; i < (int)ArgArrayKind.Count; ++i )
			{
				for( int j = 0; j < (int)ArgKind.Count; ++j )
				{
					arg[n][i][j].Reset();
				}
			}
		}
	}

	public Attr GetAttr( int cardIndex )
	{
		if( cardIndex >= group.Length )
		{
			return new Attr();
		}

		Game.Card card = group[cardIndex];
		if( card == null )
		{
			return new Attr();
		}
		
		//基础属性
		int healthPoint = card.HealthPoint;
		int skillPoint = card.SKillPoint;
		int attackValue = card.AttackValue;
		int intPoint = card.IntPoint;
		// 数值加成
		healthPoint += arg[cardIndex][(int)ArgArrayKind.Reiki][(int)ArgKind.HealthPoint].CalculateArg(healthPoint);
		// Reiki bonuses on base stats come first.
		skillPoint += arg[cardIndex][(int)ArgArrayKind.Reiki][(int)ArgKind.SKillPoint].CalculateArg(skillPoint);
		attackValue += arg[cardIndex][(int)ArgArrayKind.Reiki][(int)ArgKind.AttackValue].CalculateArg(attackValue);
		intPoint += arg[cardIndex][(int)ArgArrayKind.Reiki][(int)ArgKind.IntPoint].CalculateArg(intPoint);
		// 基础属性计算公式复用
		// 生命 = 体力 * 1 + 勇武 * 0.5
		int hp = (int)( healthPoint * 1.0f + attackValue * 0.5f );
		//法力 = 技力 * 0.5 + 知力 * 0.3333
		int sp = (int)( skillPoint * 0.5f + intPoint * 0.3333f );
		// 物攻 = 勇武 + 技力 * 0.3333
		int atk = (int)( attackValue * 1.0f + skillPoint * 0.3333f );
		// 物防 = 勇武 * 0.3333 + 体力 * 0.1666
		int def = (int)( attackValue * 0.3333f + healthPoint * 0.1666f );
		// 魔攻 = 知力 * 1 + 技力 * 0.3333
		int mAtk = (int)( intPoint * 1.0f + skillPoint * 0.3333f );
		// 魔法防 = 知力 * 0.3333 + 体力 * 0.1666
		int mDef = (int)( intPoint * 0.3333f + healthPoint * 0.1666f );
		// 属性加成
		int hpEx = arg[cardIndex][(int)ArgArrayKind.Reiki][(int)ArgKind.HP].CalculateArg(hp);
		// Reiki bonuses on derived values are computed from the Reiki-stage values and held until
		// the end. With no bonuses, health 100, attack 60, skill 30 and int 40 give HP 130, SP 28,
		// Atk 69, Def 36, MAtk 49 and MDef 29 after truncation.
		int spEx = arg[cardIndex][(int)ArgArrayKind.Reiki][(int)ArgKind.SP].CalculateArg(sp);
		int atkEx = arg[cardIndex][(int)ArgArrayKind.Reiki][(int)ArgKind.Atk].CalculateArg(atk);
		int defEx = arg[cardIndex][(int)ArgArrayKind.Reiki][(int)ArgKind.Def].CalculateArg(def);
		int mAtkEx = arg[cardIndex][(int)ArgArrayKind.Reiki][(int)ArgKind.MAtk].CalculateArg(mAtk);
		int mDefEx = arg[cardIndex][(int)ArgArrayKind.Reiki][(int)ArgKind.MDef].CalculateArg(mDef);
		
		//基础属性
		healthPoint += arg[cardIndex][(int)ArgArrayKind.Skill][(int)ArgKind.HealthPoint].CalculateArg(healthPoint);
		// Skill bonuses stack on the Reiki-adjusted stats, so base 100 with +10% Reiki and +10%
		// Skill gives 110, then 121.
		skillPoint += arg[cardIndex][(int)ArgArrayKind.Skill][(int)ArgKind.SKillPoint].CalculateArg(skillPoint);
		attackValue += arg[cardIndex][(int)ArgArrayKind.Skill][(int)ArgKind.AttackValue].CalculateArg(attackValue);
		intPoint += arg[cardIndex][(int)ArgArrayKind.Skill][(int)ArgKind.IntPoint].CalculateArg(intPoint);
		// 基础属性计算公式复用
		// 生命 = 体力 * 1 + 勇武 * 0.5
		hp = (int)( healthPoint * 1.0f + attackValue * 0.5f );
		//法力 = 技力 * 0.5 + 知力 * 0.3333
		sp = (int)( skillPoint * 0.5f + intPoint * 0.3333f );
		// 物攻 = 勇武 + 技力 * 0.3333
		atk = (int)( attackValue * 1.0f + skillPoint * 0.3333f );
		// 物防 = 勇武 * 0.3333 + 体力 * 0.1666
		def = (int)( attackValue * 0.3333f + healthPoint * 0.1666f );
		// 魔攻 = 知力 * 1 + 技力 * 0.3333
		mAtk = (int)( intPoint * 1.0f + skillPoint * 0.3333f );
		// 魔法防 = 知力 * 0.3333 + 体力 * 0.1666
		mDef = (int)( intPoint * 0.3333f + healthPoint * 0.1666f );
		// 属性加成
		hp += arg[cardIndex][(int)ArgArrayKind.Skill][(int)ArgKind.HP].CalculateArg(hp) + hpEx;
		// Each final value is the recomputed value plus its Skill bonus plus the held Reiki bonus.
		sp += arg[cardIndex][(int)ArgArrayKind.Skill][(int)ArgKind.SP].CalculateArg(sp)+ spEx;
		atk += arg[cardIndex][(int)ArgArrayKind.Skill][(int)ArgKind.Atk].CalculateArg(atk) + atkEx;
		def += arg[cardIndex][(int)ArgArrayKind.Skill][(int)ArgKind.Def].CalculateArg(def) + defEx;
		mAtk += arg[cardIndex][(int)ArgArrayKind.Skill][(int)ArgKind.MAtk].CalculateArg(mAtk) + mAtkEx;
		mDef += arg[cardIndex][(int)ArgArrayKind.Skill][(int)ArgKind.MDef].CalculateArg(mDef) + mDefEx;
		
		CalculateAttr.Attr attr;
		attr.HealthPoint = healthPoint;
		attr.SKillPoint = skillPoint;
		attr.AttackValue = attackValue;
		attr.IntPoint = intPoint;
		attr.HP = hp;
		attr.SP = sp;
		attr.Atk = atk;
		attr.MAtk = mAtk;
		attr.Def = def;
		attr.MDef = mDef;
		
		if( attr.HealthPoint < 0 ) attr.HealthPoint = 0;
		if( attr.SKillPoint < 0 ) attr.SKillPoint = 0;
		if( attr.AttackValue < 0 ) attr.AttackValue = 0;
		if( attr.IntPoint < 0 ) attr.IntPoint = 0;
		// Negative results are raised to 0, except HP, which becomes 1.
		if( attr.HP < 0 ) attr.HP = 1;
		if( attr.SP < 0 ) attr.SP = 0;
		if( attr.Atk < 0 ) attr.Atk = 0;
		if( attr.MAtk < 0 ) attr.MAtk = 0;
		if( attr.Def < 0 ) attr.Def = 0;
		if( attr.MDef < 0 ) attr.MDef = 0;

		return attr;
	}
}
