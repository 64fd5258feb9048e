/*
 * Runs the awakening gauge and its timed power-up. value fills from combos and other calls, and
 * the awaken button is enabled only when value equals maxValue. MusoAwake empties the gauge and
 * plays a camera panorama; when that ends, _MusoAwake passes SetAttr to mainCtrl.ProcessPlayer and
 * enables this component. The enabled flag is the awake state: Update runs only while it is on,
 * and after duration seconds it calls MusoSleep, which undoes SetAttr and disables the component.
 * Init has to run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusoAwakeCtrl : MonoBehaviour
{
    public const int pvpStartValue = 0;
    private const int pvpAddValue = 50;
    
    public const int SFXsCount = 3;
    
    private const float panoramaTime = 1.5f;
    
    /// <summary>
    /// Length of an awakening in seconds, also passed to the ghost effect as FP4.
    /// </summary>
    private const float duration = 10f;
    private const float speedBuff = 1.5f;
    private const float damageRate = 0.5f;
    
    public const int maxValue = 100;
    private const int changPCValue = 0;
    //2014-02-28修改使用角色必杀后，本角色自身也会增加值
    //将使用本角色必杀技增加值设为0
    private const int useMusoValue = 0;
    /// <summary>
    /// Combo gain is combo*0.25, truncated and clamped to 5..45. For example, combo 100 gives 25,
    /// combo 10 gives 5 and combo 200 gives 45.
    /// </summary>
    private const int minComboValue = 5;
    private const int maxComboValue = 45;
    private const int maxComboCount = 180;
    private const float comboRate = 0.25f;
    
    public GameObject[] SFXsPosition = new GameObject[SFXsCount];
    
    private Dictionary<GameObject, GhostTrail> ghostTrails = new Dictionary<GameObject, GhostTrail>();
    
    /// <summary>
    /// The gauge starts full.
    /// </summary>
    private int value = maxValue;
    
    private ABFMainController mainCtrl;
    private HUDJoystickSizeCtrl joystickCtrl;

    private float time;

    private BscFrameData frame_data;

    public void Init(ABFMainController mainCtrl, HUDJoystickSizeCtrl joystickCtrl)
    {
        this.mainCtrl = mainCtrl;
        this.joystickCtrl = joystickCtrl;

        // Built once here and sent to the ghost trail each time ShowGhostEffect runs.
        frame_data = new BscFrameData();
        frame_data.IP1 = 1;
        frame_data.IP2 = 10;
        frame_data.SP1 = "Hips";
        frame_data.SP2 = "88;248;255";
        frame_data.FP1 = 0.1f;
        frame_data.FP2 = 0.3f;
        frame_data.FP3 = 0.2f;
        frame_data.FP4 = duration;
        frame_data.FP5 = 1.0f;
        
        // Hiding the button makes IsBtnActive false, so in tutorial mode every gauge method
        // returns early.
        if (mainCtrl.IsTutorialMode)
        {
            joystickCtrl.musoAwakeGo.SetActive(false);
        }
    }

    private void HideGhostEffect(GameObject go)
    {
        // Objects never passed to AddGhostTrail have no effect to hide or show.
        if (!ghostTrails.ContainsKey(go))
        {
            return;
        }

        ghostTrails[go].Stop();
    }
    
    private void ShowGhostEffect(GameObject go)
    {
        if (!ghostTrails.ContainsKey(go))
        {
            return;
        }
        
        ghostTrails[go].SendMessage("OnEventGhostEffect", frame_data, SendMessageOptions.DontRequireReceiver);
    }
    
    public void AddGhostTrail(GameObject go)
    {
        // Each GameObject may be added only once, because Dictionary.Add throws on a duplicate
        // key. Only the first child named Hips is traced; if there is none, the list stays empty.
        GhostTrail ghostTrail = go.AddComponent<GhostTrail>();
        
        List<Transform> transforms = new List<Transform>();
        foreach (Transform child in go.GetComponentsInChildren<Transform>())
		{
            if (child.name == "Hips")
			{
                transforms.Add(child);
                break;
            }                
		}
        ghostTrail.GhostParts = transforms;
        
        // This is some magic number.
        ghostTrail.MaxGameObjPreCached = 5;
        
        ghostTrail.Init();
        
        ghostTrails.Add(go, ghostTrail);
    }
    
    void Update()
    {
        time += Time.deltaTime;
        if (time >= duration)
        {
            MusoSleep();
        }
        else
        {
            // Shows the remaining fraction; for example, 4 seconds in gives (10-4)/10 = 0.6.
            joystickCtrl.SetMusoAwakeEnergy((duration - time) / duration);
        }
    }
    
    private void Reset()
    {
        time = 0;

        // In tutorial mode the timer resets but the gauge keeps its value.
        if (mainCtrl.IsTutorialMode)
        {
            return;
        }

        value = 0;
    }
    
    private void SetAttr(GameObject go)
    {
        CharacterAttribute attr = go.GetComponent<CharacterAttribute>();
        attr.musoAwakeDamageRate = damageRate;
        
        CharAnimation anim = go.GetComponent<CharAnimation>();
        anim._fmusoAwakeSpeedBuff = speedBuff;

        anim._bCanStartShowTime = false;

        anim._bMusoAwake = true;
    }

    private void ResetAttr(GameObject go)
    {
        CharacterAttribute attr = go.GetComponent<CharacterAttribute>();
        attr.musoAwakeDamageRate = 1.0f;
        
        CharAnimation anim = go.GetComponent<CharAnimation>();
        anim._fmusoAwakeSpeedBuff = 1.0f;

        anim._bCanStartShowTime = true;

        anim._bMusoAwake = false;
    }
    
    private void EndCameraMovement()
    {
        CharAnimation anim = mainCtrl.MainPC.GetComponent<CharAnimation>();
        anim._bMusoAwakeCameraMovement = false;

        PauseController.Instance.SlowAnimation(false, 1.0f);
        PauseController.Instance.VisibleCullingMask("SceneTerrain");
        if (BeCoverManager.Instance)
        {
            BeCoverManager.Instance.turnOn();
        }
        PauseController.Instance.CameraZoom(0.8f, 3.0f);
        mainCtrl.EnabledGamePad(true);
        
        _MusoAwake();
    }
    
    private void StartCameraMovement()
    {
        mainCtrl.EnabledGamePad(false);
        CharAnimation anim = mainCtrl.MainPC.GetComponent<CharAnimation>();
        anim._bMusoAwakeCameraMovement = true;

        //新增需求：角色明王开放技能期间，不能在做其它状态动作，如jump，dodge等
		anim.ForcePlayWait();

        // EndCameraMovement undoes these changes when the panorama finishes and only then starts
        // the awakening, so the timer Reset set to 0 begins counting after the panorama.
        PauseController.Instance.SlowAnimation(true, 0.1f);
        PauseController.Instance.DisableCullingMask("SceneTerrain");
        if (BeCoverManager.Instance)
        {
            BeCoverManager.Instance.turnOff();
        }
        PauseController.Instance.CameraZoom(0.5f, 3.0f);
        Camera.main.GetComponent<SmoothFollow>()
            .StartPanorama(3, 6, new Vector3(0, 0.2f, 0), panoramaTime, EndCameraMovement);
    }
    
    private void _MusoAwake()
    {
        ShowGhostEffect(mainCtrl.MainPC);
        mainCtrl.ProcessPlayer(SetAttr);

        enabled = true;
        
        mainCtrl.UpdateGameButtonState();
    }
    
    public void MusoAwake()
    {
        // An awakening starts only when none is running, the button object is active and the gauge
        // is exactly full.
        if (enabled)
        {
            return;
        }
        
        if (!IsBtnActive)
        {
            return;
        }

        if (value != maxValue)
        {
            return;
        }
        
        Reset();
        
        StartCameraMovement();
        mainCtrl.MainPC.GetComponent<CharAnimation>().ShowMusoAwakeSfx();
        
        joystickCtrl.EnableMusoAwakeBtn(false);
        joystickCtrl.SetMusoAwakeImage(HUDJoystickSizeCtrl.MusoImage.Using);
    }
    
    public void MusoSleep()
    {
        // Safe to call at any time, for example on PC death. _Refresh then shows the gauge, which
        // is 0 after an awakening outside tutorial mode.
        HideGhostEffect(mainCtrl.MainPC);
        mainCtrl.ProcessPlayer(ResetAttr);

        enabled = false;
        
        mainCtrl.UpdateGameButtonState();
        
        _Refresh();
    }
    
    private void AddValue(int value)
    {
        if (enabled)
        {
            return;
        }
        
        if (!IsBtnActive)
        {
            return;
        }

        // The result stays within 0..maxValue; for example, 80 plus 45 gives 100.
        this.value = Mathf.Clamp(this.value += value, 0, maxValue);
        _Refresh();
    }
    
    public void ChangePC()
    {
        // Adds 0, so when not awakened this only refreshes the gauge. During an awakening AddValue
        // returns early and the ghost effect moves to the new main PC.
        AddValue(changPCValue);
        if (!enabled)
        {
            return;    
        }
        
        ShowGhostEffect(mainCtrl.MainPC);
    }
    
    public void UseMuso()
    {
        AddValue(useMusoValue);
    }
    
    private GameObject[] GetSFXs()
    {
        GameObject[] sfxs = new GameObject[SFXsCount]; 
        string[] names = new string[] {
            "sfx_energy_ball01",
            "sfx_energy_ball02",
            "sfx_energy_ball03"
        };
        
        for (int i = 0; i < SFXsCount; i++)
        {            
            // Creates three new effect instances from assets that the asset model must already
            // hold.
            sfxs[i] = Instantiate(mainCtrl.AssetModelObj.GetAsset(names[i])) as GameObject;
        }
        return sfxs;
    }

    public void Combo(int combo)
    {
        if (enabled)
        {
            return;
        }
        
        if (!IsBtnActive)
        {
            return;
        }

        // PVP mode always adds 50. The gain is fixed now, but AddValue runs only when the effect
        // calls back, and its guards are checked at that moment, so the gain is dropped if an
        // awakening has started in between.
        int value = mainCtrl.IsPVPMode ? pvpAddValue : Mathf.Clamp((int)(combo * comboRate), minComboValue, maxComboValue);

        MusoAwakeSFXCtrl sfx = gameObject.AddComponent<MusoAwakeSFXCtrl>();
        
        sfx.Init(
            mainCtrl,
            GetSFXs(),
            SFXsPosition,
            delegate
            {
                AddValue(value);
            },
            mainCtrl.UIHUDCamera,
            combo > 1
            );
    }
    
    private void _Refresh()
    {
        // Dividing by 100 matches maxValue, so a full gauge shows 1.
        joystickCtrl.SetMusoAwakeEnergy(value/100f);
        joystickCtrl.EnableMusoAwakeBtn(value == maxValue);
    }
    
    public void Refresh()
    {
        if (enabled)
        {
            return;
        }
        
        if (!IsBtnActive)
        {
            return;
        }

        _Refresh();
    }
    
    public void SetValue(int value)
    {
        if (enabled)
        {
            return;
        }
        
        if (!IsBtnActive)
        {
            return;
        }

        // Like AddValue, this is ignored during an awakening or while the button object is
        // inactive.
        this.value = Mathf.Clamp(value, 0, maxValue);
        _Refresh();
    }
    
    public int GetValue()
    {
        return value;
    }
    
    public bool IsBtnActive
    {
        get
        {
            // Reads only the button object's own active flag, not whether its parents are active.
            return joystickCtrl.musoAwakeGo.activeSelf;
        }
    }
}
