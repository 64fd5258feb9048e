/*
 * Renders one card slot as a tappable button: a portrait texture loaded asynchronously through a
 * shared ABAssetModel, rank, weapon and camp sprites, a center status label, and a bottom label
 * whose text depends on the sort type, plus a lock icon and a surpass count label. Most ShowXxx
 * entry points run the same sequence: store the card and its state, clear center color tweens,
 * reset the bottom label color, fill both labels, load the icon, toggle the blocker and hide the
 * stater. Reward mode plays a flip animation driven by timed Invoke callbacks, which
 * SpeedUpRewardAnimation cancels and reschedules. A long press, wired in Start, opens the card
 * info page and disables this button's message components until that page pops.
 */
using UnityEngine;
using System;
using System.Text;
using Game;
using GameAssets;
using System.Collections.Generic;

public class CardButton : MonoBehaviour
{
    /// <summary>
    /// Effect instantiated under the button by StartPlayReward; FinishRewardSFX destroys it and
    /// sets it to null, and SpeedUpRewardAnimation reads its particle system while it exists.
    /// </summary>
    private GameObject rewardSFX;
    private bool _isLongPres = false;
    /// <summary>
    /// Card last passed to a Show method; null means an empty slot and blocks the long press and
    /// the reward finish callback.
    /// </summary>
    private Game.Card _ButtonCard = null;
    private CardEnable _enableState = CardEnable.Normal;
    private bool _isUsing = false;
    /// <summary>
    /// Chooses the bottom label format in GenerateButtomInfoStr and whether a max level card turns
    /// that label yellow.
    /// </summary>
    private SortType _currentSort = SortType.Camp;
    /// <summary>
    /// Set by SpeedUpRewardAnimation and cleared each time StartPlayReward begins a new flip.
    /// </summary>
    private bool _isSpeedUp = false;
    /// <summary>
    /// Created lazily by AddSurpassPointLabel and afterwards only enabled or disabled, never
    /// destroyed here.
    /// </summary>
    private UILabel _surpassPoint;

    public GameObject cardIcon;
    public GameObject campIcon; // 聖屬性
    public GameObject weaponIcon; //  武器屬性
    public GameObject rankIcon;
    public GameObject blocker;
    public GameObject stater;
    public GameObject bottomInfo;
    public GameObject centerInfo;
    public GameObject skillUpIcon;
    public GameObject lock_icon;
    public AnimationClip flipAnima;

    public delegate void ButtonEvent(CardButton cb);
    public delegate void DragEvent(Vector2 delta);
    public delegate void PressEvent(bool isPress);

    public ButtonEvent OnRewardAniFinish; // 獎勵翻卡動畫播完事後調用，只選性必播，玩家點擊後跳出
    public ButtonEvent OnLongPress;
    public DragEvent OnButtonDrag; // 卡片被拖曳
    public PressEvent OnButtonPress;

    /// <summary>
    /// Bundles the arguments of ShowCardButton(Property); by default the sort is Camp, the lock and
    /// bottom label are shown, and an empty displayPic falls back to the card's own head icon.
    /// </summary>
    public class Property
    {
        public Game.Card card;
        public bool isUsing;
        public CardEnable enableState;
        public SortType sortType = SortType.Camp;
        public ButtonEvent onLongPress;
        public string displayPic = string.Empty;
        public bool isLockShow = true;
        public bool isBottomShow = true;
    }

    private UILabel centerLabel;
    private UILabel bottomLabel;

    /// <summary>
    /// Set by OnDrag and cleared by OnPress, so a long press that fires after the finger has
    /// started dragging does not open the info page.
    /// </summary>
    private bool isDragging;
    private bool btnMsgFlag = true;//是否显示UIButtonMessage组件 true显示 false不显示
    /// <summary>
    /// These localized strings are resolved once, when the instance is constructed, through
    /// CommonData.Instance.
    /// </summary>
    private string removeStr = CommonData.Instance.TranslatedString(5000153);//"ID:5000153 消除";
    private string usingStr = CommonData.Instance.TranslatedString(5000223);//"ID:5000223 使用中"
    private string lvStr = CommonData.Instance.TranslatedString(5000214);//ID:5000214  "Lv:";
    private string maxStr = CommonData.Instance.TranslatedString(5000215);//"ID:5000215 MAX";
    private string sameElementStr = CommonData.Instance.TranslatedString(5000191);//"ID:5000191 属性相符";
    private string maxLvStr = CommonData.Instance.TranslatedString(5000192);//"ID:5000192 等级已满";
    private string expUpStr = CommonData.Instance.TranslatedString(5000193);//"ID:5000193 经验提升";
    private string countNEStr = CommonData.Instance.TranslatedString(5000206);//"ID:5000206 数量不足";
    private string lvNEStr = CommonData.Instance.TranslatedString(5000207);//"ID:5000207 等级不足";
    /// <summary>
    /// Center "using" tween timing in seconds: with delay 2 and duration 1 the label stays hidden
    /// for 0-2 s, fades in over 2-3 s, fades out over 3-4 s, then the cycle restarts.
    /// </summary>
    private float basicAlpha = 1.0f;
    private float tweenAlpha = 0.1f;
    private float tweenDuration = 1.0f;
    private float tweenDelay = 2.0f;
    /// <summary>
    /// When false, UpdateLockIcon returns at once and leaves any existing lock icon as it was.
    /// </summary>
    private bool _isLockShow = true;


    /// <summary>
    /// A card whose ID equals this value is drawn as the remove slot by ShowCardButton(Game.Card).
    /// </summary>
    public static string removeCardID = "RemoveCard";

    /// <summary>
    /// When true, Start skips adding the long press UIButtonMessageEx component.
    /// </summary>
    public bool dontAddCardButtonEvent = false;  // 見 SelectBlockPage.AddOutgoingCardEvent()的用法

    /// <summary>
    /// Static, so every CardButton shares one loader for both the portrait textures and the reward
    /// flip effect.
    /// </summary>
    private static ABAssetModel assetModel = new ABAssetModel();

    public static ABAssetModel AssetModel
    {
        get { return assetModel; }
    }

    public bool IsSpeedUp
    {
        get { return _isSpeedUp; }
    }

    public Game.Card ButtonCard
    {
        get { return _ButtonCard; }
        set { _ButtonCard = value; }
    }

    public CardEnable EnableState
    {
        get { return _enableState; }
        set { _enableState = value; }
    }

    private bool IsUsing
    {
        get { return _isUsing; }
        set { _isUsing = value; }
    }

