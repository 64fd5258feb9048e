/*
 * Draws an MP bar as a fill sprite plus a row of equal chips. Background chips mark the segments
 * and foreground chips show how many segments are full. SetChipNumber splits TotalWidth, minus the
 * gaps, into N chip widths, clones the template chips until each list holds at least N, and lays
 * them out left to right. SetMPPercentage sets the fill and shows one foreground chip per whole
 * segment reached. Start seeds each list with its template chip and begins with a single chip.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDMPBar : MonoBehaviour
{
    public int TotalWidth = 240;
    public int Gap;

    public UISprite    BackgroundChip;

    public UISprite    ForegroundChip;

    public UISprite    MPBar;

    /// <summary>
    /// The last counts passed to _ShowChip. An unchanged count skips the relayout.
    /// </summary>
    int     m_iShowBackgroundChips;
    int     m_iShowForegroundChips;
    int     m_iDefaultShowChip = 1;

    float m_fChipPercentage;

    Vector3 m_v3ChipScale = Vector3.one;

    List<UISprite> m_MPBackgeounds = new List<UISprite>();
    List<UISprite> m_MPForegrounds = new List<UISprite>();

    void Awake()
    {
    }

    void OnDestroy()
    {
        BackgroundChip = null;
        ForegroundChip = null;
        MPBar = null;

        m_MPBackgeounds.Clear();
        m_MPForegrounds.Clear();

        MRelease.ClearAllObjectPoint(this);
    }

    void Start()
    {
        if (null != BackgroundChip)
            m_MPBackgeounds.Add(BackgroundChip);
        if (null != ForegroundChip)
            m_MPForegrounds.Add(ForegroundChip);

        SetChipNumber(m_iDefaultShowChip);
        if (null != MPBar)
        {
            Vector3 _tmpScale = MPBar.transform.localScale;
            _tmpScale.x = TotalWidth;
            MPBar.transform.localScale = _tmpScale;
        }
    }

    public void SetMPPercentage(float _fPercentage)
    {
        if (null != MPBar)
        {
            MPBar.fillAmount = _fPercentage;
        }

        // With 4 chips (0.25 each), 0.6 / 0.25 = 2.4 truncates to 2 chips shown, and 1.0 shows all
        // 4.
        _ShowForegroundChip((int)(_fPercentage / m_fChipPercentage));
    }

    public void SetChipNumber(int _iSetNum)
    {
        // _iSetNum must be at least 1, since it divides both here and in the width below.
        m_fChipPercentage = 1f / _iSetNum;

        if (null == BackgroundChip)
            return; 
        
        m_v3ChipScale = BackgroundChip.transform.localScale;
        // TotalWidth 240, Gap 4 and 3 chips give (240 - 8) / 3 ≈ 77.33 per chip.
        m_v3ChipScale.x = ((float)TotalWidth - (float)(Gap * (_iSetNum - 1))) / _iSetNum;

        // The lists only grow. Chips left over from an earlier, larger count stay in the list and
        // are hidden by _ShowChip.
        for (int i = m_MPBackgeounds.Count; i < _iSetNum; i++)
        {
            GameObject goNewBackgeound = GameObject.Instantiate(BackgroundChip.gameObject) as GameObject;
            if (null != goNewBackgeound)
            {
                goNewBackgeound.transform.parent = BackgroundChip.transform.parent;
                // The clone copies the template's current scale. _ShowChip then overwrites it with
                // m_v3ChipScale.
                goNewBackgeound.transform.localScale = BackgroundChip.transform.localScale;

                UISprite pNewChip = goNewBackgeound.GetComponent<UISprite>();
                if ( null != pNewChip )
                    m_MPBackgeounds.Add(pNewChip);
            }
        }
        if (null != ForegroundChip)
        {
            for (int i = m_MPForegrounds.Count; i < _iSetNum; i++)
            {
                GameObject goNewBackgeound = GameObject.Instantiate(ForegroundChip.gameObject) as GameObject;
                if (null != goNewBackgeound)
                {
                    goNewBackgeound.transform.parent = ForegroundChip.transform.parent;
                    goNewBackgeound.transform.localScale = ForegroundChip.transform.localScale;

                    UISprite pNewChip = goNewBackgeound.GetComponent<UISprite>();
                    if ( null != pNewChip )
                        m_MPForegrounds.Add(pNewChip);
                }
            }
        }

        // -1 forces the next _ShowForegroundChip to lay out again, because the chip width may have
        // changed even if the count has not.
        m_iShowForegroundChips = -1;
        _ShowForegroundChip(0);
        _ShowBackgroundChip(_iSetNum);
    }

    void _ShowChip(int _iShowNum, List<UISprite> _listChips)
    {
        int index = 0;
        UISprite pLastChip = null;

        foreach (UISprite pChip in _listChips)
        {
            // Every chip, shown or hidden, gets the current chip width.
            pChip.transform.localScale = m_v3ChipScale;

            Vector3 _v3NewLocalPos = Vector3.zero;

            if (index < _iShowNum)
            {
                if (null != pLastChip)
                {
                    // Each visible chip sits at the previous chip's x plus its width plus Gap, and
                    // the first stays at 0. With width 77.33 and gap 4 the positions are 0, 81.33
                    // and 162.67.
                    _v3NewLocalPos.x += pLastChip.transform.localPosition.x + pLastChip.transform.localScale.x + Gap;
                }

                pChip.gameObject.SetActive(true);
            }
            else
            {
                // Hidden chips are also moved back to position zero.
                pChip.gameObject.SetActive(false);
            }

            pChip.transform.localPosition = _v3NewLocalPos;

            pLastChip = pChip;
            ++index;
        }
    }

    void _ShowForegroundChip(int _iShowNum)
    {
        if (null == ForegroundChip)
            return;

        if (m_iShowForegroundChips != _iShowNum)
        {
            _ShowChip(_iShowNum, m_MPForegrounds);

            m_iShowForegroundChips = _iShowNum;
        }
    }

    void _ShowBackgroundChip(int _iShowNum)
    {
        if (null == BackgroundChip)
            return;

        if (m_iShowBackgroundChips != _iShowNum)
        {
            _ShowChip(_iShowNum, m_MPBackgeounds);

            m_iShowBackgroundChips = _iShowNum;
        }
    }
}
