/*
 * Opens the in-game options dialog from the pause input or a button click, and scales itself like
 * the joystick HUD when the screen is not exactly 4:3. Start finds the main controller by the
 * main_control tag. OnButtonClick spawns HUD_OptionDialog only under certain conditions: neither
 * the dialog nor the quit confirmation exists, and the controller reports in-game state, a living
 * main character and no controller menu.
 */
using UnityEngine;

public class HUDLevelOption : MonoBehaviour 
{
	void Start()
    {
        // If no object has this tag, _pMainController stays null and OnButtonClick never opens the
        // dialog.
        GameObject go = GameObject.FindGameObjectWithTag("main_control");

        if (go)
        { 
            _pMainController = go.GetComponent<ABFMainController>();
        }

        float fDstAR = 4f / 3f;
        float fSrcAR = (float)Screen.width / (float)Screen.height;

        if (fSrcAR != fDstAR)
        {
            float fScale = UIAutoResize.UIScale;
            if (0.0f < Screen.dpi)
            {
                if (Screen.height == 640)
                {
                    if (Screen.width == 960)
                        fScale = 1.2f;
                    else if (Screen.width == 1136)
                        fScale = 1.5f;
                }
                else
                {
                    fScale = Screen.dpi / 132f;
                    if (1.5f < fScale)
                        fScale = 1.5f;
                }
            }

            switch (SystemInfo.deviceModel)
            {
                case "Sony SGP312":
                case "samsung SM-P900":
                case "LENOVO IdeaTab S6000-F":
                    fScale = 1.0f;
                    break;
            }

            transform.localScale *= fScale;
        }
	}

    void Update()
    {
        if (Input.GetButtonUp(GameInput.Pause))
        {
            OnButtonClick();
        }
    }

    public void OnButtonClick()
    {
        // 選項選單
        if (GameObject.Find("HUD_OptionDialog") == null &&
            GameObject.Find("HUD_RecheckQuitGame") == null
            && _pMainController != null
            && _pMainController.GameState == GameState.InGame
            && _pMainController.IsMainPCAlive
            && !_pMainController.IsShowingControllerMenu)
        {
            GameObject pSpawnObject = Instantiate(Resources.Load("UILocal/HUD/HUD_OptionDialog")) as GameObject;
            // Renaming the clone removes Unity's "(Clone)" suffix, so the GameObject.Find check
            // above sees it and a second press does not spawn another.
            pSpawnObject.name = "HUD_OptionDialog";
        }
    }

    private ABFMainController _pMainController = null;
}
