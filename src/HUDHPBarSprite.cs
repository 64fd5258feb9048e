/*
 * Places and fills the on-screen HP bar for one HUDHPBar, together with an optional mark, name
 * label and shield that follow it. Positions arrive as screen pixels and are scaled by
 * UIAutoResize.UIScale and offset by ScreenCenter into HUD coordinates. SetPosition jumps straight
 * to the new position, while UpdatePosition smooths over up to three samples. ShowSprite toggles
 * the bar and its attachments, and the fill methods set fillAmount from a value and a maximum.
 */
using UnityEngine;

public class HUDHPBarSprite : MonoBehaviour
{
    public UIFilledSprite _HPBar = null;

    /// <summary>
    /// Number of samples in the running average: 0 after SetPosition, capped at 3.
    /// </summary>
    private int _countUpdate = 0;
    private Vector3 _lastPosition = new Vector3();

    public GameObject m_pMark = null;
    public GameObject m_pName = null;
    public float pMarkOffset = 70.0f;
    public float pNameOffset = 20.0f;

    #region shield
    private GameObject pShield = null;
    private UIFilledSprite _ShieldBar = null;
    #endregion

    public void Start()
    {

    }

    void OnDestroy()
    {
        _HPBar = null;
        _ShieldBar = null;

        MRelease.ClearAllObjectPoint(this);
    }

    public void ShowSprite(bool b, Color color, bool bSetArrowMark)
    {
        gameObject.SetActive(b);
        SwitchColor(color);
        if (this.m_pMark != null && bSetArrowMark)
        {
            this.m_pMark.SetActive(b);
        }
        if (this.m_pName != null && bSetArrowMark)
        {
            this.m_pName.SetActive(b);
        }

        if (pShield != null)
        {
            pShield.SetActive(b);
        }

        if (b)
        {
            if (pShield != null)
            {
                // With a shield attached, showing activates the shield but deactivates this bar
                // object, so only the shield appears.
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

    }

    public void SwitchColor(Color color)
    {
        _HPBar.color = color;
    }

    public void UpdatePosition(Vector2 pos)
    {
        // Example: pixel (400,300) with UIScale 1 and ScreenCenter (480,320) becomes (-80,-20).
        pos = pos * UIAutoResize.UIScale;
        pos = pos - UIAutoResize.ScreenCenter;

        _countUpdate++;
        if (_countUpdate > 3)
        {
            _countUpdate = 3;
        }
        // 防止每一帧跳动
        Vector3 v3Pos = new Vector3(pos.x, pos.y, 0);
        // The first update after SetPosition takes the new point outright (count 1), and the
        // second averages old and new equally. Later updates keep two thirds of the old value;
        // e.g. old x 0 and new x 30 give 10.
        _lastPosition = (_lastPosition * (_countUpdate - 1) + v3Pos) / _countUpdate;
        gameObject.transform.localPosition = _lastPosition;

        //更新m_pMark
        if (this.m_pMark != null)
        {
            // The mark sits pMarkOffset above the bar when a name label exists, and 50 above it
            // otherwise; the name sits pNameOffset above the bar.
            this.m_pMark.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + (this.m_pName ? pMarkOffset : 50), gameObject.transform.localPosition.z);
        }
        //更新m_pName
        if (this.m_pName)
        {
            this.m_pName.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + pNameOffset, gameObject.transform.localPosition.z);
        }

        //更新护盾
        if (pShield != null)
        {
            pShield.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,
                                                           gameObject.transform.localPosition.y,
                                                           gameObject.transform.localPosition.z);
        }
    }

    public void SetPosition(Vector2 pos)
    {
        _countUpdate = 0;
        pos = pos * UIAutoResize.UIScale;
        pos = pos - UIAutoResize.ScreenCenter;
        _lastPosition = new Vector3(pos.x, pos.y, 0);
        gameObject.transform.localPosition = _lastPosition;

        //更新m_pMark
        if (this.m_pMark != null)
        {
            this.m_pMark.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + (this.m_pName ? pMarkOffset : 50), gameObject.transform.localPosition.z);
        }
        //更新m_pName
        if (this.m_pName)
        {
            this.m_pName.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + pNameOffset, gameObject.transform.localPosition.z);
        }

        //设置护盾位置
        if (pShield != null)
        {
            pShield.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,
                                                    gameObject.transform.localPosition.y,
                                                    gameObject.transform.localPosition.z);
        }
    }


    public void UpdateValue(int iValue, int iMax)
    {
        // Uses float division; e.g. 30 of 120 gives 0.25. An iMax of 0 yields infinity or NaN
        // rather than an exception.
        _HPBar.fillAmount = (1.0f * iValue) / (1.0f * iMax);
    }

    public void UpdatemShieldValue(int iValue, int iMax)
    {
        if (_ShieldBar == null)
        {
            return;
        }

        // Ignored until SetShield supplies a fill sprite.
        _ShieldBar.fillAmount = (1.0f * iValue) / (1.0f * iMax);
    }

    /// <summary>
    /// Passing nulls, as RemoveShield does, takes the shield out of positioning, showing and
    /// filling.
    /// </summary>
    public void SetShield(GameObject pShield, UIFilledSprite _ShieldBar)
    {
        this.pShield = pShield;
        this._ShieldBar = _ShieldBar;
    }

}
