/*
 * Displays a prepaid accumulation event as six columns of reward buttons under a refill bar with
 * six threshold marks, and animates the bar as the player's prepaid gold grows. init loads three
 * assets and then runs _init. _init builds the grid, splits the recorded gold into completed
 * rounds and the remainder of the current round (one round being thresholds[5]), and animates the
 * bar from the old remainder to the new one. When the bar ends in a higher area, the receive
 * button is enabled; clickReceive, the dialog box and endReceive then replay full sweeps for
 * further completed rounds before settling at the final remainder. enableButton ends each sequence
 * and unblocks Update, which rebuilds the page when the available event changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Game;

public class StoreGiftPageContents : MonoBehaviour
{
    private const float offsetX = -392.7653f;
    private const float offsetY = 73.06322f;
	private const int col = 3;
	private const int row = 6;
    /// <summary>
    /// Right edge of the bar, as local x scale, for each of the six areas. conditionArea(float) and
    /// countRefillBar map between these widths and ingot counts, and 914 is the full bar.
    /// </summary>
    private float[] refillBarScaleX = new float[] { 132f, 290f, 443f, 598f, 755f, 914f};
    /// <summary>
    /// Gap added to the previous area's edge where the fill inside areas 1 to 5 starts.
    /// </summary>
    private const float refillBarScaleOffsetX = 8f;
	/// <summary>
	/// Column spacing of the reward grid. heightOffset is the row spacing, negative so that rows go
	/// downward.
	/// </summary>
	public float widthOffset = 156f;
	public float heightOffset = -118f;
	
	[SerializeField]	private WidgetsCollector widgets;
	
    private UIImageButton[] giftButton;
    private UILabel[] giftLable;
    
	private PrepaidEvent _prepaidEvent;
	private PrepaidEventRecord _record;
	private GameObject dialogBox;
	private System.Action dialogCallback;
    private GameObject _parent;
    private System.Action _PopPage;
	private int _addIngot;
	private int lastIngotRound;         // 此次回傳前, 已完成的回合數
	private int lastIngotCount;         // 此次回傳前, 未完成回合的累積元寶數
	private int ingotRound;             // 此次回傳後, 已完成的回合數
	private int ingotCount;             // 此次回傳後, 未完成回合的累積元寶數
	/// <summary>
	/// _lastArea and _area are the threshold areas of lastIngotCount and ingotCount. _atLeft is the
	/// area counted as received for the current animation, and _atRight is the area the last
	/// animation ended in.
	/// </summary>
	private int _lastArea;
	private int _area;
	private int _atLeft;
	private int _atRight;
	/// <summary>
	/// While true, Update does not poll for an event change. It is set at the start of _init and
	/// cleared only by enableButton.
	/// </summary>
	private bool updateBlock = true;

	private List<GameObject> rewardBoxs;
	/// <summary>
	/// One list per column holding only the reward CardButton objects, used by setupReward.
	/// rewardBoxs holds every box so that all of them can be destroyed on a rebuild.
	/// </summary>
	private List<GameObject>[] rewards;
    
    public CardButton.ButtonEvent longPressCallBack;
    
        // asset
    private ABAssetModel assetModel;
    private List<string> assetNames;
    
    /// <summary>
    /// The page is built only from this completion callback. The error callback does nothing, so
    /// the contents stay inactive unless completion is reported.
    /// </summary>
    void onLoadComplete(int index)
    {
        _init();
    }
    
    void onLoadError(int index, string error)
    {}
    
    void loadAsset()
    {
        assetNames = new List<string>();
        assetNames.Add("Texture/Icon/ICON_friend");
        assetNames.Add("Texture/Icon/ICON_money01");
        assetNames.Add("Texture/Icon/gold04");
        
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = this.onLoadComplete;
        listener.onLoadError = this.onLoadError;

        assetModel = new ABAssetModel();
        assetModel.InceptTask(assetNames, listener);
    }

	/// <summary>
	/// The dialog is created once, and endReceive is wired as its callback only at that time. Later
	/// calls just reactivate it and replay enter, keeping whatever callback _GetPersonalInbox last
	/// passed in.
	/// </summary>
	private void showDialogBox()
	{
		if (dialogBox == null) {
			dialogBox = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/StoreGiftPageContentsDialogBox") as GameObject);
			Vector3 pos = dialogBox.transform.localPosition;
			pos.z = -5.0f;
			dialogBox.transform.localPosition = pos;
			dialogBox.GetComponent<StoreGiftPageContentsDialogBox>().init(endReceive);
		}
		
		dialogBox.SetActive(true);
		dialogBox.GetComponent<StoreGiftPageContentsDialogBox>().PlayAnimation("enter", null);
	}
    
    /// <summary>
    /// Hides the contents, shows the top info bar and bottom buttons again, and opens a message box
    /// on the parent page's panel whose button runs the pop action given to init.
    /// </summary>
    private void showMsgBox(int infoId)
    {
		gameObject.SetActive(false);
		Main.Instance.HideTopInfoBar(false);
		Main.Instance.HideBottomButtons(false);
        UIMessageBox.Show(_parent.GetComponent<UIPageManager.UIPage>().PagePanel, string.Empty, CommonData.Instance.TranslatedString(infoId), CommonData.Instance.TranslatedString(5001259), _PopPage);
    }
	
	/// <summary>
	/// Starts hidden; _init activates the contents only after the grid and bar are set up. With no
	/// event, only the message box is shown and nothing is built. goldCoin is added to the record's
	/// prepaid gold in _init.
	/// </summary>
	public void init(GameObject parent, System.Action PopPage, PrepaidEvent prepaidEvent, int goldCoin)
	{
		gameObject.SetActive(false);
        _parent = parent;
        _PopPage = PopPage;
		_prepaidEvent = prepaidEvent;
		_addIngot = goldCoin;
        if (_prepaidEvent == null) {
            showMsgBox(5001261);
        } else {
            loadAsset();
        }
	}
    
    private void _init()
    {
        // Blocks Update until the opening sequence finishes with enableButton. dialogCallback
        // defaults to enableButton for dialogs opened after an inbox fetch.
        updateBlock = true;
        dialogCallback = this.enableButton;
        
        Vector3 pos_1 = Vector3.zero;
        Vector3 pos = Vector3.zero;
        pos.x = offsetX;
        pos.y = offsetY;
        List<PrepaidReward> rewardItem = null;
        GameObject rewardBox = null;
        GameObject reward = null;
        Texture tx = null;
        GameObject giftBox = Resources.Load("UILocal/Prefabs/StoreGiftBox") as GameObject;
        GameObject cardButton = Resources.Load("UILocal/Prefabs/cardButton") as GameObject;
        GameObject rewardObj = Resources.Load("UILocal/Prefabs/reward") as GameObject;
        
        // 創建 RewardBox
        rewardBoxs = new List<GameObject>();        
        rewards = new List<GameObject>[6];
        // Reads six reward lists from the event. Column i sits widthOffset*i to the right and row
        // j sits heightOffset*j below (offsetX, offsetY); with the defaults, the box in column 2,
        // row 1 lands at x -80.77, y -44.94.
        for (int i = 0; i < 6; i++) {
            rewards[i] = new List<GameObject>();
            rewardItem = _prepaidEvent.rewards[i];
            
            for (int j = 0; j < rewardItem.Count; j++) {
                
                rewardBox = NGUITools.AddChild(gameObject, giftBox);
                rewardBoxs.Add(rewardBox);
                
                pos_1.x = widthOffset * i;
				pos_1.y = heightOffset * j;
                pos_1.z = -1f;
                rewardBox.transform.localPosition = pos_1 + pos;
                
                rewardBox.transform.FindChild("amount").GetComponent<UILabel>().text = "x" + rewardItem[j].attchmentAmount;
                    
                // An Invalid attachment still gets a box with its amount label but no CardButton,
                // and it is left out of rewards, so setupReward never touches it.
                if (rewardItem[j].attchmentKind == TAttachmentKind.Invalid) {
                    continue;
                } else {
                    reward = NGUITools.AddChild(rewardBox, cardButton);
                    rewards[i].Add(reward);
                    
                    reward.name = "reward";
                    // pos_1 is reused for the button's own position; the next iteration sets x, y
                    // and z again before placing the next box.
                    pos_1 = reward.transform.localPosition;
                    pos_1.z = -1;
                    reward.transform.localPosition = pos_1;
                        
                    // 設置按鈕資訊
                    CardButton btn = reward.GetComponent<CardButton>();
                    CardButton.Property prop = Main.Instance.GenerateMailAttatchmentProp(rewardItem[j].attchmentKind, rewardItem[j].attchmentID, rewardItem[j].attchmentAmount);
                    prop.isBottomShow = false;
                    // Long presses on any reward button go to the callback the page assigned
                    // before init.
                    prop.onLongPress = this.longPressCallBack;
                    
                    // 顯示按鈕
                    btn.ShowCardButton(prop);
                }
            }
        }
        
            // 計算已完成數
        _record = GameApp.Instance.SelfData.GetCurrentPrepaidEventRecord(_prepaidEvent.id);
        // thresholds[5] is the size of one round. Example with thresholds 100 to 600 in steps of
        // 100 and 650 recorded gold: lastIngotRound is 1 and lastIngotCount is 50.
        lastIngotRound = _record.goldPrepaid / _prepaidEvent.thresholds[5];
        lastIngotCount = _record.goldPrepaid % _prepaidEvent.thresholds[5];
        
            // 加入新的元寶
        _record.goldPrepaid = _record.goldPrepaid + _addIngot;
        // The sum is stored on the returned record itself. Continuing the example, adding 600
        // gives 1250, so ingotRound is 2 and ingotCount is 50, which takes the round-crossing
        // branch below.
        ingotRound = _record.goldPrepaid / _prepaidEvent.thresholds[5];
        ingotCount = _record.goldPrepaid % _prepaidEvent.thresholds[5];
        
        // Remainders stay below thresholds[5], so both areas here are 0 to 5.
        _lastArea = this.conditionArea(lastIngotCount);
        _area = this.conditionArea(ingotCount);
        _atLeft = _lastArea;
        _atRight = _area;

        this.setupReturn();
        this.setupReceive();
        this.setupRefillLable();
		// All three buttons stay disabled, and the parent display stays blocked, while the bar
		// animates.
		this.enableReturn(false);
		this.enableStore(false);
		this.enableReceive(false);
		
		var sgpDisplay = _parent.GetComponent<StoreGiftPageDisplay>();
		if (sgpDisplay != null) sgpDisplay.block = true;
        
        // The labels, rewards and bar first show the state before the new gold, with areas below
        // _atLeft marked as received.
        this.setupRefillLableColor(_atLeft);
        this.setupReward(_atLeft, _atLeft);
        
        GameObject refillBar = widgets.collects[13] as GameObject;
        Vector3 localScale = refillBar.transform.localScale;
        localScale.x = countRefillBar(lastIngotCount, _atLeft);
        refillBar.transform.localScale = localScale;
        
        gameObject.SetActive(true);
        
            // 這是有回合跨越
        if (ingotRound - lastIngotRound > 0) {
            // A crossed round animates to the full width 914, which conditionArea(float) reports
            // as area 6, so the receive button is enabled when the animation ends.
            StartCoroutine(this.barAnimation(_lastArea, countRefillBar(lastIngotCount, _atLeft), refillBarScaleX[5]));
            
            // 這是未完成回合充值
        } else if (ingotCount - lastIngotCount > 0) {
            StartCoroutine(this.barAnimation(_lastArea, countRefillBar(lastIngotCount, _atLeft), countRefillBar(ingotCount, _area)));
            
            // 這是未充值
        } else {
            this.enableButton();
            // A zero-width bar is hidden only in this branch, where no animation follows.
            if (localScale.x == 0) {
                refillBar.SetActive(false);
            }
        }
        
			// 設置文字
        (widgets.collects[1] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000011);
        (widgets.collects[2] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001252);
        (widgets.collects[3] as GameObject).GetComponent<UILabel>().text = _prepaidEvent.startTime.ToString("yyyy/M/d") + " ~ " + _prepaidEvent.endTime.ToString("yyyy/M/d");
        (widgets.collects[4] as GameObject).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001254), _prepaidEvent.thresholds[_area] - ingotCount);
        (widgets.collects[6] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001255);
    }
	
	void Update()
	{
		if (updateBlock)
			return;

		// 當updateBlock結束, 才可能到這行 (活動過時不會是null, 所以活動沒過時不會進這行)
        PrepaidEvent tmp = GameApp.Instance.ActivityData.GetAvailablePrepaidEvent();
        if (_prepaidEvent == tmp)
            return;
        _prepaidEvent = tmp;

        if (_prepaidEvent == null) {
            showMsgBox(5001262);
        } else {
            // Zeroing _addIngot stops _init from adding the same gold to the record a second time
            // when the grid is rebuilt for the new event.
            _addIngot = 0;
            foreach (GameObject go in rewardBoxs) {
                GameObject.Destroy(go);
            }
            rewardBoxs = null;
            rewards = null;
            _init();
        }
	}

	/// <summary>
	/// Conditions the area by ingotCount (int).
	/// </summary>
	/// <returns>The area.</returns>
	/// <param name="ingotCount">Ingot count.</param>
	private int conditionArea(int ingotCount)
    {
        // Returns the first area whose threshold the count is below, or 6 once it reaches
        // thresholds[5]; with thresholds 100 to 600, 99 gives 0, 100 gives 1 and 250 gives 2.
        int i = 0;
        for (; i < 6; i++) {
            if (ingotCount < _prepaidEvent.thresholds[i])
                return i;
        }
        return i;
    }
    
	/// <summary>
	/// Conditions the area by bar value.
	/// </summary>
	/// <returns>The area.</returns>
	/// <param name="barValue">Bar value.</param>
    private int conditionArea(float barValue)
    {
        // Same scan over bar widths: 370.5 gives 2, and 914, the full bar, gives 6 because the
        // test is strictly below.
        int i = 0;
        for (; i < refillBarScaleX.Length; i++) {
            if (barValue < refillBarScaleX[i])
                return i;
        }
        return i;
    }
    
		// 全按鈕可點
    private void enableButton()
    {
        // Ends every animation sequence. It is the only place that clears updateBlock and unblocks
        // the parent display, and it adds a KeyBindButton for Escape on the return button in
        // addition to the KeyBindEmpty from setupReturn.
        this.enableReturn(true);
        this.enableStore(true);
        this.enableReceive(false);
        
        var sgpDisplay = _parent.GetComponent<StoreGiftPageDisplay>();
		if (sgpDisplay != null) sgpDisplay.block = false;
		updateBlock = false;
		
		GameObject ret = widgets.collects[0] as GameObject;
		KeyBindButton keyBind = ret.AddComponent<KeyBindButton>();
		keyBind.Initialize(gameObject, KeyCode.Escape);
    }
    
		// 從0%再開始增加充值金額
    private void cycle()
    {
		// cycle runs after a dialog when the new round's remainder lies in area 0; with no
		// remainder there is nothing to animate.
		if (ingotCount == 0) enableButton();
		else {
			_atLeft = 0;
			StartCoroutine(this.barAnimation(_atLeft, 0.0f, countRefillBar(ingotCount, _area)));
		}
    }
    
        // 跨回合與非跨回合
    private void _GetPersonalInbox(WebMsg msg)
    {
        // Runs when the inbox fetch answers. The dialog is handed dialogCallback (enableButton or
        // cycle), replacing the callback it was created with, and areas below _atLeft are shown as
        // received.
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
        showDialogBox();
            dialogBox.GetComponent<StoreGiftPageContentsDialogBox>().init(dialogCallback);
            setupReward(_atLeft, _atRight);
    }
    
    private void endBarAnimation(float end)
    {
        // If the bar ended in a higher area than _atLeft, _atLeft catches up and the player must
        // press receive; otherwise the sequence is over.
        _atRight = conditionArea(end);
        if (_atRight - _atLeft > 0) {
            _atLeft = _atRight;
            // 設置立即獲得按鈕
            this.enableReceive(true);
        } else {
            this.enableButton();
        }
    }
    
    private IEnumerator barAnimation(int lastArea, float start, float end)
    {
        GameAudioManager.PlaySound("Sound/UI/ui_exp", true);
        
        GameObject refillBar = widgets.collects[13] as GameObject;
        Vector3 localScale = refillBar.transform.localScale;
        // offset is the whole distance, so adding offset*deltaTime each frame makes every sweep
        // take about one second whatever its length.
        float offset = end - start;
        localScale.x = start; // init scale.x = start
        while (true) {
            localScale.x += offset * Time.deltaTime;
            // The area is recomputed from the width each frame, so labels turn yellow and rewards
            // unlock as the bar passes each edge.
            int area = this.conditionArea(localScale.x);
            // The last step is clamped to end, and endBarAnimation reads the final area from it.
            if (localScale.x >= end) {
                GameAudioManager.StopSound();
                localScale.x = end;
                this.setupRefillLableColor(area);
                this.setupReward(lastArea, area);
                refillBar.transform.localScale = localScale;
                this.endBarAnimation(end);
                break;
            } else {
                this.setupRefillLableColor(area);
                this.setupReward(lastArea, area);
                refillBar.transform.localScale = localScale;
            }
            yield return null;
        }
    }
    
    private float countRefillBar(int ingotCount, int area)
    {
        // Interpolates linearly inside the area. Area 0 spans width 0 to 132 over counts 0 to
        // thresholds[0]; area k spans refillBarScaleX[k-1]+8 to refillBarScaleX[k] over
        // thresholds[k-1] to thresholds[k]. Example: 250 in area 2 with thresholds 100 to 600
        // gives 298 + 145*50/100 = 370.5.
        float result = 0f;
        
        // Area 6 means the last threshold is reached, and it returns the full width.
        if (area == 6) {
            result = refillBarScaleX[area - 1];
        } else if (area == 0) {
            float pre = 0f;
            float post = refillBarScaleX[area];
            int _pre = 0;       // thresholds[-1]
            int _post = _prepaidEvent.thresholds[area];
            // post - pre is a float, so the division is done in floating point, not integer
            // division.
            result = pre + (post - pre) * (ingotCount - _pre) / (_post - _pre);
        } else {
            float pre = refillBarScaleX[area - 1] + refillBarScaleOffsetX;
            float post = refillBarScaleX[area];
            int _pre = _prepaidEvent.thresholds[area - 1];
            int _post = _prepaidEvent.thresholds[area];
            result = pre + (post - pre) * (ingotCount - _pre) / (_post - _pre);
        }
        return result;
    }
	
	// 設置需達成的累積元寶數
	private void setupRefillLable()
	{
		// Widgets 7 to 12 hold the six threshold labels in area order; setupRefillLableColor uses
		// the same indexes.
		UILabel[] tmp = new UILabel[6];
		for (int i = 0; i < 6; i++) {
			tmp[i] = (widgets.collects[7 + i] as GameObject).GetComponent<UILabel>();
			tmp[i].text = "" + _prepaidEvent.thresholds[i];
			tmp[i].gameObject.SetActive(true);
		}
	}

	private void setupRefillLableColor(int area)
    {
        Color yellow = new Color(255f/255f, 212f/255f, 0f, 255f/255f);
        Color blue = new Color(213f/255f, 230f/255f, 1f, 255f/255f);
        UILabel tmp;
        
        // Thresholds below the area count as reached and turn yellow; the rest are blue.
        for (int i = 0; i < area; i++) {
            tmp = (widgets.collects[7 + i] as GameObject).GetComponent<UILabel>();
            tmp.color = yellow;
        }
        for (int i = area; i < 6; i++) {
            tmp = (widgets.collects[7 + i] as GameObject).GetComponent<UILabel>();
            tmp.color = blue;
        }
    }
    
    private void setupReward(int lastArea, int area)
    {
        // Two independent passes. Areas below lastArea are marked received through the stater and
        // the rest are unmarked; then areas below area are shown normal and the rest disabled.
        // During an animation lastArea stays fixed while area grows, so newly passed rewards
        // become usable but not yet received.
        for (int i = 0; i < lastArea; i++) {
            foreach (GameObject go in rewards[i]) {
                CardButton btn = go.GetComponent<CardButton>();
                if (btn) {
                    btn.EnableStater(true);
                } else {
                    go.transform.FindChild("CheckMark").GetComponent<UISprite>().enabled = true;
                }
            }
        }
        for (int i = lastArea; i < 6; i++) {
            foreach (GameObject go in rewards[i]) {
                CardButton btn = go.GetComponent<CardButton>();
                if (btn) {
                    btn.EnableStater(false);
                } else {
                    go.transform.FindChild("CheckMark").GetComponent<UISprite>().enabled = false;
                }
            }
        }
        for (int i = 0; i < area; i++) {
            foreach (GameObject go in rewards[i]) {
                CardButton btn = go.GetComponent<CardButton>();
                if (btn) {
                    btn.ShowEnableCardState(CardEnable.Normal);
                } else {
                    go.transform.FindChild("Blocker").GetComponent<UISprite>().enabled = false;
                }
            }
        }
        for (int i = area; i < 6; i++) {
            foreach (GameObject go in rewards[i]) {
                CardButton btn = go.GetComponent<CardButton>();
                if (btn) {
                    btn.ShowEnableCardState(CardEnable.Disable);
                } else {
                    go.transform.FindChild("Blocker").GetComponent<UISprite>().enabled = true;
                }
            }
        }
    }
	
	private void endReceive()
	{
		// Called by the dialog after receiving; each call uses up one completed round. With two or
		// more rounds still to show, it sweeps the full bar again from zero; otherwise it animates
		// from zero to the final remainder.
		if (ingotRound - lastIngotRound > 1) {
			_atLeft = 0;
			StartCoroutine(this.barAnimation(_atLeft, 0.0f, refillBarScaleX[5]));
			lastIngotRound++;
		} else {
			_atLeft = 0;
			StartCoroutine(this.barAnimation(_atLeft, 0.0f, countRefillBar(ingotCount, _area)));
			lastIngotRound++;
		}
	}
	
	private void clickReceive()
	{
		// round counts completed rounds not yet shown. With more than one, or with one whose new
		// remainder is past area 0, the dialog opens at once; with one that ends in area 0, or
		// with none, the inbox is fetched first and _GetPersonalInbox opens the dialog.
		int round = ingotRound - lastIngotRound;
		if (round > 1) {
			showDialogBox();
			setupReward(_atLeft, _atRight);
		} else if (round == 1) {
            if (_area == 0) {
                // cycle replaces enableButton here, so after the dialog the bar restarts from zero
                // for the remainder.
                dialogCallback = this.cycle;
				GameApp.Instance.MsgHandler.GetPersonalInbox(this._GetPersonalInbox);
            } else {
                showDialogBox();
                setupReward(_atLeft, _atRight);
            }
		} else {
			GameApp.Instance.MsgHandler.GetPersonalInbox(this._GetPersonalInbox);
		}
	}
    
    /// <summary>
    /// Widget 5 is the store button; a click sends functionName as a message to target.
    /// </summary>
    public void setupStore(GameObject target, string functionName)
    {
		GameObject btn_store = widgets.collects[5] as GameObject;
		btn_store.name = "button_store";
        MainUIGeneral.AddUIButtonMessage(btn_store, target, functionName, UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(btn_store, "StoreGiftPageContents", "store");
		MainUIGeneral.AddDoubleClickPreventer(btn_store);
		MainUIGeneral.AddUIButtonSoundPlayer(btn_store, MainUIGeneral.SoundAgree);
        btn_store.SetActive(true);
    }
    
    private void popPage()
    {
        _PopPage();
    }

    /// <summary>
    /// Widget 0 is the return button, and clicks call popPage, which runs the action passed to
    /// init. Escape first gets a KeyBindEmpty here; enableButton adds a KeyBindButton later.
    /// </summary>
    private void setupReturn()
    {
        GameObject ret = widgets.collects[0] as GameObject;
		ret.name = "return";
        MainUIGeneral.AddUIButtonMessage(ret, gameObject, "popPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(ret, "StoreGiftPageContents", "return");
		MainUIGeneral.AddDoubleClickPreventer(ret);
		MainUIGeneral.AddUIButtonSoundPlayer(ret, MainUIGeneral.SoundCancel);

		KeyBindEmpty keyBind = ret.AddComponent<KeyBindEmpty>();
		keyBind.Initialize(gameObject, KeyCode.Escape);
    }

	/// <summary>
	/// Widget 1 is the label that is tinted grey while the return button is disabled.
	/// </summary>
	private void enableReturn(bool enable)
	{
		Color enableTo = Color.white;
		Color disableTo = new Color(150f/255f, 150f/255f, 150f/255f, 255f/255f);
		(widgets.collects[0] as GameObject).GetComponent<UIImageButton>().isEnabled = enable;
		(widgets.collects[1] as GameObject).GetComponent<UILabel>().color = (enable ? enableTo : disableTo);
	}

	private void enableStore(bool enable)
	{
		(widgets.collects[5] as GameObject).GetComponent<UIImageButton>().isEnabled = enable;
	}
    
    private void setupReceive()
    {
        GameObject bar = widgets.collects[14] as GameObject;
		bar.name = "receive";
        MainUIGeneral.AddUIButtonMessage(bar, gameObject, "clickReceive", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(bar, "StoreGiftPageContents", "receive");
		MainUIGeneral.AddDoubleClickPreventer(bar);
		MainUIGeneral.AddUIButtonSoundPlayer(bar, MainUIGeneral.SoundAgree);
    }

	/// <summary>
	/// Widget 14 is the receive button and widget 15 is its caption, whose text switches with the
	/// enabled state.
	/// </summary>
	private void enableReceive(bool enable)
	{
		(widgets.collects[14] as GameObject).GetComponent<UIImageButton>().isEnabled = enable;
        (widgets.collects[15] as GameObject).GetComponent<UILabel>().text = 
            (enable ? CommonData.Instance.TranslatedString(5001256) : CommonData.Instance.TranslatedString(5001257));
	}
    
	// 釋放資源
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
