/*
 * Passes HUD touch-button presses and hardware input on to an IHUDControllerActor. Start rescales
 * the HUD when the screen's width-to-height ratio differs from the reference value. It then finds
 * the main controller by tag, finds the dodge, skill and group-skill buttons by name, and disables
 * the skill button. Update polls input buttons while play is running and not paused, and the
 * OnButtonNClick methods forward rapid-fire button presses. Both routes call the same
 * OnHCButton1–6 methods on the actor, and setting block stops both. The Enable methods and
 * StartDodgeCDTimer let other code toggle buttons and start the dodge cooldown.
 */
using UnityEngine;

public class HUDGamepadButton : MonoBehaviour
{
    public IHUDControllerActor _HUDControllerActor = null;
    private ABFMainController _pMainController = null;

    private UIImageButton _pDodgeBtn = null;
    private UIImageButton _pSkillBtn = null;
    private UIImageButton _pMusoBtn = null;

    private HUDPadRapidFire _pDodgeRapidFire = null;

    /// <summary>
    /// Gates the two member-change inputs in Update; it starts false and only EnableChange sets it.
    /// </summary>
    private bool _bChangeEnabled = false;

    /// <summary>
    /// While this is true, neither polled input nor button clicks reach the actor.
    /// </summary>
    public bool block = false;

    void OnDestroy()
    {
        _pDodgeBtn = null;
        _pSkillBtn = null;
        _pMusoBtn = null;

        MRelease.ClearAllObjectPoint(this);
    }

    void Start()
    {
        float width = 1.3333334f;
        float scale = (float)Screen.width / (float)Screen.height;
        // This is an exact float comparison; e.g. 1136x640 gives 1.775, so the HUD is rescaled.
        if (scale != width)
        {

            float deviceScale = UIAutoResize.UIScale;
            Debug.LogWarning("HUD SCAL (DPI): " + Screen.dpi + "; HUD SCAL 1 (Scal): " + deviceScale);

            // With a known DPI, the two 640-high resolutions use fixed factors: 960 wide gives
            // 1.2, 1136 wide gives 1.5, and any other width keeps UIScale. Other heights use
            // dpi/132 capped at 1.5; e.g. 264 dpi gives 2.0, which is clamped to 1.5, and 160 dpi
            // gives about 1.21.
            if (Screen.dpi > 0f)
            {

                if (Screen.height == 640)
                {
                    if (Screen.width == 960)
                    {
                        deviceScale = 1.2f;
                    }
                    else if (Screen.width == 1136)
                    {
                        deviceScale = 1.5f;
                    }
                }
                else
                {
                    deviceScale = Screen.dpi / 132f;
                    if (deviceScale > 1.5f) deviceScale = 1.5f;
                }
            }

            // The three listed device models always end up with factor 1, overriding the DPI
            // result.
            switch (SystemInfo.deviceModel)
            {
                case "Sony SGP312":
                case "samsung SM-P900":
                case "LENOVO IdeaTab S6000-F":
                    deviceScale = 1.0f;
                    break;
            }

            Debug.LogWarning("HUD SCAL 2 (Scal): " + deviceScale);
            // Multiplies the existing scale, so the prefab's own scale stays the base.
            transform.localScale *= deviceScale;
        }

        // get main controller
        GameObject mainCtrlObj = GameObject.FindGameObjectWithTag("main_control");
        if (mainCtrlObj)
        {
            _pMainController = mainCtrlObj.GetComponent<ABFMainController>();
        }

        CGameObjectUtil.FindComponentWithName<System.Type, UIImageButton>(transform, "Btn2_Dodge", typeof(UIImageButton), ref _pDodgeBtn, false);
        CGameObjectUtil.FindComponentWithName<System.Type, UIImageButton>(transform, "Btn3_MainSkill", typeof(UIImageButton), ref _pSkillBtn, false);
        CGameObjectUtil.FindComponentWithName<System.Type, UIImageButton>(transform, "Btn4_GroupSkill", typeof(UIImageButton), ref _pMusoBtn, false);

        // The skill button starts disabled and EnableSkillBtn turns it on; Update's MainSkill
        // check reads the same flag.
        _pSkillBtn.isEnabled = false;

        if (null != _pDodgeBtn)
        {
            // The cooldown timer lives on the dodge button, so without that button
            // StartDodgeCDTimer does nothing.
            _pDodgeRapidFire = _pDodgeBtn.GetComponent<HUDPadRapidFire>();
        }
    }

