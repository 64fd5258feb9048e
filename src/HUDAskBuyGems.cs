/*
 * Shows the prompt that HUDContinueGame opens when the player lacks coins to revive; Awake
 * attaches it under HUDCamera, and Start fills in translated texts. OnBuy opens the
 * CombatCoinSelectPage page, while OnCancel brings back a new HUD_ContinueGame. Each of them plays
 * a UI sound and destroys this prompt.
 */
using System.Runtime.Versioning;
using UnityEngine;
using Game;

public class HUDAskBuyGems : MonoBehaviour
{
    public GameObject Text;
    public GameObject BuyText;
    public GameObject CancelText;

    //widgets
    private UILabel _pText;
    private UILabel _pBuyText;
    private UILabel _pCancelText;

    void Awake()
    {
        _pText       = Text.GetComponent<UILabel>();
        _pBuyText    = BuyText.GetComponent<UILabel>();
        _pCancelText = CancelText.GetComponent<UILabel>();

        KeyBindButton key_bind = CancelText.transform.parent.gameObject.AddComponent<KeyBindButton>();
        key_bind.Initialize(this.gameObject, KeyCode.Escape);

        GameObject   hud_camera = GameObject.Find("HUDCamera");
        if(hud_camera)
        {
            // Attach to HUD layer
            gameObject.GetComponent<UIAnchor>().uiCamera = hud_camera.camera;
            gameObject.transform.parent   = hud_camera.transform;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -8.0f);
        }
    }

    void OnDestroy()
    {
        _pText = null;
        _pBuyText = null;
        _pCancelText = null;
        MRelease.ClearAllObjectPoint(this);
    }

    void Start()
    {
        _pText.text       = CommonData.Instance.TranslatedString(5001111);
        _pBuyText.text    = CommonData.Instance.TranslatedString(5001112);
        _pCancelText.text = CommonData.Instance.TranslatedString(5001113);
    }

    void OnBuy()
    {
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);
        // Buy goes on to the coin purchase page without recreating the revive prompt.
        UIMain.Instance.PageManager.PushPage("CombatCoinSelectPage");
        GameObject.Destroy(this.gameObject);
    }

    void OnCancel()
    {
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_cancel", Vector3.zero);
        // Cancel returns to the revive prompt, created fresh from its prefab and given the
        // prefab's name.
        GameObject hud = GameObject.Instantiate(Resources.Load("UILocal/HUD/HUD_ContinueGame")) as GameObject;
        hud.name = "HUD_ContinueGame";
        GameObject.Destroy(this.gameObject);
    }
}
