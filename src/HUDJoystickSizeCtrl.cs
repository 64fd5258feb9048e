/*
 * Scales the HUD joystick pad to the screen when the aspect ratio is not exactly 4:3, and drives
 * the awake button's image, energy fill and effect object. Start chooses a scale and applies it to
 * this transform and to the joystick's drag limit. The scale comes from fixed values for 640-high
 * screens, from Screen.dpi divided by 132 capped at 1.5, or 1.0 for three listed device models.
 * Start also caches the change button, the rapid-fire component and the JoystickNGUI child. The
 * awake-button parts are looked up lazily from a WidgetsCollector on musoAwakeGo at indexes 0, 1
 * and 2.
 */
using UnityEngine;

public class HUDJoystickSizeCtrl : MonoBehaviour
{
    public enum MusoImage
    {
        Enable,
        Using,
        Disable
    }

    public GameObject   musoAwakeGo;
    UISprite            _musoAwakeEnergy;
    UISprite            _musoAwakeImage;
    GameObject          _musoAwakeSFX;
    /// <summary>
    /// The order follows the MusoImage values: Enable uses index 0, Using 1 and Disable 2, so a new
    /// enum member needs a matching entry here.
    /// </summary>
    string[]            spriteNames = { "HUD_p56", "HUD_p57", "HUD_p53_a" };

    private UISprite MusoAwakeEnergy
    {
        get
        {
            // Looked up on first use and cached. collects[0] must be a GameObject, because the
            // `as` cast yields null for anything else and GetComponent is then called on null.
            if (_musoAwakeEnergy == null)
                _musoAwakeEnergy = (musoAwakeGo.GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UISprite>();
            return _musoAwakeEnergy;
        }
    }

    private UISprite MusoAwakeImage
    {
        get
        {
            if (_musoAwakeImage == null)
                _musoAwakeImage = (musoAwakeGo.GetComponent<WidgetsCollector>().collects[1] as GameObject).GetComponent<UISprite>();
            return _musoAwakeImage;
        }
    }

    private GameObject MusoAwakeSFX
    {
        get
        {
            if (_musoAwakeSFX == null)
                _musoAwakeSFX = musoAwakeGo.GetComponent<WidgetsCollector>().collects[2] as GameObject;
            return _musoAwakeSFX;
        }
    }

    public GameObject ChangeBtn;

    public JoystickUI joystick_button;
 
    private UIImageButton _pChnageBtn;
    private HUDPadRapidFire _pRapidFire;

    private GameObject m_pJoyStick;

    void OnDestroy()
    {
        _pChnageBtn = null;
        _pRapidFire = null;

        ChangeBtn = null;

        MRelease.ClearAllObjectPoint(this);
    }

	// Use this for initialization
	void Start () 
    {
        float fDstAR = 4f / 3f;
        float fSrcAR = (float)Screen.width / (float)Screen.height;

        // Only a ratio exactly equal to 4f/3f skips scaling. Any other ratio, such as 1136/640 =
        // 1.775, goes through it.
        if (fSrcAR != fDstAR)
        {
            float fScale = UIAutoResize.UIScale;
            // When Screen.dpi is 0 (unknown), fScale keeps UIAutoResize.UIScale unless the
            // device-model override below applies.
            if (0.0f < Screen.dpi)
            {
                if (Screen.height == 640)
                {
                    if (Screen.width == 960)
                        fScale = 1.2f;
                    else if (Screen.width == 1136)
                        fScale = 1.5f;

                    if (ChangeBtn)
                    {
                        ChangeBtn.transform.localScale *= 0.8f;
                    }
                }
                else
                {
                    // At 264 dpi this gives 2.0, which is capped to 1.5. At 160 dpi it gives about
                    // 1.21.
                    fScale = Screen.dpi / 132f;
                    if (1.5f < fScale)
                        fScale = 1.5f;
                }
            }

            // These three models get 1.0 whatever the dpi branch chose.
            switch (SystemInfo.deviceModel)
            {
                case "Sony SGP312":
                case "samsung SM-P900":
                case "LENOVO IdeaTab S6000-F":
                    fScale = 1.0f;
                    break;
            }
            // Multiplies the prefab's existing scale rather than replacing it.
            transform.localScale *= fScale;

            // The drag limit is 0.3 at scale 1 and 0.45 at scale 1.5.
            joystick_button.mLengthLimit = 0.3f * fScale;

            // Aligns HUD_MissionInfo's world y with MessageBottomPoint, keeping its x and z. This
            // happens only when both objects are found.
            GameObject goMsgBottom = GameObject.Find("MessageBottomPoint");
            if (null != goMsgBottom)
            {
                GameObject goMissX = GameObject.Find("HUD_MissionInfo");
                if (null != goMissX )
                {
                    Vector3 _tmpPos = goMissX.transform.position;
                    _tmpPos.y = goMsgBottom.transform.position.y;
                    goMissX.transform.position = _tmpPos;
                }
            }

        }
        
        // These lookups run only when ChangeBtn is set; otherwise EnableChangeBtn does nothing.
        // The button is the first UIImageButton under this transform, not necessarily ChangeBtn
        // itself.
        if (ChangeBtn)
        {
            _pChnageBtn = transform.GetComponentInChildren<UIImageButton>();
            _pRapidFire = GetComponentInChildren<HUDPadRapidFire>() as HUDPadRapidFire;
        }

        // Requires a direct child named JoystickNGUI. FindChild returns null without one, and
        // reading .gameObject from it then fails.
        Transform _pJoystickNGUI = transform.FindChild("JoystickNGUI");
        m_pJoyStick = _pJoystickNGUI.gameObject;

    }

    // 是否可以使用角色切換功能
    public void EnableChangeBtn(bool enable)
    {
        if (_pChnageBtn != null)
            _pChnageBtn.isEnabled = enable;
    }

    public void ShowJoyStick(bool bShow)
    {
        if ( null != m_pJoyStick )
            m_pJoyStick.SetActive(bShow);
    }

    public void SetMusoAwakeImage(MusoImage type)
    {
        MusoAwakeImage.spriteName = spriteNames[(int)type];
        // Resizes the sprite to the new image's native size after each swap.
        MusoAwakeImage.MakePixelPerfect();
    }

    public void EnableMusoAwakeBtn(bool enable)
    {
        // With the collider off, touches no longer reach the button. Enabling shows the Enable
        // image, not Using.
        musoAwakeGo.collider.enabled = enable;
        SetMusoAwakeImage(enable ? MusoImage.Enable : MusoImage.Disable);
        MusoAwakeSFX.SetActive(enable);
    }

    public void SetMusoAwakeEnergy(float fillAmount)
    {
        // The value is passed straight to the sprite with no clamping.
        MusoAwakeEnergy.fillAmount = fillAmount;
    }
}
