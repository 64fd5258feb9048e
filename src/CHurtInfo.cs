using UnityEngine;


/// <summary>
/// Hit reaction produced by FightingFomula.ComputerHurtPose; NONE means no reaction, in which case
/// distance and combo stay 0.
/// </summary>
public class CHurtInfo
{
    public Vector3 m_AttackerPos;
    public HurtState m_HurtState; // 对应的ip2
    public float m_fDistance;
    public int m_iCombo;
    /// <summary>
    /// Set from the frame data's Frame only for the CAUGHT_* states.
    /// </summary>
    public float m_fCaugthTime = 0f;
    public bool m_bMuso = false;       // 是否为自身无双
    public float m_fAnimeSpeed = 1f;

    public enum HurtState
    {
        NONE ,
        HITBACK ,
        AIRCOMBO ,
        HITFLY ,
        EARTHSHOCK ,
        NOIZE ,
        FIRE ,
        SLEEP ,
        CAUGHT_SPEAR_SKILL04, // 被枪类技能捕获状态
        CAUGHT_PUNCH_ATTACK05, // 被拳击 - 重击5捕获状态
        CAUGHT_PUNCH_SKILL03, // 被拳击 - 技能3 捕获状态
        CAUGHT_PUNCH_SKILL04, // 被拳击 - 技能4 捕获状态
        CAUGHT_HEAVY_ATTACK05, // 被重剑类重击5 捕获状态
    };

}
