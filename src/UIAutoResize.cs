/*
 * Fits an NGUI UIRoot to the screen on Awake. The width-to-height ratio is matched against six
 * known ratios, each within ±0.02. A match fixes the root's manual, minimum and maximum heights
 * and the viewport of SceneCamera. The class then publishes static layout values derived from the
 * root, which other code can read after this Awake has run. These statics are shared, so the last
 * instance to wake sets them. DebugTest only logs the root heights and an estimated HUD scale.
 */
using UnityEngine;

/*使UI窗口按照一定的比例适应屏幕的大小。*/
public class UIAutoResize : MonoBehaviour
{
    [SerializeField]
    public Camera SceneCamera;
    /// <summary>
    /// For the 1024:600 and 5:3 ratios, true selects a height of 600 instead of 640.
    /// </summary>
    public bool IsFightSceen = false;

    /// <summary>
    /// Each entry is width divided by height, so the table expects landscape screens.
    /// </summary>
    private float[] hwRatio = new float[6] { 1.5f,              //3:2
        1.775f,             //16:9
        1.3333334f,         //4:3
        1.6f,               //16:10
        1.7066667f,         //1024:600
        1.6666666f };       //5:3

    /// <summary>
    /// User Interface scale
    /// </summary>
    public static float UIScale { get; private set; }

    /// <summary>
    /// Screen center
    /// </summary>
    public static Vector2 ScreenCenter { get; private set; }

    /// <summary>
    /// Screen Scale
    /// </summary>
    public static Vector2 ScreenScale { get; private set; }

    /// <summary>
    /// Offset Scale from manualHeight
    /// </summary>
    public static float OffsetScale { get; private set; }

    /// <summary>
    /// Screen manualHeight
    /// </summary>
    public static int RootManualHeight { get; private set; }

    void Awake()
    {
        float wh_raito = Screen.width * 1.0f / Screen.height;        
        UIRoot root = this.GetComponent<UIRoot>();

        if (root != null)
        {
            float range = 0.02f;    //范围，标准设计为1.5，
            // Bounds are strict and tested in table order, so the first match wins. A ratio that
            // matches none leaves the root heights and the camera unchanged. Example: 1920x1080
            // gives 1.7778, which is outside 1.5±0.02 but inside 1.775±0.02, so it takes the 16:9
            // branch.
            if (wh_raito < hwRatio[0] + range && wh_raito > hwRatio[0] - range)     //3:2
            {
                // Setting all three heights to the same value fixes the virtual height whatever
                // the pixel height.
                root.manualHeight = 640;
                root.minimumHeight = 640;
                root.maximumHeight = 640;

                if (SceneCamera != null)
                {
                    // A normalized viewport starting 55% up the screen and covering the top 45%.
                    this.SceneCamera.rect = new Rect(0, 0.55f, 1f, 0.45f);
                }
            }
            else if(wh_raito < hwRatio[1] + range && wh_raito > hwRatio[1] - range)    //16:9
            {
                root.manualHeight = 640;
                root.minimumHeight = 640;
                root.maximumHeight = 640;

                if (SceneCamera != null)
                {
                    // Here the camera covers the band from 54% to 93% of the screen height.
                    this.SceneCamera.rect = new Rect(0, 0.54f, 1f, 0.39f);
                }
            }
            else if (wh_raito < hwRatio[2] + range && wh_raito > hwRatio[2] - range)    //4:3
            {
                root.manualHeight = 720;
                root.minimumHeight = 720;
                root.maximumHeight = 720;

                if (SceneCamera != null)
                {
                    this.SceneCamera.rect = new Rect(0, 0.55f, 1f, 0.45f);
                }
            }
            else if (wh_raito < hwRatio[3] + range && wh_raito > hwRatio[3] - range)    //16:10
            {
                root.manualHeight = 640;
                root.minimumHeight = 640;
                root.maximumHeight = 640;

                if (SceneCamera != null)
                {
                    this.SceneCamera.rect = new Rect(0, 0.54f, 1f, 0.39f);
                }
            }
            else if (wh_raito < hwRatio[4] + range && wh_raito > hwRatio[4] - range)    //1024:600
            {
                //战斗场景下的特殊适配
                if (IsFightSceen)
                {
                    root.manualHeight = 600;
                    root.minimumHeight = 600;
                    root.maximumHeight = 600;
                }
                else
                {
                    root.manualHeight = 640;
                    root.minimumHeight = 640;
                    root.maximumHeight = 640;
                }

                if (SceneCamera != null)
                {
                    this.SceneCamera.rect = new Rect(0, 0.54f, 1f, 0.39f);
                }
            }
            else if (wh_raito < hwRatio[5] + range && wh_raito > hwRatio[5] - range)    //5:3
            {
                //战斗场景下的特殊适配
                if (IsFightSceen)
                {
                    root.manualHeight = 600;
                    root.minimumHeight = 600;
                    root.maximumHeight = 600;
                }
                else
                {
                    root.manualHeight = 640;
                    root.minimumHeight = 640;
                    root.maximumHeight = 640;
                }
                
                if (SceneCamera != null)
                {
                    this.SceneCamera.rect = new Rect(0, 0.54f, 1f, 0.39f);
                }
            }

            // These lines run even when no branch matched, using the root's existing settings.
            // Without a UIRoot, the statics keep their earlier values.
            RootManualHeight = root.manualHeight;
            UIScale = root.pixelSizeAdjustment;
            // Virtual units per screen pixel: a manual height of 640 on a 1080-pixel screen gives
            // about 0.593.
            OffsetScale = (float)root.manualHeight / (float)Screen.height;
            // Screen width converted to virtual units (1920 × 0.593 ≈ 1138 in the example), paired
            // with the root's active height.
            ScreenScale = new Vector2(Screen.width * OffsetScale, root.activeHeight);
            ScreenCenter = ScreenScale / 2;
        }

        DebugTest();
    }

