/*
 * Shows a failure dialog whose message and button label come from translated strings, reports the
 * button press through Callback(true), then destroys itself.
 */
using UnityEngine;

public class HUDFailed : MonoBehaviour
{
    public GameObject Text;
    public GameObject OKBtn;

    private UILabel _pText = null;
    private UILabel _pOKBtnText = null;

    // add callback
    public System.Action<bool> Callback = null;

    public static HUDFailed Show(GameObject parent, Vector3 localPosition)
    {
        GameObject pEmptyMatch = Resources.Load("UILocal/HUD/HUD_Failed") as GameObject;
        // Awake runs during AddChild and moves the panel to (0,0,-8), so the position set on the
        // next line replaces that value.
        HUDFailed pHUDFailed = NGUITools.AddChild(parent, pEmptyMatch).GetComponent<HUDFailed>();
        pHUDFailed.transform.localPosition = localPosition;

        return pHUDFailed;
    }

    void Awake()
    {
        _pText = Text.GetComponent<UILabel>();
        _pOKBtnText = OKBtn.GetComponent<UILabel>();

        gameObject.transform.localPosition = new Vector3(0f, 0f, -8f);
    }

    void OnDestroy()
    {
        _pText = null;
        _pOKBtnText = null;

        MRelease.ClearAllObjectPoint(this);
    }

    void Start()
    {
        _pText.text = CommonData.Instance.TranslatedString(5001121);
        _pOKBtnText.text = CommonData.Instance.TranslatedString(5001122);
    }

    void OnButtonClick()
    {
        // Callback is optional; the dialog is destroyed whether or not one is set.
        if (null != Callback)
        {
            Callback(true);
        }

        GameObject.Destroy(gameObject);
    }
}
