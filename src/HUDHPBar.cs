/*
 * Keeps a screen-space HP bar following a character in the world. Start measures a height offset,
 * picks a 'Spine' transform or its own transform as the anchor, finds the main camera and
 * registers with HUDScreen. It then shows or hides the bar according to renderer visibility. Each
 * frame, Update runs _updatePos, which ShowBar switches between UpdatePosition (project the anchor
 * to the screen and pass it to HUDHPBarSprite) and the empty off method; Update then advances the
 * optional auto-hide timer. The setters forward colour, scale, value, shield and mark/name changes
 * to the sprite, and AddDamageInfo spawns a short-lived label at the anchor.
 */
using UnityEngine;
using System;

public class HUDHPBar : MonoBehaviour
{
    /// <summary>
    /// Per-frame positioning step: Start sets it to off and ShowBar swaps it, so Update never
    /// branches on visibility itself.
    /// </summary>
    private System.Action _updatePos;

    private Transform _tfSpine;
    private Vector3 _TransPos;
    /// <summary>
    /// Gives the anchor point above the spine; e.g. a spine at y 1.2 with _fDetalHeight 0.05 gives
    /// y 1.25. Every read overwrites _TransPos.
    /// </summary>
    private Vector3 TransPos
    {
        get
        {
            _TransPos = _tfSpine.position;
            _TransPos.y += _fDetalHeight;
            return _TransPos;
        }
    }

    internal GameObject _hpBarObject = null;
    internal HUDHPBarSprite _hpBarTexture = null;
    public GameObject m_pMark = null;
    public GameObject m_pName = null;

    private Camera _cameraMain;
    private HUDScreen _hudScreen;

    private float _fTimePassed;
    private bool _bEnable = true;
    /// <summary>
    /// A negative value means never auto-hide; HideAfterSeconds sets a positive duration, and the
    /// bar hides after being shown that long.
    /// </summary>
    private float _fHideAfterSeconds = -1f;

    internal float _fDetalHeight = 0.05f;
    public Vector2 _BarScale = Vector2.one;

    public Color _BarColor = Color.red;

    public Color BarColor
    {
        get
        {
            return _BarColor;
        }
    }

    public Vector2 BarScale
    {
        get
        {
            return _BarScale;
        }
    }

    public HUDHPBarSprite HpBarSprite
    {
        get
        {
            return _hpBarTexture;
        }
    }


    public void SetBarScale(Vector2 scale)
    {
        _BarScale = scale;
        if (_hpBarObject)
        {
            Vector3 scale3d = _hpBarObject.transform.localScale;
            scale3d.x = _BarScale.x;
            scale3d.y = _BarScale.y;
            _hpBarObject.transform.localScale = scale3d;
        }
    }

    /// <summary>
    /// 显示敌人类型标记
    /// </summary>
    /// <param name="bActive"></param>
    public void SetMarkActive(bool bActive)
    {
        if (this.m_pMark != null)
        {
            this.m_pMark.SetActive(bActive);
        }
    }

    /// <summary>
    /// 销毁NamePanel
    /// </summary>
    public void DestoryName()
    {
        if (this.m_pName != null)
        {
            // Clears the sprite's reference before destroying, so the sprite stops positioning a
            // destroyed object.
            this._hpBarTexture.m_pName = null;
            GameObject.Destroy(this.m_pName); this.m_pName = null;
        }
    }

    /// <summary>
    ///销毁敌人类型标记
    /// </summary>
    public void DestoryMark()
    {
        if (this.m_pMark != null)
        {
            this._hpBarTexture.m_pMark = null;
            GameObject.Destroy(this.m_pMark); this.m_pMark = null;
        }
    }

    public void SetBarColor(Color color)
    {
        _BarColor = color;
        if (_hpBarTexture)
        {
            _hpBarTexture.SwitchColor(_BarColor);
        }
    }