    private SortType CurrentSort
    {
        get { return _currentSort; }
        set { _currentSort = value; }
    }

    /// <summary>
    /// When true, the center label shows the card name instead of staying empty for a card that is
    /// not in use.
    /// </summary>
    private bool IsDebug
    {
        get { return Game.GameApp.Instance.IsDebug; }
    }

    public Color NormalColor
    {
        get { return new Color(1.0f, 1.0f, 1.0f); }
    }

    public Color DisableColor
    {
        get { return new Color(0.3f, 0.3f, 0.3f); }
    }

    /// <summary>
    /// Sprite shown for an empty slot when no displayPic is given.
    /// </summary>
    public string EnptyIconName
    {
        get
        {
            return "k02_p33";
        }
    }

    /// <summary>
    /// Loaded synchronously from Resources under Texture/Icon/ by ShowISPIcon.
    /// </summary>
    private string ISPIconName
    {
        get
        {
            return "operatot_icon";
        }
    }

    /// <summary>
    /// Indexed by card.Info.Quality in RankSprieNameGenerater; a Quality outside 0-3 throws
    /// IndexOutOfRangeException.
    /// </summary>
    private string[] rankIconName = new string[]
    {
        "k02_p7", //白色
        "k02_p8", //藍色
        "k02_p9", //橘色
        "k02_p10" //紅色
    };

    /// <summary>
    /// Indexed by Ceiling(WeaponType / 3): WeaponType 0 gives index 0, 1-3 give 1, 4-6 give 2, and
    /// so on up to 13-15 giving 5.
    /// </summary>
    private string[] weaponIconName = new string[]
    {
        "k02_p17", //空
        "k02_p12", //刀
        "k02_p15", //拳
        "k02_p14", //弓
        "k02_p16", //魔杖
        "k02_p13"  //槍
    };

    /// <summary>
    /// Sprite used for the weapon slot of every card whose Usage is not Share.
    /// </summary>
    private string propsIconName = "k02_p17";//"道具關鏍 空"

    /// <summary>
    /// Indexed by card.Info.Camp; camp 0 maps to the empty name and its sprite is disabled in
    /// ShowCardIcon, and a camp above 4 throws.
    /// </summary>
    private string[] campIconName = new string[]
    {
        string.Empty, //空
        "k02_p19", //聖
        "k02_p20", //生
        "k02_p18", //暗
        "k02_p21"  //絶
    };

    /// <summary>
    /// State of the one portrait load in progress: the error flag, the full resource path in
    /// nameTemp, and the number of reloads still allowed, starting at 3 for each instance.
    /// </summary>
    bool _getError = false;
    string nameTemp;
    int _timeRetry = 3;


    ///		BoxCollider is available? @ CardButton
    ///
    public bool isEnabled
    {
        // Reports false when the object has no collider, so a missing collider reads as a disabled
        // button.
        get
        {
            Collider col = collider;
            return col ? col.enabled : false;
        }
        set
        {
            // Does nothing without a collider, and writes only when the value changes.
            Collider col = collider;

            if (!col)
                return;

            if (col.enabled != value)
            {
                col.enabled = value;
            }
        }
    }

