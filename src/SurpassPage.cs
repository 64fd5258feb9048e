/*
 * Runs the surpass flow: the player picks a card to surpass, picks a material card for it, and
 * sends the surpass request. Show opens either the main contents, when a surpass card is already
 * kept, or the card selector. Selector and info-page callbacks fill surpassCard and materialCard,
 * and OnCardSelectorLeave rebuilds the main contents from them. View changes play the "leave" clip
 * and then, by name through Invoke after 0.25 seconds, call a LeaveComplete_ method that destroys
 * the current view and builds the next one. A successful request plays a card display animation;
 * when it is tapped away the card is fetched again and the view refreshed, with a skill-up effect
 * loaded if the skill level rose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

public class SurpassPage : UIPageManager.UIPage {
    /// <summary>
    /// Index 0 is added as the "enter" clip and index 1 as the "leave" clip in SetupAnimations.
    /// </summary>
    public AnimationClip[] contentsAni;
    private GameObject panel;
    private GameObject contents;
    private UIPageManager manager;
    private CardSelector _cardSelector;
    private CardSampleInfoPage _cardSampleInfo;
    private SurpassContent _surpassContent;
    /// <summary>
    /// Translated format strings for the four property labels, in the same order as the health,
    /// attack, skill point and int point array built in SetupSurpassCardData; the loops run over
    /// _surpassContent.propertys, so that array may hold at most four labels.
    /// </summary>
    private readonly int[] propertyStrIDs = new int[] {5000122, 5000124, 5000123, 5000125};
    private Card surpassCard;
    private Card materialCard;
    private ABAssetModel assetModel;
    /// <summary>
    /// Slot 1 skill level captured just before the request and compared in OnAnimationFinish to
    /// decide whether the skill-up effect plays.
    /// </summary>
    private int skillBFLV;
    private GameObject skillUpSFX;

    public override string Name { get { return "SurpassPage"; } }

    public override void Show(UIPageManager.UIPage p) {
        // Returning while a view already exists keeps a repeated Show from stacking a second
        // selector or contents object under the panel.
        if (contents != null || _cardSelector != null) { return; }

        // The panel is made once and reused; Hide destroys it and CleanUp nulls it, so the next
        // Show builds a new one.
        if (panel == null) {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "CardSystemPanel";
            panel.AddComponent<UIPanel>();
        }

        // FakeHiding clears the views but keeps both cards, so if Show runs again after the store
        // page it resumes the main contents instead of starting from the selector.
        if (surpassCard != null) {
            SetupMainContents();
        } else {
            SetupSurpassCardSelector();
        }
    }

    public override void Hide() {
        // An asset model exists only after the skill-up effect has been loaded at least once.
        if (assetModel != null) {
            assetModel.ReleaseAssetMap();
        }
        // Destroying the panel also removes its child selector and contents; CleanUp then forgets
        // both cards, so the next Show starts at the surpass card selector.
        DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    public override void Initialize(UIPageManager manager) { this.manager = manager; }

    /// <summary>
    /// Read from MainUIGeneral on each access; the enable-list callbacks use it to find which cards
    /// to disable.
    /// </summary>
    private List<Card> CardList {
        get { return MainUIGeneral.GetCardAlbumList(); }
    }

    private void Start() {
    }

#region Card Selector
    /// <summary>
    /// Shared setup for both the surpass and the material selector; the caller supplies the back,
    /// select and enable callbacks plus the list to display.
    /// </summary>
    private void SetupCardSelector(string title, CardSelector.CardSelectorEvent onBack, CardSelector.CardSelect onSelect,
                                   CardSelector.CardEnableEvent enableFN, List<Card>  cardListShow) {
        if (_cardSelector != null) { return; }

        // Collects every non-null card sitting in any slot of any card group (null slots are
        // skipped) and hands it to the selector as cardsInUsing.
        List<Card> cardsNotInUsing = new List<Card>();
        List<List<Card>> allCardGroup = GameApp.Instance.SelfData.AllCardGroupDataList;
        for (int group = 0; group < allCardGroup.Count; group++) {
            for (int position = 0; position < allCardGroup[group].Count; position++) {
                if (allCardGroup[group][position] != null) {
                    cardsNotInUsing.Add(allCardGroup[group][position]);
                }
            }
        }
        CardSelector.SingleProperties _cardSelectorProp = new CardSelector.SingleProperties();
        _cardSelectorProp.titleStr = title;
        _cardSelectorProp.OnBackFN = onBack;
        _cardSelectorProp.OnCardSelect = onSelect;
        _cardSelectorProp.cardsInUsing = cardsNotInUsing;
        _cardSelectorProp.GetEnableListFN = enableFN;
        _cardSelectorProp.cardListShow = cardListShow;
        _cardSelector = CardSelector.Show(panel, Vector3.zero, _cardSelectorProp);
    }

    /// <summary>
    /// Opens the detail view for the tapped card, offset -5 on z from the panel; its OK and Cancel
    /// callbacks decide whether the pick is kept.
    /// </summary>
    private void SetupCardSampleInfo(Card card, UIPageEventHandler onOK, UIPageEventHandler onCancel) {
        if (_cardSampleInfo != null) { return; }

        _cardSampleInfo = CardSampleInfoPage.Show(panel, new Vector3(0.0f, 0.0f, -5.0f));
        _cardSampleInfo.OnOKFunction = onOK;
        _cardSampleInfo.OnCancelFunction = onCancel;
        _cardSampleInfo.ShowCardSamplePage(card, string.Empty);
    }
#endregion

#region animations
    /// <summary>
    /// The Animation component is added only once per content object, and _surpassContent must
    /// already exist, so SetupCoreContents has to run first.
    /// </summary>
    private void SetupAnimations() {
        if (contentsAni != null && contentsAni.Length > 0 &&
            _surpassContent.gameObject.animation == null) {
            _surpassContent.gameObject.AddComponent<Animation>();
            _surpassContent.gameObject.animation.AddClip(contentsAni[0], "enter");
            _surpassContent.gameObject.animation.AddClip(contentsAni[1], "leave");
        }
    }
#endregion

#region state callbacks
    /// <summary>
    /// Runs after a selector has left, whether a card was confirmed or the material selector was
    /// backed out of, and rebuilds the main contents from whatever cards are set.
    /// </summary>
    private void OnCardSelectorLeave(UIPageAnimation page) {
        SetupMainContents();
    }

    /// <summary>
    /// Backing out of the surpass card selector closes the whole page.
    /// </summary>
    private void LeaveComplete_MainSelector() {
        manager.PopPage();
    }

    /// <summary>
    /// The views are torn down before the store page is pushed, while the chosen cards stay set.
    /// </summary>
    private void LeaveComplete_MoneyBuy() {
        FakeHiding();
        manager.PushPage("StoreMoneySelectPage");
    }

    /// <summary>
    /// Leaving the main contents from the title bar drops both cards and returns to the surpass
    /// card selector.
    /// </summary>
    private void LeaveComplete_MainContents() {
        surpassCard = null;
        materialCard = null;
        // A destroyed Unity object compares equal to null, so SetupMainContents later sees
        // contents as null and creates a fresh one.
        DestroyImmediate(contents);
        SetupSurpassCardSelector();
    }

    /// <summary>
    /// Both cards stay set while switching to the material selector, so backing out rebuilds the
    /// same main contents.
    /// </summary>
    private void LeaveComplete_MainToMaterial() {
        DestroyImmediate(contents);
        SetupMaterialCardSelector();
    }

    /// <summary>
    /// The callback is a method name run 0.25 seconds later through MonoBehaviour.Invoke, a fixed
    /// delay rather than the clip's end; SetupAnimations must already have added the clip.
    /// </summary>
    private void PlayAnimation(string clipName, string callback) {
        _surpassContent.gameObject.animation.Play(clipName);
        if (callback != null) {
            Invoke(callback, 0.25f);
        }
    }

    /// <summary>
    /// Forgets the panel, every view reference and both chosen cards.
    /// </summary>
    private void CleanUp() {
        panel = null;
        CleanPart();
        surpassCard = null;
        materialCard = null;
    }

    /// <summary>
    /// Clears only the view references; the panel and the chosen cards are left alone.
    /// </summary>
    private void CleanPart() {
        contents = null;
        _cardSelector = null;
        _cardSampleInfo = null;
        _surpassContent = null;
    }

    /// <summary>
    /// Destroys whichever views exist and clears their references, leaving the panel and both cards
    /// in place.
    /// </summary>
    private void FakeHiding() {
        if (_cardSelector != null) { DestroyImmediate(_cardSelector); }
        if (contents != null) { DestroyImmediate(contents); }
        CleanPart();
    }

    /// <summary>
    /// Reached from the extra button of the not-enough-silver message box in StartSurpass.
    /// </summary>
    private void EnterStoreMoneyPage() {
        PlayAnimation("leave", "LeaveComplete_MoneyBuy");
    }
#endregion

#region surpass card selector
    private void SetupSurpassCardSelector() {
        SetupCardSelector(string.Empty,
                          new CardSelector.CardSelectorEvent(SurpassSelectorBack),
                          new CardSelector.CardSelect(SurpassCardSelect),
                          new CardSelector.CardEnableEvent(GetSurpassEnableList),
                          GetSurpassSelectorList());
    }
    /// <summary>
    /// Starts the selector's leave with no callback and closes the page after the same 0.25 second
    /// delay that PlayAnimation uses.
    /// </summary>
    private void SurpassSelectorBack(CardSelector selector) {
        selector.LeaveFunction(null);
        Invoke("LeaveComplete_MainSelector", 0.25f);
    }

    /// <summary>
    /// The card is stored right away; Cancel in the info page clears it again, and OK leaves the
    /// selector.
    /// </summary>
    private void SurpassCardSelect(Card card, UILabel bottomLeft, UILabel bottomRight) {
        surpassCard = card;
        SetupCardSampleInfo(card,
                            new UIPageEventHandler(OnSurpassSelectOK),
                            new UIPageEventHandler(OnSurpassSelectCancel));
    }

    /// <summary>
    /// On the first call (enableCardList null) this maps to Disable every album card that has no
    /// surpass data or whose SurpassTimes has reached MaxTimes, e.g. 2 of 2 is disabled but 1 of 2
    /// is not; cards left out of the map are not disabled here. On later calls the passed map is
    /// returned unchanged.
    /// </summary>
    private Dictionary<string, CardEnable> GetSurpassEnableList(List<Card> cardOnSelect,
                                                                Dictionary<string, CardEnable> enableCardList) {
        Dictionary<string, CardEnable> resultList = new Dictionary<string, CardEnable>();
        if (enableCardList == null) {
            var disableCards = CardList.FindAll((Card card) => {
                SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);
                if (data == null) { return true; }
                if (card.SurpassTimes >= data.MaxTimes) { return true; }
                return false;
            });
            foreach (var c in disableCards) {
                resultList[c.ID] = CardEnable.Disable;
            }
        } else {
            resultList = enableCardList;
        }

        return resultList;
    }

    /// <summary>
    /// Leaving the selector triggers OnCardSelectorLeave, which builds the main contents with the
    /// chosen card.
    /// </summary>
    private void OnSurpassSelectOK(UIPageAnimation page) {
        _cardSelector.LeaveFunction(new UIPageEventHandler(OnCardSelectorLeave));
    }

    private void OnSurpassSelectCancel(UIPageAnimation page) {
        surpassCard = null;
    }

    /// <summary>
    /// Puts surpassable cards (surpass data present and SurpassTimes below MaxTimes) first and all
    /// other album cards after them, each group sorted with SortType.General; e.g. album A (maxed),
    /// B (surpassable), C (no data) yields B, then A and C in sorted order.
    /// </summary>
    private List<Card> GetSurpassSelectorList() {
        List<Card> cardList = new List<Card>();
        cardList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        List<Card> cardListDisplay = new List<Card>();
        foreach (Card card in cardList) {
            SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);
            if (data != null && card.SurpassTimes < data.MaxTimes) {
                cardListDisplay.Add(card);
            }
        }
        foreach (Card c in cardListDisplay) {
            cardList.Remove(c);
        }
        cardList = CardSorting.SortCards(cardList, SortType.General);
        cardListDisplay = CardSorting.SortCards(cardListDisplay, SortType.General);
        cardList.InsertRange(0, cardListDisplay);
        return cardList;
    }
#endregion

#region material card selector
    private void SetupMaterialCardSelector() {
        SetupCardSelector(string.Empty,
            new CardSelector.CardSelectorEvent(MaterialSelectorBack),
            new CardSelector.CardSelect(MaterialCardSelect),
            new CardSelector.CardEnableEvent(GetMaterialEnableList),
            GetMaterialSelectorList());
    }
    /// <summary>
    /// Backing out of the material selector returns to the main contents rather than closing the
    /// page, and keeps the current material card.
    /// </summary>
    private void MaterialSelectorBack(CardSelector selector) {
        selector.LeaveFunction(new UIPageEventHandler(OnCardSelectorLeave));
    }

    /// <summary>
    /// Stored right away; Cancel in the info page clears it, and OK returns to the main contents.
    /// </summary>
    private void MaterialCardSelect(Card card, UILabel bottomLeft, UILabel bottomRight) {
        materialCard = card;
        SetupCardSampleInfo(card,
                            new UIPageEventHandler(OnMaterialSelectOK),
                            new UIPageEventHandler(OnMaterialSelectCancel));
    }

    /// <summary>
    /// On the first call this disables every album card whose InfoID is not among the surpass
    /// card's MaterialIDs, the surpass card itself, any card marked Valuable, and any card placed
    /// in a card group; it needs surpassCard to be set and to have surpass data. On later calls the
    /// passed map is returned unchanged.
    /// </summary>
    private Dictionary<string, CardEnable> GetMaterialEnableList(List<Card> cardOnSelect,
                                                                        Dictionary<string, CardEnable> enableCardList) {
        Dictionary<string, CardEnable> resultList = new Dictionary<string, CardEnable>();
        if (enableCardList == null) {
            SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);
            var disableCards = CardList.FindAll((Card card) => {
                return !data.MaterialIDs.Contains(card.InfoID) ||
                       card.ID == surpassCard.ID ||
                       card.Valuable ||
                       GameApp.Instance.SelfData.CheckIDInCardGroup(card.ID);
            });
            foreach (var c in disableCards) {
                resultList[c.ID] = CardEnable.Disable;
            }
        } else {
            resultList = enableCardList;
        }

        return resultList;
    }

    private void OnMaterialSelectOK(UIPageAnimation page) {
        _cardSelector.LeaveFunction(new UIPageEventHandler(OnCardSelectorLeave));
    }

    private void OnMaterialSelectCancel(UIPageAnimation page) {
        materialCard = null;
    }

    /// <summary>
    /// Same ordering as the surpass list, with cards whose InfoID is among the surpass card's
    /// MaterialIDs first; the result is null when no surpass card is set or it has no surpass data.
    /// </summary>
    private List<Card> GetMaterialSelectorList() {
        List<Card> cardList = null;
        if (surpassCard != null) {
            SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);
            if (data != null) {
                cardList = new List<Card>(GameApp.Instance.SelfData.CardAlbum.Values);
                List<Card> cardListDisplay = new List<Card>();
                foreach (Card card in cardList) {
                    if (data.MaterialIDs.Contains(card.InfoID)) {
                        cardListDisplay.Add(card);
                    }
                }
                foreach (Card c in cardListDisplay) {
                    cardList.Remove(c);
                }
                cardList = CardSorting.SortCards(cardList, SortType.General);
                cardListDisplay = CardSorting.SortCards(cardListDisplay, SortType.General);
                cardList.InsertRange(0, cardListDisplay);
            }
        }
        return cardList;
    }
#endregion

#region main contents
    /// <summary>
    /// Reuses contents if it still exists, then always adds a new SurpassContent prefab; the title
    /// bar and animations both use _surpassContent, so SetupCoreContents must come first.
    /// </summary>
    private void SetupMainContents() {
        if (contents == null) {
            contents = NGUITools.AddChild(panel);
            contents.name = "SurpassPageContents";
            contents.transform.localPosition = new Vector3();
        }
        SetupCoreContents();
        SetupAniTop();
        SetupAnimations();
        PlayAnimation("enter", null);
    }

    /// <summary>
    /// The title bar is parented to the content object so it moves with the enter and leave clips;
    /// only the left button has a callback, which leaves to the surpass selector.
    /// </summary>
    private void SetupAniTop() {
        UIGeneralTopTitle topTitle =
            UIGeneralTopTitle.ShowTopTitle(_surpassContent.gameObject,
                                            CommonData.Instance.TranslatedString(5020001),
                                            CommonData.Instance.TranslatedString(5000011),
                                            new UIGeneralTopTitle.BtnCallBack(OnTopLeftBtnClick), null, null);
        topTitle.gameObject.name = "TitleWindows";
    }

    /// <summary>
    /// The prefab is loaded from Resources and both sides are filled from the current fields before
    /// the buttons are wired.
    /// </summary>
    private void SetupCoreContents() {
        _surpassContent = NGUITools.AddChild(contents,
            Resources.Load("UILocal/Prefabs/SurpassContent") as GameObject).GetComponent<SurpassContent>();
        _surpassContent.Initialize(4);
        SetupSurpassCardData(surpassCard);
        SetupMaterialCardData(materialCard);
        SetupBtn(_surpassContent.button, 5020005, "Start");
        // matCB carries a CardButton, so SetupBtn leaves its label alone and the 0 text ID is
        // never looked up.
        SetupBtn(_surpassContent.matCB.gameObject, 0, "Material");
    }

    private void SetupSurpassCardData(Card card) {
        // Indexed by SurpassTimes, so it must be 0 to 4: entry 0 shows no prefix, 1 is plain and 2
        // to 4 are wrapped in NGUI colour tags.
        string[] surpassText = new string[] {null, "(+{0})", "[19FF1C](+{0})[-]", "[5755FF](+{0})[-]", "[FA00F7](+{0})[-]"};
        _surpassContent.mainLV.text = MainUIGeneral.FormatString(5000173);
        _surpassContent.mainExp.text = MainUIGeneral.FormatString(5000174);
        if (card != null) {
            _surpassContent.mainName.text = MainUIGeneral.FormatString(card.Info.Name);
            _surpassContent.mainCB.ShowNonLabelButton(card, string.Empty, false);
            // Example: SurpassTimes 2, SurpassLevel 5, Level 3 and MaxLV 40 give a coloured "(+5)"
            // followed by "03/40"; with SurpassTimes 0 only "03/40" is shown.
            if (!string.IsNullOrEmpty(surpassText[card.SurpassTimes])) {
                _surpassContent.mainLVML.Contents = new string[] { string.Format(surpassText[card.SurpassTimes], card.SurpassLevel),
                                                                   string.Format("{0:00}/{1:00}", card.Level, card.MaxLV) };
            } else {
                _surpassContent.mainLVML.Contents = new string[] { string.Format("{0:00}/{1:00}", card.Level, card.MaxLV) };
            }
            foreach (UILabel label in _surpassContent.mainLVML.Labels) {
                label.color = _surpassContent.mainLVValue.color;
            }
            _surpassContent.mainExpValue.text = string.Format("{0}", card.Exp);
            _surpassContent.mainRankBar.Set(card.Info.Rank, card.Info.MaxRank, 22);
            int[] propertys = new int[] {card.HealthPoint, card.AttackValue, card.SKillPoint, card.IntPoint};
            for (int index = 0; index < _surpassContent.propertys.Length; index++) {
                _surpassContent.propertys[index].text = string.Format(
                    MainUIGeneral.FormatString(propertyStrIDs[index]), propertys[index]);
            }
            if (card.Info.Type != CardType.Equipment) {
                if (_surpassContent.mainSkillInfo != null) {
                    _surpassContent.mainSkillInfo.ShowSkillInfomation(card, 1);
                }
                _surpassContent.mainSKExp.text = MainUIGeneral.FormatString(5000175);
                // The bar is full at max skill level or when required exp is 0; otherwise it is
                // exp over required, e.g. 30 of 120 gives 0.25.
                bool maxLevel = card.GetSkillLevel(1) == card.GetMaxSkillLevel(1);
                float skillValue = (!maxLevel && card.GetSkillRequiredExp(1) != 0) ? 
                                   (float)card.GetSkillExp(1) / (float)card.GetSkillRequiredExp(1) : 1.0f;
                if (_surpassContent.mainSKBar != null) {
                    _surpassContent.mainSKBar.sliderValue = skillValue;
                }
                
                float skillExtraValue = skillValue;
                // The preview bar adds the skill exp the chosen material would feed, scaled by the
                // activity SkillupBonus and rounded by Convert.ToInt32, and is not clamped; e.g.
                // exp 30, feed 60 and bonus 1.5 give (30 + 90) / 120 = 1.0.
                if (materialCard != null) {
                    int value = 0;
                    int skillType = 1;
                    value += Card.CalculateFeedSkExp(surpassCard, new List<Card>() { materialCard })[skillType];
                    value = Convert.ToInt32(value * GameApp.Instance.ActivityData.SkillupBonus);
                    int nowExp = surpassCard.GetSkillExp(skillType) + value;
                    if (surpassCard.GetSkillRequiredExp(skillType) > 0) {
                        float extraSkillValue = (float)nowExp / (float)surpassCard.GetSkillRequiredExp(skillType);
                        skillExtraValue = extraSkillValue;
                    }
                }
                if (_surpassContent.mainSKExtraBar != null) {
                    _surpassContent.mainSKExtraBar.sliderValue = skillExtraValue;
                }
            } else {
                NGUITools.SetActive(_surpassContent.mainSkillInfo.gameObject, false);
            }
            // The label shows the surpasses left, e.g. MaxTimes 4 and SurpassTimes 1 show 3.
            SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);
            _surpassContent.mainSurpassLabel.text = string.Format(
                                            MainUIGeneral.FormatString(5020002), 
                                            data != null ? data.MaxTimes - card.SurpassTimes : 0);
            // One marker per possible surpass: completed ones take the card's camp style, the rest
            // are empty, and the last is drawn as the end piece; mainPoint needs at least MaxTimes
            // entries.
            for (int point = 0; point < data.MaxTimes; point++) {
                if (point < card.SurpassTimes) {
                    _surpassContent.mainPoint[point].Setup(
                                    SurpassPoint.GetType(card.Info.Camp), point == data.MaxTimes - 1);
                } else {
                    _surpassContent.mainPoint[point].Setup(
                                    SurpassPoint.Type.Empty, point == data.MaxTimes - 1);
                }
            }
            _surpassContent.moneyML.Contents = new string[] {CommonData.Instance.TranslatedString(5000176),
                                                                data.m_Cost.ToString()};
            // Any pulsing tween left from an earlier refresh is removed before the cost is checked
            // again.
            var color = _surpassContent.moneyML.Labels[1].gameObject.GetComponent<TweenColor>();
            if (color != null) {
                Destroy(color);
            }
            // When the cost exceeds the player's silver coins, the cost label pulses between white
            // and red; otherwise it is set to plain white.
            if (data.m_Cost > GameApp.Instance.SelfData.SilverCoin) {
                color = _surpassContent.moneyML.Labels[1].gameObject.AddComponent<TweenColor>();
                color.style = UITweener.Style.PingPong;
                color.duration = 0.7f;
                color.from = Color.white;
                color.to = Color.red;
                color.Reset();
                color.Play(true);
            } else {
                _surpassContent.moneyML.Labels[1].color = Color.white;
            }
        } else {
            // With no card chosen, the surpass side shows question-mark placeholders, an empty
            // rank bar and four empty markers with the last as the end piece.
            _surpassContent.mainName.text = "???";
            _surpassContent.mainCB.ShowNonLabelButton(card, string.Empty, false);
            _surpassContent.mainLVML.Contents = new string[] { string.Format("(+{0})", "??"),
                                                               string.Format("{0:00}/{1:00}", "??", "??") };
            _surpassContent.mainExpValue.text = "??";
            _surpassContent.mainRankBar.Set(0, 0, 5);
            for (int index = 0; index < _surpassContent.propertys.Length; index++) {
                _surpassContent.propertys[index].text = string.Format(
                        MainUIGeneral.FormatString(propertyStrIDs[index]), "????");
            }
            NGUITools.SetActive(_surpassContent.mainSkillInfo.gameObject, false);
            for (int point = 0; point < 4; point++) {
                _surpassContent.mainPoint[point].Setup(SurpassPoint.Type.Empty, point == 3);
            }
            _surpassContent.moneyML.Contents = new string[] {
                CommonData.Instance.TranslatedString(5000176), "?????"};
        }
    }

    /// <summary>
    /// Fills the material side, with placeholders when card is null; the warning label is enabled
    /// only when a material is chosen.
    /// </summary>
    private void SetupMaterialCardData(Card card) {
        _surpassContent.matLV.text = MainUIGeneral.FormatString(5000173);
        _surpassContent.matExp.text = MainUIGeneral.FormatString(5000174);
        _surpassContent.matName.text = string.Format(MainUIGeneral.FormatString(5020003),
                                                    card != null ? MainUIGeneral.FormatString(card.Info.Name) : "???");
        _surpassContent.matCB.ShowNonLabelButton(card, string.Empty, false);
        _surpassContent.matLVValue.text = string.Format("{0:00}/{1:00}",
                                                    card != null ? card.Level.ToString() : "??",
                                                    card != null ? card.MaxLV.ToString() : "??");
        _surpassContent.matExpValue.text = card != null ? card.Exp.ToString() : "????";
        _surpassContent.waring.text = MainUIGeneral.FormatString(5020004);
        _surpassContent.waring.enabled = card != null;
        if (card == null) {
            _surpassContent.matCB.GetComponent<CardButton>().DisplayEquiCard();
        }
    }

    /// <summary>
    /// Labels are set only on plain buttons, not on those carrying a CardButton; clicks are sent as
    /// "OnBtnClicked" messages to this object, and courseNumber is registered under "surpassPage".
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber) {
        if (button.GetComponent<CardButton>() == null) {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        }
        MainUIGeneral.AddCourseButton(button, "surpassPage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void OnTopLeftBtnClick(bool isLeft) {
        PlayAnimation("leave", "LeaveComplete_MainContents");
    }

    /// <summary>
    /// Both buttons send the same message, so the clicked object is compared to tell them apart.
    /// </summary>
    private void OnBtnClicked(GameObject go) {
        if (go == _surpassContent.matCB.gameObject) {
            PlayAnimation("leave", "LeaveComplete_MainToMaterial");
        } else if (go == _surpassContent.button) {
            StartSurpass();
        }
    }

    /// <summary>
    /// The checks run in order: surpass limit, material chosen, enough silver. Each failure shows a
    /// message box and stops, and the silver box adds a button that leads to EnterStoreMoneyPage.
    /// </summary>
    private void StartSurpass() {
        SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);
        if (data.MaxTimes <= surpassCard.SurpassTimes) {
            UIMessageBox.Show(PagePanel, 5020010, 5020011,
                              5000014, null);
            return;
        }

        if (materialCard == null) {
            UIMessageBox.Show(PagePanel, 5020006, 5020007,
                              5000014, null);
            return;
        }

        if (GameApp.Instance.SelfData.SilverCoin < data.Cost) {
            UIMessageBox.Show(PagePanel, 5020008, 5020009,
                              5000014, null, 5000608, EnterStoreMoneyPage);
            return;
        }
        // The skill level is saved before the request so OnAnimationFinish can tell whether it
        // rose; the reply arrives in OnSurpassCard.
        skillBFLV = surpassCard.GetSkillLevel(1);
        GameApp.Instance.MsgHandler.Listener.OnSurpassCard = new MsgListener.Callback(OnSurpassCard);
        GameApp.Instance.MsgHandler.SurpassCard(
                                        surpassCard.ID, materialCard.ID);
    }

    /// <summary>
    /// On ErrorCode 0 the material is cleared before the animation so the refresh shows an empty
    /// material slot; user info is refreshed whatever the error code.
    /// </summary>
    private void OnSurpassCard(WebMsg msg) {
        if (msg.ErrorCode == 0) {
            Card temp = materialCard;
            materialCard = null;
            SetupAnimation(surpassCard, temp);
        }
        Main.Instance.RefreshUserInfo();
    }

    /// <summary>
    /// Shows both cards in the surpass display under contents, offset -49 on z; a tap on the screen
    /// calls OnAnimationFinish.
    /// </summary>
    private void SetupAnimation(Card surpass, Card material) {
        var properties = new CardTextureDisplay.Properties();
        properties.card = new Card[] {surpass, material};
        properties.OnScreenClick = OnAnimationFinish;
        properties.type = CardTextureDisplay.DisplayType.Surpass;
        CardTextureDisplay.Show(contents, new Vector3(0, 0, -49.0f), properties);
    }

    private void OnAnimationFinish(UIPageAnimation page) {
        // The card is looked up again by ID in SelfData so the refresh reads the player's current
        // data rather than the object held before the request.
        string sureId = surpassCard.ID;
        surpassCard = GameApp.Instance.SelfData.FindCard(sureId);
        SetupSurpassCardData(surpassCard);
        SetupMaterialCardData(materialCard);
        if (surpassCard.GetSkillLevel(1) > skillBFLV) {
            SetupSkillUpSFX();
        }
    }
#endregion

#region skill up magic effect
    /// <summary>
    /// The loading box keyed "SurpassLoading" stays up until LoadAssetFinish removes the same key;
    /// a new asset model is made for each load, and Hide releases the latest one.
    /// </summary>
    private void SetupSkillUpSFX() {
        Main.Instance.ShowUILoadingBox("SurpassLoading");
        List<string> _assets = new List<string>();
        _assets.Add("UILocal/SFX/ui_skill_up");
        ABAssetModel.Listener _listener = new ABAssetModel.Listener();
        _listener.onLoadComplete = LoadAssetFinish;
        assetModel = new ABAssetModel();
        assetModel.InceptTask(_assets, _listener);
    }

    /// <summary>
    /// The effect is added under contents and removed 1.5 seconds later by DestroySkillUpSFX.
    /// </summary>
    private void LoadAssetFinish(int index) {
        Main.Instance.RemoveUILoadingBox("SurpassLoading");
        skillUpSFX = NGUITools.AddChild(contents, assetModel.GetAsset("UILocal/SFX/ui_skill_up") as GameObject);
        Invoke("DestroySkillUpSFX", 1.5f);
    }

    private void DestroySkillUpSFX() {
        if (skillUpSFX != null) {
            Destroy(skillUpSFX);
        }
        skillUpSFX = null;
    }
#endregion

    private void OnDestroy() {
        assetModel = null;
        MRelease.ClearAllObjectPoint(this);
    }
}