    /// <summary>
    /// Releases this instance.
    /// </summary>
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Test for HUD pixel size
    /// </summary>
    void DebugTest()
    {
        UIRoot root = this.GetComponent<UIRoot>();

        if (root)
        {
            Debug.LogWarning("HUD root (manualHeight): " + root.manualHeight.ToString() + "; " +
                "HUD root (minimumHeight): " + root.minimumHeight.ToString() + "; " +
                "HUD root (maximumHeight): " + root.maximumHeight.ToString());
        }

        float hud_scale = UIScale;
        Debug.LogWarning("HUD SCAL (DPI): " + Screen.dpi.ToString() + "; HUD SCAL 1 (Scal): " + hud_scale.ToString());

        // Compares exactly with 4:3. The HUD scale below is computed only for logging.
        float raito = 1.3333334f;
        float wh_raito = Screen.width * 1.0f / Screen.height;
        if (wh_raito != raito)
        {
            if (Screen.dpi > 0)
            {
                // 960x640 and 1136x640 get fixed scales. Other screens scale by density: ×1.5
                // below 160 dpi, ×1.2 below 240 dpi, and unchanged at 240 or above.
                if (Screen.height == 640)
                {
                    if (Screen.width == 960)
                    {
                        hud_scale = 1.2f;
                    }
                    else if (Screen.width == 1136)
                    {
                        hud_scale = 1.5f;
                    }
                }
                else
                {
                    // 在160以下使用1.5倍大小字体
                    if (Screen.dpi < 160)
                    {
                        hud_scale = hud_scale * 1.5f;
                    }
                    else if(Screen.dpi < 240)
                    {
                        hud_scale = hud_scale * 1.2f;
                    }
                }
            }            
            Debug.LogWarning("HUD SCAL 2 (Scal): " + hud_scale.ToString());
        }
    }
}