    void Update()
    {
        if (block) return;

        // Hardware input is read only when a main controller was found in Start, the state is
        // GS_PLAY and the pause controller reports no pause.
        if (_pMainController != null
            && _pMainController.GameState == GAME_STATE.GS_PLAY
            && !PauseController.Instance.IsPauseGame)
        {
            // check input
            if (Input.GetButtonDown(GameInput.Attack) && null != _HUDControllerActor)
            {
                _HUDControllerActor.OnHCButton1();
            }

            if (Input.GetButtonDown(GameInput.Dodge) && null != _HUDControllerActor)
            {
                _HUDControllerActor.OnHCButton2();
            }

            // Only the skill input follows its button's enabled state; the dodge and group-skill
            // inputs do not consult their buttons.
            if (_pSkillBtn.isEnabled && Input.GetButtonDown(GameInput.MainSkill) && null != _HUDControllerActor)
            {
                _HUDControllerActor.OnHCButton3();
            }

            if (Input.GetButtonDown(GameInput.GroupSkill) && null != _HUDControllerActor)
            {
                Debug.Log("MusoAwake case A");
                _HUDControllerActor.OnHCButton4();
            }

            if (_bChangeEnabled && Input.GetButtonDown(GameInput.ChangeMember1) && null != _HUDControllerActor)
            {
                _HUDControllerActor.OnHCButton5();
            }

            if (_bChangeEnabled && Input.GetButtonDown(GameInput.ChangeMember2) && null != _HUDControllerActor)
            {
                _HUDControllerActor.OnHCButton6();
            }
        }
    }

    // rapid fire trigger -- raycast
    internal void OnButton1Click(ParamPapidFire param)
    {
        if (block) return;
        if (null != _HUDControllerActor)
        {
            _HUDControllerActor.OnHCButton1();
        }
    }

    internal void OnButton2Click(ParamPapidFire param)
    {
        if (block) return;
        if (null != _HUDControllerActor)
        {
            _HUDControllerActor.OnHCButton2();
        }
    }

    internal void OnButton3Click(ParamPapidFire param)
    {
        if (block) return;
        if (null != _HUDControllerActor)
        {
            _HUDControllerActor.OnHCButton3();
        }
    }

    internal void OnButton4Click(ParamPapidFire param)
    {
        if (block) return;
        if (null != _HUDControllerActor)
        {
            _HUDControllerActor.OnHCButton4();
        }
    }

    internal void OnButton5Click(ParamPapidFire param)
    {
        if (block) return;
        if (null != _HUDControllerActor)
        {
            _HUDControllerActor.OnHCButton5();
        }
    }

    internal void OnButton6Click(ParamPapidFire param)
    {
        if (block) return;
        if (null != _HUDControllerActor)
        {
            _HUDControllerActor.OnHCButton6();
        }
    }

    public void StartDodgeCDTimer(float fTime)
    {
        if (null != _pDodgeRapidFire)
        {
            _pDodgeRapidFire.StartCDtimer(fTime, null);
        }
    }

    public void EnableDodgeBtn(bool enable)
    {
        if (null != _pDodgeBtn)
        {
            _pDodgeBtn.isEnabled = enable;
        }
    }

    public void EnableSkillBtn(bool enable)
    {
        if (null != _pSkillBtn)
        {
            _pSkillBtn.isEnabled = enable;
        }
    }

    public void EnableMusoBtn(bool enable)
    {
        if (null != _pMusoBtn)
        {
            _pMusoBtn.isEnabled = enable;
        }
    }

    /// <summary>
    /// Only sets the flag that Update reads; no button is enabled or disabled here.
    /// </summary>
    public void EnableChange(bool enable)
    {
        _bChangeEnabled = enable;
    }
}
