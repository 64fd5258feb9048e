/*
 * Asks whether to revive for a price, showing the price and current GoldCoin. OnContinue sends
 * players short of coins to HUD_AskBuyGems; otherwise Revive sends a revive purchase to the server
 * and hides the prompt. On success, _OnRecvRevive tells the main controller to revive and destroys
 * the prompt; on failure it shows HUDFailed, whose callback shows the prompt again. A purchase
 * timestamp is kept in UserSaves, split into two ints, from the first attempt until a reply
 * arrives.
 */
using System.Runtime.Versioning;
using UnityEngine;
using Game;
using GLib;

// 問你要不要復活
public class HUDContinueGame : MonoBehaviour
{
    public GameObject Gems;
    public GameObject Cost;
    public GameObject Text;
    public GameObject ContinueText;
    public GameObject QuitText;

    //widgets
    private UILabel _pText;
    private UILabel _pContinueText;
    private UILabel _pQuitText;

    private UILoadingBox _pLoadingBox = null;
    private HUDFailed _pHUDFailed = null;

    void Awake()
    {
        _pText              = Text.GetComponent<UILabel>();
        _pContinueText      = ContinueText.GetComponent<UILabel>();
        _pQuitText          = QuitText.GetComponent<UILabel>();

        KeyBindEmpty key_bind = QuitText.transform.parent.gameObject.AddComponent<KeyBindEmpty>();
        key_bind.Initialize(this.gameObject, KeyCode.Escape);

        GameObject   hud_camera = GameObject.Find("HUDCamera");
        if(hud_camera)
        {
            // Attach to HUD layer
            gameObject.GetComponent<UIAnchor>().uiCamera = hud_camera.camera;
            gameObject.transform.parent     = hud_camera.transform;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -8.0f);
        }
    }

    void OnDestroy()
    {
        _pText = null;
        _pContinueText = null;
        _pQuitText = null;
        _pLoadingBox = null;
        _pHUDFailed = null;
        MRelease.ClearAllObjectPoint(this);
    }

    void Start()
    {
        Visible();
    }

    /// <summary>
    /// Also assigned as HUDFailed's Callback, so after a failed purchase the texts are refreshed
    /// with the current price and coins.
    /// </summary>
    void Visible(bool result = true)
    {
        // show
        gameObject.SetActive(true);

        _pText.text             = string.Format(MainUIGeneral.FormatString(5001101), CommonData.Instance.GetRevivePrice(), Game.GameApp.Instance.SelfData.GoldCoin);
        _pContinueText.text     = CommonData.Instance.TranslatedString(5001102);
        _pQuitText.text         = CommonData.Instance.TranslatedString(5001103);

    }

    void OnContinue()
    {
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);

        int price = CommonData.Instance.GetRevivePrice();

        // Short of coins: this prompt is replaced by HUD_AskBuyGems, whose cancel creates a new
        // HUD_ContinueGame.
        if(GameApp.Instance.SelfData.GoldCoin < price)
        {
            // 詢問你要不要買Gem？
            GameObject hud = GameObject.Instantiate(Resources.Load("UILocal/HUD/HUD_AskBuyGems")) as GameObject;
            hud.name = "HUD_AskBuyGems";
            GameObject.Destroy(gameObject);
        }
        else
        {
            // 復活
            Revive();
        }
    }

    void OnQuit()
    {
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_cancel", Vector3.zero);

        GameObject main_controller = GameObject.FindGameObjectWithTag("main_control");
        if (main_controller)
        {
            main_controller.GetComponent<ABFMainController>().QuitFighting(false);
        }

        GameObject.Destroy(gameObject);
    }

    // 呼叫server扣款
    void Revive()
    {
        // The timestamp is saved only if none is stored, so a retry after a request that got no
        // reply sends the same time again.
        if (!IsSavedReviveTime)
            _SaveReviveTime(GUtTime.TimeStamp);

        // Set before the request so the reply reaches _OnRecvRevive; the prompt is hidden, not
        // destroyed, so it can reappear on failure.
        Game.GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = _OnRecvRevive;
        GameApp.Instance.MsgHandler.PurchaseProduct(ProductType.Revive, _GetSavedReviveTime());

        this.gameObject.SetActive(false);
    }

    void _OnRecvRevive(WebMsg msg)
    {
        Game.PurchaseProductMsg cmd = (Game.PurchaseProductMsg)msg;
        // Cleared on any reply, success or not, so the next attempt stamps a new time.
        _ClearReviveTime();

        if (cmd.m_Result == PurchaseProductResult.Success || cmd.m_Result == PurchaseProductResult.Duplicated)
        {
            ValuePotion.Instance.TrackEvent("revive", cmd.m_Price);

            GameObject main_controller = GameObject.FindGameObjectWithTag("main_control");
            if (main_controller)
            {
                // Revive is sent as a message by name; DontRequireReceiver means no error if no
                // component handles it.
                main_controller.SendMessage("Revive", SendMessageOptions.DontRequireReceiver);
            }

            //再將自己清掉
            GameObject.Destroy(this.gameObject);
        }
        else
        {
            GameObject   hud_camera = GameObject.Find("HUDCamera");

            if(hud_camera)
            {
                _pHUDFailed = HUDFailed.Show(hud_camera, new Vector3(0.0f, 100.0f, 0.0f));
                _pHUDFailed.Callback = this.Visible;
            }
        }
    }

    void _SaveReviveTime(long lTime)
    {
        // The 64-bit time is stored as its low and high 32-bit halves under two keys.
        int[] lBufTime = long2doubleInt(lTime);
        UserSaves.SetInt("FG_Revive_Time_1", lBufTime[0]);
        UserSaves.SetInt("FG_Revive_Time_2", lBufTime[1]);
    }

    long _GetSavedReviveTime()
    {
        int buf_1 = UserSaves.GetInt("FG_Revive_Time_1");
        int buf_2 = UserSaves.GetInt("FG_Revive_Time_2");
        return doubleInt2long(buf_1, buf_2);
    }

    bool IsSavedReviveTime
    {
        get
        {
            return UserSaves.HasKey("FG_Revive_Time_1") && UserSaves.HasKey("FG_Revive_Time_2");
        }
    }

    void _ClearReviveTime()
    {
        UserSaves.DeleteKey("FG_Revive_Time_1");
        UserSaves.DeleteKey("FG_Revive_Time_2");
    }


    /// <summary>
    /// Splits a long into low and high 32 bits, e.g. 0x180000000 gives r1 = int.MinValue (bits
    /// 0x80000000) and r2 = 1.
    /// </summary>
    int[] long2doubleInt(long a)
    {
        int r1 = (int)(a & 0x00000000ffffffff);
        int r2 = (int)(a >> 32);
        return new int[]{r1, r2};
    }

    long doubleInt2long(int a1, int a2)
    {
        long r = a2;
        r <<= 32;
        // The uint cast keeps a negative low half from sign-extending over the high bits: with a1
        // = int.MinValue and a2 = 1 the result is 0x180000000 again.
        r |= (uint)(a1);
        return r;
    }
}