    void Start()
    {
        _updatePos = off;

        CharacterController ctrl = transform.parent.GetComponent<CharacterController>();
        if (ctrl != null)
        {
            // Lifts the anchor by the controller height times this object's y scale; e.g. height 2
            // and scale 0.5 give 1.0. Without a controller, a fixed 0.2 is used.
            _fDetalHeight = ctrl.height * transform.localScale.y;
        }
        else
        {
            _fDetalHeight = 0.2f;
        }

        _tfSpine = transform;
        // Takes the first Transform named 'Spine' among the parent's active descendants; if there
        // is none, the anchor stays on this object.
        Transform[] tfs = transform.parent.GetComponentsInChildren<Transform>();
        for (int i = 0; i < tfs.Length; ++i)
        {
            Transform tf = tfs[i];
            if (tf.name == "Spine")
            {
                _tfSpine = tf;
                break;
            }
        }

		GameObject gobj = GameObject.FindGameObjectWithTag("MainCamera");
        if (gobj)
        {
            _cameraMain = gobj.camera;
            Rect screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
            Vector3 screenPos = _cameraMain.WorldToScreenPoint(transform.position);
            if (!screenRect.Contains(screenPos))
            {
                _bEnable = true;
            }
        }

        GameObject hudscreen = GameObject.Find("HUD_Screen");
        // An object named HUD_Screen with a HUDScreen component must exist here, or this line
        // throws.
        _hudScreen = hudscreen.GetComponent<HUDScreen>();
        _hudScreen.RegisterHPBar(this);

        // Initial visibility follows this object's renderer, or else the first renderer among its
        // children, and passes true so the mark and name follow it. With no renderer at all,
        // nothing is shown or hidden here.
        if (renderer != null)
        {
            ShowBar(renderer.isVisible, true);
        }
        else
        {
            Renderer myrenderer = GetComponentInChildren<Renderer>();
            if (myrenderer != null)
            {
                ShowBar(myrenderer.isVisible, true);
            }
        }
    }

    public void ResigtarSelf()
    {
        if (_hudScreen != null)
        {
            _hudScreen.RegisterHPBar(this);
        }
    }

    void OnDestroy()
    {
        if (m_pShield)
        {
            GameObject.Destroy(m_pShield);
        }

        if (_hpBarObject)
        {
            GameObject.Destroy(_hpBarObject);
        }

        this.DestoryMark();
        this.DestoryName();

        MRelease.ClearAllObjectPoint(this);
    }

    void OnDisable()
    {
        this.DestoryMark();
        this.DestoryName();

        GameObject.Destroy(this);
    }

    public void ShowBar(bool b, bool bSetArrowMark)
    {
        // Set even when there is no sprite, because Update's auto-hide timer depends on it.
        _bEnable = b;
        if (_hpBarTexture)
        {
            // SetPosition snaps the sprite and resets its smoothing count before showing it, so
            // the bar does not glide in from an old position.
            SetPosition();
            _hpBarTexture.ShowSprite(b, BarColor, bSetArrowMark);
            if (b)
            {
                _updatePos = UpdatePosition;
            }
            else if (bSetArrowMark)
            {
                _updatePos = off;
            }
        }

        if (b)
        {
            _fTimePassed = 0f;
        }
    }

    // this is delegate execute
    void Update()
    {
        _updatePos();

        if (!_bEnable)
        {
            return;
        }

        // Example: after HideAfterSeconds(3), three seconds of frames while enabled call
        // ShowBar(false,false); any ShowBar(true, …) restarts the count.
        if (_fHideAfterSeconds > 0f)
        {
            _fTimePassed += Time.deltaTime;
            if (_fTimePassed >= _fHideAfterSeconds)
            {
                ShowBar(false, false);
            }
        }
    }

    void off()
    {

    }

    public void SetPosition()
    {
        if (_cameraMain == null)
        {
            return;
        }

        // WorldToScreenPoint gives pixels plus depth; the Vector2 conversion drops depth, and the
        // sprite converts the pixels into HUD coordinates.
        Vector2 posBar = _cameraMain.WorldToScreenPoint(TransPos);

        if (_hpBarTexture)
        {
            _hpBarTexture.SetPosition(posBar);
        }
    }

