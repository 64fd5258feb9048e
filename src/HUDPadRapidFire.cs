/*
 * Turns NGUI press and click events on a HUD button into gamepad actions, with optional repeat
 * while held and a cooldown countdown label. Send either calls the HUDGamepadButton handler on
 * target chosen by buttonName or, when functionName is set, sends that message to target. Either
 * way the argument is a ParamPapidFire carrying this component. With rapidFire on, OnPress arms a
 * timer that Update fires every rapidFireGap seconds until release, and OnClick then skips its own
 * send. StartCDtimer shows a whole-second countdown and runs its callback once the time is used
 * up.
 */
using UnityEngine;
using System;

public class HUDPadRapidFire : MonoBehaviour 
{
	public GameObject target;
    public PadButtons buttonName;
    Action<ParamPapidFire> fnButtonClick;
	public bool rapidFire;
	public string functionName = string.Empty;
	public float rapidFireGap = 0.1f;
	
	bool longPressTrigger;
	/// <summary>
	/// Time.time at which the next repeat fires while the button is held.
	/// </summary>
	float longPressTime;
	/// <summary>
	/// Set once Update has fired during the current hold, so the release click does not fire again.
	/// </summary>
	bool firedWhileHeld;
    HUDGamepadButton hudGamepadButton;
    UIImageButton pParentImgButton;
    UILabel		pCDLabel;
    Transform pSkillSFX;
    float       CDTime;
    float       fColorTimer = 0.3f;
    Action      callback;

    void Start()
    {
        Transform _trans = transform.FindChild("CDLabel");
        if (null != _trans)
        {
            pCDLabel = _trans.GetComponent<UILabel>();
            pCDLabel.color = Color.red;
            pCDLabel.transform.localScale = new Vector3(40, 40, 1);
        }

        pSkillSFX = transform.FindChild("Btn3_MainSkill_sfx");
        pParentImgButton = GetComponent<UIImageButton>();
    }

    void OnDestroy()
    {
        target = null;
        fnButtonClick = null;
        hudGamepadButton = null;

        pCDLabel = null;

        MRelease.ClearAllObjectPoint(this);
    }

    void Update()
    {
        // OnPress sets longPressTime to the press time, so the first repeat fires in the first
        // Update after the press and then every rapidFireGap.
        if (rapidFire == true && longPressTrigger == true && longPressTime <= Time.time)
        {
            longPressTime = Time.time + rapidFireGap;
            firedWhileHeld = true;
            Send();
        }

        if (pCDLabel != null)
        {
            if (CDTime > 0)
            {
                CDTime -= Time.deltaTime;
                if (CDTime <= 0)
                {
                    pCDLabel.enabled = false;
                }
                // 2.4 s left shows "3" and 0.2 s shows "1".
                pCDLabel.text = ((int)(CDTime + 1)).ToString();
            }
            else
            {
                // This block needs a CDLabel child, so without one the callback never runs. When
                // it runs, it is cleared so it fires once.
                if (callback != null)
                {
                    callback();
                    callback = null;
                }

                pCDLabel.enabled = false;
            }
        }

        if (pSkillSFX != null && pParentImgButton != null)
            pSkillSFX.gameObject.SetActive(pParentImgButton.isEnabled);
    }

    void OnPress(bool isPressed)
    {
        if (enabled)
        {
            // A press on a non-rapid button, or any release, disarms the repeat.
            if (rapidFire && isPressed)
            {
                longPressTime = Time.time;
                longPressTrigger = true;
                firedWhileHeld = false;
            }
            else
            {
                longPressTrigger = false;
            }
        }
    }

    void OnClick()
    {
        // A held rapid-fire button has already fired from Update; a tap released before any
        // Update ran fires here once.
        if (enabled && !(rapidFire && firedWhileHeld))
        {
            Send();
        }
    }

    void _GetHUDGamePad()
    {
        // target must carry a HUDGamepadButton. A buttonName outside the six cases leaves
        // fnButtonClick null, and Send then does nothing.
        hudGamepadButton = target.GetComponent<HUDGamepadButton>();

        switch (buttonName)
        {
            case PadButtons.PAD_BUTTON_1:
                fnButtonClick = hudGamepadButton.OnButton1Click;
                break;
            case PadButtons.PAD_BUTTON_2:
                fnButtonClick = hudGamepadButton.OnButton2Click;
                break;
            case PadButtons.PAD_BUTTON_3:
                fnButtonClick = hudGamepadButton.OnButton3Click;
                break;
            case PadButtons.PAD_BUTTON_4:
                fnButtonClick = hudGamepadButton.OnButton4Click;
                break;
            case PadButtons.PAD_BUTTON_5:
                fnButtonClick = hudGamepadButton.OnButton5Click;
                break;
            case PadButtons.PAD_BUTTON_6:
                fnButtonClick = hudGamepadButton.OnButton6Click;
                break;
        }
    }

    void Send()
    {
        // Without a target, this button's own object is used.
        if (target == null)
            target = gameObject;

        if (string.IsNullOrEmpty(functionName))
        {
            // The handler is resolved once and cached, so changing target or buttonName later does
            // not re-resolve it.
            if (hudGamepadButton == null)
            {
                _GetHUDGamePad();
            }

            if (fnButtonClick != null)
            {
                ParamPapidFire _p = new ParamPapidFire(this);

                // Delegate equality compares both instance and method, so this matches only the
                // button 4 handler of this same component. It only writes logs.
                if (hudGamepadButton != null && fnButtonClick == hudGamepadButton.OnButton4Click)
                {
                    Debug.Log("MusoAwake case B");
                    Debug.Log("Name: " + gameObject.name);
                }

                fnButtonClick(_p);
            }
        }
        else
        {
            ParamPapidFire _p = new ParamPapidFire(this);
            // DontRequireReceiver means no error is raised when target has no method of that name.
            target.SendMessage(functionName, _p, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void StartCDtimer(float fCDTime,Action callback)
    {
        CDTime = fCDTime;
        // Requires a CDLabel child, since pCDLabel is only set when Start finds one.
        pCDLabel.enabled = true;
        this.callback = callback;
    }

    void OnEnable()
    {
        // Re-enabling clears any hold that was active when the object was disabled, so the repeat
        // does not resume on its own.
        longPressTrigger = false;
    }
}

/// <summary>
/// Carries the sending HUDPadRapidFire to the handler that Send calls.
/// </summary>
public class ParamPapidFire
{
    public HUDPadRapidFire _Sender;

    public ParamPapidFire(HUDPadRapidFire sender)
    {
        _Sender = sender;
    }
}
