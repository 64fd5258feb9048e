/*
 * Shows the level's kill count, mission progress and an mm:ss countdown on four labels found by
 * name under this object in Awake, hidden ones included. SetTime loads the timer. A negative total
 * shows ∞ and sets both counters to -1, which stops Update from ticking. Update counts down only
 * while TimeCountDown or TimeCountDownPause has set the flag. It subtracts whole elapsed seconds
 * and carries the fraction forward.
 */
using UnityEngine;

public class HUDLevelInfo : MonoBehaviour
{

    public string _LabelKill = "Label_Kill";
    public string _LabelTime = "Label_Time";
    public string _LabelTimeValue = "Label_Time_Value";
    public string _LabelMission = "Label_Mission";

    UILabel _labKill;
    UILabel _labTime;
    UILabel _labTimeValue;
    UILabel _labMission;

    bool    _bCountDown;
    int     _iTotalSeconds;
    /// <summary>
    /// Remaining seconds, read through Second and GetCurrentTime; -1 means no limit.
    /// </summary>
    public int     _iSeconds;
    float   _fTimeCount;

    void Awake()
    {
        findObjects();
    }

    void OnDestroy()
    {
        _labKill = null;
        _labTime = null;
        _labTimeValue = null;
        _labMission = null;

        MRelease.ClearAllObjectPoint(this);
    }

	// Use this for initialization
	void Start () {
	}

    /// <summary>
    /// 取得秒數
    /// </summary>
    public int Second
    {
        get
        {
            return _iSeconds;
        }
    }

    void findObjects()
    {
        bool bIncludeHidden = true;

        CGameObjectUtil.FindComponentWithName<System.Type, UILabel>(transform, _LabelKill,typeof(UILabel),ref _labKill, bIncludeHidden);
        CGameObjectUtil.FindComponentWithName<System.Type, UILabel>(transform, _LabelTime,typeof(UILabel), ref _labTime, bIncludeHidden);
        CGameObjectUtil.FindComponentWithName<System.Type, UILabel>(transform, _LabelTimeValue,typeof(UILabel)  ,ref _labTimeValue, bIncludeHidden);
        CGameObjectUtil.FindComponentWithName<System.Type, UILabel>(transform, _LabelMission,typeof(UILabel), ref _labMission, bIncludeHidden);
    }

    void Update()
    {
        if (_bCountDown == false)
            return;

        // -1 is set by SetTime for an unlimited timer.
        if (_iTotalSeconds < 0)
            return;

        _fTimeCount += Time.deltaTime;

        // If frame deltas add up to 1.25, one second is subtracted and 0.25 is kept. The test is
        // strict, so an exact 1.0 waits another frame.
        if (_fTimeCount > 1f)
        {

            int iIntSeconds = Mathf.FloorToInt(_fTimeCount);

            _fTimeCount = _fTimeCount - iIntSeconds;
            // The clamp holds the count at 0 once time runs out.
            _iSeconds = Mathf.Clamp(_iSeconds - iIntSeconds, 0, int.MaxValue);

            // 75 seconds shows as "01:15".
            _labTimeValue.text = string.Format("{0,2:d2}:{1,2:d2}", _iSeconds / 60, _iSeconds % 60);
        }

        // Checked on every counting frame. Only SetTime turns the label white again.
        if (_iSeconds < 10)
        {
            _labTimeValue.color = Color.red;
        }
    }

#region SETTING
    public void Mission(int iNow, int iTotal, string sformat = "{0}/{1}")
    {
        // The prefix is translated text fetched by id. sformat formats the two numbers, so 3 and
        // 10 give "3/10" by default.
        _labMission.text = CommonData.Instance.TranslatedString(5002001) + string.Format(sformat, iNow, iTotal);
    }

    public void Kill(int iNum)
    {
        _labKill.text = CommonData.Instance.TranslatedString(5002003) + iNum.ToString();
    }

    /// <summary>
    /// 設定秒數
    /// </summary>
    public void SetTime(int iTotalSeconds)
    {
        _labTime.text = CommonData.Instance.TranslatedString(5002002);
        _labTimeValue.color = Color.white;

        if (iTotalSeconds < 0)
        {
            _labTimeValue.text = "∞";
            _iTotalSeconds = -1;
            _iSeconds = -1;
            return;
        }

        string sTime = string.Format("{0,2:d2}:{1,2:d2}", iTotalSeconds / 60, iTotalSeconds % 60);
        // 設定文字
        _labTimeValue.text = sTime;
        _iTotalSeconds = iTotalSeconds;
        _iSeconds = iTotalSeconds;
    }

    /// <summary>
    /// Both this and TimeCountDownPause set the same flag. false stops the countdown and true
    /// resumes it, and the carried fraction in _fTimeCount is kept.
    /// </summary>
    public void TimeCountDown(bool b)
    {
        _bCountDown = b;
    }

    public void TimeCountDownPause(bool b)
    {
        _bCountDown = b;
    }

#endregion
    public int GetCurrentTime()
    {
        return _iSeconds;
    }
}
