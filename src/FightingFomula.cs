/*
 * Static combat formulas over CharacterAttribute: damage, extra skill damage, hurt reactions and
 * healing. GetShieldRate yields a multiplier that callers pass into ComputerDamage or
 * ComputerDamageFromNPC, while ComputeAdditionDamage computes it itself. In these three a null
 * attacker returns 1, a shield rate of exactly 0 returns 0, and any other result is raised to at
 * least 1. Each damage path subtracts a target defence, which NPC targets scale by DefBuff.
 */
using UnityEngine;


public class FightingFomula
{
    // 计算盾的伤害减少
    public static float GetShieldRate(CharacterAttribute source_attr, CharacterAttribute target_attr, bool is_skill)
    {
        // With no shield the rate is 1, meaning no reduction. Skills pick physical when
        // parameter[2] is 0 and pass whether parameter[3] is nonzero; normal attacks pick by
        // _iAtkType and always pass false.
        if (target_attr.shield != null)
        {
            Shield.AtkType at;

            if (is_skill)
            {
                if (source_attr._pSkill.parameter[2] == 0)
                    at = Shield.AtkType.Physics;
                else
                    at = Shield.AtkType.Magic;

                return target_attr.shield.GetRate(at, source_attr._pSkill.parameter[3] != 0);
            }
            else
            {
                if (source_attr._iAtkType == 0)
                    at = Shield.AtkType.Physics;
                else
                    at = Shield.AtkType.Magic;

                return target_attr.shield.GetRate(at, false);
            }
        }

        return 1.0f;
    }

    // 计算伤害
    public static int ComputerDamage(CharacterAttribute source_attr, CharacterAttribute target_attr, float pose_rate, bool is_skill, float shieldRate)
    {
        // A null attacker returns 1 before the shield check, so it is never 0.
        if (source_attr == null)
            return 1;

        // An exact zero shield rate returns 0 and skips the floor of 1 applied at the end.
        if (shieldRate == 0f)
            return 0;

        // 检测扣血用攻击力 (适用于净化用的技能，比如利亚使用的技能)
        NPCController npc_ctrl = target_attr.GetComponent<NPCController>();
        // Which defence NPC targets scale is chosen by the target's own _iAtkType, not by the kind
        // of incoming attack.
        int target_def = target_attr.Def;
        int target_mdef = target_attr.MDef;
        if (npc_ctrl != null)
        {
            if (target_attr._iAtkType == 0)
                target_def = (int)(target_def * npc_ctrl.DefBuff);
            else
                target_mdef = (int)(target_mdef * npc_ctrl.DefBuff);
        }

        // 攻击力 - 防御
        int damage = 0;
        float fFriendPL = 1f;
        // The 1.3 multiplier applies only when neither side IsHan and their Camp values differ.
        if (!source_attr.IsHan && !target_attr.IsHan && source_attr.Camp != target_attr.Camp)
            fFriendPL = 1.3f;        // 养成Pk扣血

        if (is_skill && source_attr._pSkill != null)
        {
            // parameter[1] is a percentage, for example 150 gives 1.5.
            float skill_rate = source_attr._pSkill.parameter[1] * 0.01f; // 技能的所占百分比

            float correction = source_attr._pSkill.parameter[2]; // 技能的补正值

            // parameter[0] selects the base stat: 1 uses MAtk with PvpINTFactor, 2 TotalSP, 3
            // MaxHP, and anything else Atk with PvpAtkFactor. The correction is added before
            // truncation.
            if (source_attr._pSkill.parameter[0] == 1) // 技能为INT属性
                damage = (int)(source_attr.MAtk * source_attr.PvpINTFactor * source_attr._fAtkRate * pose_rate * skill_rate * fFriendPL + correction);
            else if (source_attr._pSkill.parameter[0] == 2) // 技能为SP属性
                damage = (int)(source_attr.TotalSP * source_attr._fAtkRate * pose_rate * skill_rate * fFriendPL + correction);
            else if (source_attr._pSkill.parameter[0] == 3)
                damage = (int)(source_attr.MaxHP * source_attr._fAtkRate * pose_rate * skill_rate * fFriendPL + correction);
            else // 技能为ATK属性
                damage = (int)(source_attr.Atk * source_attr.PvpAtkFactor * source_attr._fAtkRate * pose_rate * skill_rate * fFriendPL + correction);

            // The same parameter[2] that served as the correction also chooses the defence: 0
            // subtracts Def, otherwise MDef. For example, Atk 100 with unit factors and skill_rate
            // 1.5 gives 150; minus Def 30 gives 120, and a clamp of 1.1 then gives 132.
            damage -= (source_attr._pSkill.parameter[2] == 0) ? target_def : target_mdef;
        }
        else
        {
            // For normal attacks, _iAtkType 0 uses Atk against Def and anything else MAtk against
            // MDef; defence is subtracted after truncation.
            if (source_attr._iAtkType == 0) // 重击 or 轻击
                damage = (int)(source_attr.Atk * source_attr.PvpAtkFactor * source_attr._fAtkRate * pose_rate * fFriendPL) - target_def;
            else // 魔法类型的攻击
                damage = (int)(source_attr.MAtk * source_attr.PvpINTFactor * source_attr._fAtkRate * pose_rate * fFriendPL) - target_mdef;
        }

        // 伤害加成系数计算
        float clamp = _CheckClamp(source_attr, target_attr);
        // The camp clamp, shield rate and muso awake rate scale the post-defence value, and the
        // cast truncates toward zero. A negative value stays negative until the floor below lifts
        // it to 1.
        damage = (int)(damage * clamp * shieldRate * source_attr.musoAwakeDamageRate); // 无双爆发系数加成

        //  怪物调整，由于血槽扣除血量的时候只是对小于0的情况归0，妖怪 佣兵等都会瞬间死亡
        if (damage < 1)
            damage = 1;

        return damage;
    }

