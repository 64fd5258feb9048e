/*
 * Holds one AI behavior row read from a string row: a behavior ID, a skill ID, up to two
 * AICondition tests and further numeric values. Each check method runs every condition in
 * m_vCondition and passes only if all of them pass, so an entry with no conditions always passes.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIBehaviorEntry : GUtEntry
{
    public int m_iBehaviorID;
    public int m_iSkillID;
    public float m_fAttackRangeParam = 1.0f;
    public List<AICondition> m_vCondition = new List<AICondition>();

    public float m_fCDTime; // infomation of CDTime
    public float m_fGoBack; // infomation of GoBack
    public int m_iGoBackRate; // infomation of GoBack.
    public int m_iUIContentID; // for boss warning when bigmove.

    public AIBehaviorEntry()
    {
    }

    /// <summary>
    /// Reads the columns strictly in order, and pre-increments c so the first read is index 0. The
    /// order is: ID, two condition name/parameter pairs, attack range parameter, skill, CD time,
    /// go-back value, go-back rate, UI content ID. Inserting a column shifts every later field.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int c = -1;
        m_iBehaviorID = _ToInt32(sRow, ++c, 0);
        string str1 = sRow[++c];
        _AddCondition(str1, _ToInt32(sRow, ++c, 0));
        string str2 = sRow[++c];
        _AddCondition(str2, _ToInt32(sRow, ++c, 0));
        m_fAttackRangeParam = _ToFloat(sRow, ++c, 1f);
        m_iSkillID = _ToInt32(sRow, ++c, 0);
        m_fCDTime = _ToFloat(sRow, ++c, 1f);
        m_fGoBack = _ToFloat(sRow, ++c, 1f);
        m_iGoBackRate = _ToInt32(sRow, ++c, 0);
        m_iUIContentID = _ToInt32(sRow, ++c, 0); // new data about UI alert.
    }

    /// <summary>
    /// Any condition with a code above 7 makes this false, so an entry holding an every-time
    /// condition never passes here.
    /// </summary>
    public bool CheckCondition(int hp, float distance, bool first, float time)
    {
        foreach (AICondition ic in m_vCondition)
        {
            if (!ic.CheckCondition(hp, distance, first, time))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same AND over conditions, but here DISTANCE and WDISTANCE conditions always fail.
    /// </summary>
    public bool CheckCondition(int hp, bool first, float time, ref List<GameObject> pliTargets)
    {
        foreach (AICondition ic in m_vCondition)
        {
            if (!ic.CheckCondition(hp, first, time))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Stops at the first failing condition, so counters already reset by earlier conditions stay
    /// reset even when a later one fails. Codes 1 to 7 return false here, so mixing them with
    /// every-time codes fails this check.
    /// </summary>
    public bool CheckEveryTimeCondition(ref int iAdditiveDamage, int iMaxHP, ref float fTimePass, ref bool bImmeAction)
    {
        foreach (AICondition ic in m_vCondition)
        {
            if (!ic.CheckEveryTimeCondition(ref iAdditiveDamage, iMaxHP, ref fTimePass, ref bImmeAction))
            {
                return false;
            }
        }
        return true;
    }

    private void _AddCondition(string cmd, int param)
    {
        // A name of "0" or an empty name marks an unused slot and adds nothing.
        if (cmd == "0" || cmd.Length == 0)
        {
            return;
        }
        AICondition c = new AICondition();
        c.SetCondition(cmd, param);
        m_vCondition.Add(c);
    }

    public bool IsEveryTime
    {
        get
        {
            foreach (AICondition ic in m_vCondition)
            {
                if (ic.m_iCMD > 7 && ic.m_iCMD < 12)
                {
                    return true;
                }
            }
            return false;
        }
    }

}
