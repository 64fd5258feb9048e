/*
 * Plays the result screen after a card has been fed: the gained card exp and second-skill exp are
 * counted into bars and labels one level at a time, and then the end state is shown. Initialize
 * scales the gains by the ratio, works out the end state ahead of time in finalCard, builds the
 * widgets and loads two effect prefabs. When loading ends, the card-exp loop starts. In that loop,
 * ExpCount steps mainCard forward and starts a 0.4 s count, and SliderCountEnd schedules the next
 * step through Invoke. The skill-exp loop (SkExpCount and SkillSliderCountEnd) follows the same
 * pattern and runs next. Screen taps skip steps, and CountFinish cancels every pending Invoke and
 * shows finalCard.
 */
using UnityEngine;
using System.Collections;
using Game;
using System.Collections.Generic;

/// <summary>
/// Instances are made from a prefab by Show, and Initialize must run before the asset callback
/// starts the count.
/// </summary>
public class FeedCaculatePage : MonoBehaviour {
    public delegate void CallBack();
    public UILabel titleLabel;
    public UIImageButton backBtn;
    public UIImageButton passBtn;
    public UILabel cardName;
    public GameObject cardBtnPos;
    public UILabel cardRamainLabel;
    public UILabel lv;
    public UILabel lvValue;
    public UILabel exp;
    public UILabel expValue;
    public UILabel lastExp;
    public UILabel lastExpValue;
    public GameObject expBar;
    public GameObject skExpObj;
    public UILabel skExpLabel;
    public UILabel lastSkExp;
    public UILabel lastSkExpValue;
    public GameObject skExpBar;
    public List<UILabel> properties;
    public List<SkillInfoBar> skillBar;
    
    /// <summary>
    /// String IDs for the four property labels, matched by position to the HealthPoint, SKillPoint,
    /// AttackValue and IntPoint values built in the setup methods.
    /// </summary>
    int[] propertyStrIDs = { 5000122,
                             5000123,
                             5000124,
                             5000125 };
    /// <summary>
    /// Working card that the count loops raise step by step, so it always matches what the bars are
    /// showing.
    /// </summary>
    Card mainCard;
    /// <summary>
    /// End state worked out once in Initialize and used when a count finishes or is skipped.
    /// </summary>
    Card finalCard;
    /// <summary>
    /// Gains after the ratio is applied; these stay fixed, while totalExpTemp and totalSkExpTemp
    /// count down what is still left to animate.
    /// </summary>
    int expTotal;
    int skExpTotal;
    /// <summary>
    /// Only decides whether the skill-up effect plays; the skill count itself is driven by
    /// skExpTotal.
    /// </summary>
    int skillLVGain;
    float expRatio;
    /// <summary>
    /// Scale of the level label, taken before any tween runs, so that repeated level-up pops always
    /// start from the same size.
    /// </summary>
    Vector3 labelBasicSize;
    CallBack OnBack;
    UICountSlider countSlider;
    UICountLabel countLabel;
    UICountSlider countSkSlider;
    UICountLabel countSkLabel;
    CardButton cardButton;
    /// <summary>
    /// Sends screen taps to PassLevel while false and to PassSkillLevel once ExpCountFinish has set
    /// it.
    /// </summary>
    bool isExpCountFinish;
    /// <summary>
    /// Full-screen tap catcher used to skip animation steps; it is destroyed when the skill count
    /// ends or everything finishes.
    /// </summary>
    GameObject screenBtn;
    ABAssetModel assetModel;
    GameObject lvUpSFX;
    GameObject skillUpSFX;

    /// <summary>
    /// Loads the page prefab from Resources, adds it under the parent and initializes it at once,
    /// so the returned page is already counting.
    /// </summary>
    public static FeedCaculatePage Show(GameObject parent, Vector3 localPosition, Card card, int exp, float expRatio, int skillLVGain, int skillExp, CallBack onBackFN)
    {
        FeedCaculatePage page = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/FeedCaculatePage") as GameObject).GetComponent<FeedCaculatePage >();
        page.transform.localPosition = localPosition;
        page.Initialize(card, exp, expRatio, skillLVGain, skillExp, onBackFN);
        return page;
    }

    // Use this for initialization
    void Start () {
	}