    // 计算附加的伤害（载荷系数计算等）
    public static int ComputeAdditionDamage(CharacterAttribute source_attr, CharacterAttribute target_attr, Game.SkillLvInfo.Function skill)
    {
        if (source_attr == null)
            return 1;

        // The shield rate is always computed as a skill hit, so it reads source_attr._pSkill
        // rather than the skill argument.
        float shieldRate = GetShieldRate(source_attr, target_attr, true);
        if (shieldRate == 0f)
            return 0;

        // 检测扣血用攻击力 (适用于净化用的技能，比如利亚使用的技能)
        NPCController npc_ctrl = target_attr.GetComponent<NPCController>();
        int target_def = target_attr.Def;
        int target_mdef = target_attr.MDef;
        if (npc_ctrl != null)
        {
            if (target_attr._iAtkType == 0)
                target_def = (int)(target_def * npc_ctrl.DefBuff);
            else
                target_mdef = (int)(target_mdef * npc_ctrl.DefBuff);
        }

        int damage = 0;
        // This scale is per mille rather than percent, for example 1500 gives 1.5.
        float skill_rate = skill.parameter[1] / 1000f;
        // parameter[0] 0 uses MaxHP, 1 Atk, 2 MAtk and 3 TotalSP, with no Pvp factors, pose rate,
        // camp clamp or 1.3 bonus. Any other value leaves damage at 0, which after the defence and
        // the floor becomes 1.
        switch (skill.parameter[0])
        {
            case 0:
                damage = (int)(source_attr.MaxHP * source_attr._fAtkRate * skill_rate);
                break;
            case 1:
                damage = (int)(source_attr.Atk * source_attr._fAtkRate * skill_rate);
                break;
            case 2:
                damage = (int)(source_attr.MAtk * source_attr._fAtkRate * skill_rate);
                break;
            case 3:
                damage = (int)(source_attr.TotalSP * source_attr._fAtkRate * skill_rate);
                break;
        }
        damage -= (skill.parameter[2] == 0) ? target_def : target_mdef;

        damage = (int)(damage * shieldRate * source_attr.musoAwakeDamageRate);		// 无双爆发系数加成

        //  怪物调整，由于血槽扣除血量的时候只是对小于0的情况归0，妖怪 佣兵等都会瞬间死亡
        if (damage < 1)
            damage = 1;

        return damage;
    }

