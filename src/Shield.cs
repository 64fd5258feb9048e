/*
 * Holds a shield's type, HP pool and damage-rate percentage, and picks effect and HUD paths by
 * type. GetRate gives the share of damage that gets through. The two data methods copy the fill
 * level to and from another shield with a different MaxHP.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shield : MonoBehaviour 
{
	public enum AtkType
	{
		Physics,
		Magic,
	}
	
	public enum Type
	{
		ImmunePhysics,	//霸物攻
		ImmuneMagic,	//霸魔攻
		ImmuneBoth,		//不破不攻
	}
	
	private Type type;
	public int HP = 0;
	public int MaxHP = 0;

	private int rate = 0;
	private int aistateId = 0;
	/// <summary>
	/// Each path array is indexed by Type, so its three entries follow the enum's order.
	/// </summary>
	private string[] defSfxPath = new string[3]{ "sfx_k35_def_green", "sfx_k35_def_blue", "sfx_k35_def_gold" };
	private string[] gridSfxPath = new string[3]{ "sfx_k35_Grid_green", "sfx_k35_Grid_blue", "sfx_k35_Grid_gold" };
	private string[] breakSfxPath = new string[3]{ "sfx_k35_break_green", "sfx_k35_break_blue", "sfx_k35_break_gold" };
	private string[] hudShieldPath = new string[3]{ "UILocal/HUD/HUD_Shield01", "UILocal/HUD/HUD_Shield02", "UILocal/HUD/HUD_Shield03" };

	public string DefSfxPath{get{ return defSfxPath[(int)type];}}
	public string GridSfxPath{get{ return gridSfxPath[(int)type];}}
	public string BreakSfxPath{get{ return breakSfxPath[(int)type];}}
	public string HudShieldPath{get{ return hudShieldPath[(int)type];}}
	
	public int AiStateId{ get{ return aistateId; } }

	public void Init(Type type, int value, int rate, int aistateId)
	{
		this.type = type;
		this.rate = rate;
		if(this.type == Type.ImmuneBoth)
		{
			// ImmuneBoth ignores value and always gets 1 HP.
			HP = MaxHP = 1;
		}
		else
		{
			HP = MaxHP = value;
        }
		this.aistateId = aistateId;
	}
	
	public bool IsEmpty()
	{
        return HP == 0;
	}

	/// <summary>
	/// A matching attack type lets (100-rate)/100 through, clamped to 0–1: rate 30 lets 0.7
	/// through, and rate 150 lets 0 through. ImmuneBoth lets nothing through unless breakImmune is
	/// set. Every other case lets everything through.
	/// </summary>
	public float GetRate(AtkType atktype, bool breakImmune = false)
	{
		switch(type)
		{
		case Type.ImmunePhysics:
			if(atktype == AtkType.Physics)
			{
				return Mathf.Clamp01((100-rate)/100f);
			}
			break;
		case Type.ImmuneMagic:
			if(atktype == AtkType.Magic)
			{
				return Mathf.Clamp01((100-rate)/100f);
			}
			break;
		case Type.ImmuneBoth:
			if(breakImmune == false)
			{
				return 0f;
			}
			break;
		}
		return 1f;
	}

	//N本取得血量資訊
	public Dictionary<string, object> GetShieldData()
	{
		Dictionary<string, object> tmp = new Dictionary<string, object>();
		tmp.Add("HP", HP);
		tmp.Add("MaxHP", MaxHP);
		return tmp;
	}

	//N本血量池設定，倍率*主怪Ushield_base_HP
	public void SetShieldData(Dictionary<string, object> shieldData)
	{
		int tmpHP = System.Convert.ToInt32(shieldData["HP"]);
		int tmpMaxHP = System.Convert.ToInt32(shieldData["MaxHP"]);
		// Keeps the source's fill ratio at this shield's MaxHP: 50/200 onto MaxHP 80 gives 20. The
		// clamp keeps at least 1 HP.
		HP = Mathf.Clamp((int)((float)tmpHP/(float)tmpMaxHP*(float)MaxHP), 1, MaxHP);
	}
}
