/*
 * Plays the gacha draw animation as a UI object that destroys itself. A static Show or
 * ShowMultiGacha call instantiates the prefab, and Initialize stores the quality and finish
 * callback, hides the main screen's bottom buttons and background, and starts loading the effect,
 * camera, clip and texture assets. When loading completes, OnLoadAssetFinish instantiates the
 * start effect and SetupUIWidget wires the selectable points. A tap on a point plays the map and
 * camera animations, spawns the quality effect and schedules AnimationFinish for that effect's
 * clip length. AnimationFinish, reached by that timer or by a full-screen tap, restores the
 * background, runs the callback and destroys the object, whose OnDestroy releases the loaded
 * assets.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using AnimationOrTween;

public class GachaAnimation : MonoBehaviour {

    /// <summary>
    /// Signature of the callback run when the animation ends, just before this object is destroyed.
    /// </summary>
    public delegate void CallBack ();

    private WidgetsCollector planeWC;
    private WidgetsCollector targetWC;
    private WidgetsCollector infoWC;
    private ABAssetModel assetModel;
    /// <summary>
    /// Index 0 to 3 into the per-quality effect, camera clip and sound timing arrays; the multi
    /// draw passes 3.
    /// </summary>
    private int _quality = 0;
    private bool isMulti;

    private GameObject startSFX;
    private GameObject camerPostionObj;
    private GameObject cameraObj;
    private GameObject center;
    private GameObject uiInfo;
    private GameObject ui_Girl;
    /// <summary>
    /// Load-state flags keyed by asset label; OnLoadAssetFinish sets only the quality effect entry.
    /// </summary>
    private Dictionary<string, bool> assetMap;
    private GameObject qualitySFXTemp;
    private GameObject cameraTemp;
    private AnimationClip cameraAnimation;
    private Texture gachaGirl;
    private BoxCollider screenBtn;
    /// <summary>
    /// Index of the target point used as the origin when CameraMove shifts the camera between
    /// points.
    /// </summary>
    private int _startIndex = 6;

    private CallBack OnAnimationFinish;

    /// <summary>
    /// Set by the first SetupUIWidget call so the widgets are wired only once.
    /// </summary>
    private bool setupOK = false;

    public static GachaAnimation Show (GameObject parent,
        Vector3 localPosition, int quality, CallBack animationFinish)
     {
        // The prefab is loaded from Resources and parented under the given object; Initialize
        // follows so loading starts with the right quality.
        GameObject obj = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/GachaAnimation") as GameObject);
        GachaAnimation ani = obj.GetComponent<GachaAnimation>();
        ani.transform.localPosition = localPosition;
        ani.Initialize(false, quality, animationFinish);
        
        return ani;
    }

    public static GachaAnimation ShowMultiGacha (GameObject parent,
        Vector3 localPosition, CallBack animationFinish)
    {
        GameObject obj = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/GachaAnimation") as GameObject);
        GachaAnimation ani = obj.GetComponent<GachaAnimation>();
        ani.transform.localPosition = localPosition;
        // The ten-draw variant passes quality 3, so it gets the last camera clip and the longest
        // sound delay, while its effect is the ten-draw one.
        ani.Initialize(true, 3, animationFinish);
        
        return ani;
    }
    
    public void Initialize (bool isMulti,int quality, CallBack animationFinish) {
        this._quality = quality;
        OnAnimationFinish = animationFinish;
        this.isMulti = isMulti;
        StartLoadSFX(_quality, isMulti);

        // The bottom buttons and background are hidden for the animation; AnimationFinish shows
        // the background again.
        Main.Instance.HideBottomButtons(true);
        Main.Instance.HideBackground(true);
    }
	
	// Use this for initialization
	void Start () {
	
	}

    void StartLoadSFX (int quality, bool isMulti) {
        // Both arrays are indexed by quality, so quality must be 0 to 3; green and blue share the
        // same camera clip.
        string[] qaualityEffect = {"care_lottery_white","care_lottery_green","care_lottery_blue","care_lottery_purple"};
        string[] qaualityEffectCamera = {"care_map_srart_camera01_w",
            "care_map_srart_camera01_g","care_map_srart_camera01_g","care_map_srart_camera01_p"};
        string qualitySFX = isMulti?"care_lottery_ten":qaualityEffect[quality];
        assetMap = new Dictionary<string, bool>();
        List<string> list = new List<string>();
        list.Add("UILocal/SFX/care_map_start");
        list.Add("UILocal/SFX/" + qualitySFX);
        list.Add("UILocal/SFX/_Animation/" + qaualityEffectCamera[quality]);
        list.Add("UILocal/SFX/care_map_Camera");
        list.Add("Texture/Figure/k02_p70");
        // All five paths go into one task, and OnLoadAssetFinish reads each asset back by the same
        // path, so the two methods must build matching names.
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = OnLoadAssetFinish;
        assetModel = new ABAssetModel();
        assetModel.InceptTask(list, listener);
    }

    void SetupUIWidget () {
        if (setupOK) return;
        setupOK = true;
        // The start effect prefab must contain children named center, UI_girle and UIInfo carrying
        // the components read below.
        center = startSFX.transform.FindChild("center").gameObject;
        ui_Girl = startSFX.transform.FindChild("UI_girle").gameObject;
        uiInfo = startSFX.transform.FindChild("UIInfo").gameObject;
        ui_Girl.GetComponent<UITexture>().mainTexture = gachaGirl;
        planeWC = ui_Girl.GetComponent<WidgetsCollector>();
        targetWC = center.GetComponent<WidgetsCollector>();
        infoWC = uiInfo.GetComponent<WidgetsCollector>();
        // Points get colliders and the info labels are filled; then the plane points are shown,
        // and the target points stay hidden until a point is picked.
        SetupUIPointButton();
        SetupInfoScreen();
        EnablePlaneButton(true);
        EnableTargetButton(false);
    }

    void SetupUIPointButton () {
        // Each plane point becomes a button whose click is sent to OnPointBtnClick on this object,
        // with the point as argument.
        foreach(GameObject obj  in planeWC.collects) {
            BoxCollider boxFollider = NGUITools.AddWidgetCollider(obj);
            boxFollider.size = new Vector3(0.2f, 100, 0.15f);
            MainUIGeneral.AddUIButtonMessage(obj, gameObject, "OnPointBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(obj, MainUIGeneral.SoundAgree);
        }
    }

    void SetupUIScreenButton () {
        // Full-screen catcher added only after a point is picked, letting a tap jump straight to
        // AnimationFinish through OnScreenClick.
        GameObject obj = NGUITools.AddChild(gameObject);
        BoxCollider boxFollider = NGUITools.AddWidgetCollider(obj);
        boxFollider.size = new Vector3(960, 1136, 1f);
        MainUIGeneral.AddUIButtonMessage(obj, gameObject, "OnScreenClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(obj, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(obj, "gachaAnimation", "screen");
    }

    void SetupInfoScreen() {
        // Expects at least two collected objects, each with a UILabel, filled from text IDs.
        UILabel label1 = (infoWC.collects[0] as GameObject).GetComponent<UILabel>();
        UILabel label2 = (infoWC.collects[1] as GameObject).GetComponent<UILabel>();
        label1.text = MainUIGeneral.FormatString (5000727);
        label2.text = MainUIGeneral.FormatString (5000728);
    }

    void UpdateAssetMap (string name, bool state) {
        assetMap[name] = state;
    }

    bool CheckAssetMap () {
        // Returns true when every tracked asset is flagged loaded, and also when the map is empty.
        foreach (bool state in assetMap.Values) {
            if (!state) return false;
        }
        return true;
    }

    void PlayMapAnimation () {
        string centerAniName = "care_map_start01";
        string uiWidgetAniName = "care_map_start02";
        // Starts the map animations and swaps the visible buttons: plane points hide, target
        // points show, and the info text is hidden.
        center.animation.Play(centerAniName);
        ui_Girl.animation.Play(uiWidgetAniName);
        EnablePlaneButton(false);
        EnableTargetButton(true);
        NGUITools.SetActive(uiInfo, false);
    }

    void SetupCamera (int clickIndex) {
        // The camera template is parented under the target point with the same index as the tapped
        // plane point, and the loaded quality clip is added under a fixed name and played.
        camerPostionObj = NGUITools.AddChild(targetWC.collects[clickIndex] as GameObject, cameraTemp);
        cameraObj = camerPostionObj.transform.FindChild("Camera").gameObject;
        cameraObj.animation.AddClip(cameraAnimation, "cameraAnim");
        cameraObj.animation.Play("cameraAnim");
    }

    void SetupGachaSFX (int clickIndex) {
        GameObject obj = NGUITools.AddChild(targetWC.collects[clickIndex] as GameObject, qualitySFXTemp);
        // The finish timer uses the clip length of the drage_01_color child in the spawned effect.
        float animationTime = obj.transform.FindChild("drage_01_color").animation.clip.length;
        Invoke("AnimationFinish", animationTime);
    }

    void SetupSound () {
        float[] soundTiming = {2.0f, 3.0f, 3.0f, 4.0f};
        // The fly sound comes one second before the quality's timing; for quality 2 that is 3.0 -
        // 1 = 2 seconds after SetupSound, which itself runs one second after the tap.
        float playFlySoundTime = soundTiming[_quality] - 1;
        GameAudioManager.PlaySound("Sound/UI/UI_dragonvycle");
        Invoke("PlayFlySound", playFlySoundTime);
    }
    void PlayFlySound(){
        GameAudioManager.PlaySound("Sound/UI/UI_sucking_card");
    }
    void EnablePlaneButton (bool enable) {
        foreach(GameObject obj  in planeWC.collects) {
            obj.SetActive(enable);
        }
    }

    void EnableTargetButton (bool enable) {
        foreach(GameObject obj  in targetWC.collects) {
            obj.SetActive(enable);
        }
    }

    void AnimationFinish () {
        // Order: background restored, course step advanced, caller's callback run, then this
        // object destroyed, which triggers OnDestroy.
        Main.Instance.HideBackground(false);
        CourseManager.Instance.NextStepForAnimationFinish();
        if (OnAnimationFinish != null) {
            OnAnimationFinish();
        }
        Destroy(gameObject);
    }

    void CameraMove (int moveIndex) {
        // The offset from the start point to the given point is added to the camera holder's world
        // position; with the start at x 0 and the point at x 5, the holder moves 5 along x.
        Vector3 movePoint = (targetWC.collects[moveIndex] as GameObject).transform.position - (targetWC.collects[_startIndex] as GameObject).transform.position;
        Vector3 camerPos = movePoint + camerPostionObj.transform.position;
        camerPostionObj.transform.position = camerPos;
    }

    /*
        +------------------------------------------------+
        +                   Event Handles                +
        +------------------------------------------------+
    */

    void OnPointBtnClick (GameObject go) {
        // The tapped point's collider is turned off so a second tap cannot restart the sequence.
        go.GetComponent<BoxCollider>().enabled = false;
        int index = -1;
        // The tapped object's position in the plane list selects the matching target point for the
        // camera and effect; the last match wins.
        for (int i = 0;i < planeWC.collects.Length; i++) {
            if (planeWC.collects[i] == go) {
                index = i;
            }
        }
        PlayMapAnimation();
        SetupCamera(index);
        SetupGachaSFX(index);
        SetupUIScreenButton();
        Invoke("SetupSound", 1);
    }

    void OnScreenClick (GameObject go) {
        // The collider goes off first so repeated taps do not finish twice, and the course step
        // advances before the finish runs.
        go.GetComponent<BoxCollider>().enabled = false;
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        AnimationFinish();
    }


    /*
        +------------------------------------------------+
        +                   Load Files                   +
        +------------------------------------------------+
    */

    void OnLoadAssetFinish (int index) {
        
        string[] qaualityEffect = {"care_lottery_white","care_lottery_green","care_lottery_blue","care_lottery_purple"};
        string[] qaualityEffectCamera = {"care_map_srart_camera01_w",
            "care_map_srart_camera01_g","care_map_srart_camera01_g","care_map_srart_camera01_p"};
        // The effect name is derived again from the stored quality and multi flag, matching the
        // path StartLoadSFX requested.
        string qualitySFX = isMulti?"care_lottery_ten":qaualityEffect[_quality];
        GameObject startSfx = assetModel.GetAsset("UILocal/SFX/care_map_start") as GameObject;
        // The start effect is instantiated at once, while the quality effect and camera are kept
        // as templates for the point tap.
        startSFX = NGUITools.AddChild(gameObject, startSfx);
        qualitySFXTemp = assetModel.GetAsset("UILocal/SFX/" + qualitySFX) as GameObject;
        UpdateAssetMap("GachaQualitySFX", true);
        cameraTemp = assetModel.GetAsset("UILocal/SFX/care_map_Camera") as GameObject;
        cameraAnimation = assetModel.GetAsset("UILocal/SFX/_Animation/" + qaualityEffectCamera[_quality]) as AnimationClip;
        gachaGirl = assetModel.GetAsset("Texture/Figure/k02_p70") as Texture;
        // Widget setup needs startSFX and gachaGirl assigned above, so it comes last.
        SetupUIWidget();
    }

    /*
        +------------------------------------------------+
        +                    Clean Up                    +
        +------------------------------------------------+
    */

    void CleanObj () {
        planeWC = null;
        targetWC = null;
        infoWC = null;
        startSFX = null;
        camerPostionObj = null;
        cameraObj = null;
        center = null;
        uiInfo = null;
        ui_Girl = null;
        qualitySFXTemp = null;
        cameraTemp = null;
        cameraAnimation = null;
        gachaGirl = null;
    }

    void OnDestroy () {
        CleanObj();
        // Loaded assets are released by the model that loaded them, after this object's own
        // references are dropped.
        assetModel.ReleaseAssetMap();
        assetModel = null;
        MRelease.ClearAllObjectPoint(this);
    }
}
