/*
 * Turns a condition name and an integer parameter into a numeric code, then evaluates that code
 * against values the caller supplies. Codes 1 to 7 are one-off tests read by CheckCondition. Codes
 * 8 to 11 are recurring tests read by CheckEveryTimeCondition, which reset the caller's counter
 * when they fire.
 */
using UnityEngine;
using System;

public class AICondition
{

    public int m_iCMD;
    public int m_iParams;

    public AICondition()
    {
    }

    public void SetCondition(string cmd, int param)
    {
        m_iParams = param;
        // Matching ignores case. An unknown name leaves m_iCMD as it was, which is 0 for a new
        // object, and code 0 makes both CheckCondition overloads return true.
        cmd = cmd.ToUpper();
        if (cmd == "RANDOM")
        {
            m_iCMD = 1;
        }
        else if (cmd == "HP")
        {
            m_iCMD = 2;
        }
        else if (cmd == "FIRST")
        {
            m_iCMD = 3;
        }
        else if (cmd == "DISTANCE")
        {
            m_iCMD = 4;
        }
        else if (cmd == "WDISTANCE")
        {
            m_iCMD = 5;
        }
        else if (cmd == "TIMEBEFORE")
        {
            m_iCMD = 6;
        }
        else if (cmd == "TIMEAFFTER")
        {
            m_iCMD = 7;
        }
        else if (cmd == "EVERYHP")
        {
            m_iCMD = 8;
        }
        else if (cmd == "EVERYTIME")
        {
            m_iCMD = 9;
        }
        else if (cmd == "EVERYHPFOLLOW")
        {
            m_iCMD = 10;
        }
        else if (cmd == "EVERYTIMEFOLLOW")
        {
            m_iCMD = 11;
        }
    }

    public bool CheckCondition(int hp, float distance, bool first, float time)
    {
        switch (m_iCMD)
        {
            case 1: return _Random();
            case 2: return _HP(hp);
            case 3: return _First(first);
            case 4: return _Distance(distance);
            // WDISTANCE is the inverse of DISTANCE: it passes when the distance is below the
            // threshold.
            case 5: return !_Distance(distance);
            // TIMEBEFORE passes while time is below the parameter; TIMEAFFTER passes once time
            // reaches it.
            case 6: return (!_Time(time));
            case 7: return (_Time(time));
        }
        if (m_iCMD > 7)
        {
            return false;
        }
        return true;
    }

    public bool CheckCondition(int hp, bool first, float time)
    {
        switch (m_iCMD)
        {
            case 1: return _Random();
            case 2: return _HP(hp);
            case 3: return _First(first);
            case 4: return false; // do not support distance.
            case 5: return false; // do not support distance.
            case 6: return (!_Time(time));
            case 7: return (_Time(time));
        }
        if (m_iCMD > 7)
        {
            return false;
        }
        return true;
    }

    public bool CheckEveryTimeCondition(ref int iAdditiveDamage, int iMaxHP, ref float fTimePass, ref bool bImmeAction)
    {
        switch (m_iCMD)
        {
            case 8: return (_EveryHP(ref iAdditiveDamage, iMaxHP, ref bImmeAction));
            case 9: return (_EveryTime(ref fTimePass, ref bImmeAction));
            case 10: return (_EveryHP(ref iAdditiveDamage, iMaxHP, ref bImmeAction));
            case 11: return (_EveryTime(ref fTimePass, ref bImmeAction));
        }
        return false;
    }

    private bool _Random()
    {
        // The parameter is a percent chance: with 30, the test passes when the roll scaled to
        // 0–100 is at most 30.
        if (UnityEngine.Random.value * 100 <= m_iParams)
        {
            return true;
        }
        return false;
    }

    private bool _HP(int hp)
    {
        if (hp <= m_iParams)
        {
            return true;
        }
        return false;
    }

    private bool _First(bool first)
    {
        return first;
    }

    private bool _Distance(float distance)
    {
        // The parameter is in thousandths, so 2500 gives a threshold of 2.5.
        if (distance >= m_iParams * 0.001f)
        {
            return true;
        }
        return false;
    }

    private bool _Time(float time)
    {
        if (time >= m_iParams)
        {
            return true;
        }
        return false;
    }

    private bool _EveryHP(ref int iAdditiveDamage, int iMaxHP, ref bool bImmeAction)
    {
        int iDamagePercent;
        // Damage is taken as a truncated percent of max HP. For example, 350 of 1000 gives 35,
        // which fires for a parameter of 30. The percent must be at least 1 even when the
        // parameter is 0.
        iDamagePercent = (int)((float)iAdditiveDamage / (float)iMaxHP * 100);
        if (iDamagePercent > 0 && iDamagePercent >= m_iParams)
        {
            // Only EVERYHP sets bImmeAction; EVERYHPFOLLOW leaves it as the caller passed it.
            if (m_iCMD == 8)
            {
                bImmeAction = true;
            }
            iAdditiveDamage = 0;
            return true;
        }
        return false;
    }

    private bool _EveryTime(ref float fTimePass, ref bool bImmeAction)
    {
        // Elapsed time is truncated to whole seconds, so 4.9 with a parameter of 5 does not fire.
        // Firing resets fTimePass to zero; only EVERYTIME raises bImmeAction.
        if ((int)(fTimePass) >= m_iParams)
        {
            fTimePass = 0.0f;
            if (m_iCMD == 9)
            {
                bImmeAction = true;
            }
            return true;
        }
        return false;
    }
}
