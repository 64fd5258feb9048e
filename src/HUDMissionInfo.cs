/*
 * Shows timed text messages on a mission banner and on a separate drop-info panel. ShowMission
 * either shows a message at once or files it in a mission list, a drop list or a queue of
 * non-important messages. Whenever the banner is hidden, Update pulls the next mission or
 * non-important message, then counts down its display time and hides it. While the banner is up,
 * Update also feeds the drop list into the drop panel, whose alpha rises each frame until an
 * invoked HideDropInfo resets it. bDontReplace protects a banner pulled from the mission list from
 * being replaced by an immediate non-important message until its time runs out.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDMissionInfo : MonoBehaviour 
{
    public string   _LabelMissionInfo = "PanelMissionInfo";

    UIPanel     _pPanel;
    UILabel     _labMissionInfo;
    UILabel     _labDropInfo;
    GameObject  _goMissionInfo;

    public GameObject DropInfo;
    UIPanel _DropPanel;
    UILabel _DropLabel;

    /// <summary>
    /// Seconds the banner stays up. _ShowMission sets it, and Update hides the banner once it drops
    /// below zero.
    /// </summary>
    float _fWaitSeconds = 2f;
    bool _bShow;
    bool bDontReplace = true;

    List<MsgTask> m_liMsgs = new List<MsgTask>();
    List<MsgTask> m_liMissionMsgs = new List<MsgTask>();
    Queue<MsgTask> m_qNotImportantMissionMsgs = new Queue<MsgTask>();

    void Start()
    {
        _goMissionInfo = CGameObjectUtil.FindObjectWithName(transform, _LabelMissionInfo);
        _pPanel = gameObject.GetComponent<UIPanel>();

        CGameObjectUtil.FindComponentWithName<System.Type, UILabel>(transform, _LabelMissionInfo, typeof(UILabel), ref _labMissionInfo, true);

        // All children start hidden, so the banner's activeSelf is false and Update can pull the
        // first message.
        CGameObjectUtil.ActiveOnChild(gameObject, false);

        if (DropInfo != null)
        {
            _DropPanel = DropInfo.GetComponent<UIPanel>();
            _DropPanel.alpha = 0;

            Transform _DropLabelTrans = DropInfo.transform.FindChild("DropInfo_Label");
            if (_DropLabelTrans != null)
                _DropLabel = _DropLabelTrans.GetComponent<UILabel>();
        }
    }

    void OnDestroy()
    {
        _pPanel = null;
        _labMissionInfo = null;
        _goMissionInfo = null;
        m_liMsgs.Clear();
        m_liMissionMsgs.Clear();
        m_qNotImportantMissionMsgs.Clear();
        CancelInvoke();

        MRelease.ClearAllObjectPoint(this);
    }

    void Update()
    {
        // Mission-list messages take priority over non-important ones, and at most one message is
        // pulled per frame.
        if (false == _goMissionInfo.activeSelf && m_liMissionMsgs.Count > 0)
        {
            _ShowMission(m_liMissionMsgs[0].m_sMsg, m_liMissionMsgs[0].m_fRemainTime);
            m_liMissionMsgs.RemoveAt(0);
            bDontReplace = true;
        }
        else if (false == _goMissionInfo.activeSelf && m_qNotImportantMissionMsgs.Count > 0)
        {
            MsgTask _clNew = m_qNotImportantMissionMsgs.Dequeue();

            _ShowMission(_clNew.m_sMsg, _clNew.m_fRemainTime);
        }

        // Everything below, including the drop-list feed, runs only while the banner is visible.
        if (!_goMissionInfo.activeSelf)
            return;

        _fWaitSeconds -= Time.deltaTime;
        if (_fWaitSeconds < 0f)
        {
            // Hiding the banner lets the next frame's check above pull the next waiting message.
            HideMission();
            bDontReplace = false;
        }

        if (!_bShow && m_liMsgs.Count > 0)
        {
            _ShowDrop(m_liMsgs[0].m_sMsg, m_liMsgs[0].m_fRemainTime, false);
            m_liMsgs.RemoveAt(0);
        }

        if (_bShow && _DropPanel != null)
        {
            // Alpha rises by 2.5 per second, so it goes from 0 to 1 in 0.4 s.
            _DropPanel.alpha += Time.deltaTime * 2.5f;
        }
    }

    /// <summary>
    /// iType 0 is the mission list, 1 the drop list (the default, queued at the back), 2 a
    /// non-important message; other values do nothing.
    /// </summary>
    public void ShowMission(string sMissin, float fTime, int iType = 1, bool bFront = false, bool bNow = false, bool bClear = false)
    {
        if (iType == 0)
        {

            // bClear empties the mission list and the non-important queue before the new message
            // is placed. The drop list is kept.
            if (bClear)
            {
                m_qNotImportantMissionMsgs.Clear();
                m_liMissionMsgs.Clear();
            }

            if (bNow)
            {
                _ShowMission(sMissin, fTime);
            }
            else if (bFront)
            {
                m_liMissionMsgs.Insert(0, new MsgTask(sMissin, fTime));
            }
            else
            {
                m_liMissionMsgs.Add(new MsgTask(sMissin, fTime));
            }
        }
        else if (iType == 1)
        {

            if (bNow)
            {
                // With bNow, a drop-type message appears on the mission banner, not on the drop
                // panel.
                _ShowMission(sMissin, fTime);
            }
            else if (bFront)
            {
                m_liMsgs.Insert(0, new MsgTask(sMissin, fTime));
            }
            else
            {
                m_liMsgs.Add(new MsgTask(sMissin, fTime));
            }

        }
        else if (iType == 2)
        {
            // Only the newest non-important message is kept, and any waiting one is dropped.
            m_qNotImportantMissionMsgs.Clear();

            //show now
            if (bNow && m_liMissionMsgs.Count <= 0 && m_liMsgs.Count <= 0 && (!_goMissionInfo.activeSelf || !bDontReplace))
            {
                _ShowMission(sMissin, fTime);
            }
            else
            {
                m_qNotImportantMissionMsgs.Enqueue(new MsgTask(sMissin, fTime));
            }
        }

    }

    void _ShowMission(string sStr, float fTime)
    {
        // If the banner is already up, only the text and timer change, with no new fade.
        if (_goMissionInfo.activeSelf)
        {
             _labMissionInfo.text = sStr;
            _fWaitSeconds = fTime;
        }
        else
        {
            CGameObjectUtil.ActiveOnChild(gameObject, true);

            _pPanel.alpha = 0f;
            // The fade-in takes 0.5 s, so 0.5 s is added to the wait below to keep the text fully
            // shown for fTime.
            TweenAlpha _objTA = TweenAlpha.Begin(gameObject, 0.5f, 1f);
            _objTA.method = UITweener.Method.EaseIn;

            _labMissionInfo.text = sStr;
            _objTA.Play(true);

            _fWaitSeconds = fTime + 0.5f;
        }
    }

    void _ShowDrop(string sStr, float fTime, bool bReplace)
    {
        if (!bReplace && _DropPanel != null)
        {
            // Update always passes false, so each new drop message restarts its fade from
            // transparent.
            _DropPanel.alpha = 0;
        }

        if (_DropLabel != null)
        {
            _DropLabel.text = sStr;
        }

        _bShow = true;

        // With fTime 2, the drop panel is hidden 3 s later. Each call schedules its own
        // HideDropInfo.
        Invoke("HideDropInfo", fTime + 1);
    }

    public void HideMission()
    {
        CGameObjectUtil.ActiveOnChild(gameObject, false);
    }

    public void ShowDropInfo(bool bShow)
    {
        // Only sets the flag: false stops the alpha rise but leaves the current alpha.
        _bShow = bShow;
    }

    void HideDropInfo()
    {
        _bShow = false;

        if (_DropPanel != null)
        {
            _DropPanel.alpha = 0;
        }
    }

    private class MsgTask
    {
        public string m_sMsg = string.Empty;
        public float m_fRemainTime;

        public MsgTask(string sMsg, float fRemainTime)
        {
            m_sMsg = sMsg;
            m_fRemainTime = fRemainTime;
        }

    }
}
