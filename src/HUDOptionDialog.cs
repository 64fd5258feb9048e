/*
 * A pause dialog that pauses the game in Start. Continue resumes the game and closes the dialog;
 * give up replaces it with the quit confirmation. Awake binds Escape to the continue button
 * through KeyBindButton and attaches the dialog under HUDCamera. Start fills the labels with
 * translated text.
 */
using UnityEngine;

public class HUDOptionDialog : MonoBehaviour
{
    public GameObject   GiveUpText;
    public GameObject   ContinueText;

    UILabel             _pGiveUpTxt;
    UILabel             _pContinueText;

	void Awake()
    {
        _pGiveUpTxt = GiveUpText.GetComponent<UILabel>();
        _pContinueText = ContinueText.GetComponent<UILabel>();

        // The component goes on the continue label's parent and is initialized with this dialog
        // and Escape.
        ContinueText.transform.parent.gameObject.AddComponent<KeyBindButton>().Initialize(gameObject, KeyCode.Escape);

        GameObject pHUD_Camera = GameObject.Find("HUDCamera");

        if ( pHUD_Camera )
        {
            gameObject.GetComponent<UIAnchor>().uiCamera = pHUD_Camera.camera;
            gameObject.transform.parent = pHUD_Camera.transform;
            gameObject.transform.localScale = Vector3.one;
            // After reparenting, the dialog is reset to unit scale and placed at the camera's
            // centre, 2 units toward the camera on z.
            gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
         }
	}

    void OnDestroy()
    {
        GiveUpText = null;
        ContinueText = null;

        _pGiveUpTxt = null;
        _pContinueText = null;

        MRelease.ClearAllObjectPoint(this);
    }

	// Use this for initialization
	void Start () 
    {
        _pGiveUpTxt.text = CommonData.Instance.TranslatedString(5002101);
        _pContinueText.text = CommonData.Instance.TranslatedString(5002102);

        PauseController.Instance.PauseGame(true);
	}

    void OnGiveUpClick()
    {
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);

        GameObject pSpawnObject = Instantiate(Resources.Load("UILocal/HUD/HUD_RecheckQuitGame")) as GameObject;
        pSpawnObject.name = "HUD_RecheckQuitGame";
        // This path does not call PauseGame(false), so the game stays paused while the
        // confirmation is created.
        Destroy(gameObject);
    }

    void Update()
    {
        // The same pause input that HUDLevelOption uses to open the dialog closes it here. Destroy
        // takes effect at the end of the frame, so HUDLevelOption's Find still sees the dialog
        // this frame and does not reopen it.
        if (Input.GetButtonUp(GameInput.Pause))
        {
            OnContinueClick();
        }
    }

    void OnContinueClick()
    {
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);
        PauseController.Instance.PauseGame(false);
        Destroy(gameObject);
    }
}