    /// <summary>
    /// The order matters: the surplus exp is folded in before finalCard is simulated, the label
    /// scale is read before any tween, and the widgets, including the counters, exist before the
    /// asset callback can start ExpCount.
    /// </summary>
    public void Initialize(Card card, int exp, float ratio, int skillLVGain, int skillExp, CallBack onBackFN)
    {
        card.CopyTo(ref mainCard);
        // The product is truncated toward zero. For example, exp 101 at ratio 1.5 gives 151.5,
        // which becomes 151; the skill exp below is cut the same way.
        expTotal = (int)(exp * ratio);
        expRatio = ratio;

        skExpTotal = (int)(skillExp * ratio);
        this.skillLVGain = skillLVGain;

        OnBack = onBackFN;
        // A card already holding exp at or past its requirement has the excess moved into
        // expTotal, so both the simulation and the count start from a full bar.
        HandleSurpassCardExp(ref mainCard, ref expTotal);
        finalCard = GenerateFinialCard(mainCard, expTotal, skExpTotal);
        labelBasicSize = lvValue.transform.localScale;

        SetupUIWidget(mainCard);

        // The level-up and skill-up effect prefabs are loaded through ABAssetModel, and
        // LoadAssetFinish is the completion callback that starts the animation.
        List<string> fileLoaderList = new List<string>();
        fileLoaderList.Add("UILocal/SFX/level_up_ball");
        fileLoaderList.Add("UILocal/SFX/ui_skill_up");

        ABAssetModel.Listener abAssetListener = new ABAssetModel.Listener();
        abAssetListener.onLoadComplete = LoadAssetFinish;

        assetModel = new ABAssetModel();
        assetModel.InceptTask(fileLoaderList, abAssetListener);
    }

    /// <summary>
    /// Begins the card-exp count. A card already at max level skips straight to the skill stage.
    /// </summary>
    void LoadAssetFinish(int index)
    {
        if (!mainCard.IsMaxLevel)
        {
            // 於最大等級，不執行StartExpCount函數流程，直接執行ExpCountFinish
            StartExpCount();
        }
        else
        {
            ExpCountFinish();
        }        
    }

    /// <summary>
    /// Replays the same level arithmetic as the count loops, but on a separate card with no
    /// animation, so the end state is known before the count starts and can be shown at once when
    /// the user skips.
    /// </summary>
    Card GenerateFinialCard(Card mainCard, int exp, int skExp)
    {
        Card card = null;
        mainCard.CopyTo(ref card);

        int retExp = exp;

        while (retExp > 0)
        {
            if (card.IsMaxLevel)
                break;

            // Each full level's worth is used up and exp resets to 0, and the rest stays as
            // partial exp. For example, 250 exp with 100 needed and then 120 needed gives two
            // levels and 30 exp.
            if ((retExp - card.ExpToNextLV) >= 0)
            {
                retExp -= card.ExpToNextLV;
                card.Level++;
                card.Exp = 0;
            }
            else
            {
                card.Exp += retExp;
                break;
            }
        }

        int retSkExp = skExp;

        // Only the skill at index 1 takes skill exp, and it stops at that skill's max level.
        int maxLv = card.GetMaxSkillLevel(1);//第二技能的技能等級
        while (retSkExp > 0)
        {
            if (card.GetSkillLevel(1) >= maxLv)
                break;

            int expToNextLV = card.GetSkillExpToNextLV(1);//第二技能到下一等級的經驗
            // The test is strict, so an exact match falls through to the else branch. There the
            // exp is added, and the level is raised if nothing more is needed (50 needed, 50
            // given: level +1, exp 0).
            if ((retSkExp - expToNextLV) > 0)
            {
                retSkExp -= expToNextLV;
                card.SkillLevelList[1]+= 1;//技能等級+1
                card.SkillExpList[1] = 0;
            }
            else 
            {
                card.SkillExpList[1] += retSkExp;
                if (card.GetSkillExpToNextLV(1) <= 0)
                {
                    card.SkillLevelList[1] += 1;
                    card.SkillExpList[1] = 0;
                }
                    

                break;
            }
        }

        return card;
    }

