/*
 * Shows an NGUI loading overlay created from a prefab under a given parent. Start fills both
 * labels with localized text and outlines them. It then adds PageIn/PageOut clips, starts the dot
 * animation, toggles the background, binds Escape and schedules the entrance after a delay. The
 * dot animation is a coroutine that adds one dot every 0.3 seconds and resets after six.
 * LeaveFunction plays the exit only if the entrance has started; otherwise it destroys the box at
 * once.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// 顯示loading畫面的function
/// </summary>
public class UILoadingBox : UIPageControl
{
    #region Variable
    /// <summary>
    /// 變形顯示物件
    /// </summary>
    public GameObject content;
    /// <summary>
    /// 連線標籤
    /// </summary>
    public GameObject linkLabel;
    /// <summary>
    /// 提示標籤
    /// </summary>
    public GameObject infoLabel;
    /// <summary>
    /// 背景黑版的物件
    /// </summary>
    public GameObject background;
    #region UI page 跳出和進入的info
    /// <summary>
    /// 傳來畫面的animationClip
    /// </summary>
    public AnimationClip pageIn;

    /// <summary>
    /// 離開畫面的animationClip
    /// </summary>
    public AnimationClip pageOut;
    #endregion
    /// <summary>
    /// 顯示圖案的速度
    /// </summary>
    private float duration = 0.3f;

    /// <summary>
    /// LoadingBox的最大點數
    /// </summary>
    private int maxPointLength = 6;

    /// <summary>
    /// 連線字串
    /// </summary>
    private string linkStr = string.Empty;

    /// <summary>
    /// 提示字串
    /// </summary>
    private string infoStr = string.Empty;

    /// <summary>
    /// 動畫點的字串
    /// </summary>
    private string loadingPointStr = ".";

    /// <summary>
    /// loadingBox延遲的時間
    /// </summary>
    private float loadingBoxDelayTime = 0.5f;

    /// <summary>
    /// 標籤用的uilabel
    /// </summary>
    private UILabel linkUILabel;

    /// <summary>
    /// 動畫確定開始的Flag，用來判斷是否有執行AddPageAnimation的flag
    /// </summary>
    private bool animationStartFlag = false;

    /// <summary>
    /// 鎖背景的狀態
    /// </summary>
    private bool _backgroundState = false;
    #endregion

  

    #region Property
    /// <summary>
    /// link string屬性
    /// </summary>
    public string LinkStr
    {
        get
        {
            // Fetched lazily; an empty translation is fetched again on every read.
            if (string.IsNullOrEmpty(linkStr))
            {
                linkStr = CommonData.Instance.TranslatedLocalString((int)TranslatedLocal.LoadingBoxLinkLabel);
            }
            return linkStr;
        }
    }

    /// <summary>
    /// info標籤資訊
    /// </summary>
    public string InfoStr
    {
        get
        {
            if (string.IsNullOrEmpty(infoStr))
            {
                infoStr = CommonData.Instance.TranslatedLocalString((int)TranslatedLocal.LoadingBoxInfoLabel);
            }
            return infoStr;
        }
    }

    /// <summary>
    /// 動畫的延遲時間
    /// </summary>
    public float LoadingBoxDelayTime
    {
        set { loadingBoxDelayTime = value; }
        get { return loadingBoxDelayTime; }
    }

    /// <summary>
    /// 背景狀態屬性
    /// </summary>
    public bool BackgroundState
    {
        set { _backgroundState = value; }

        get { return _backgroundState; }
    }
    #endregion

    #region Method
    /// <summary>
    /// 靜態顯示function
    /// </summary>
    /// <param name="parent"></param>
    public static UILoadingBox Show(GameObject parent, Vector3 localPosition, float delay)
    {
        // Start runs after this returns, so the position and delay set here are in effect when the
        // box starts.
        UILoadingBox uiLoadingBox = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/UILoadingBox") as GameObject).GetComponent<UILoadingBox>();
        uiLoadingBox.transform.localPosition = localPosition;
        uiLoadingBox.loadingBoxDelayTime = delay;
        return uiLoadingBox;
    }

    /// <summary>
    /// 靜態顯示function
    /// </summary>
    /// <param name="parent"></param>
    public static UILoadingBox Show(GameObject parent, float delay)
    {
        // Same as the overload above, but uses the fixed default offset instead of a caller-given
        // position.
        UILoadingBox uiLoadingBox = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/UILoadingBox") as GameObject).GetComponent<UILoadingBox>();
        // This overload sets local position from defaultLocalPos, so the box is placed relative
        // to the parent's transform.
        uiLoadingBox.transform.localPosition = defaultLocalPos;
        uiLoadingBox.LoadingBoxDelayTime = delay;
        return uiLoadingBox;
    }

    /// <summary>
    /// Default local offset with z -710.
    /// </summary>
    private static Vector3 defaultLocalPos = new Vector3(0, 0, -710);

    /// <summary>
    /// 一開始啟動
    /// </summary>
    void Start()
    {
        animationStartFlag = false;
        if (linkLabel!=null)
        {
            if (linkLabel.GetComponent<UILabel>() != null) {
                // Cached for the dot animation; when it stays null, no dots are animated.
                linkUILabel = linkLabel.GetComponent<UILabel>();
            }
        }
        ShowStringContent();
        AddLabelEffect();
        AddPageAnimation();
        StartLoadingAnimation();
        // The background shows only if BackgroundState was set to true before Start ran.
        NGUITools.SetActive(background, _backgroundState);
        //設置 keybind
        if (UIKeyBindManager.Instance != null) {
            // Added only when a UIKeyBindManager exists, and bound to Escape on this object.
            KeyBindEmpty kbe = gameObject.AddComponent<KeyBindEmpty>();
            
            kbe.Initialize(gameObject, KeyCode.Escape);
        }
        // Runs last, so the labels and animation clips are ready before the entrance can play.
        StartUILoadingPageDelay();
    }

    /// <summary>
    /// 顯示字串內容
    /// </summary>
    private void ShowStringContent()
    {
        if (linkLabel!=null)
        {
            if (linkLabel.GetComponent<UILabel>() != null)
            {
                linkLabel.GetComponent<UILabel>().text =LinkStr;
            }   
        }

        if (infoLabel!=null)
        {
            if (infoLabel.GetComponent<UILabel>()!=null)
            {
                infoLabel.GetComponent<UILabel>().text =InfoStr;
            }
        }
    }

    /// <summary>
    /// 加入UILabel特效
    /// </summary>
    private  void AddLabelEffect()
    {
        //UILabel特效
        if (linkLabel != null)
        {
            if (linkLabel.GetComponent<UILabel>() != null)
            {
                MainUIGeneral.AddNomalContentOutline(linkLabel);
            }
        }
        if (infoLabel != null) {
            if (infoLabel.GetComponent<UILabel>() != null) {
                MainUIGeneral.AddNomalContentOutline(infoLabel);
            }
        }
    }

    /// <summary>
    /// 加入page動畫
    /// </summary>
    private void AddPageAnimation() {
        //page動畫
        if (content.animation == null&&pageIn!=null&&pageOut!=null) {
            // Added only when content has no Animation and both clips are assigned; otherwise
            // StartFunction and LeaveFunction play nothing.
            Animation anim = content.AddComponent<Animation>();
            anim.AddClip(pageIn, PageInName);
            anim.AddClip(pageOut, PageOutName);
        }
    }

    /// <summary>
    /// 延遲的loadingPage
    /// </summary>
    private void StartUILoadingPageDelay()
    {
        //delay動畫
        if (loadingBoxDelayTime > 0)
        {
            //delay 動畫
            content.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            // Content is shrunk to 0.001 scale so it stays effectively invisible until the delayed
            // StartFunction runs.
            Invoke("StartFunction", loadingBoxDelayTime);
        }
        else
        {
            //直接動畫
            StartFunction();
        }
    }

    /// <summary>
    /// 開始啟動動畫
    /// </summary>
    public void StartLoadingAnimation()
    {
        if (linkUILabel != null)
        {
            // Resets the label to the bare string so the dot count restarts at zero.
            linkUILabel.text = LinkStr;
        }
        StartCoroutine(DelayClock());
    }

    private const string PageInName = "PageIn";
    private const string PageOutName = "PageOut";
    private float animationDuration = 0.25f;
    #region 動畫Delay
    /// <summary>
    /// 延遲計時器
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayClock()
    {
        // Waits duration (0.3 s) between dots.
        yield return new WaitForSeconds(duration);
        AddLoadingPoint();
    }
    #endregion

    #region 動畫點
    /// <summary>
    /// 增加動畫字元
    /// </summary>
    private  void AddLoadingPoint()
    {
        if (linkUILabel != null)
        {
            // Counts the dots already added. With LinkStr "Connecting", the label goes from 0 to 6
            // dots and then back to none, one step per 0.3 s.
            int alite = linkUILabel.text.Length - LinkStr.Length;
            string tempStr = linkUILabel.text;
            if (alite >= maxPointLength)
            {
                tempStr = LinkStr;
            }
            else
            {
                tempStr += loadingPointStr;
            }
            linkUILabel.text = tempStr;
            // Each step schedules the next one, so the loop runs until the object is destroyed.
            StartCoroutine(DelayClock());
        }
    }
    #endregion


    


    #region Process+內部傳入function
    /// <summary>
    /// 內是傳入function
    /// </summary>
    private void StartFunction()
    {
        // Reactivates content before the entrance and uses the 0.25 s animation duration.
        content.SetActive(true);
        StartFunction(null, animationDuration);
    }
    #endregion

    #region Page Function
    /// <summary>
    /// 開始function
    /// </summary>
    /// <param name="fn"></param>
    /// <param name="durationTime"></param>
    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {
        // Marks the entrance as started, so a later LeaveFunction plays the exit animation instead
        // of destroying at once.
        animationStartFlag = true;
        if (content.animation != null)
        {
            content.animation.Play(PageInName);
        }
        base.StartFunction(fn, durationTime);
    }

    /// <summary>
    /// 來去function
    /// </summary>
    /// <param name="fn"></param>
    /// <param name="durationTime"></param>
    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
        // If leave is called during the start delay, the callback gets null and the object is
        // destroyed with no exit animation.
        if (animationStartFlag)
        {
            if (content.animation != null)
            {
                content.animation.Play(PageOutName);
            }
            base.LeaveFunction(fn, durationTime);
        }
        else {
            if (fn != null) {
                fn(null);
            }
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 來去function
    /// </summary>
    /// <param name="fn"></param>
    public override void LeaveFunction(UIPageEventHandler fn)
    {
        // Uses the same 0.25 s duration as the entrance.
        LeaveFunction(fn, animationDuration);
    }
    #endregion
    #endregion

    #region Destory
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion
}
