/*
 * Plays full-screen card reveal effects for a single card, a rank-up, a multi-card draw or a
 * surpass, then waits for a tap to leave. Show instantiates the prefab, and Initialize picks one
 * of four Start*Display methods by DisplayType. Each of these collects texture and effect asset
 * paths, loads them through one ABAssetModel and continues in its matching OnLoad*AssetFinish
 * callback. The callbacks spawn effect prefabs, put card textures into named child objects and
 * schedule later steps with Invoke, ending with AddButtonMessage, which lets a tap reach
 * OnScreenClick. OnScreenClick cancels all pending Invoke calls and leaves; OnDestroy releases the
 * loaded assets.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class CardTextureDisplay : UIPageControl
{
    public GameObject cardTexture;
    public GameObject background;
    public GameObject button;
    public GameObject cardButtonPref;
    public GameObject passButtn;

    /// <summary>
    /// Category and button name used to register the screen button with the course system.
    /// </summary>
    private string catagory = "TextureDisplay";
    private string btnName = "Screen";
    private Properties prop;
    private UIPageEventHandler OnClick;//UIPageEventHandler
    private Texture textureTemp;
    private List<Texture> multiTexture;
    private GameObject n_sfx;
    private string sfxPath = "UILocal/SFX/";
    private Vector3 sfxPostion = new Vector3(0, 0, -1);
    /// <summary>
    /// Indexed by card Quality, so qualities must be 0 to 3. Example: quality 2 loads
    /// "UILocal/SFX/care_show_blue".
    /// </summary>
    private string[] textureSFX = { "care_show_white", "care_show_green", "care_show_blue", "care_show_purple" };
    private string textureParentName = "care_show";
    /// <summary>
    /// All four children under "care_show" receive the same card texture in StartNormalDisplay.
    /// </summary>
    private string[] textureObjsName = { "care_1", "care_2", "care_3", "care_once" };
    private List<string> assetLoadingList;
    //rankup SFX
    private Game.RankupData rankUpData;
    private List<GameObject> ruCBParents;
    /// <summary>
    /// Rank-up effect prefabs, also indexed by Quality, here the quality of the next rank.
    /// </summary>
    private string[] rankUpSFX = { "care_evolution_white", "care_evolution_green", "care_evolution_blue", "care_evolution_purple" };
    /// <summary>
    /// Child path walked from the rank-up effect root to the object holding the card texture and
    /// the six material planes.
    /// </summary>
    private string[] ruSFXParents = { "Content", "center_rotation", "care01" };
    private string ruTextureName = "care_01";
    private string[] ruCBParentsName = { "Plane01", "Plane02", "Plane03", "Plane04", "Plane05", "Plane06" };
    /// <summary>
    /// Material planes are hidden at 3.0 s, before RankUpSFXFinish destroys the effect at 3.5 s.
    /// </summary>
    private float cbDestroyTime = 3.0f;
    private float rankUpSFXTime = 3.5f;
    private GameObject rankUpSFXObj;
    private Vector3 rankUpCBSize = new Vector3(0.1f, 0.1f, 1f);
    private Vector3 rankUpCBRotate = new Vector3(90, 0, 0);

    //SurpassSFx
    private GameObject surpassSFXObj;

    private ABAssetModel assetModel;

    /// <summary>
    /// Next card to reveal in a multi-card draw; PlayMultiTexture advances it.
    /// </summary>
    private int textureIndex;

    public class Properties
    {
        public Card[] card;
        public string backgroundName;
        public DisplayType type;
        public UIPageEventHandler OnScreenClick;//UIPageEventHandler
        public bool passBtnState;
        /// <summary>
        /// When true, OnScreenClick shows the bottom buttons again, undoing the hide done in Start.
        /// </summary>
        public bool bootomBtnState = true;
    }
    public enum DisplayType
    {
        Normal, RankUp, MultiGacha, Surpass
    }

    #region 開放方法和屬性
    /// <summary>
    /// Instantiates the prefab under parent and starts the display at once; the caller gets the
    /// component back.
    /// </summary>
    public static CardTextureDisplay Show(GameObject parent, Vector3 localPosition, Properties properties)
    {
        var newInstance = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardTextureDisplay") as GameObject);
        var dialog = newInstance.GetComponent<CardTextureDisplay>();

        dialog.transform.localPosition = localPosition;
        dialog.Initialize(properties);

        return dialog;
    }
    #endregion

    #region Unity events
    void Start()
    {
        // Bottom buttons stay hidden until OnScreenClick, and are only shown again there if
        // bootomBtnState is set.
        Main.Instance.HideBottomButtons(true);
        MainUIGeneral.AddCourseButton(button, catagory, btnName);
    }
    #endregion

    #region 由UI btn觸發的callbacks
    /// <summary>
    /// Called by timers only after an animation has played, so taps on the screen button send
    /// nothing while an effect is running.
    /// </summary>
    void AddButtonMessage()
    {
        if (button != null)
        {
            MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnScreenClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(button);
            KeyBindButton kBtn = button.AddComponent<KeyBindButton>();
            kBtn.Initialize(this.gameObject, KeyCode.Escape);
        }
    }
    #endregion


    #region 其他
    /// <summary>
    /// Every type leads to one Start*Display call, so assetModel is always set before CleanUp uses
    /// it. Any type other than the first three is treated as Surpass.
    /// </summary>
    void Initialize(Properties properties)
    {
        prop = properties;
        assetLoadingList = new List<string>();
        ChangeCardTexture(prop.card[0]);
        ChangeBackground(prop.backgroundName);
        OnClick = prop.OnScreenClick;
        SetupPassButton();
        // The pass button is set up hidden; only a multi-card draw with more than one card shows
        // it.
        ShowPassButton(false);
        if (prop.type == DisplayType.Normal)
        {
            StartNormalDisplay();
        }
        else if (prop.type == DisplayType.RankUp)
        {
            StartRankUpDisplay();
        }
        else if (prop.type == DisplayType.MultiGacha)
        {
            StartMultiGachaDisplay();
        }
        else
        {
            StartSurpassDisplay();
        }
    }
    /// <summary>
    /// Loads the card figure and the show effect for its quality; OnLoadNormalAssetFinish then
    /// displays card 0.
    /// </summary>
    void StartNormalDisplay()
    {
        List<string> assetList = new List<string>();
        string body = "Texture/Figure/" + prop.card[0].Info.Appearance.BodyName;
        assetList.Add(body);
        body = sfxPath + textureSFX[prop.card[0].Info.Quality];
        assetList.Add(body);
        assetLoadingList.AddRange(assetList);
        ABAssetModel.Listener abListener = new ABAssetModel.Listener();
        abListener.onLoadComplete += OnLoadNormalAssetFinish;
        assetModel = new ABAssetModel();
        assetModel.InceptTask(assetList, abListener);
    }

    /// <summary>
    /// Loads both the current and the next-rank figure, plus the next rank's show and rank-up
    /// effects. The next-rank assets are needed later, when RankUpSFXFinish replaces card 0 and
    /// calls StartNormalDisplay.
    /// </summary>
    void StartRankUpDisplay()
    {
        this.rankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData(prop.card[0].InfoID);
        CardInfo nextCardInfo = CommonData.Instance.CardInfoTable.Data[this.rankUpData.NextRankInfoID];
        List<string> assetList = new List<string>();
        string body = "Texture/Figure/" + prop.card[0].Info.Appearance.BodyName;
        assetList.Add(body);
        body = "Texture/Figure/" + nextCardInfo.Appearance.BodyName;
        assetList.Add(body);
        body = sfxPath + textureSFX[nextCardInfo.Quality];
        assetList.Add(body);
        body = sfxPath + rankUpSFX[nextCardInfo.Quality];
        assetList.Add(body);
        assetLoadingList.AddRange(assetList);
        ABAssetModel.Listener abListener = new ABAssetModel.Listener();
        abListener.onLoadComplete += OnLoadRankUpAssetFinish;
        assetModel = new ABAssetModel();
        assetModel.InceptTask(assetList, abListener);
    }
    /// <summary>
    /// One figure per card, but each distinct quality's effect only once. Example: qualities 1, 2,
    /// 1 give three figures and the green and blue effects.
    /// </summary>
    void StartMultiGachaDisplay()
    {
        List<string> assetList = new List<string>();
        List<int> sfxQualitys = new List<int>();

        for (int i = 0; i < prop.card.Length; i++)
        {
            string body = "Texture/Figure/" + prop.card[i].Info.Appearance.BodyName;
            assetList.Add(body);
            if (!sfxQualitys.Contains(prop.card[i].Info.Quality))
            {
                sfxQualitys.Add(prop.card[i].Info.Quality);
            }
        }

        for (int i = 0; i < sfxQualitys.Count; i++)
        {
            string body = sfxPath + textureSFX[sfxQualitys[i]];
            assetList.Add(body);
        }
        assetLoadingList.AddRange(assetList);
        ABAssetModel.Listener abListener = new ABAssetModel.Listener();
        abListener.onLoadComplete += OnLoadMultiAssetFinish;
        assetModel = new ABAssetModel();
        assetModel.InceptTask(assetList, abListener);
    }

    /// <summary>
    /// The same "care_surpass" path is added once per distinct quality found among the cards.
    /// </summary>
    void StartSurpassDisplay()
    {
        List<string> assetList = new List<string>();
        List<int> sfxQualitys = new List<int>();

        for (int i = 0; i < prop.card.Length; i++)
        {
            string body = "Texture/Figure/" + prop.card[i].Info.Appearance.BodyName;
            assetList.Add(body);
            if (!sfxQualitys.Contains(prop.card[i].Info.Quality))
            {
                sfxQualitys.Add(prop.card[i].Info.Quality);
            }
        }
        for (int i = 0; i < sfxQualitys.Count; i++)
        {
            string body = sfxPath + "care_surpass";
            assetList.Add(body);
        }

        assetLoadingList.AddRange(assetList);
        ABAssetModel.Listener abListener = new ABAssetModel.Listener();
        abListener.onLoadComplete += OnLoadSurpassAssetFinish;
        assetModel = new ABAssetModel();
        assetModel.InceptTask(assetList, abListener);
    }

    /// <summary>
    /// Assets must already be loaded by assetModel. The previous effect is destroyed first, so only
    /// one card effect is on screen at a time.
    /// </summary>
    void StartNormalDisplay(int index)
    {
        if (n_sfx != null)
        {
            Destroy(n_sfx);
        }

        string path = "Texture/Figure/" + prop.card[index].Info.Appearance.BodyName;
        Texture texture = assetModel.GetAsset(path) as Texture;
        textureTemp = texture;
        string source = sfxPath + textureSFX[prop.card[index].Info.Quality];
        GameObject item = assetModel.GetAsset(source) as GameObject;
        n_sfx = NGUITools.AddChild(base.gameObject, item);

        for (int j = 0; j < textureObjsName.Length; j++)
        {
            GameObject target = n_sfx.transform.FindChild(textureParentName).FindChild(textureObjsName[j]).gameObject;
            target.GetComponent<UITexture>().mainTexture = textureTemp;
        }
        GameAudioManager.PlaySound("Sound/UI/UI_showcard");
    }

    /// <summary>
    /// Runs at rankUpSFXTime. Card 0 is replaced by a default card of the next rank in the caller's
    /// array, then shown with the normal reveal.
    /// </summary>
    void RankUpSFXFinish()
    {
        CourseManager.Instance.NextStepForAnimationFinish();
        if (rankUpSFXObj != null)
        {
            Destroy(rankUpSFXObj);
        }
        prop.card[0] = MainUIGeneral.GenerateDefaultCard(this.rankUpData.NextRankInfoID);
        StartNormalDisplay(0);
    }

    /// <summary>
    /// Reveals the current card and schedules the next check in 2 s. Example with 3 cards: reveals
    /// at 0, 2 and 4 s, and taps are enabled at 6 s. OnScreenClick's CancelInvoke stops the chain,
    /// which is how the pass button skips.
    /// </summary>
    void PlayMultiTexture()
    {
        StartNormalDisplay(textureIndex);
        Invoke("MultiTexturePlayFinish", 2f);
        textureIndex++;
    }
    void MultiTexturePlayFinish()
    {
        if (textureIndex < prop.card.Length)
        {
            PlayMultiTexture();
        }
        else
        {
            AddButtonMessage();
        }

    }

    void HideAllMaterialSFXObj()
    {
        for (int i = 0; i < ruCBParents.Count; i++)
        {
            NGUITools.SetActive(ruCBParents[i], false);
        }
    }

    /// <summary>
    /// Plane i gets a card button only when material id i exists and is non-zero. Example:
    /// Materials {101, 0, 102} fill planes 0 and 2 and hide planes 1 and 3 to 5.
    /// </summary>
    void AddRankUpMaterialCardButton()
    {
        for (int i = 0; i < ruCBParents.Count; i++)
        {
            if (i < rankUpData.Materials.Count && rankUpData.Materials[i] != 0)
            {
                GameObject item = NGUITools.AddChild(ruCBParents[i], cardButtonPref);
                item.transform.localScale = rankUpCBSize;
                item.transform.localEulerAngles = rankUpCBRotate;
                item.transform.localPosition = new Vector3(0f, 10f, 0f);
                CardButton cardButton = item.GetComponent<CardButton>();
                cardButton.ShowNonLabelButton(MainUIGeneral.GenerateDefaultCard(this.rankUpData.Materials[i]), string.Empty, false);
            }
            else
            {
                NGUITools.SetActive(ruCBParents[i], false);
            }
        }
    }

    /// <summary>
    /// In surpass mode ruCBParents holds a single plane; a null material hides it instead.
    /// </summary>
    void AddSurpassMaterialCardButton(Card material)
    {
        for (int i = 0; i < ruCBParents.Count; i++)
        {
            if (material != null)
            {
                GameObject item = NGUITools.AddChild(ruCBParents[i], cardButtonPref);
                item.transform.localScale = rankUpCBSize;
                item.transform.localEulerAngles = rankUpCBRotate;
                item.transform.localPosition = new Vector3(0f, 10f, 0f);
                CardButton cardButton = item.GetComponent<CardButton>();
                cardButton.ShowNonLabelButton(material, string.Empty, false);
            }
            else
            {
                NGUITools.SetActive(ruCBParents[i], false);
            }
        }

    }

    /// <summary>
    /// Only hides the static card texture; the shown figures come from the effect prefabs.
    /// </summary>
    void ChangeCardTexture(Card card)
    {
        if (cardTexture != null && cardTexture.GetComponent<UITexture>() != null)
        {
            cardTexture.GetComponent<UITexture>().enabled = false;
        }
    }
    void ChangeBackground(string backgroundName)
    {
    }

    void PlaytakeMaterialSound()
    {
        GameAudioManager.PlaySound("Sound/UI/UI_sucking_card");
    }
    void PlaytakeCrySound()
    {
        GameAudioManager.PlaySound("Sound/SE/battle_cry");
    }

    /// <summary>
    /// The pass button uses the same OnScreenClick path as the screen, and Escape also triggers it.
    /// </summary>
    void SetupPassButton()
    {
        if (passButtn != null)
        {
            MainUIGeneral.AddCourseButton(passButtn, this.catagory, "passBtn");
            MainUIGeneral.AddUIButtonMessage(passButtn, this.gameObject, "OnScreenClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(passButtn);
            KeyBindButton kBtn = passButtn.AddComponent<KeyBindButton>();
            UILabel label = passButtn.GetComponentInChildren<UILabel>();
            label.text = MainUIGeneral.FormatString(5001410);
            kBtn.Initialize(this.gameObject, KeyCode.Escape);
        }
    }
    void ShowPassButton(bool show)
    {
        if (passButtn != null)
        {
            NGUITools.SetActive(passButtn, show);
        }
    }

    void OnLoadNormalAssetFinish(int index)
    {
        StartNormalDisplay(0);
        Invoke("AddButtonMessage", 0.6f);
    }

    /// <summary>
    /// Timeline from load completion: material sound at 2 s, material planes hidden at 3.0 s,
    /// rank-up finish at 3.5 s, taps enabled at 4.1 s.
    /// </summary>
    void OnLoadRankUpAssetFinish(int index)
    {
        CardInfo nextCardInfo = CommonData.Instance.CardInfoTable.Data[this.rankUpData.NextRankInfoID];
        string source = sfxPath + rankUpSFX[nextCardInfo.Quality];
        // The rank-up effect is chosen by the next rank's quality, but it first shows the current
        // card's figure.
        rankUpSFXObj = NGUITools.AddChild(base.gameObject, assetModel.GetAsset(source) as GameObject);
        string path = "Texture/Figure/" + prop.card[0].Info.Appearance.BodyName;
        textureTemp = assetModel.GetAsset(path) as Texture;
        //actual parents
        GameObject actualParent = rankUpSFXObj;
        for (int i = 0; i < ruSFXParents.Length; i++)
        {
            actualParent = actualParent.transform.FindChild(ruSFXParents[i]).gameObject;
        }

        GameObject target = actualParent.transform.FindChild(ruTextureName).gameObject;
        target.GetComponent<UITexture>().mainTexture = textureTemp;

        //generate rankup material card button
        ruCBParents = new List<GameObject>();
        for (int i = 0; i < ruCBParentsName.Length; i++)
        {
            ruCBParents.Add(actualParent.transform.FindChild(ruCBParentsName[i]).gameObject);
        }
        AddRankUpMaterialCardButton();

        Invoke("PlaytakeMaterialSound", 2);
        Invoke("AddButtonMessage", rankUpSFXTime + 0.6f);
        Invoke("HideAllMaterialSFXObj", cbDestroyTime);
        Invoke("RankUpSFXFinish", rankUpSFXTime);
    }

    /// <summary>
    /// The pass button only appears when there is more than one card to step through.
    /// </summary>
    void OnLoadMultiAssetFinish(int index)
    {
        textureIndex = 0;
        if (prop.card.Length > 1)
        {
            ShowPassButton(true);
        }
        PlayMultiTexture();

    }

    /// <summary>
    /// Needs at least two cards: card 0 is the figure and card 1 is shown as the consumed material.
    /// Timeline: material sound at 0.2 s, taps enabled and cry sound at 1.5 s, material plane
    /// hidden at 1.8 s.
    /// </summary>
    void OnLoadSurpassAssetFinish(int index)
    {
        string source = sfxPath + "care_surpass";
        surpassSFXObj = NGUITools.AddChild(base.gameObject, assetModel.GetAsset(source) as GameObject);
        string path = "Texture/Figure/" + prop.card[0].Info.Appearance.BodyName;
        textureTemp = assetModel.GetAsset(path) as Texture;
        GameObject actualParent = surpassSFXObj;
        // Only the first path element is walked here; the plane is reached through
        // center_rotation/care01 below it.
        actualParent = actualParent.transform.FindChild(ruSFXParents[0]).gameObject;

        GameObject target = actualParent.transform.FindChild(ruTextureName).gameObject;
        target.GetComponent<UITexture>().mainTexture = textureTemp;

        //generate surpass material card button
        ruCBParents = new List<GameObject>();
        ruCBParents.Add(actualParent.transform.FindChild("center_rotation").FindChild("care01").FindChild("Plane01").gameObject);

        AddSurpassMaterialCardButton(prop.card[1]);
        Invoke("PlaytakeMaterialSound", 0.2f);
        Invoke("AddButtonMessage", 1.5f);
        Invoke("HideAllMaterialSFXObj", 1.8f);
        Invoke("PlaytakeCrySound", 1.5f);
    }

    /// <summary>
    /// The collider is disabled first so a second tap cannot run this again. CancelInvoke then
    /// drops every pending timer (sounds, sequence steps, RankUpSFXFinish) before leaving.
    /// </summary>
    private void OnScreenClick(GameObject go)
    {
        go.GetComponent<BoxCollider>().enabled = false;
			CourseManager.Instance.NextStep (go.GetComponent<CourseButton> ());
        CancelInvoke();
        if (prop.bootomBtnState)
        {
            Main.Instance.HideBottomButtons(false);
        }
        LeaveFunction(OnClick);
    }

    /// <summary>
    /// Releases the loaded asset map; the spawned effect objects are children of this object and
    /// are not destroyed here.
    /// </summary>
    private void CleanUp()
    {
        textureTemp = null;
        if (multiTexture != null)
        {
            multiTexture.Clear();
            multiTexture = null;
        }
        n_sfx = null;
        if (ruCBParents != null)
        {
            ruCBParents.Clear();
            ruCBParents = null;
        }
        rankUpSFXObj = null;
        assetModel.ReleaseAssetMap();
        assetModel = null;
    }
    void OnDestroy()
    {
        CleanUp();
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion
}