    /// <summary>
    /// SetupCardButton must run before SetupCardData, which fills the button, and SetupCounter must
    /// run before any count starts.
    /// </summary>
    void SetupUIWidget(Card mainCard)
    {
        SetupTopBar();
        SetupCardButton();
        SetupCardData(mainCard);
        SetupCounter();
        SetupScreenButton();
        SetupLabelTweenAlpha();
    }

    void SetupTopBar()
    {
        titleLabel.text = CommonData.Instance.TranslatedString(5000171);
        backBtn.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000011);
        passBtn.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000183);
        // Both button colliders are moved to z -10, ahead of the full-screen catcher at -5, so
        // these two buttons keep their own clicks.
        backBtn.GetComponent<BoxCollider>().center = new Vector3(0, 0, -10);
        passBtn.GetComponent<BoxCollider>().center = new Vector3(0, 0, -10);
        MainUIGeneral.AddUIButtonMessage(backBtn.gameObject, gameObject, "OnBtnClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonMessage(passBtn.gameObject, gameObject, "OnBtnClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(backBtn.gameObject);
        MainUIGeneral.AddDoubleClickPreventer(passBtn.gameObject);
        MainUIGeneral.AddUIButtonSoundPlayer(backBtn.gameObject, MainUIGeneral.SoundCancel);
        MainUIGeneral.AddUIButtonSoundPlayer(passBtn.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(backBtn.gameObject, "FeedCaculatePage", "Back");
        MainUIGeneral.AddCourseButton(passBtn.gameObject, "FeedCaculatePage", "Pass");

        // Escape is bound to the back button.
        KeyBindButton backBtnBind = backBtn.gameObject.AddComponent<KeyBindButton>();
        backBtnBind.Initialize(this.gameObject, KeyCode.Escape);
    }

    void SetupCardButton()
    {
        // The card button gets its own UIPanel at z -30 next to cardBtnPos, and it is disabled so
        // it only displays the card.
        GameObject uiPanelRoot = NGUITools.AddChild(cardBtnPos.transform.parent.gameObject);
        uiPanelRoot.AddComponent<UIPanel>();
        uiPanelRoot.transform.localPosition = new Vector3(0.0f, 0, -30);
        CardButton cardBtn = NGUITools.AddChild(uiPanelRoot, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
        cardBtn.transform.localPosition = this.cardBtnPos.transform.localPosition;
        cardBtn.isEnabled = false;
        this.cardButton = cardBtn;
    }

    void SetupCardData(Card card)
    {
        cardButton.ShowCardButton(card);
        int[] lastExpColorIDs = { 5000194,
                                  5000195,
                                  5000196 };
        Color[] col = { new Color(1.0f, 1.0f, 1.0f), //白色
                        new Color(0.2745098f, 1.0f, 0.2509804f), //綠色
                        new Color(1.0f, 0.2509804f, 0.8862745f) }; //紫色

        List<float> allRatio = CommonData.Instance.GameSettings.GetFeedCardRatio();
        // expRatio is expected to be one of the configured feed ratios. Its position, 0 to 2,
        // picks both the format string for lastExp and the colour.
        int colIndex = allRatio.IndexOf(expRatio);

        lv.text = CommonData.Instance.TranslatedString(5000173);
        exp.text = CommonData.Instance.TranslatedString(5000174);
        lastExp.text = string.Format(MainUIGeneral.FormatString(lastExpColorIDs[colIndex]), expRatio);

        skExpLabel.text= CommonData.Instance.TranslatedString(5000174);//經驗
        lastSkExp.text = CommonData.Instance.TranslatedString(5000175); //下一等級還需
        // Position 0 leaves the label's existing colour as it is, and only positions 1 and 2
        // recolour it.
        if (colIndex > 0)
            lastExp.color = col[colIndex];
        lastExpValue.text = string.Empty;

        cardRamainLabel.text = string.Empty;
        cardName.text = card.Info.Name;
        lvValue.text = card.Level.ToString() + "/" + card.MaxLV.ToString();

        if (!card.IsMaxLevel)
        {
            expValue.text = card.Exp.ToString();
        }
        else
        {
            // At max level, the exp value shows the table's required exp for level minus one, in
            // place of the current exp.
            expValue.text = CommonData.Instance.CardLevelTable.RequiredExp( card.Level - 1, card.Info.m_ExpType).ToString();
        }

        if (expBar != null && expBar.GetComponent<UISlider>() != null)
        {
            // Fill is current over required exp; for example, 30 of 120 gives 0.25. At max level
            // the bar is shown full.
            if (!card.IsMaxLevel)
                expBar.GetComponent<UISlider>().sliderValue = (float)card.Exp / (float)card.RequiredExp;
            else
                expBar.GetComponent<UISlider>().sliderValue = 1.0f;
        }            

        int[] propertyVals = { card.HealthPoint, 
                               card.SKillPoint,
                               card.AttackValue,
                               card.IntPoint } ;
       
        // properties may hold at most four labels, because both the ID array and the value array
        // have four entries.
        for (int i=0; i<properties.Count; i++)
            properties[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), propertyVals[i]);
        // Bar i shows skill 1 - i, so bar 0 shows skill index 1. Bar 1 and all bars for equipment
        // cards are hidden, and equipment cards also hide the skill exp block.
        for (int i = 0; i < skillBar.Count; i++)
        {
            // Only non-equipment cards show skills, and only the bar whose index maps to skill 1
            // is filled.
            if (card.Info.Type != CardType.Equipment && (1 - i) != 0)//card.Info.Type != CardType.Equipment顯示卡片技能
            {
               
                //顯示卡片技能資訊
                skillBar[i].ShowSkillInfomation(card, 1 - i);
             
                //計算 最多的技能經驗
                bool isMaxSKLevel = card.GetSkillLevel(1 - i) >= card.GetMaxSkillLevel(1 - i);
                // The bar is full when the skill is at max level or when its required exp is 0,
                // which also avoids dividing by zero.
                float sliderRate = (!isMaxSKLevel && card.GetSkillRequiredExp(1 - i) != 0) ? (float)card.GetSkillExp(1 - i) / (float)card.GetSkillRequiredExp(1 - i) : 1.0f;
               
                //顯示技能經驗
                NGUITools.SetActive(skExpObj, true);
                if (skExpBar.GetComponent<UISlider>() != null)
                {
                    skExpBar.GetComponent<UISlider>().sliderValue = sliderRate;//傳入大拉霸的值為目前經驗/所需經驗
                }
                if (lastSkExpValue != null)
                {
                    // Shows the exp still needed for the next skill level, and 0 once the skill is
                    // maxed.
                    lastSkExpValue.text = (!isMaxSKLevel) ? card.GetSkillExpToNextLV(1-i).ToString() : "0";
                }
                
            }
            else
            {
                
                NGUITools.SetActive(skillBar[i].gameObject, false);
                if (card.Info.Type == CardType.Equipment)
                    NGUITools.SetActive(skExpObj, false);
            }
        }
    }

    /// <summary>
    /// Same as SetupCardData without the skill section. It is used when the card-exp count ends, so
    /// the skill bar keeps its pre-count values until the skill stage runs.
    /// </summary>
    void SetupCardDataWithoutSkill(Card card)
    {
        cardButton.ShowCardButton(card);
        int[] lastExpColorIDs = { 5000194,
                                  5000195,
                                  5000196 };
        Color[] col = { new Color(1.0f, 1.0f, 1.0f), //白色
                        new Color(0.2745098f, 1.0f, 0.2509804f), //綠色
                        new Color(1.0f, 0.2509804f, 0.8862745f) }; //紫色

        List<float> allRatio = CommonData.Instance.GameSettings.GetFeedCardRatio();
        int colIndex = allRatio.IndexOf(expRatio);

        lv.text = CommonData.Instance.TranslatedString(5000173);
        exp.text = CommonData.Instance.TranslatedString(5000174);
        lastExp.text = string.Format(MainUIGeneral.FormatString(lastExpColorIDs[colIndex]), expRatio);
        skExpLabel.text = CommonData.Instance.TranslatedString(5000174);//經驗
        lastSkExp.text = CommonData.Instance.TranslatedString(5000175); //下一等級還需

        if (colIndex > 0)
            lastExp.color = col[colIndex];
        lastExpValue.text = string.Empty;

        cardRamainLabel.text = string.Empty;
        cardName.text = card.Info.Name;
        lvValue.text = card.Level.ToString() + "/" + card.MaxLV.ToString();
        if (!card.IsMaxLevel)
        {
            expValue.text = card.Exp.ToString();
        }
        else
        {
            expValue.text = CommonData.Instance.CardLevelTable.RequiredExp(card.Level - 1, card.Info.m_ExpType).ToString();
        }

        if (expBar != null && expBar.GetComponent<UISlider>() != null)
        {
            if (!card.IsMaxLevel)
                expBar.GetComponent<UISlider>().sliderValue = (float)card.Exp / (float)card.RequiredExp;
            else
                expBar.GetComponent<UISlider>().sliderValue = 1.0f;
        }

        int[] propertyVals = { card.HealthPoint, 
                               card.SKillPoint,
                               card.AttackValue,
                               card.IntPoint} ;

        for (int i=0; i<properties.Count; i++)
            properties[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), propertyVals[i]);
    }

    /// <summary>
    /// Adds count components to the exp bar, the exp label, the skill bar and the skill
    /// remaining-exp label; each is skipped if its target is missing.
    /// </summary>
    void SetupCounter()
    {
        if (expBar != null)
        {
            countSlider = expBar.AddComponent<UICountSlider>();
        }


        if (expValue != null)
        {
            countLabel = expValue.gameObject.AddComponent<UICountLabel>();
        }

        if (skExpBar != null)
        {
            countSkSlider = skExpBar.AddComponent<UICountSlider>();
        }
        if (lastSkExpValue != null)
        {
            countSkLabel = lastSkExpValue.gameObject.AddComponent<UICountLabel>();
        }
    }

    /// <summary>
    /// Replaces any TweenAlpha on the ratio label with a 0.3 s ping-pong fade to 0, which makes the
    /// label blink.
    /// </summary>
    void SetupLabelTweenAlpha()
    {
        TweenAlpha tweenAlpha = lastExp.gameObject.GetComponent<TweenAlpha>();

        if (tweenAlpha != null)
            Destroy(tweenAlpha);

        tweenAlpha = lastExp.gameObject.AddComponent<TweenAlpha>();
        tweenAlpha.style = UITweener.Style.PingPong;
        tweenAlpha.duration = 0.3f;
        tweenAlpha.to = 0.0f;
    }

    void SetupScreenButton()
    {
        screenBtn = NGUITools.AddChild(this.gameObject);
        screenBtn.name = "ScreenButton";
        BoxCollider collider = NGUITools.AddWidgetCollider(screenBtn);
        // Covers the whole screen, so any tap outside the two top buttons goes to OnBtnClick.
        collider.size = new Vector3 (1136, 960, 1);
        collider.center = new Vector3(0, 0, -5);
        MainUIGeneral.AddUIButtonMessage(screenBtn, gameObject, "OnBtnClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(screenBtn, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(screenBtn, "FeedCaculatePage", "Screen");
    }

    /// <summary>
    /// Resets the remaining exp and the routing flag, then runs the first step.
    /// </summary>
    void StartExpCount()
    {
        totalExpTemp = expTotal;
        isExpCountFinish = false;
        ExpCount();
    }

    int totalExpTemp = 0;
    /// <summary>
    /// One animated step: either one level-up or the final partial fill. mainCard is updated before
    /// the 0.4 s count plays, so a skip never leaves it behind the bar.
    /// </summary>
    void ExpCount()
    {
        int oriExp = mainCard.Exp;
        int oriReqExp = mainCard.RequiredExp;
        // For example, 150 left with 100 to next: the level rises, 50 remains, and the bar runs
        // from the old exp to full.
        if (totalExpTemp >= mainCard.ExpToNextLV)
        {//大於最後經驗，
            totalExpTemp -= mainCard.ExpToNextLV;
            mainCard.Level++;
            mainCard.Exp = 0;
            // The bar fills to the old requirement, and SliderCountEnd then decides whether
            // another step follows.
            countSlider.StartCountSlider(oriExp, (float)oriReqExp, oriReqExp, 0.4f, new UICountSlider.CountSliderCallBack(SliderCountEnd));
            countLabel.StartCountLabel(oriExp, oriReqExp, 0.4f);
        }
        else
        {
            mainCard.Exp += totalExpTemp;
            totalExpTemp = 0;
            countSlider.StartCountSlider(oriExp, mainCard.Exp, oriReqExp, 0.4f, new UICountSlider.CountSliderCallBack(SliderCountEnd));
            countLabel.StartCountLabel(oriExp, mainCard.Exp, 0.4f);
        }

        // SliderCountEnd stops this sound when the step ends or is skipped.
        GameAudioManager.PlaySound("Sound/UI/ui_exp", true);
    }

    int totalSkExpTemp = 0;
    void StartSkExpCount()
    {
        totalSkExpTemp = skExpTotal;
        SkExpCount();
    }

    /// <summary>
    /// Skill version of ExpCount for skill index 1. Its label counts down the exp still needed, not
    /// the current exp.
    /// </summary>
    void SkExpCount()
    {
        int oriExp = mainCard.GetSkillExp(1);
        int oriReqExp = mainCard.GetSkillRequiredExp(1);
        int expToNextLv = mainCard.GetSkillExpToNextLV(1);
        // The test is strict, so an exact match goes to the partial branch and adds the exp
        // without a level-up step.
        if (totalSkExpTemp > expToNextLv)
        {
            totalSkExpTemp -= expToNextLv;
            mainCard.SkillLevelList[1]++;
            mainCard.SkillExpList[1] = 0;
            countSkSlider.StartCountSlider(oriExp, oriReqExp, oriReqExp, 0.4f, new UICountSlider.CountSliderCallBack(SkillSliderCountEnd));
            // In a level-up step, the remaining label counts down from the amount needed to 0.
            countSkLabel.StartCountLabel(expToNextLv, 0, 0.4f);
        }
        else
        {
            mainCard.SkillExpList[1] += totalSkExpTemp;
            totalSkExpTemp = 0;
            expToNextLv = mainCard.GetSkillExpToNextLV(1);
            countSkSlider.StartCountSlider(oriExp, mainCard.SkillExpList[1], oriReqExp, 0.4f, new UICountSlider.CountSliderCallBack(SkillSliderCountEnd));
            countSkLabel.StartCountLabel(oriReqExp, expToNextLv, 0.4f);
        }

        GameAudioManager.PlaySound("Sound/UI/ui_exp", true);
    }

    /// <summary>
    /// Runs when a step's count ends or when PassLevel skips it. If exp is left and the card can
    /// still level, the bar and label are snapped to full, the label pop plays, the display is
    /// refreshed at 0.2 s, and the next ExpCount runs at 0.4 s.
    /// </summary>
    void SliderCountEnd(UICountSlider uiCountSlider)
    {
        uiCountSlider.StopCountSlider(null);
        countLabel.StopCountLabel(null);
        GameAudioManager.StopSound();
        if ((totalExpTemp > 0 && !mainCard.IsMaxLevel))
        {
            StartCoroutine(ScreenBtnDelay(0.5f));
            float delayTime = 0;
            uiCountSlider.TargetSlider.GetComponent<UISlider>().sliderValue = 1.0f;
            countLabel.TargetLabel.GetComponent<UILabel>().text = ((int)countLabel.MaxNum).ToString();
            this.Invoke("PlayLVUpTween", delayTime);
            this.Invoke("RefreshLVUpData", delayTime + 0.2f);
            this.Invoke("ExpCount", delayTime + 0.4f);
        }
        else
        {
            // Last step: taps are blocked for 3 s, finalCard's level data is shown, and the effect
            // plays, with the sound at 1.3 s and the skill stage at 2.3 s.
            StartCoroutine(ScreenBtnDelay(3.0f));
            SetupCardDataWithoutSkill(finalCard);
            PlayLVUpSFX();
            this.Invoke("ExpCountFinish", 2.3f);
            this.Invoke("PlayUpSound", 1.3f);
        }
    }

    /// <summary>
    /// Runs when a skill count step ends or is skipped. It mirrors SliderCountEnd but without the
    /// pop, and it moves to SkillExpCountFinish once no exp is left or the skill is at max level.
    /// </summary>
    void SkillSliderCountEnd(UICountSlider uiCountSlider)
    {
        uiCountSlider.StopCountSlider(null);
        countSkLabel.StopCountLabel(null);
        GameAudioManager.StopSound();
        if ((totalSkExpTemp > 0 && mainCard.GetMaxSkillLevel(1) > mainCard.GetSkillLevel(1)))
        {
            StartCoroutine(ScreenBtnDelay(0.5f));
            float delayTime = 0;
            uiCountSlider.TargetSlider.GetComponent<UISlider>().sliderValue = 1.0f;
            countSkLabel.TargetLabel.GetComponent<UILabel>().text = ((int)countSkLabel.MaxNum).ToString();
            this.Invoke("RefreshLVUpData", delayTime + 0.2f);
            this.Invoke("SkExpCount", delayTime + 0.4f);
        }
        else
        {
            SetupCardData(finalCard);
            SkillExpCountFinish();
        }
    }

    /// <summary>
    /// Example: with RequiredExp 100, Exp 130 and a gain of 50, the gain becomes 80 and the card is
    /// set to exactly 100 exp.
    /// </summary>
    void HandleSurpassCardExp(ref Card card, ref int exp)
    {
        if (card.ExpToNextLV <= 0)
        {
            int retRequireExp = card.RequiredExp;
            int retExp = card.Exp - card.RequiredExp;
            exp = exp + retExp;
            card.Exp = retRequireExp;
        }

    }

    /// <summary>
    /// Marks the card-exp stage as done. The skill count then runs only if there is skill exp and
    /// the skill is below its max level.
    /// </summary>
    void ExpCountFinish()
    {
        isExpCountFinish = true;
        if (skExpTotal == 0 || mainCard.GetMaxSkillLevel(1) <= mainCard.GetSkillLevel(1))
        {
            CountFinish();
        }
        else
        {
            StartSkExpCount();
        }
    }

    /// <summary>
    /// Shows the final card and either plays the skill-up effect, which schedules CountFinish at
    /// 1.5 s, or finishes at once.
    /// </summary>
    void SkillExpCountFinish()
    {
        if (screenBtn != null)
            Destroy(screenBtn); 
        SetupCardData(finalCard);
        if (skillLVGain != 0)
        {          
            PlaySkillLVUp();//技能升等特效
        }
        else
        {          
            CountFinish();
        }
    }

    /// <summary>
    /// Back finishes and leaves, screen taps skip the current step, and any other sender (the pass
    /// button) jumps straight to the end state.
    /// </summary>
    void OnBtnClick(GameObject go)
    {
        if (go == backBtn.gameObject)
        {
            CountFinish();
            PlayAnimation("leave");
            // This is scheduled after CountFinish, because CountFinish calls CancelInvoke, which
            // would drop any leave scheduled before it.
            Invoke("LeaveComplete", 0.0f);
        }
        else if (go == screenBtn)
        {
            if (!isExpCountFinish)
                PassLevel();
            else
                PassSkillLevel();
        }
        else
        {
            // Playing the skill-up effect after CountFinish schedules CountFinish a second time,
            // which reruns the same cleanup.
            CountFinish();
            if (skillLVGain != 0)
            {
                PlaySkillLVUp();
            }
        }
    }

    void PlayLVUpSFX()
    {
        // Spawns the loaded level-up effect under the page and removes it after 2.3 s.
        lvUpSFX = NGUITools.AddChild(this.gameObject, assetModel.GetAsset("UILocal/SFX/level_up_ball") as GameObject);
        Invoke("DestroyLVUpSFX", 2.3f);
    }

    void DestroyLVUpSFX()
    {
        if (lvUpSFX != null)
            Destroy (lvUpSFX);
        lvUpSFX = null;
    }

    void PlayUpSound()
    {
        GameAudioManager.PlaySound("Sound/SE/battle_cry");
    }
    
    /// <summary>
    /// Removes any TweenScale still on the level label, then adds two: one grows the label to twice
    /// its base size over 0.2 s, and the other, delayed 0.2 s, shrinks it back, so the level number
    /// pops.
    /// </summary>
    void PlayLVUpTween()
    {
        float ratio = 2.0f;
        TweenScale[] tweenGroup = lvValue.gameObject.GetComponents<TweenScale>();
        if (tweenGroup != null)
            foreach (TweenScale clearTween in tweenGroup)
                Destroy(clearTween);

        Vector3 from = labelBasicSize;
        Vector3 to = from * ratio;

        TweenScale tween = lvValue.gameObject.AddComponent<TweenScale>();
        tween.from = to;
        tween.to = from;
        tween.delay = 0.2f;
        tween.duration = 0.2f;
        tween.Reset();
        tween.Play(true);

        tween = lvValue.gameObject.AddComponent<TweenScale>();
        tween.from = from;
        tween.to = to;
        tween.duration = 0.2f;
        tween.Reset();
        tween.Play(true);
    }

    void PlaySkillLVUp()
    {
        PlaySkillUpSFX();
        Invoke("PlayUpSound", 1.0f);
        Invoke("CountFinish", 1.5f);
    }

    void PlaySkillUpSFX()
    {
        skillUpSFX = NGUITools.AddChild(this.gameObject, assetModel.GetAsset("UILocal/SFX/ui_skill_up") as GameObject);
        Invoke("DestroySkillUpSFX", 1.5f);
    }

    void DestroySkillUpSFX()
    {
        if (skillUpSFX != null)
            Destroy(skillUpSFX);
        skillUpSFX = null;
    }

    void RefreshLVUpData()
    {
        SetupCardData(mainCard);
    }

    /// <summary>
    /// Skips the current card-exp step: pending invokes and effects are cleared, then
    /// SliderCountEnd is called directly. If exp remains, the following steps are scheduled as
    /// usual, so each tap skips one level.
    /// </summary>
    void PassLevel()
    {
        DestroyLVUpSFX();
        DestroySkillUpSFX();
        CancelInvoke();
        // 清除Scale Effect造成的文字變大
        lvValue.transform.localScale = labelBasicSize;
        SliderCountEnd(countSlider);
    }

    /// <summary>
    /// Removes the screen button first, so a single tap skips the rest of the skill stage.
    /// </summary>
    void PassSkillLevel()
    {
        if (screenBtn != null)
            Destroy(screenBtn);
        DestroyLVUpSFX();
        CancelInvoke();
        SkillSliderCountEnd(countSkSlider);
    }
 
    /// <summary>
    /// Disables the catcher's message and sound components for sec seconds, so taps during that
    /// time do nothing. They are enabled again only if the button still exists.
    /// </summary>
    IEnumerator ScreenBtnDelay(float sec)
    {
        if (screenBtn != null)
        {
            UIButtonMessage btnMSG = screenBtn.GetComponent<UIButtonMessage>();
            UIButtonSoundPlayer soundPlayer = screenBtn.GetComponent<UIButtonSoundPlayer>();
            if (btnMSG != null && soundPlayer != null)
            {
                btnMSG.enabled = false;
                soundPlayer.enabled = false;
            }

            yield return new WaitForSeconds(sec);

            if (screenBtn != null && btnMSG != null && soundPlayer != null)
            {
                btnMSG.enabled = true;
                soundPlayer.enabled = true;
            }
        }
    }

    /// <summary>
    /// Ends every loop: effects and the catcher are removed, CancelInvoke drops any scheduled step,
    /// all four counters are stopped, and finalCard is shown. It can run more than once, because
    /// each removal is null-checked.
    /// </summary>
    void CountFinish()
    {
        DestroyLVUpSFX();
        DestroySkillUpSFX();
        if (screenBtn != null)
            Destroy(screenBtn);
        CancelInvoke();
        countSlider.StopCountSlider(null);
        countLabel.StopCountLabel(null);
        countSkSlider.StopCountSlider(null);
        countSkLabel.StopCountLabel(null);
        
        SetupCardData(finalCard);
        NGUITools.SetActive(passBtn.gameObject, false);
    }
 
    void PlayAnimation(string Name)
    {
    }

    void LeaveComplete()
    {
        if (OnBack != null)
            OnBack();

        Destroy(gameObject);
    }

    /// <summary>
    /// Releases the loaded effect assets together with the page.
    /// </summary>
    void OnDestroy()
    {
        assetModel.ReleaseAssetMap();
        assetModel = null;
        MRelease.ClearAllObjectPoint(this);     
    }
}