    /// <summary>
    /// Caches the labels so the Show methods and tweens can test centerLabel and bottomLabel for
    /// null instead of querying components each time.
    /// </summary>
    void Awake()
    {
        if (centerInfo != null)
        {
            centerLabel = centerInfo.GetComponent<UILabel>();
        }
        if (bottomInfo != null)
        {
            bottomLabel = bottomInfo.GetComponent<UILabel>();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Adds outlines, then starts the bottom label pulse, then wires the long press unless
        // dontAddCardButtonEvent is set.
        AddLabelEffect();
        AddBottomLabelTween();
        if (!dontAddCardButtonEvent)
        {
            AddCardButtonEvent();
        }
    }

    /// <summary>
    /// Restores opaque white so the yellow used for max level cards or Rank sort does not carry
    /// over to the next card shown in this slot.
    /// </summary>
    public virtual void InitializeLabelColor()
    {
        if (bottomLabel != null)
        {
            bottomLabel.color = new Color(1f, 1f, 1f, 1f);
        }
    }
    /// <summary>
    /// Outlines are added only to labels that exist on their objects, as checked through the cached
    /// UILabel references.
    /// </summary>
    public virtual void AddLabelEffect()
    {
        if (centerLabel != null)
        {
            MainUIGeneral.AddCardBtnContentOutline(centerInfo);
        }
        if (bottomLabel != null)
        {
            MainUIGeneral.AddCardBtnContentOutline(bottomInfo);
        }
    }

    /**
     * 下方顯示文字的效果.
     */
    private void AddBottomLabelTween()
    {
        // The old TweenAlpha is destroyed and a new one added, so repeated calls do not stack
        // pulses; the bottom label pulses between its current alpha and 0.1 over one second.
        if (bottomInfo != null
            && bottomInfo.GetComponent<UILabel>() != null)
        {
            TweenAlpha ta = bottomInfo.GetComponent<TweenAlpha>();
            if (ta != null)
            {
                Destroy(ta);
            }
            ta = bottomInfo.AddComponent<TweenAlpha>();
            ta.style = UITweener.Style.PingPong;
            ta.to = tweenAlpha;
            ta.duration = tweenDuration;
            ta.Reset();
            ta.Play(true);
        }
    }

    /// <summary>
    /// Builds three TweenColor components on the center label: a hold at alpha 0 for tweenDelay, a
    /// fade in after tweenDelay, and a fade out after tweenDelay plus tweenDuration whose finish
    /// restarts all three through UsingTweenLoop. If any TweenColor already exists it returns
    /// early, so a second call neither stacks tweens nor changes the label color.
    /// </summary>
    private void AddCenterLabelTween(Color labelColor)
    {
        if (centerInfo != null
            && centerInfo.GetComponent<UILabel>() != null)
        {
            TweenColor[] tweenColors = centerInfo.GetComponents<TweenColor>();
            foreach (TweenColor ttc in tweenColors)
            {
                if (ttc != null)
                {
                    return;
                }
            }

            UILabel pLabel = centerInfo.GetComponent<UILabel>();
            // The color is applied first so both alpha variants below keep the requested RGB.
            pLabel.color = labelColor;
            Color usingColor = pLabel.color;
            Color visiableColor = usingColor;
            visiableColor.a = basicAlpha;
            Color invisiableColor = usingColor;
            invisiableColor.a = 0f;
            TweenColor tc = centerInfo.AddComponent<TweenColor>() as TweenColor;
            tc.style = UITweener.Style.Once;
            tc.from = invisiableColor;
            tc.to = visiableColor;
            tc.delay = tweenDelay;
            tc.duration = tweenDuration;
            tc.Play(true);

            tc = centerInfo.AddComponent<TweenColor>() as TweenColor;
            tc.style = UITweener.Style.Once;
            tc.from = visiableColor;
            tc.to = invisiableColor;
            tc.delay = tweenDelay + tweenDuration;
            tc.duration = tweenDuration;
            tc.onFinished = UsingTweenLoop;
            tc.Play(true);

            tc = centerInfo.AddComponent<TweenColor>() as TweenColor;
            tc.style = UITweener.Style.Once;
            tc.from = invisiableColor;
            tc.to = invisiableColor;
            tc.duration = tweenDelay;
            tc.Reset();
            tc.Play(true);
        }
    }

    /// <summary>
    /// Replaces any TweenAlpha on the center label with one that pulses between alpha 1 and 0.3;
    /// used for the level and growth hints.
    /// </summary>
    private void AddNormalCenterTween()
    {
        if (centerInfo != null)
        {
            TweenAlpha ta = centerInfo.GetComponent<TweenAlpha>();
            if (ta != null)
            {
                Destroy(ta);
            }
            ta = centerInfo.AddComponent<TweenAlpha>() as TweenAlpha;
            ta.style = UITweener.Style.PingPong;
            ta.from = 1.0f;
            ta.to = 0.3f;
            ta.Reset();
            ta.Play(true);

        }
    }

    /// <summary>
    /// Same pulse as AddNormalCenterTween for any label; used for the surpass count label.
    /// </summary>
    private void AddNormalLabelTween(UILabel label)
    {
        if (label != null)
        {
            TweenAlpha ta = label.gameObject.GetComponent<TweenAlpha>();
            if (ta != null)
            {
                Destroy(ta);
            }
            ta = label.gameObject.AddComponent<TweenAlpha>() as TweenAlpha;
            ta.style = UITweener.Style.PingPong;
            ta.from = 1.0f;
            ta.to = 0.3f;
            ta.Reset();
            ta.Play(true);
        }
    }

    /// <summary>
    /// Alpha version of AddCenterLabelTween for an arbitrary object: hide for tweenDelay, fade in,
    /// fade out, then loop through UsingTweenCenterLoop; it returns early if the object already has
    /// any TweenAlpha.
    /// </summary>
    private void SetupCenterTween(GameObject tweenObj)
    {
        TweenAlpha[] tweenAs = tweenObj.GetComponents<TweenAlpha>();
        foreach (TweenAlpha ta in tweenAs)
        {
            if (ta != null)
            {
                return;
            }
        }

        TweenAlpha visiableA = tweenObj.AddComponent<TweenAlpha>() as TweenAlpha;
        visiableA.style = UITweener.Style.Once;
        visiableA.from = 0.0f;
        visiableA.to = 1.0f;
        visiableA.delay = tweenDelay;
        visiableA.duration = tweenDuration;
        visiableA.Play(true);
        TweenAlpha invisiableA = tweenObj.AddComponent<TweenAlpha>() as TweenAlpha;
        invisiableA.style = UITweener.Style.Once;
        invisiableA.from = 1.0f;
        invisiableA.to = 0.0f;
        invisiableA.delay = tweenDelay + tweenDuration;
        invisiableA.duration = tweenDuration;
        invisiableA.onFinished = UsingTweenCenterLoop;
        invisiableA.Play(true);
        TweenAlpha resetA = tweenObj.AddComponent<TweenAlpha>() as TweenAlpha;
        resetA.style = UITweener.Style.Once;
        resetA.from = 0.0f;
        resetA.to = 0.0f;
        resetA.duration = tweenDelay;
        resetA.Reset();
        resetA.Play(true);
    }

    /// <summary>
    /// Replaces any TweenAlpha with a pulse from 1 to 0.1 over tweenDuration; used for the skill up
    /// icon.
    /// </summary>
    private void SetupCenterNormalTween(GameObject tweenObj)
    {
        if (tweenObj != null)
        {
            TweenAlpha ta = tweenObj.GetComponent<TweenAlpha>();
            if (ta != null)
            {
                Destroy(ta);
            }
            ta = tweenObj.AddComponent<TweenAlpha>() as TweenAlpha;
            ta.style = UITweener.Style.PingPong;
            ta.from = 1.0f;
            ta.to = 0.1f;
            ta.duration = tweenDuration;
            ta.Reset();
            ta.Play(true);
        }
    }

    /// <summary>
    /// Runs when the fade out finishes and restarts every TweenColor on the center label, including
    /// the one that just ended, which makes the sequence loop.
    /// </summary>
    private void UsingTweenLoop(UITweener tween)
    {
        TweenColor[] tweenColors = centerInfo.GetComponents<TweenColor>();
        foreach (TweenColor tc in tweenColors)
        {
            if (tc != null)
            {
                tc.Reset();
                tc.Play(true);
            }
        }
    }

    /// <summary>
    /// Restarts every TweenAlpha on the finished tween's object so the sequence from
    /// SetupCenterTween loops.
    /// </summary>
    private void UsingTweenCenterLoop(UITweener tween)
    {
        TweenAlpha[] tweenAs = tween.gameObject.GetComponents<TweenAlpha>();
        foreach (TweenAlpha ta in tweenAs)
        {
            if (ta != null)
            {
                ta.Reset();
                ta.Play(true);
            }
        }
    }

    /// <summary>
    /// 加入UIButtonMessage組件
    /// </summary>
    private void AddCardButtonEvent()
    {
        // After a 0.3 s hold the component sends OnCardButtonLongPress to this same object.
        UIButtonMessageEx ubm = gameObject.AddComponent<UIButtonMessageEx>() as UIButtonMessageEx;
        ubm.trigger = UIButtonMessageEx.Trigger.OnLongPress;
        ubm.target = gameObject;
        ubm.longPressDuration = 0.3f;
        ubm.functionName = "OnCardButtonLongPress";
    }

    /// <summary>
    /// 單純顯示Icon用
    /// </summary>
    public void ShowCardButton()
    {
        _ButtonCard = null;
        EnableState = CardEnable.Normal;
        IsUsing = false;
        CurrentSort = SortType.Camp;
        if (!IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }
        InitializeLabelColor();
        ShowCenterLabelInfo(ButtonCard, IsUsing);
        ShowButtomLabelInfo(ButtonCard, CurrentSort);
        ShowCardIcon(ButtonCard);
        ShowEnableCardState(EnableState);
        EnableStater(false);
    }

    public void ShowCardButton(Game.Card card)
    {
        // The card is dereferenced directly, so a null card throws here; use the parameterless
        // overload for an empty slot.
        if (card.ID == removeCardID)
        {
            ShowRemoveButtonWithCard(card);
        }
        else
        {
            _ButtonCard = card;
            EnableState = CardEnable.Normal;
            IsUsing = false;
            CurrentSort = SortType.Camp;
            if (!IsUsing)
            {
                ResetCenterLabelTweenEffect();
            }
            InitializeLabelColor();
            ShowCenterLabelInfo(ButtonCard, IsUsing);
            ShowButtomLabelInfo(ButtonCard, CurrentSort);
            ShowCardIcon(ButtonCard);
            ShowEnableCardState(EnableState);
            EnableStater(false);
        }
    }

    /// <summary>
    /// Besides the card state this copies isLockShow and replaces OnLongPress, so a Property
    /// without onLongPress clears any earlier handler.
    /// </summary>
    public void ShowCardButton(Property prop)
    {
        _ButtonCard = prop.card;
        EnableState = prop.enableState;
        IsUsing = prop.isUsing;
        CurrentSort = prop.sortType;
        _isLockShow = prop.isLockShow;
        OnLongPress = prop.onLongPress;

        if (!IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }
        InitializeLabelColor();
        ShowCenterLabelInfo(ButtonCard, IsUsing);
        ShowButtomLabelInfo(ButtonCard, CurrentSort);
		ShowCardIcon(ButtonCard, prop.displayPic);
        ShowEnableCardState(EnableState);

        // The bottom label is filled first and then blanked when isBottomShow is false, so its
        // color changes still apply.
        if (bottomLabel != null && !prop.isBottomShow)
        {
            bottomLabel.text = string.Empty;
        }
        EnableStater(false);
    }

    /// <summary>
    /// Explicit form used when the caller decides the disabled state, the in-use marker and the
    /// sort.
    /// </summary>
    public void ShowCardButton(Game.Card card, CardEnable enableState, bool isUsing, SortType sortType)
    {
        _ButtonCard = card;
        EnableState = enableState;
        IsUsing = isUsing;
        CurrentSort = sortType;
        if (!IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }
        InitializeLabelColor();
        ShowCenterLabelInfo(ButtonCard, IsUsing);
        ShowButtomLabelInfo(ButtonCard, CurrentSort);
        ShowCardIcon(ButtonCard);
        ShowEnableCardState(EnableState);
        EnableStater(false);
    }

    /// <summary>
    /// The bottom label is always blanked; the center label still shows the in-use text and its
    /// looping tween when isUsing is true.
    /// </summary>
    public void ShowNonLabelButton(Game.Card card, string displayPic = "", bool isUsing = false)
    {
        _ButtonCard = card;
        EnableState = CardEnable.Normal;
        IsUsing = isUsing;
        CurrentSort = SortType.Camp;
        if (!IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }
        InitializeLabelColor();
        ShowCenterLabelInfo(ButtonCard, IsUsing);
        ShowButtomLabelInfo(ButtonCard, CurrentSort);
        ShowCardIcon(ButtonCard, displayPic);
        ShowEnableCardState(EnableState);

        if (bottomLabel != null)
        {
            bottomLabel.text = string.Empty;
        }

        EnableStater(false);
    }

    /// <summary>
    /// 顯示卡片消除欄位
    /// </summary>
    public void ShowRemoveButton()
    {
        _ButtonCard = null;
        EnableState = CardEnable.Normal;
        IsUsing = false;
        CurrentSort = SortType.Camp;
        if (!IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }
        InitializeLabelColor();
        ShowCenterLabelInfo(ButtonCard, IsUsing);
        ShowButtomLabelInfo(ButtonCard, CurrentSort);
        ShowCardIcon(ButtonCard);
        ShowEnableCardState(EnableState);

        if (centerLabel != null)
        {
            centerLabel.text = removeStr;
            centerLabel.color = MainUIGeneral.RemoveColor;
        }

        EnableStater(false);
    }

    /// <summary>
    /// 顯示卡片消除欄位
    /// </summary>
    public void ShowRemoveButtonWithCard(Game.Card card)
    {
        _ButtonCard = card;
        EnableState = CardEnable.Normal;
        IsUsing = false;
        CurrentSort = SortType.Camp;
        if (!IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }
        InitializeLabelColor();
        ShowCenterLabelInfo(null, IsUsing);
        ShowButtomLabelInfo(null, CurrentSort);
        ShowCardIcon(null);
        ShowEnableCardState(EnableState);

        if (centerLabel != null)
        {
            centerLabel.text = removeStr;
        }

        EnableStater(false);
    }

    /// <summary>
    /// Shows a quality based placeholder portrait with the rank sprite only; the real portrait
    /// replaces it when DisplayTrueReward runs during the flip.
    /// </summary>
    public void ShowRewardIconButton(Game.Card card)
    {
        _ButtonCard = card;
        EnableState = CardEnable.Normal;
        IsUsing = false;
        CurrentSort = SortType.Camp;
        if (!IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }
        InitializeLabelColor();
        ShowCenterLabelInfo(ButtonCard, IsUsing);
        ShowButtomLabelInfo(ButtonCard, CurrentSort);
        ShowRewardIcon(ButtonCard);
        ShowEnableCardState(EnableState);

        if (bottomLabel != null)
        {
            bottomLabel.text = string.Empty;
        }
        EnableStater(false);
    }

    /// <summary> 顯示強化卡片 </summary>
    public void SetupSkillUpIcon(bool enable)
    {
        // On true, instantiates the SkillUpIcon prefab as a child, sizes it to its sprite and
        // starts its pulse; on false, destroys the icon currently referenced.
        if (enable)
        {
            skillUpIcon = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/SkillUpIcon") as GameObject);
            skillUpIcon.GetComponent<UISprite>().MakePixelPerfect();
            SetupCenterNormalTween(skillUpIcon);
        }
        else
        {
            if (skillUpIcon != null)
            {
                Destroy(skillUpIcon);
            }
        }
    }

    /// <summary>
    /// Stores the finish callback, then StartPlayReward runs once the flip effect asset is
    /// delivered by the shared loader.
    /// </summary>
    public void StartRewardButtonAnimation(ButtonEvent onFinish)
    {
        OnRewardAniFinish = onFinish;
        assetModel.GetAsset("UILocal/SFX/card_FlipFlash", StartPlayReward);
    }

    /// <summary>
    /// 顯示ISP圖標
    /// </summary>
    public void ShowISPIconButton()
    {
        // Center tweens are cleared first; InitializeLabelColor is not called here, so the bottom
        // label keeps its color while its text is emptied.
        ResetCenterLabelTweenEffect();
        _ButtonCard = null;
        EnableState = CardEnable.Normal;
        IsUsing = false;
        CurrentSort = SortType.Camp;
        ShowCenterLabelInfo(ButtonCard, IsUsing);
        ShowButtomLabelInfo(ButtonCard, CurrentSort);
        ShowISPIcon();
        ShowEnableCardState(EnableState);
        EnableStater(false);
    }

    /***
     * 將標籤設定成啟用或關閉
     **/
    public void EnableStater(bool enable)
    {
        // The stater and the surpass label alternate: showing the stater hides the surpass label,
        // and hiding it calls AddSurpassPointLabel, which shows the label only when SurpassTimes
        // is above 0.
        NGUITools.SetActive(stater, enable);
        EnableSurpassPoint(!enable);
    }

    public void EnableSurpassPoint(bool enable)
    {
        if (enable)
        {
            AddSurpassPointLabel(ButtonCard);
        }
        else
        {
            if (_surpassPoint != null)
            {
                _surpassPoint.enabled = false;
            }
        }
    }

    /// <summary>
    /// 設定中間標籤
    /// </summary>
    private void ShowCenterLabelInfo(Game.Card card, bool isUsing)
    {
        // A null card empties the label; otherwise it shows usingStr when in use, else the card
        // name in debug builds or nothing, and only the in-use case starts the looping color
        // tween.
        if (card == null)
        {
            if (centerLabel != null)
            {
                centerLabel.text = string.Empty;
            }
        }
        else
        {
            if (centerLabel != null)
            {
                if (IsDebug)
                {
                    centerLabel.text = isUsing ? usingStr : card.Info.Name;
                }
                else
                {
                    centerLabel.text = isUsing ? usingStr : string.Empty;
                }

                if (isUsing)
                {
                    AddCenterLabelTween(MainUIGeneral.UsingLabelColor);
                }
            }
        }
    }
    /// <summary>
    /// 設定下方標籤
    /// </summary>
    private void ShowButtomLabelInfo(Game.Card card, SortType type)
    {
        // Yellow marks a max level card under the Camp, Equipment and General sorts and every card
        // under the Rank sort; every other case keeps the color set before this call.
        if (card == null)
        {
            if (bottomLabel != null)
            {
                bottomLabel.text = string.Empty;
            }
        }
        else
        {
            if (bottomLabel != null)
            {
                bottomLabel.text = GenerateButtomInfoStr(card, type);
                if (type == SortType.Camp || type == SortType.Equipment || type == SortType.General)
                {
                    if (card.IsMaxLevel)
                    {
                        bottomLabel.color = new Color(1f, 1f, 0f, 1f);
                    }
                }
                if (type == SortType.Rank)
                {
                    bottomLabel.color = new Color(1f, 1f, 0f, 1f);
                }
            }
        }
    }
    /// <summary>
    /// 設定左下blocker狀態
    /// </summary>
    public void ShowEnableCardState(CardEnable enable)
    {
        // Any state other than Normal shows the blocker sprite; EnableState is stored in both
        // branches so callers may pass a state directly here.
        if (enable == CardEnable.Normal)
        {
            if (blocker != null && blocker.GetComponent<UISprite>() != null)
            {
                blocker.GetComponent<UISprite>().enabled = false;
            }
            EnableState = enable;
        }
        else
        {
            if (blocker != null && blocker.GetComponent<UISprite>() != null)
            {
                blocker.GetComponent<UISprite>().enabled = true;
            }
            EnableState = enable;
        }
    }

    /// <summary>
    /// 設定卡片圖檔和相關icon
    /// </summary>
    private void ShowCardIcon(Game.Card card, string displayPic = "")
    {
        // With a card, a non-empty displayPic overrides the card's head icon; without a card the
        // empty icon or displayPic is loaded and every small sprite is hidden.
        if (card != null)
        {
            _GetCardIconAsset(string.IsNullOrEmpty(displayPic) ? card.Info.Appearance.HeadIcon : displayPic);
            if (rankIcon != null && rankIcon.GetComponent<UISprite>() != null)
            {
                rankIcon.GetComponent<UISprite>().enabled = true;
                rankIcon.GetComponent<UISprite>().spriteName = RankSprieNameGenerater(card);
            }
            if (weaponIcon != null && weaponIcon.GetComponent<UISprite>() != null)
            {
                UISprite iconSprite = weaponIcon.GetComponent<UISprite>();
                iconSprite.enabled = true;
                iconSprite.spriteName = WeaponSpriteNameGenerater(card); ;

                // Prop cards tint the weapon sprite green for a single target and cyan otherwise;
                // every other card type resets to white.
                if (card.Info.Type == (int)GeneralCardType.Prop)
                {
                    if (card.Info.m_AtkType == AttackPlayer.PlayerSingle)
                    {
                        iconSprite.color = new Color(56 / 255f, 255 / 255f, 59 / 255f);
                    }
                    else
                    {
                        iconSprite.color = new Color(26 / 255f, 251 / 255f, 255 / 255f);
                    }
                }
                else
                {
                    iconSprite.color = Color.white;
                }
            }
            if (campIcon != null && campIcon.GetComponent<UISprite>() != null)
            {
                if (card.Info.Camp != 0)
                {
                    campIcon.GetComponent<UISprite>().enabled = true;
                }
                else
                {
                    campIcon.GetComponent<UISprite>().enabled = false;
                }
                campIcon.GetComponent<UISprite>().spriteName = campIconName[card.Info.Camp];
            }
            // Refreshes the surpass label for this card; the Show methods call EnableStater(false)
            // afterwards, which runs AddSurpassPointLabel again.
            AddSurpassPointLabel(card);
        }
        else
        {
            _GetCardIconAsset(string.IsNullOrEmpty(displayPic) ? EnptyIconName : displayPic);
            if (rankIcon != null && rankIcon.GetComponent<UISprite>() != null)
            {
                rankIcon.GetComponent<UISprite>().enabled = false;
            }
            if (weaponIcon != null && weaponIcon.GetComponent<UISprite>() != null)
            {
                weaponIcon.GetComponent<UISprite>().enabled = false;
            }
            if (campIcon != null && campIcon.GetComponent<UISprite>() != null)
            {
                campIcon.GetComponent<UISprite>().enabled = false;
            }
            if (_surpassPoint != null)
            {
                _surpassPoint.enabled = false;
            }
        }
        // Runs for both branches, so a null card removes the lock icon unless lock display is
        // turned off.
        UpdateLockIcon(card);
    }

    //判断是否显示鎖定图片
    public void UpdateLockIcon(Game.Card card)
    {
        if (!_isLockShow)
        {
            return;
        }
        if (card != null && card.Valuable == true)
        {
            if (lock_icon == null)
            {
                lock_icon = Instantiate(Resources.Load("UILocal/Prefabs/UICardLock")) as GameObject;
                lock_icon.transform.parent = transform;
                lock_icon.GetComponent<UISprite>().MakePixelPerfect();
                lock_icon.GetComponent<UISprite>().depth = 15;
                // The lock is reparented, drawn at depth 15 and placed at a fixed local offset
                // each time it is shown.
                lock_icon.transform.localPosition = new Vector3(59.4f, 39.3f, 0);
            }
            else
            {
                lock_icon.SetActive(true);
                lock_icon.transform.parent = transform;
                lock_icon.GetComponent<UISprite>().MakePixelPerfect();
                lock_icon.GetComponent<UISprite>().depth = 15;
                lock_icon.transform.localPosition = new Vector3(59.4f, 39.3f, 0);
            }
        }
        else
        {
            if (lock_icon != null)
            {
                Destroy(lock_icon);
            }
        }
    }

    private void ShowISPIcon()
    {
        // Loaded synchronously from Resources, so unlike card portraits it does not go through the
        // asset loader or its retry logic.
        string path = "Texture/Icon/" + ISPIconName;
        cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load(path) as Texture;
        if (rankIcon != null && rankIcon.GetComponent<UISprite>() != null)
        {
            rankIcon.GetComponent<UISprite>().enabled = false;
        }
        if (weaponIcon != null && weaponIcon.GetComponent<UISprite>() != null)
        {
            weaponIcon.GetComponent<UISprite>().enabled = false;
        }
        if (campIcon != null && campIcon.GetComponent<UISprite>() != null)
        {
            campIcon.GetComponent<UISprite>().enabled = false;
        }
    }

    private void ShowRewardIcon(Game.Card card)
    {
        // Indexed by Quality in reverse order: Quality 0 gives "ICON_Card001_4_1" and Quality 3
        // gives "ICON_Card001_1_1"; any other value throws.
        string[] rewardIcon = new string[]
            {"ICON_Card001_4_1"
            ,"ICON_Card001_3_1"
            ,"ICON_Card001_2_1"
            ,"ICON_Card001_1_1"};

        string name = rewardIcon[card.Info.Quality];
        _GetCardIconAsset(name);
        if (rankIcon != null && rankIcon.GetComponent<UISprite>() != null)
        {
            rankIcon.GetComponent<UISprite>().enabled = true;
            rankIcon.GetComponent<UISprite>().spriteName = RankSprieNameGenerater(card);
        }
        if (weaponIcon != null && weaponIcon.GetComponent<UISprite>() != null)
        {
            weaponIcon.GetComponent<UISprite>().enabled = false;
        }
        if (campIcon != null && campIcon.GetComponent<UISprite>() != null)
        {
            campIcon.GetComponent<UISprite>().enabled = false;
        }
    }

    private void _GetCardIconAsset(string iconName)
    {
        // The k02_p33 texture is shown at once so the slot never keeps the previous card's
        // portrait while the new one loads.
        _getError = false;
        cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("UILocal/Texture/" + "k02_p33") as Texture;

        string strTemp = "Texture/Icon/";
        // nameTemp is overwritten on every request, so the completion handler always reads the
        // asset of the most recent request.
        nameTemp = strTemp + iconName;
        ABAssetModel.Listener l = new ABAssetModel.Listener();
        l.onLoadComplete = _LoadIconTextureComplete;
        l.onLoadError = _LoadIconTextureError;
        List<string> _tempList = new List<string>();

        _tempList.Add(nameTemp);
        assetModel.InceptTask(_tempList, l);
    }

    /// <summary>
    /// After a reported error, while reloads remain the counter drops by one and the same icon is
    /// requested again with the path prefix stripped back off; starting from 3 this allows three
    /// reloads. Otherwise the loaded asset is handed to _OnCardIconGet.
    /// </summary>
    private void _LoadIconTextureComplete(int index)
    {
        if (_getError && _timeRetry > 0)
        {
            _timeRetry--;
            _GetCardIconAsset(nameTemp.Substring("Texture/Icon/".Length));
            return;
        }

        _OnCardIconGet(assetModel.GetAsset(nameTemp));
    }

    //****為防止網路不佳的情況下，材質綠取失敗時發送載入請求*********
    private void _LoadIconTextureError(int index, string error)
    {
        _getError = true;
        Debug.LogWarning(nameTemp + "is Load error :" + error);
        if (_timeRetry <= 0 && string.IsNullOrEmpty(centerLabel.text))
        {
            centerLabel.text = "Loading";
        }
    }

    private void _OnCardIconGet(System.Object asset)
    {
        // An asset that is not a Texture becomes null through the as cast and is assigned as such.
        Texture texture = asset as Texture;

        if (cardIcon != null && cardIcon.GetComponent<UITexture>() != null)
        {
            cardIcon.GetComponent<UITexture>().mainTexture = texture;
        }
    }

    /// <summary>
    /// A null card leaves the label as it is; SurpassTimes above 0 shows it and 0 hides it. With
    /// SurpassTimes 2 and MaxTimes 5 the text is "+2"; at 5 of 5, or with no surpass data, the
    /// localized text 5000210 is shown instead.
    /// </summary>
    void AddSurpassPointLabel(Game.Card card)
    {
        if (card != null)
        {
            if (card.SurpassTimes > 0)
            {
                SurpassData sD = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);
                if (_surpassPoint == null)
                {
                    _surpassPoint = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject).GetComponent<UILabel>();
                    _surpassPoint.pivot = UIWidget.Pivot.Right;
                    _surpassPoint.transform.localPosition = new Vector3(45f, 33f, -2);
                    // The scale is chosen only when the label is first created: 22 while below
                    // MaxTimes, 18 at the maximum or without data.
                    _surpassPoint.transform.localScale = (sD != null && sD.MaxTimes > card.SurpassTimes) ? new Vector3(22, 22, 1f) : new Vector3(18f, 18f, 1f);
                    _surpassPoint.effectStyle = UILabel.Effect.Outline;
                    _surpassPoint.effectColor = new Color(255f, 0f, 0f);
                    _surpassPoint.color = new Color(255f, 237f, 0f);

                    AddNormalLabelTween(_surpassPoint);
                }
                _surpassPoint.enabled = true;
                _surpassPoint.text = (sD != null && sD.MaxTimes > card.SurpassTimes) ? string.Format("+{0}", card.SurpassTimes) : MainUIGeneral.FormatString(5000210);
            }
            else
            {
                if (_surpassPoint != null)
                {
                    _surpassPoint.enabled = false;
                }
            }
        }
    }
    #region Reward Uicard animation
    void StartPlayReward(System.Object asset)
    {
        // Each new flip clears the speed up flag; the flip clip is added only the first time an
        // Animation is created here.
        _isSpeedUp = false;
        Animation anima = this.gameObject.GetComponent<Animation>();
        if (anima == null)
        {
            anima = this.gameObject.AddComponent<Animation>();
            anima.AddClip(flipAnima, "flip");
        }
        anima.Play("flip");

        rewardSFX = NGUITools.AddChild(this.gameObject, asset as GameObject);


        // Scheduled on the flip timeline in seconds: sound at 0.2, real portrait at 0.25, finish
        // callback at 0.4 and effect cleanup at 1.0.
        Invoke("PlayFlipCardSound", 0.2f);
        Invoke("DisplayTrueReward", 0.25f);
        Invoke("RewardDisplayFinish", 0.4f);
        Invoke("FinishRewardSFX", 1.0f);
    }

    /// <summary>
    /// Triples the pace of whatever remains of the reward sequence: it reads the flip clip's
    /// current time and reschedules each step whose time is still ahead. At time 0.1 the sound
    /// fires after 0.033 s, the portrait after 0.05 s, the callback after 0.1 s and the cleanup
    /// after 0.3 s.
    /// </summary>
    public void SpeedUpRewardAnimation()
    {
        _isSpeedUp = true;
        float speedFactor = 3.0f;
        Animation anima = this.gameObject.GetComponent<Animation>();
        if (anima == null)
        {
            return;
        }

        float toTime = anima["flip"].time;

        // Without arguments this cancels every pending Invoke on this behaviour, so steps already
        // past are simply not rescheduled.
        CancelInvoke();

        if (toTime < 0.2f)
        {
            Invoke("PlayFlipCardSound", (0.2f - toTime) / speedFactor);
        }
        if (toTime < 0.25f)
        {
            Invoke("DisplayTrueReward", (0.25f - toTime) / speedFactor);
        }
        if (toTime < 0.4f)
        {
            Invoke("RewardDisplayFinish", (0.4f - toTime) / speedFactor);
        }
        if (toTime < 1.0f)
        {
            Invoke("FinishRewardSFX", (1.0f - toTime) / speedFactor);
        }

        if (rewardSFX != null)
        {
            ParticleSystem ps = rewardSFX.GetComponentInChildren<ParticleSystem>();

            if (ps != null)
            {
                // The particle start delay is shortened the same way, but only when it has not
                // already elapsed.
                if (toTime < ps.startDelay)
                {
                    ps.startDelay = (ps.startDelay - toTime) / speedFactor;
                }
            }
        }
    }



    void PlayFlipCardSound()
    {
        GameAudioManager.PlaySound("Sound/UI/UI_ponpon");
    }

    void DisplayTrueReward()
    {
        // Replaces the quality placeholder from ShowRewardIcon with the card's own portrait and
        // sprites.
        ShowCardIcon(ButtonCard);
    }

    void FinishRewardSFX()
    {
        if (rewardSFX != null)
        {
            Destroy(rewardSFX);
            rewardSFX = null;
        }
    }

    void RewardDisplayFinish()
    {
        // The callback fires only when a card is set and a handler was given to
        // StartRewardButtonAnimation.
        if (_ButtonCard != null)
        {
            if (OnRewardAniFinish != null)
            {
                OnRewardAniFinish(this);
            }
        }
    }

    #endregion

    #region 卡片排序功能所用的相關Function
    private string GenerateButtomInfoStr(Game.Card card, SortType type)
    {
        // Level based sorts show lvStr plus the level, for example level 12 gives lvStr followed
        // by "12", or lvStr plus maxStr at max level; stat sorts show the raw number; Rank
        // prefixes localized text 5000227; any other sort type yields an empty string.
        string infoStr = string.Empty;
        switch (type)
        {
            case SortType.Camp:
            case SortType.General:
            case SortType.Equipment:
            case SortType.GotTime:
            case SortType.LV:
                if (!card.IsMaxLevel)
                {
                    infoStr = lvStr + card.Level.ToString();
                }
                else
                {
                    infoStr = lvStr + maxStr;
                }
                break;
            case SortType.HP:
                infoStr = card.HealthPoint.ToString();
                break;
            case SortType.SP:
                infoStr = card.SKillPoint.ToString();
                break;
            case SortType.STR:
                infoStr = card.AttackValue.ToString();
                break;
            case SortType.INT:
                infoStr = card.IntPoint.ToString();
                break;
            case SortType.LeadingValue:
                infoStr = card.Info.Cost.ToString();
                break;
            case SortType.Rank:
                infoStr = MainUIGeneral.FormatString(5000227) + card.Info.Rank.ToString();
                break;
        }
        return infoStr;
    }
    /// <summary>
    /// 顯示可以獲得經驗值的卡片資訊
    /// </summary>
    public void DisplayExpInfoInCenter(Game.Card targetCard)
    {
        // A disabled slot keeps its label; otherwise a max level card reads maxLvStr plus
        // expUpStr, a card sharing the target's camp reads sameElementStr plus expUpStr, and any
        // other card gets an empty string, which clears the label.
        if (EnableState != CardEnable.Disable)
        {
            if (ButtonCard != null && targetCard != null)
            {
                StringBuilder stb = new StringBuilder();
                if (ButtonCard.IsMaxLevel)
                {
                    stb.Append(maxLvStr);
                    stb.Append("\n");
                    stb.Append(expUpStr);
                }
                else if (targetCard.Info.Camp == ButtonCard.Info.Camp)
                {
                    stb.Append(sameElementStr);
                    stb.Append("\n");
                    stb.Append(expUpStr);
                }

                if (centerLabel != null)
                {
                    centerLabel.text = stb.ToString();
                }
            }
        }
    }

    public void DisplayCardCountNE()
    {
        if (centerLabel != null)
        {
            centerLabel.text = countNEStr;
        }
    }

    /// <summary>
    /// Unlike DisplayCardCountNE this also starts the alpha pulse on the center label.
    /// </summary>
    public void DisplaycardLVNE()
    {
        if (centerLabel != null)
        {
            centerLabel.text = lvNEStr;
        }
        AddNormalCenterTween();
    }

    public string RankSprieNameGenerater(Game.Card card)
    {
        return rankIconName[card.Info.Quality];
    }
    public string WeaponSpriteNameGenerater(Game.Card card)
    {
        int weapon = card.Info.WeaponType;
        // Share cards map WeaponType through Ceiling(WeaponType / 3): WeaponType 7 gives 2.33,
        // rounded up to index 3, which is "k02_p14".
        int usage = card.Info.Usage;
        string uiName = string.Empty;
        if (usage == (int)PropUsageType.Share)
        {
            int divide = 3;
            int calWeaponType = Convert.ToInt32(Math.Ceiling((float)weapon / divide));
            uiName = weaponIconName[calWeaponType];
        }
        else
        {
            uiName = propsIconName;
        }

        return uiName;
    }
    #endregion

    /// <summary>
    /// 用於卡片強化中於中間顯示要替換成什麼卡
    /// </summary>
    public void DisplayEquiCard()
    {
        // The pulse is removed first; the label is changed only when the slot has no card, and the
        // pulse is then restarted.
        TweenAlpha ta = centerInfo.GetComponent<TweenAlpha>();
        if (ta != null)
        {
            Destroy(ta);
        }
        if (ButtonCard == null)
        {
            if (centerLabel != null)
            {
                //成長前
                centerLabel.text = MainUIGeneral.FormatString(5000158);

                //顏色改為灰紫色 104, 105, 161
                centerLabel.color = new Color(
                    0x68 / 255f,//104,
                    0x69 / 255f,//105,
                    0xA1 / 255f//161
                );

                // The center label is moved to y = -5 and keeps that position for later cards in
                // this slot.
                Vector3 labelPos = centerLabel.transform.localPosition;
                labelPos.y = -5f;
                centerLabel.transform.localPosition = labelPos;
                AddNormalCenterTween();
            }
        }
    }

    public void DisplayCenterInfoWithID(int contentID, Color color)
    {
        // Removes the alpha pulse and shows localized text in the given color; the looping color
        // tween starts only if no TweenColor is already on the label, since AddCenterLabelTween
        // returns early otherwise.
        TweenAlpha ta = centerInfo.GetComponent<TweenAlpha>();
        if (ta != null)
        {
            Destroy(ta);
        }
        if (centerLabel != null)
        {
            centerLabel.text = MainUIGeneral.FormatString(contentID);
            centerLabel.color = color;
            Vector3 labelPos = centerLabel.transform.localPosition;
            labelPos.y = -5f;
            centerLabel.transform.localPosition = labelPos;
            AddCenterLabelTween(color);
        }
    }

    /// <summary>
    /// 启用或禁用按钮的时间
    /// </summary>
    private void EnableAllButtonEvent(bool enable)
    {
        // Records the state, then toggles both message component types on children and on the
        // object itself; GetComponentsInChildren also returns the object's own components, so
        // those are set twice with the same value.
        btnMsgFlag = enable;
        UIButtonMessage[] ubms = gameObject.GetComponentsInChildren<UIButtonMessage>();
        foreach (UIButtonMessage ubt in ubms)
        {
            ubt.enabled = enable;
        }
        UIButtonMessageEx[] ubmExs = gameObject.GetComponentsInChildren<UIButtonMessageEx>();
        foreach (UIButtonMessageEx ubt in ubmExs)
        {
            ubt.enabled = enable;
        }
        UIButtonMessage[] cbms = gameObject.GetComponents<UIButtonMessage>();
        foreach (UIButtonMessage ubt in cbms)
        {
            ubt.enabled = enable;
        }
        UIButtonMessageEx[] cbmExs = gameObject.GetComponents<UIButtonMessageEx>();
        foreach (UIButtonMessageEx ubt in cbmExs)
        {
            ubt.enabled = enable;
        }
    }

    private void ActiveButtonEvent()
    {
        EnableAllButtonEvent(true);
    }

    private void ResetCenterLabelTweenEffect()
    {
        // Each TweenColor is reset before removal; alpha is then forced to 1 so a label caught mid
        // fade is fully visible. Both centerInfo and its UILabel must exist here.
        TweenColor[] tweenColors = centerInfo.GetComponents<TweenColor>();
        foreach (TweenColor tc in tweenColors)
        {
            tc.Reset();
            Destroy(tc);
        }

        UILabel pLabel = centerInfo.GetComponent<UILabel>();
        Color usingColor = pLabel.color;
        usingColor.a = 1;
        pLabel.color = usingColor;
    }

    void OnPress(bool isPress)
    {
        // NGUI sends OnPress and OnDrag to this object; a new press clears the drag flag before
        // the handler is notified.
        isDragging = false;
        if (OnButtonPress != null)
        {
            OnButtonPress(isPress);
        }
    }

    void OnDrag(Vector2 delta)
    {
        isDragging = true;
        if (OnButtonDrag != null)
        {
            OnButtonDrag(delta);
        }
    }

    void OnCardButtonLongPress(GameObject go)
    {
        // Ignored for an empty slot, while training is enabled, or while dragging.
        if (ButtonCard != null && !CourseManager.Instance.TrainingEnable && !isDragging)
        {
            // The info page fields are set before the push so the page can read the card and
            // display type when it opens.
            Main.Instance.InfoPageCard = ButtonCard;
            Main.Instance.InfoPageType = CardInfoExPage.WidgetType.BigPic;
            CardInfoExPage ciep = Main.Instance.PageManager.PushPage(PageID.CardInfoExPage.ToString()) as CardInfoExPage;
            ciep.PopAction = () =>
            {
                // Unity's overloaded null check skips re-enabling when this button was destroyed
                // before the page popped.
                if (this != null)
                {
                    EnableAllButtonEvent(true);
                }
            };
            // Buttons stay disabled until the page's PopAction runs, so further taps on this card
            // are ignored meanwhile.
            EnableAllButtonEvent(false);
            if (OnLongPress != null)
            {
                OnLongPress(this);
            }
        }
    }

    void OnDestroy()
    {
        // Serialized references are cleared before MRelease.ClearAllObjectPoint runs on this
        // component.
        cardIcon = null;
        campIcon = null;
        weaponIcon = null;
        rankIcon = null;
        blocker = null;
        stater = null;
        bottomInfo = null;
        _surpassPoint = null;
        centerInfo = null;

        MRelease.ClearAllObjectPoint(this);
    }
}
