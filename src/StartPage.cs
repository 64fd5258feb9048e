/*
 * Drives the start screen as a page in UIPageManager: Show builds a panel and loads the
 * StartPagePanelContents prefab, whose StartPageContent reports "start" or "dev" through OnEvent.
 * A start request may first require accepting two agreement windows, then leads either to a dev
 * login window or to a request to the portal's status/publicInfo endpoint. That response either
 * shows a maintenance dialog or stores new asset, game and portal URLs and pushes the
 * UIAssetUpdate page. FakeHiding removes the contents but keeps panel, so SetUIWeiget can rebuild
 * the screen inside the same panel after a cancel, an error or maintenance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

public class StartPage : UIPageManager.UIPage
{
    UIPageManager manager;

    /// <summary>
    /// Root of the page's widgets; FakeHiding leaves it in place, and only Hide destroys it.
    /// </summary>
    GameObject panel;
    /// <summary>
    /// Instance of the contents prefab; a non-null value is what marks the screen as already built
    /// in SetUIWeiget.
    /// </summary>
    GameObject contents;

    public override string Name
    {
        get { return "StartPage"; }
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    bool TermsOfUseAgreed
    {
        // Any stored non-zero value counts as agreed; 0 or a missing key means not agreed.
        get { return PlayerPrefs.GetInt("TermsOfUseAgreed", 0) == 0 ? false : true; }
        set { PlayerPrefs.SetInt("TermsOfUseAgreed", value ? 1 : 0); }
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // The top page's panel object is used as parent only when no panel exists yet.
        SetUIWeiget(topPage.PagePanel.gameObject);
    }

    public override void Hide()
    {
        // Destroys at once rather than at frame end, then CleanUp drops both references so the
        // next Show builds a fresh panel and contents.
        if (panel != null) {
            GameObject.DestroyImmediate(panel);
        }

        CleanUp();
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    void SetUIWeiget(GameObject parent)
    {
        // Already built: a repeated call does nothing until FakeHiding or Hide clears contents.
        if (contents != null) {
            return;
        }

        // After FakeHiding the panel still exists, so the parent argument is ignored; this is why
        // the error and maintenance paths can pass null.
        if (panel == null) {
            panel = NGUITools.AddChild(parent);
            panel.name = "StartPagePanel";
            panel.AddComponent<UIPanel>();
        }

        // The old KeyBindButton is removed before a new one is added, so repeated builds do not
        // stack Escape bindings on this object.
        KeyBindButton keyBindButton = this.gameObject.GetComponent<KeyBindButton>();
        if (keyBindButton != null) {
            Destroy(keyBindButton);
        }

        keyBindButton = this.gameObject.AddComponent<KeyBindButton>();
        keyBindButton.Initialize(this.gameObject, KeyCode.Escape);

        // true gives the first showing its start animation delay; the dev-login cancel path
        // rebuilds with false instead.
        SetupContents(true);

        // Runs on every build; GuestLogin wins when both GuestLogin and FBLogin are set, and with
        // neither flag SpecificLogin is left unchanged.
        SetupSpecificLogin();
    }

    void SetupSpecificLogin()
    {
        if (GameApp.Instance.Flags.Contains("GuestLogin")) {
            UpdatePage.Instance.SpecificLogin = LoginKind.Guest;
        } else if (GameApp.Instance.Flags.Contains("FBLogin")) {
            UpdatePage.Instance.SpecificLogin = LoginKind.FB;
        }
    }

    void SetupContents(bool delay)
    {
        // The prefab is instantiated under panel, so panel must already exist; SetUIWeiget creates
        // it before calling this.
        GameObject prefab = Resources.Load("UILocal/Prefabs/StartPagePanelContents") as GameObject;

        contents = NGUITools.AddChild(panel, prefab);
        contents.name = "StartPagePanelContents";
        contents.transform.localPosition = Vector3.zero;

        StartPageContent spc = contents.GetComponent<StartPageContent>();
        spc.Initialize(OnEvent, delay);

        // The tip stays hidden while the start screen is up; GoToAssetUpdatePage turns it back on.
        EnableTip(false);
    }

    void EnableTip()
    {
        EnableTip(true);
    }

    void EnableTip(bool show)
    {
        UpdatePage.Instance.ShowTipInfo(show);
    }

    void CleanUp()
    {
        panel = null;
        contents = null;
    }

    /// <summary>
    /// Removes the start contents and both key bindings but keeps panel, so overlay windows can be
    /// parented to it and the screen can be rebuilt later.
    /// </summary>
    void FakeHiding()
    {
        Destroy(contents);
        contents = null;

        KeyBindButton keyBindButton = this.gameObject.GetComponent<KeyBindButton>();
        if (keyBindButton != null) {
            Destroy(keyBindButton);
        }

        UIButtonKeyBinding buttonKeyBinding = this.gameObject.GetComponent<UIButtonKeyBinding>();
        if (buttonKeyBinding != null) {
            Destroy(buttonKeyBinding);
        }
    }

    void OnEvent(string value)
    {
        // The dev button opens the dev login window whether or not the DevLogin flag is set; after
        // OK, PortalLogin decides between the server status check and going straight to the next
        // page.
        if (value == "dev") {
            FakeHiding();
            ShowDevLoginWindow(() => {
                if (GameApp.Instance.Flags.Contains("PortalLogin")) {
                    CheckServerStatus();
                } else {
                    NextPage();
                }
            });
        } else if (value == "start") {
            OnStartBtnClicked();
        }
    }

    void ShowDevLoginWindow(System.Action callback)
    {
        // The window is parented to panel, which FakeHiding has left in place.
        LoginScreen.Show(panel, Vector3.zero,
                         (LoginScreen.EventType evType, LoginScreen target) => {
            // OK saves the entered credentials under the dev keys and takes the login kind from
            // the window's Userdata; any other event rebuilds the start contents with no animation
            // delay. The window is destroyed in both cases.
            if (evType == LoginScreen.EventType.OK) {
                PlayerPrefs.SetString("Username_Dev", target.Username);
                PlayerPrefs.SetString("Password_Dev", target.Password);
                UpdatePage.Instance.SpecificLogin = (LoginKind)target.Userdata;
                callback();
            } else {
                SetupContents(false);
            }
            
            Destroy(target.gameObject);
        }, LoginKind.Inner);
    }

    void OnStartBtnClicked()
    {
        // isFakeHiding is false when the agreement path has already removed the contents, so they
        // are removed only once.
        System.Action<bool> _NextStep = (bool isFakeHiding) => {
            if (GameApp.Instance.Flags.Contains("DevLogin")) {
                if (isFakeHiding) {
                    FakeHiding();
                }
                ShowDevLoginWindow(() => {
                    if (GameApp.Instance.Flags.Contains("PortalLogin")) {
                        CheckServerStatus();
                    } else {
                        NextPage();
                    }
                });
            } else {
                if (isFakeHiding) {
                    FakeHiding();
                }
                CheckServerStatus();
            }
        };

        // The agreement windows appear only when CheckAgreements is set and no agreement has been
        // stored yet; once stored, later starts go straight to the next step.
        if (GameApp.Instance.CheckFlag("CheckAgreements") && !TermsOfUseAgreed) {
            FakeHiding();

            ShowTermsOfUseAndPrivacyPoliticsWindow(() => {
                _NextStep(false);
            });
        } else {
            _NextStep(true);
        }
    }

    void ShowTermsOfUseWindow(int retry)
    {
        TermsOfUseWindowV2.Show(PagePanel.gameObject, 
                              () => {
                                TermsOfUseAgreed = true;
                                CheckServerStatus();
                              },
                              () => {
                                if (retry == 0) {
                                    UpdatePage.Instance.ShowDialog(14, 26, 204, () => {
                                        ShowTermsOfUseWindow(retry + 1);
                                    }, UIWidget.Pivot.TopLeft);
                                } else {
                                    Debug.Log("Application.Quit!!");
                                    Application.Quit();
                                }
                              },
                              true);
    }

    void ShowTermsOfUseAndPrivacyPoliticsWindow(System.Action callback)
    {
        AskToAgreeWindow termsOfUseWindow = null, PrivacyPoliticsWindow = null;
        bool termsOfUse = false, privacyPolitics = false;

        // Both windows stay open until each has reported true; whichever callback sees both flags
        // true stores the agreement, destroys both windows and continues. A false state resets
        // that window's flag, so both must be true at the same time.
        termsOfUseWindow = AskToAgreeWindow.Show(PagePanel.gameObject, 
                "UILocal/Prefabs/TermsOfUseWindowV3",
                (bool state) => { 
                termsOfUse = state;
                if (termsOfUse && privacyPolitics) {
                    TermsOfUseAgreed = true;
                    Destroy(termsOfUseWindow.gameObject);
                    Destroy(PrivacyPoliticsWindow.gameObject);
                    callback();
                }
            });
        // The two windows sit side by side, 200 units left and right of centre and 40 units down.
        termsOfUseWindow.transform.localPosition = new Vector3(-200.0f, -40.0f, 0.0f);

        PrivacyPoliticsWindow = AskToAgreeWindow.Show(PagePanel.gameObject, 
                "UILocal/Prefabs/PrivacyPoliticsWindow",
                (bool state) => {
                privacyPolitics = state;
                if (termsOfUse && privacyPolitics) {
                    TermsOfUseAgreed = true;
                    Destroy(termsOfUseWindow.gameObject);
                    Destroy(PrivacyPoliticsWindow.gameObject);
                    callback();
                }
            });
        PrivacyPoliticsWindow.transform.localPosition = new Vector3(200.0f, -40.0f, 0.0f);
    }

    void CheckServerStatus()
    {
        // On a failed request the dialog's OK rebuilds the start screen; on success the maintain
        // flag decides between the maintenance dialog and continuing.
        RequestPublicInfo(response => {
            if (response.IsError) {
                UIMessageBox messageBox = UpdatePage.Instance.ShowDialog(14, 17, 204, () => {
                    SetUIWeiget(null);
                }, UIWidget.Pivot.TopLeft);

                // Moves the message label to a local y of 69, keeping its x and z.
                Vector3 p = messageBox.infomationLabel.transform.localPosition;
                p.y = 69;
                messageBox.infomationLabel.transform.localPosition = p;
                Debug.LogWarning("Failed to download public info. " + response.ToString());
            } else {
                if (response.jsonValue.Get<bool>("maintain", false)) {
                    DisplayMaintain(response.jsonValue.Get<string>("maintain_info", string.Empty),
                                    response.jsonValue.Get<string>("maintain_time", string.Empty),
                                    response.jsonValue.Get<string>("maintain_url", string.Empty));
                } else {
                    // Each URL is replaced only when the response carries a non-empty value; a
                    // missing key keeps the current setting.
                    string newAssetServerUrl = response.jsonValue.Get<string>("asset_url", string.Empty);
                    if (!string.IsNullOrEmpty(newAssetServerUrl)) {
                        GameApp.Instance.SetAssetUrl(newAssetServerUrl);
                    }

                    string gameUrl = response.jsonValue.Get<string>("game_url", string.Empty);
                    if (!string.IsNullOrEmpty(gameUrl)) {
                        GameApp.Instance.SetGameUrl(gameUrl);
                    }

                    string portalUrl = response.jsonValue.Get<string>("portal_url", string.Empty);
                    if (!string.IsNullOrEmpty(portalUrl)) {
                        GameApp.Instance.SetPortalUrl(portalUrl);
                    }

                    // NextPage is reached through Invoke by name after 0.1 seconds, so it must
                    // keep that exact method name.
                    Invoke("NextPage", 0.1f);
                }
            }
        });
    }

    void OnClick()
    {
        UpdatePage.Instance.ShowQuitGameDialog();
    }

    void NextPage()
    {
        GoToAssetUpdatePage();
    }

    void GoToAssetUpdatePage()
    {
        // Re-enables the tip hidden in SetupContents, and FakeHiding clears the contents and key
        // bindings before the asset update page is pushed.
        EnableTip();
        FakeHiding();
        UpdatePage.Instance.PageManager.PushPage("UIAssetUpdate");
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    void RequestPublicInfo(System.Action<WebService.CWebServiceResult> callback)
    {
        // The same key names the loading box shown here and removed in the response callback, so
        // both strings must match.
        UpdatePage.Instance.ShowLoadingBox("status/publicInfo");

        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("revision", ServerInterface.Version());
        param.Add("operator", GameApp.Instance.Platform.ToString());

        string url = GameApp.Instance.PortalURL + "status/publicInfo";

        WebProtocol.CHttp.Request(typeof(WebProtocol.CHttpImp_WWW), url, param,
                                  "GET", "isbr", true,
                                  (WebProtocol.CHttpImp resp) => {
            UpdatePage.Instance.RemoveLoadingBox("status/publicInfo");

            // Wraps the raw response text and error in a CWebServiceResult so CheckServerStatus
            // can test IsError and read jsonValue.
            WebService.CWebServiceResult r = new WebService.CWebServiceResult(resp.respText, resp.error, null);
            callback(r);
        }
        );
    }

    void DisplayMaintain(string maintain_info, string maintain_time, string maintain_url)
    {
        string _msg = string.Empty;

        // Server-supplied text takes precedence; without it, string 19 formatted with
        // maintain_time is used when a time exists, otherwise string 18.
        if (string.IsNullOrEmpty(maintain_info)) {
            _msg = string.IsNullOrEmpty(maintain_time) ? CommonData.Instance.TranslatedLocalString(18) :
                                                         string.Format(MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(19)), maintain_time);
        } else {
            // 서버로부터 전해진 문구
            _msg = maintain_info;
        }

        // OK opens maintain_url when one was given and then rebuilds the start screen in the kept
        // panel.
        UpdatePage.Instance.ShowDialog(14, _msg, 204, () => {
            if (!string.IsNullOrEmpty(maintain_url)) {
                Application.OpenURL(maintain_url);
            }
            SetUIWeiget(null);
        }, UIWidget.Pivot.TopLeft);
    }

    void ShowContentUI()
    {
        StartPageContent spc = contents.GetComponent<StartPageContent>();
        spc.ShowUI(false);
    }
}