    /// <summary>
    /// Unlike SetPosition, this goes through the sprite's smoothing average.
    /// </summary>
    public void UpdatePosition()
    {
        if (_cameraMain == null)
        {
            return;
        }

        Vector2 posBar = _cameraMain.WorldToScreenPoint(TransPos);

        if (_hpBarTexture)
        {
            _hpBarTexture.UpdatePosition(posBar);
        }
    }

    public void UpdatePosition(Vector2 vPos)
    {
        if (_hpBarTexture)
        {
            _hpBarTexture.UpdatePosition(vPos);
        }
    }

    public void UpdateValue(int iValue, int iMax)
    {
        if (_hpBarTexture)
        {
            _hpBarTexture.UpdateValue(iValue, iMax);
        }
    }

    public void HideAfterSeconds(float fSeconds)
    {
        _fHideAfterSeconds = fSeconds;
        _fTimePassed = 0f;
    }

    void OnBecameVisible()
    {
        ShowBar(true, true);
    }

    void OnBecameInvisible()
    {
        // Hides only when a main camera was found in Start.
        if (_cameraMain)
        {
            ShowBar(false, true);
        }
    }

    #region shield

    public GameObject m_pShield = null;

    public void AddShield(string prefabPath)
    {
        m_pShield = GameObject.Instantiate(Resources.Load(prefabPath)) as GameObject;
        // Parented to the HUD screen rather than to the bar object; the sprite moves it with the
        // bar on each position update.
        m_pShield.transform.parent = _hudScreen.transform;
        m_pShield.transform.localPosition = Vector3.zero;

        _ResizeShield();

        // Expects the prefab's WidgetsCollector to hold, as its first entry, a GameObject carrying
        // the UIFilledSprite used as the shield fill.
        _hpBarTexture.SetShield(m_pShield, (m_pShield.GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UIFilledSprite>());
    }

    public void RemoveShield()
    {
        GameObject.Destroy(m_pShield);
        m_pShield = null;
        _hpBarTexture.SetShield(null, null);
    }

    private void _ResizeShield()
    {
        // Copies the bar object's scale so the shield matches the bar's size; ResizeShield
        // re-applies it and does nothing when no shield exists.
        m_pShield.transform.localScale = _hpBarObject.transform.localScale;
    }

    public void ResizeShield()
    {
        if (m_pShield == null)
        {
            return;
        }

        _ResizeShield();
    }

    public void UpdateShieldValue(int iValue, int iMax)
    {
        if (_hpBarTexture)
        {
            _hpBarTexture.UpdatemShieldValue(iValue, iMax);
        }
    }
    #endregion

    #region damageInfo

    public void AddDamageInfo(string str)
    {
        GameObject pDamageInfo = GameObject.Instantiate(Resources.Load("UILocal/HUD/HUD_DamageInfo")) as GameObject;
        // Setting parent keeps the world transform and therefore changes localScale, so the
        // prefab's scale is saved here and restored after reparenting.
        Vector3 s = pDamageInfo.transform.localScale;
        pDamageInfo.transform.parent = _hudScreen.transform;
        pDamageInfo.transform.localPosition = Vector3.zero;
        pDamageInfo.transform.localScale = s;
        pDamageInfo.GetComponent<UILabel>().text = str;

        // The WorldToScreenPoint component starts from the current anchor with an up direction and
        // speed 100; the label is destroyed 2 seconds after creation.
        WorldToScreenPoint w2sPoint = pDamageInfo.AddComponent<WorldToScreenPoint>();
        w2sPoint.worldPoint = TransPos;
        w2sPoint.forward = Vector2.up;
        w2sPoint.speed = 100;

        GameObject.Destroy(pDamageInfo, 2);
    }

    #endregion
}
