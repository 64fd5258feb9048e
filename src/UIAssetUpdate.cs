/*
 * Runs the asset-update step shown before the login page. It fetches an asset-to-bundle map and a
 * bundle version table, finds bundles whose version is not in Unity's cache, downloads them, then
 * loads the data tables and pushes "LoginPage". Show builds the panel and a bottom-left status
 * label. CheckUpdate then either downloads the version info or, when ABAssetModel is already
 * initialized, goes straight to OnLoadTableFinish. When bundles are expired, SetUIWeiget builds
 * the loading bar from a prefab and StartUpdateAsset starts the download, whose callbacks drive
 * the progress bars, record failures and retry them. Version errors and repeated download failures
 * end in a dialog whose action retries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;

public class UIAssetUpdate : UIPageManager.UIPage
{
    private UIPageManager manager;
    private GameObject panel;
    private GameObject contents;
    private UIPageManager.UIPage topPage;

    /// <summary>
    /// Filled by AssetVersionCompare from the two downloaded tables. Both stay empty when bundles
    /// are disabled, which leaves nothing expired.
    /// </summary>
    private Dictionary<string, string> assetToBundleMap = new Dictionary<string, string>();
    private Dictionary<string, int> versionMap = new Dictionary<string, int>();

    private WidgetsCollector widgets;

    /// <summary>
    /// Bundle paths still to download. ReloadFailedAssets refills this same list with the failed
    /// ones, so indexes in the loader callbacks refer to its current contents.
    /// </summary>
    private List<string> _expiredAssetList;
    private int currentAssetIndex;
    private int assetProgress;

    private GameObject remainLabelObj;

    private ABAssetModel assetModel;
    /// <summary>
    /// Bundle paths whose download reported an error in the current pass; each StartUpdateAsset
    /// creates a new list.
    /// </summary>
    private List<string> failedAssetList;
    private List<int> finishedIndexList;
    private List<string> tipList;
    private int tipIndex;

    /// <summary>
    /// Counts the ABAssetModel instances created by this page, only for the log line.
    /// </summary>
    private int constructCount;
    /// <summary>
    /// Number of progress callbacks seen in the current pass; it is the numerator of the bar and of
    /// the "n/total" label.
    /// </summary>
    private int loadingProgress;

    public override string Name
    {
        get { return "UIAssetUpdate"; }
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    /// <summary>
    /// Keeps the screen awake during downloads; OnDestroy restores the system setting.
    /// </summary>
    private void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// A repeated Show while the contents exist only changes the music and the stored top page. The
    /// panel is reused if it still exists, and the contents are rebuilt. This also happens after
    /// FakeHiding destroyed them, since a destroyed object compares equal to null.
    /// </summary>
    public override void Show(UIPageManager.UIPage topPage)
    {
        GameAudioManager.FadeTo(0.2f, "Sound/bgm/bgm_03");

        this.topPage = topPage;

        if (contents != null)
        {
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.name = "AssetUpdatePanel";
            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "AssetUpdateContents";
        contents.transform.localPosition = Vector3.zero;

        SetupRemainLabel();
        CheckUpdate();
    }

    /// <summary>
    /// CleanUp drops both references, so the next Show rebuilds the panel and the contents.
    /// </summary>
    public override void Hide()
    {
        if (panel != null)
        {
            DestroyImmediate(panel);
        }

        CleanUp();
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Anchored to the bottom-left with an offset of 8% of the width and 5% of the height. It shows
    /// the status text of each step and must exist before CheckUpdate, which writes to it.
    /// </summary>
    private void SetupRemainLabel()
    {
        GameObject labelTemplate = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;

        GameObject anchor = NGUITools.AddChild(contents);
        UIAnchor uiAnchor = anchor.AddComponent<UIAnchor>();
        uiAnchor.side = UIAnchor.Side.BottomLeft;
        uiAnchor.relativeOffset = new Vector2(0.08f, 0.05f);
        remainLabelObj = NGUITools.AddChild(anchor, labelTemplate);
        remainLabelObj.transform.localScale = new Vector3(26, 26, 1);

        remainLabelObj.GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
        remainLabelObj.GetComponent<UILabel>().text = string.Empty;
        remainLabelObj.transform.localPosition = new Vector3(0.0f, 0.0f, -120.0f);
    }

    /// <summary>
    /// Builds the loading bar from the AssetLoadingBar prefab. widgets must be set here before any
    /// widget property below is read, and the download starts only once this UI is ready.
    /// </summary>
    private void SetUIWeiget(GameObject parent)
    {
        UpdatePage.Instance.ShowTipInfo(false);

        GameObject assetLoadingBar = Resources.Load("UILocal/Prefabs/AssetLoadingBar") as GameObject;
        widgets = NGUITools.AddChild(contents, assetLoadingBar).GetComponent<WidgetsCollector>();

        UISliderThumbExtra sliderThumbExtra = LoadingSFX.AddComponent<UISliderThumbExtra>();
        sliderThumbExtra.Initialize(MainBar, new Vector2(1.0f, 1.0f), new Vector2());

        if (TipScreen != null)
        {
            MainUIGeneral.AddUIButtonMessage(TipScreen, gameObject, "OnBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(TipScreen);
        }

        tipList = CommonData.Instance.GetSortedLoadingTip();
        tipIndex = 0;
        TypewriterEffectEx typewriter = TipLabel.gameObject.GetComponent<TypewriterEffectEx>();
        if (typewriter != null)
        {
            Destroy(typewriter);
        }
        // The typewriter is replaced rather than reused so that the new text types from the
        // beginning.
        typewriter = TipLabel.gameObject.AddComponent<TypewriterEffectEx>();
        typewriter.eventListener = gameObject;
        // Index 0 needs at least one loading tip in the list.
        typewriter.FinalText = tipList[tipIndex];
        SetupBackgroundSize();

        StartUpdateAsset();
    }

    /// <summary>
    /// Scales the background to the screen width in UI units and keeps its aspect, then scales the
    /// logo by the same factor on both axes, since adjustX and adjustY come out equal. Example: a
    /// 1024x512 background, a 200x100 logo and a 1280-pixel screen with adjustment 1 give a factor
    /// of 1.25, a 1280x640 background and a 250x125 logo.
    /// </summary>
    private void SetupBackgroundSize()
    {
        float pixelSizeAdjustment = 1.0f;
        UIRoot rootPanel = NGUITools.FindInParents<UIRoot>(panel);
        if (rootPanel != null)
        {
            pixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(background.gameObject);
        }

        float screenWidth = Screen.width * pixelSizeAdjustment;

        float scaleRatioX = background.transform.localScale.x;
        float newScaleX = screenWidth / scaleRatioX;

        float newScaleY = (background.transform.localScale.y * newScaleX);

        float scaleRatioY = background.transform.localScale.y;
        float adjustX = screenWidth / scaleRatioX;
        float adjustY = newScaleY / scaleRatioY;

        background.transform.localScale = new Vector3(screenWidth, newScaleY, 1);

        Vector3 logoScale = logo.transform.localScale;
        logoScale.x *= adjustX;
        logoScale.y *= adjustY;
        logo.transform.localScale = logoScale;
    }

    private void CleanUp()
    {
        panel = null;
        contents = null;
    }

    /// <summary>
    /// Removes only the contents and shows the tip info again; the panel stays.
    /// </summary>
    private void FakeHiding()
    {
        UpdatePage.Instance.ShowTipInfo(true);
        Destroy(contents);
    }

    /// <summary>
    /// Every widget property reads the WidgetsCollector list of the AssetLoadingBar prefab by
    /// position, so reordering that list changes what each one returns. They are valid only after
    /// SetUIWeiget.
    /// </summary>
    private UISlider MainBar
    {
        get { return (widgets.collects[0] as GameObject).GetComponent<UISlider>(); }
    }

    private UILabel ProgressLabel
    {
        get { return (widgets.collects[2] as GameObject).GetComponent<UILabel>(); }
    }

    private UISlider DetailBar
    {
        get { return (widgets.collects[1] as GameObject).GetComponent<UISlider>(); }
    }

    private UILabel ProgressPercent
    {
        get { return (widgets.collects[3] as GameObject).GetComponent<UILabel>(); }
    }

    private UILabel MessageLabel
    {
        get { return (widgets.collects[4] as GameObject).GetComponent<UILabel>(); }
    }

    private GameObject LoadingSFX
    {
        get { return widgets.collects[5] as GameObject; }
    }

    private UILabel RemainLabel
    {
        get { return remainLabelObj.GetComponent<UILabel>(); }
    }

    private GameObject TipScreen
    {
        get { return widgets.collects[6] as GameObject; }
    }

    private UILabel TipLabel
    {
        get { return (widgets.collects[7] as GameObject).GetComponent<UILabel>(); }
    }

    private UITexture background
    {
        get { return (widgets.collects[8] as GameObject).GetComponent<UITexture>(); }
    }

    private UITexture logo
    {
        get { return (widgets.collects[9] as GameObject).GetComponent<UITexture>(); }
    }

#region Loading Resources, Save Resources, Check Versioning

    /// <summary>
    /// Also the retry action of the version-info error dialog, so it may run several times; the
    /// base URL is set again on each run.
    /// </summary>
    private void CheckUpdate()
    {
        ABAssetModel.DefaultBaseURL = GameApp.Instance.AssetURL;
        
        if (!ABAssetModel.Initialized)
        {
            RemainLabel.text = CommonData.Instance.TranslatedLocalString(101);
            DownloadVersionInfo();
        }
        else
        {
            OnLoadTableFinish();
        }
    }

    private void LoadTable()
    {
        RemainLabel.text = CommonData.Instance.TranslatedLocalString(104);

        // The finish and error handlers are assigned and so replace earlier ones. The process hook
        // is added with += and cleared in OnLoadTableFinish.
        CommonData.Instance.OnLoadTableFinish = OnLoadTableFinish;
        CommonData.Instance.OnLoadTableError = OnLoadTableError;
        CommonData.Instance.OnLoadFinishProcess += CheckCardSkillAvailable;
        CommonData.Instance.LoadDataFromCache();
    }

    /// <summary>
    /// An empty error means both tables were read. This includes the bundles-disabled path, where
    /// the maps stay empty, nothing is expired and the flow goes straight to LoadTable.
    /// </summary>
    private void OnDownloadVersionInfo(string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            RemainLabel.text = CommonData.Instance.TranslatedLocalString(103);

            ABAssetModel.Initialize(assetToBundleMap, versionMap);
            // Cache lookups in GetExpiredAssets wait until Caching.ready or the timeout.
            StartCoroutine(WaitForCachingReady(() =>
                {
                    _expiredAssetList = GetExpiredAssets();
                    if (_expiredAssetList.Count > 0)
                    {
                        SetUIWeiget(topPage.PagePanel.gameObject);
                    }
                    else
                    {
                        LoadTable();
                    }
                }));
        }
        else
        {
            //404 Not Found or other error.
            UpdatePage.Instance.ShowDialog(3, 10, 5, CheckUpdate, UIWidget.Pivot.TopLeft);
        }
    }

    /// <summary>
    /// Polls once per frame. After 60 seconds of frame time it stops waiting and runs the callback
    /// anyway, even if the cache is still not ready.
    /// </summary>
    IEnumerator WaitForCachingReady(System.Action callback)
    {
        float elapsedTime = 0f;
        Debug.Log("Waiting for caching.ready... ");
        while (!Caching.ready)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= 60)
            {
                break;
            }

            yield return null;
        }

        Debug.Log("Cache is ready.. " + elapsedTime.ToString());
        callback();
    }

    /// <summary>
    /// A failed pass is retried automatically while the count stays below this. The first pass and
    /// two retries can fail; the third failure shows a dialog and resets the count to 0.
    /// </summary>
    private int retryMaxTimes { get { return 3; } }

    private int autoRetryCount = 0;
    private int finishAssetCount;

    /// <summary>
    /// Bars and labels are reset only on a fresh pass. During automatic retries OnLoadAssetProgress
    /// ignores callbacks, so the display stays as the last visible pass left it.
    /// </summary>
    private void StartUpdateAsset()
    {
        currentAssetIndex = 0;
        assetProgress = 0;
        if (autoRetryCount == 0)
        {
            ProgressLabel.enabled = false;
            ProgressPercent.enabled = false;
            MainBar.sliderValue = 0.0f;
            DetailBar.sliderValue = 0.0f;
        }
        loadingProgress = 0;
        failedAssetList = new List<string>();
        finishedIndexList = new List<int>();
        MessageLabel.text = string.Empty;

        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadError = OnLoadAssetError;
        listener.onLoadProgress = OnLoadAssetProgress;
        listener.onLoadComplete = OnLoadAssetComplete;

        RemainLabel.text = CommonData.Instance.TranslatedLocalString(2);
        DownloadAssets(_expiredAssetList, listener);
    }

    /// <summary>
    /// Each call counts one more step. With 8 expired bundles, the third call sets the bar to
    /// 0.375. When progress is at least 1, it also sets the label to "3/8" and the percent to
    /// "37.5%".
    /// </summary>
    void OnLoadAssetProgress(int index, float progress)
    {
        if (autoRetryCount > 0)
        {
            return;
        }

        if (!ProgressLabel.enabled)
        {
            ProgressLabel.enabled = true;
        }

        if (!ProgressPercent.enabled)
        {
            ProgressPercent.enabled = true;
        }

        currentAssetIndex = index;
        finishedIndexList.Add(index);
        ++loadingProgress;

        string symbol = "%";
        if (progress >= 1.0f)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.AppendFormat("{0}/{1}", loadingProgress, _expiredAssetList.Count);
            ProgressLabel.text = builder.ToString();

            ProgressPercent.text = ((float)loadingProgress / (float)_expiredAssetList.Count * 100f).ToString("f1") + symbol;
        }

        MainBar.sliderValue = (float)loadingProgress / (float)_expiredAssetList.Count;
    }

    /// <summary>
    /// Reached through the wrapper from DownloadAssets once the pass ends.
    /// </summary>
    void OnLoadAssetComplete(int index)
    {
        MainBar.sliderValue = 1.0f;
        DetailBar.sliderValue = 1.0f;

        if (ProgressLabel != null)
        {
            string contents = "loading";
            string dot = ".";
            string[] textList = 
            { 
                contents + dot, 
                contents + dot + dot, 
                contents + dot + dot + dot ,
                contents + dot + dot + dot + dot,
            };

            ProgressLabel.text = contents;
            // Started by name so OnLoadTableFinish can stop it with StopCoroutine(string).
            StartCoroutine("UpdateProgressLabel", textList);
        }

        if (failedAssetList.Count == 0)
        {
            LoadTable();
        }
        else
        {
            autoRetryCount++;
            if (autoRetryCount < retryMaxTimes)
            {
                ReloadFailedAssets();
            }
            else
            {
                // The dialog's action retries only the failed bundles, like an automatic retry.
                // The count restarts, so the next pass shows progress again.
                string content = string.Format(MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(4)), failedAssetList.Count);
                UpdatePage.Instance.ShowDialog(3, content, 5, ReloadFailedAssets, UIWidget.Pivot.TopLeft);

                autoRetryCount = 0;
            }
        }
    }

    /// <summary>
    /// index is a position in _expiredAssetList as passed to DownloadAssets.
    /// </summary>
    void OnLoadAssetError(int index, string error)
    {
        Debug.LogWarning(string.Format("Failed to download {0}, {1}, {2}.", index, _expiredAssetList[index], error));
        failedAssetList.Add(_expiredAssetList[index]);
    }

    /// <summary>
    /// Never ends by itself: the index wraps from 3 back to 0 every 0.5 seconds until the coroutine
    /// is stopped.
    /// </summary>
    IEnumerator UpdateProgressLabel(string[] textList)
    {
        int index = 0;
        while (index < textList.Length)
        {
            if (ProgressLabel != null)
            {
                ProgressLabel.text = textList[index];
            }
            yield return new WaitForSeconds(0.5f);
            index = ++index == textList.Length ? 0 : index;
        }
    }

    /// <summary>
    /// Advances and wraps: with 3 tips it gives 1, 2, 0 and so on. Returns -1 when no tips are
    /// loaded.
    /// </summary>
    int NextTipIndex()
    {
        if (tipList != null)
        {
            tipIndex = ++tipIndex >= tipList.Count ? 0 : tipIndex;
            return tipIndex;
        }
        return -1;
    }

    /// <summary>
    /// Ends with a slash so a file name can be appended directly.
    /// </summary>
    public string DataPath
    {
        get { return Application.persistentDataPath + "/"; }
    }

    /// <summary>
    /// With bundles disabled no download happens, and the empty error string reports success.
    /// </summary>
    public void DownloadVersionInfo()
    {
        if (GameApp.Instance.IsAssetBundleEnabled)
        {
            string assetMapUrl = GameApp.Instance.AssetURL + "assetMap.txt";
            string versionMapUrl = GameApp.Instance.AssetURL + "bundleTable.txt";
            StartCoroutine(AssetVersionCompare(assetMapUrl, versionMapUrl, OnDownloadVersionInfo));
        }
        else
        {
            OnDownloadVersionInfo(string.Empty);
        }
        
    }

    /// <summary>
    /// Both requests start when the WWW objects are built and are then awaited one after the other.
    /// An empty error string means success; otherwise the messages are joined with a newline.
    /// </summary>
    IEnumerator AssetVersionCompare(string assetMapUrl, string versionMapUrl, System.Action<string> callback)
    {
        using (WWW wAssetMap = new WWW(assetMapUrl))
        using (WWW wVersionMap = new WWW(versionMapUrl))
        {
            yield return wAssetMap;  
            RemainLabel.text = CommonData.Instance.TranslatedLocalString(102);
            yield return wVersionMap;

            string error = string.Empty;
            if (string.IsNullOrEmpty(wAssetMap.error) && string.IsNullOrEmpty(wVersionMap.error))
            {
                assetToBundleMap = ParseAssetMapText(wAssetMap.text);
                versionMap = ParseVersionMapText(wVersionMap.text);
            }
            else
            {
                if (!string.IsNullOrEmpty(wAssetMap.error))
                {
                    error = wAssetMap.error;
                    Debug.LogWarning(assetMapUrl + " " + wAssetMap.error);
                }
                if (wVersionMap.error != null)
                {
                    error = error + '\n' + wVersionMap.error;
                    Debug.LogWarning(versionMapUrl + " " + wVersionMap.error);
                }
            }
            
            callback(error);
        }
    }

    IEnumerator LoadAssetsInfo(string assetMapUrl, string versionMapUrl, System.Action<WWW, WWW> callback)
    {
        using (WWW wAssetMap = new WWW(assetMapUrl))
        using (WWW wVersionMap = new WWW(versionMapUrl))
        {
            yield return wAssetMap;
            yield return wVersionMap;
            callback(wAssetMap, wVersionMap);
        }
    }

    /// <summary>
    /// Each non-empty line is a key, a tab and a value, with a trailing carriage return removed. A
    /// line without a tab throws, and Dictionary.Add throws on a repeated key.
    /// </summary>
    Dictionary<string, string> ParseAssetMapText(string atbText)
    {
        Dictionary<string, string> table = new Dictionary<string, string>();

        string[] lines = atbText.Split("\n".ToCharArray());
        foreach (string line in lines)
        {
            if (line.Length == 0)
                continue;
            string tempString = line;
            if (tempString.EndsWith("\r"))
            {
                tempString = tempString.Substring(0, tempString.Length - 1); // iOS
            }
            string[] words = tempString.Split("\t".ToCharArray());
            table.Add(words[0], words[1]);
        }

        return table;
    }

    Dictionary<string, int> ParseVersionMapText(string vmText)
    {
        Dictionary<string, int> table = new Dictionary<string, int>();

        string[] lines = vmText.Split("\n".ToCharArray());
        for (int i = 0; i < lines.Length; i += 2)
        {
            if (lines[i].Length == 0)
                continue;
            string tempString = lines[i];
            if (tempString.EndsWith("\r"))
            {
                tempString = tempString.Substring(0, tempString.Length - 1); // iOS
            }
            string[] words = tempString.Split("\t".ToCharArray());
            table.Add(words[0], int.Parse(words[1]));
        }

        return table;
    }

    /// <summary>
    /// Walks the bundle names in the asset map, where several assets can share one bundle. Bundles
    /// missing from the version table are skipped, and a bundle already found cached is skipped on
    /// later visits. The HashSet keeps each expired bundle only once. The cache is checked by the
    /// URL-escaped name plus ".unity3d" and the table version.
    /// </summary>
    public List<string> GetExpiredAssets()
    {
        HashSet<string> expiredAssets = new HashSet<string>();
        HashSet<string> cachedBundle = new HashSet<string>();

        int version = 0;
        string bundleName = string.Empty;
        string escapedBundleName = string.Empty;

        foreach (string assetPath in assetToBundleMap.Values)
        {
            bundleName = assetPath + ".unity3d";
            if (cachedBundle.Contains(assetPath) || !versionMap.TryGetValue(assetPath, out version))
            {
                continue;
            }

            escapedBundleName = WWW.EscapeURL(bundleName);

            if (Caching.IsVersionCached(escapedBundleName, version))
            {
                cachedBundle.Add(assetPath);
            }
            else
            {
                expiredAssets.Add(assetPath);
            }
        }

        List<string> expiredList = new List<string>(expiredAssets);
        Debug.Log("ExpiredAssets : " + string.Join(", ", expiredList.ToArray()));
        return expiredList;
    }

    /// <summary>
    /// onLoadComplete is wrapped before cachedVersion is assigned. The lambda captures the
    /// variable, so it sees the dictionary loaded below. On the bundles-disabled path the variable
    /// stays null, and only the original handler runs.
    /// </summary>
    public void DownloadAssets(List<string> assetList, ABAssetModel.Listener listener)
    {
        Dictionary<string, int> cachedVersion = null;
        ABAssetModel.Listener.FnCompleteHandler oldCallback = listener.onLoadComplete;
        listener.onLoadComplete = (index) =>
            {
                if (cachedVersion != null)
                {
                    _SaveCachedVersion(cachedVersion, DataPath + "cachedVersion.txt");
                }
                oldCallback(index);
            };

        if (GameApp.Instance.IsAssetBundleEnabled)
        {
            cachedVersion = _LoadCachedVersion(DataPath + "cachedVersion.txt");
            assetModel = new ABAssetModel();
            assetModel.WorkerCount = 5;
            assetModel.StartCaching(assetList, listener);
            ++constructCount;
            Debug.Log("AssetModel Creat Time :" + constructCount);
        }
        else
        {
            listener.onLoadComplete(assetList.Count);
        }
    }

    void _SaveCachedVersion(Dictionary<string, int> cachedVersion, string fileName)
    {
    }

    Dictionary<string, int> _LoadCachedVersion(string fileName)
    {
        Dictionary<string, int> ret = new Dictionary<string, int>();
        return ret;
    }

    /// <summary>
    /// The failed bundles are copied into the same list object before the failed list is cleared.
    /// StopAllCoroutines also stops the loading-label animation started by OnLoadAssetComplete.
    /// </summary>
    void ReloadFailedAssets()
    {
        _expiredAssetList.Clear();
        _expiredAssetList.AddRange(failedAssetList);
        failedAssetList.Clear();
        failedAssetList = null;

        StopAllCoroutines();
        StartUpdateAsset();
    }

#endregion

#region external event handling

    /// <summary>
    /// Skill IDs of 0 or less are treated as empty slots. A card with several unknown skill IDs is
    /// listed only once.
    /// </summary>
    public void CheckCardSkillAvailable()
    {
        HashSet<string> errorIDs = new HashSet<string>();
        foreach (var card in CommonData.Instance.CardInfoTable.Data.Values)
        {
            for (int i = 0; i < card.m_SkillIDs.Length; ++i)
            {
                int skillId = card.m_SkillIDs[i];
                if (skillId > 0 && !CommonData.Instance.SkillLvTable.Data.ContainsKey(skillId))
                {
                    errorIDs.Add(card.ID.ToString());
                }
            }
        }

        if (errorIDs.Count > 0)
        {
            Debug.LogWarning("Card Data Skill Error!, Error IDs :" + string.Join(", ", errorIDs.ToArray()));
        }
    }

    /// <summary>
    /// Order: record the data version, start the store, stop the loading label, drop the load hook,
    /// hide the contents, then push the login page.
    /// </summary>
    private void OnLoadTableFinish()
    {
        GameApp.Instance.DataVersion = CommonData.Instance.DataVersionTable.Version;

        AppStoreManager.Instance.Initialize();

        StopCoroutine("UpdateProgressLabel");
        CommonData.Instance.OnLoadFinishProcess = null;

        FakeHiding();

        UpdatePage.Instance.PageManager.PushPage("LoginPage");
    }

    private void OnLoadTableError()
    {

    }

    private void TestPause()
    {
        Debug.Log("TestPause");
        ABAssetModel.PauseAll();
    }

    private void TestResume()
    {
        Debug.Log("TestResume");
        ABAssetModel.ResumeAll();
    }

    /// <summary>
    /// Downloads are paused while the app is in the background and resumed when it returns.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            ABAssetModel.PauseAll();
        }
        else
        {
            ABAssetModel.ResumeAll();
        }
    }

    /// <summary>
    /// Each tap on the tip screen replaces the typewriter with one that shows the next tip,
    /// wrapping back to the first.
    /// </summary>
    private void OnBtnClick(GameObject src)
    {
        if (src == TipScreen)
        {
            TypewriterEffectEx typewriter = TipLabel.gameObject.GetComponent<TypewriterEffectEx>();
            if (typewriter != null)
            {
                Destroy(typewriter);
            }
            typewriter = TipLabel.gameObject.AddComponent<TypewriterEffectEx>();
            typewriter.eventListener = gameObject;
            typewriter.FinalText = tipList[NextTipIndex()];
        }
    }

    string VerfyTipContents(string tip)
    {
        tip = tip.Replace(" ", "\n");
        return tip;
    }

#endregion

    private void OnDestroy()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        widgets = null;
        assetModel = null;

        MRelease.ClearAllObjectPoint(this);
    }
}