    // 野怪或Boss的伤害
    public static int ComputerDamageFromNPC(CharacterAttribute source_attr, CharacterAttribute target_attr, float pose_rate, float shieldRate)
    {
        if (source_attr == null)
            return 1;

        if (shieldRate == 0f)
            return 0;

        // 检测扣血用攻击力 (适用于净化用的技能，比如利亚使用的技能)
        NPCController npc_ctrl = target_attr.GetComponent<NPCController>();
        int target_def = target_attr.Def;
        int target_mdef = target_attr.MDef;
        if (npc_ctrl != null)
        {
            if (target_attr._iAtkType == 0)
                target_def = (int)(target_def * npc_ctrl.DefBuff);
            else
                target_mdef = (int)(target_mdef * npc_ctrl.DefBuff);
        }

        float clamp = 1f;
        // Here the 1.3 multiplier also requires the attacker to be IsFriend.
        if (source_attr.IsFriend && !source_attr.IsHan && !target_attr.IsHan && source_attr.Camp != target_attr.Camp)
            clamp = 1.3f;        // npc 扣血

        // 攻击力 - 防御
        int damage;
        // Defence is subtracted inside the cast, before the shield and pose rates. For example,
        // Atk 100 with unit factors minus Def 40 gives 60; shield 0.5 and pose 2 then give 60.
        if (source_attr._iAtkType == 0)
            damage = (int)(source_attr.Atk * source_attr.PvpAtkFactor * source_attr._fAtkRate * clamp - target_def);
        else
            damage = (int)(source_attr.MAtk * source_attr.PvpINTFactor * source_attr._fAtkRate * clamp - target_mdef);

        //  怪物调整，由于血槽扣除血量的时候只是对小于0的情况归0，妖怪 佣兵等都会瞬间死亡
        damage = (int)(damage * shieldRate * pose_rate); // 盾反系数加成
        if (damage < 1)
            damage = 1;

        return damage;
    }

    // 计算 硬直效果
    public static CHurtInfo ComputerHurtPose(CharacterAttribute atker_attr, CharacterAttribute defer_attr, BscFrameData frame_data)
    {
        // The result starts as NONE, and a resisted hit or an IP2 value not listed here, such as
        // 3, leaves it that way.
        CHurtInfo result = new CHurtInfo();

        switch (frame_data.IP2)
        {
            // The test is strictly greater, so IP3 equal to the resistance has no effect. Cases 1
            // and 2 both test HitUpResistace, and cases 4 and 5 both test EarthShockResistace.
            case 0: // hit back
                if (frame_data.IP3 > defer_attr.HitBackResistace)
                    result.m_HurtState = CHurtInfo.HurtState.HITBACK;
                break;

            case 1: // hit up 连接
                if (frame_data.IP3 > defer_attr.HitUpResistace)
                    result.m_HurtState = CHurtInfo.HurtState.AIRCOMBO;
                break;

            case 2: // hit fly 击飞 
                if (frame_data.IP3 > defer_attr.HitUpResistace)
                    result.m_HurtState = CHurtInfo.HurtState.HITFLY;
                break;

            case 4: // earthShock
                if (frame_data.IP3 > defer_attr.EarthShockResistace)
                    result.m_HurtState = CHurtInfo.HurtState.EARTHSHOCK;
                break;

            case 5: // nosize
                if (frame_data.IP3 > defer_attr.EarthShockResistace)
                    result.m_HurtState = CHurtInfo.HurtState.NOIZE;
                break;

            case 6: // fire
                if (frame_data.IP3 > defer_attr.FireResistace)
                    result.m_HurtState = CHurtInfo.HurtState.FIRE;
                break;

            case 7: // sleep
                if (frame_data.IP3 > defer_attr.SleepResistace)
                    result.m_HurtState = CHurtInfo.HurtState.SLEEP;
                break;

            // Catch states from 100 to 104 ignore resistance and take their hold time from
            // frame_data.Frame.
            case 100: // 枪类技能4
                result.m_HurtState = CHurtInfo.HurtState.CAUGHT_SPEAR_SKILL04;
                result.m_fCaugthTime = frame_data.Frame;
                result.m_fAnimeSpeed = 1f;
                break;

            case 101: // 拳击 - 重击5捕获
                result.m_HurtState = CHurtInfo.HurtState.CAUGHT_PUNCH_ATTACK05;
                result.m_fCaugthTime = frame_data.Frame;
                result.m_fAnimeSpeed = 1f;
                break;

            case 102: // 拳击 - 技能3 捕获
                result.m_HurtState = CHurtInfo.HurtState.CAUGHT_PUNCH_SKILL03;
                result.m_fCaugthTime = frame_data.Frame;
                result.m_fAnimeSpeed = 1f;
                break;

            case 103: // 拳击 - 技能4 捕获
                result.m_HurtState = CHurtInfo.HurtState.CAUGHT_PUNCH_SKILL04;
                result.m_fCaugthTime = frame_data.Frame;
                result.m_fAnimeSpeed = 1f;
                break;

            case 104: // 重剑类 - 重击5 捕获
                result.m_HurtState = CHurtInfo.HurtState.CAUGHT_HEAVY_ATTACK05;
                result.m_fCaugthTime = frame_data.Frame;
                result.m_fAnimeSpeed = atker_attr._fAtkSpeed;
                break;
        }

        // For catch states this overrides the speed set above with RealAttackSpeed whenever the
        // attacker has CharAnimation. The _fAtkSpeed from case 104 survives only without that
        // component.
        switch (frame_data.IP2)
        {
            case 100: 
            case 101: 
            case 102: 
            case 103: 
            case 104: 
                CharAnimation ani = atker_attr.GetComponent<CharAnimation>();
                if (ani != null)
                {
                    result.m_fAnimeSpeed = ani.RealAttackSpeed;
                }
                break;

        }
        

        // 设置击飞距离
        if (result.m_HurtState != CHurtInfo.HurtState.NONE)
        {
            // IP4 is in hundredths, for example 250 gives a distance of 2.5, and IP6 below 1
            // becomes 1. With NONE, distance and combo stay 0.
            result.m_fDistance = frame_data.IP4 * 0.01f;
            result.m_iCombo = frame_data.IP6;
            if (result.m_iCombo < 1)
                result.m_iCombo = 1;
        }

        return result;
    }

    // 计算满足队友，敌人的判定,逃脱和攻击加成
    static float _CheckClamp(CharacterAttribute source_attr, CharacterAttribute target_attr)
    {
        // An IsHan attacker gets 1. Otherwise the result is 1.1 against a different _iCamp and 0.9
        // against the same one.
        if (source_attr.IsHan)
        {
            return 1f;
        }
        else
        {
            if (source_attr._iCamp != target_attr._iCamp)
            {
                return 1.1f;
            }
            else
            {
                return 0.9f;
            }
        }
    }

    // 计算治疗效果
    public static int ComputerCurePoint(CharacterAttribute source_attr, CharacterAttribute target_attr, bool is_skill, int cure_rate)
    {
        if (source_attr == null)
            return 1;

        float buff_factor = 1f;

        // The buff comes from the healer's own NPCController. AtkBuff applies only for a skill
        // with parameter[0] of 0; no skill or any other value uses IntBuff.
        NPCController npc_ctrl = source_attr.GetComponent<NPCController>();
        if (npc_ctrl != null)
        {
            if (source_attr._pSkill != null && source_attr._pSkill.parameter[0] == 0) // 技能为ATK属性
                buff_factor *= npc_ctrl.AtkBuff;
            else
                buff_factor *= npc_ctrl.IntBuff;
        }

        int pt = 0;
        // Skill heals take parameter[1] as a percentage and add parameter[2] after truncation. For
        // example, MAtk 200 with unit factors and parameter[1] 50 gives 100; plus parameter[2] 10
        // gives 110.
        if (is_skill && source_attr._pSkill != null)
        {
            if (source_attr._pSkill.parameter[0] == 0) // 技能为ATK属性
                pt = (int)(source_attr.Atk * source_attr.PvpAtkFactor * source_attr._pSkill.parameter[1] * 0.01f * buff_factor) + source_attr._pSkill.parameter[2];
            else
                pt = (int)(source_attr.MAtk * source_attr.PvpINTFactor * source_attr._pSkill.parameter[1] * 0.01f * buff_factor) + source_attr._pSkill.parameter[2];
        }
        else
        {
            // Non-skill heals always use MAtk with PvpINTFactor, whatever the attack type.
            pt = (int)(source_attr.MAtk * source_attr.PvpINTFactor * buff_factor);
        }

        // The floor of 1 comes before cure_rate, so scaling can still reach 0: pt 1 at cure_rate
        // 50 truncates to 0, while pt 200 gives 100. A cure_rate of 0 or less leaves pt unchanged.
        if (pt < 1)
            pt = 1;
        if (cure_rate > 0)
            pt = (int)(pt * cure_rate / 100f);

        return pt;
    }
}
