/*
 * Fills one entry of a battle list from either a level group or a single level, and can overlay an
 * activity's purchase countdown or store state on top. Assigning ItemData goes to the LevelGroup
 * or Level setter first. Those setters set the title, the three bottom labels, the background
 * skin, the expert badge and the clear/new marker. The activity branch then overwrites
 * labelBottom1 and labelBottom3 and adds one purchase prefab as a child. That child is kept in
 * storeItem so the next assignment can destroy it before another is built.
 */
using UnityEngine;
using System;

public class BattlePageItem : MonoBehaviour {
	/// <summary>
	/// Indexed 0 to 3 by the setters: 0, 1 and 2 color the three bottom labels and 3 is the dimmed
	/// button tint, so the inspector array needs at least four entries.
	/// </summary>
	public Color[] bottomLabelColor;
	/// <summary>
	/// Indexed by a level group's camp value in SetupBackground; a camp at or past the array length
	/// leaves the button sprites unchanged.
	/// </summary>
	public UIButtonSkin[] backgroundSkin;
	public UISprite clearNew;
	public UILabel labelTitle, labelBottom1, labelBottom2, labelBottom3;
	public UIImageButton button;
	public UISprite imgExpert;
	
	/// <summary>
	/// Input for ItemData: levelGroup is used in preference to level when both are set, and
	/// activity adds the purchase overlay that type selects.
	/// </summary>
	public class Data {
		public Game.LevelGroup levelGroup;
		public Game.Level level;
		public Game.Activity activity;
		public ItemType type;
	}
	
	public enum ItemType {
		Normal,
		Store
	}
	
	/// <summary>
	/// Text IDs indexed by the activity type value minus one; a -1 entry means that type shows no
	/// bonus text. Example: type value 4 gives index 3.
	/// </summary>
	static int[] formationString = new int[] {5000304, 5000306, 5000312, 5000305, -1, -1, -1, -1, -1, -1, -1, 5000317};
	/// <summary>
	/// Countdown text IDs with rows for days, hours and minutes; column 0 is used while an activity
	/// is running (time to its end) and column 1 while waiting for its next start.
	/// </summary>
	static int[,] timeFormationString = new int[,] {{5000307, 5000313}, {5000308, 5000314}, {5000309, 5000315}};
	
	static string[] purchasePrefs = {"PurchaseCost", "PurchaseState", "PurchaseLevel"};

	Data itemData;
	public Data ItemData {
		// Destroys any earlier purchase prefab, then applies the level group or level, so the
		// activity overlay below is drawn over labels those setters have already filled.
		set {
			if(storeItem != null)
				Destroy(storeItem);
			itemData = value;
			activity = itemData.activity;
			// With neither a group nor a level, the object's active state and labels stay as they
			// were.
			if(itemData.levelGroup != null) {
				LevelGroup = itemData.levelGroup;
			}
			else if(itemData.level != null) {
				Level = itemData.level;
			}
			
			if(activity != null) {
				// Clearing labelBottom1 hides any bonus text the LevelGroup setter wrote.
				labelBottom1.text = string.Empty;
				
				Game.ActivityPurchase purchase = Game.GameApp.Instance.ActivityData.GetActivityPurchase(activity.Info.m_ID);
				if(itemData.type == ItemType.Normal) {
					// Without a purchase record the end time is now, so the countdown below falls
					// through to an empty label.
					DateTimeOffset enddate = purchase != null ? purchase.EndTime : ServerTime.Now;
					int isIn = 0;
					TimeSpan time = enddate - ServerTime.Now;
					// The largest non-zero unit wins. Example: 2 days 5 hours shows 2 with the day
					// text, 40 minutes shows 40 with the minute text, and under one minute or
					// already past gives an empty label.
					if(time.Days > 0) {
						labelBottom3.text = string.Format(MainUIGeneral.FormatString(timeFormationString[0, isIn]), time.Days);
					}
					else if(time.Hours > 0) {
						labelBottom3.text = string.Format(MainUIGeneral.FormatString(timeFormationString[1, isIn]), time.Hours);
					}
					else if(time.Minutes > 0) {
						labelBottom3.text = string.Format(MainUIGeneral.FormatString(timeFormationString[2, isIn]), time.Minutes);
					}
					else {
						labelBottom3.text = string.Empty;
					}
					
					// The Normal type always adds the PurchaseLevel prefab at a fixed offset and
					// keeps it in storeItem so it can be removed later.
					GameObject go = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/PurchaseLevel") as GameObject);
					go.transform.localPosition = new Vector3(130f, 16f, 0f);
					go.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5024001);
					storeItem = go;
				}
				else if(itemData.type == ItemType.Store) {
					bool isOpen = purchase != null ? purchase.IsOpen : false;
					int maxPurchase = activity.Info.m_Parameters[1];
					// A maximum of 0 means no limit, so the item is never full. Example: a maximum
					// of 3 with a count of 3 for the current cycle counts as full.
					bool isPurchaseFull = purchase != null && maxPurchase != 0 ? purchase.GetCount(activity.IsCycleDay) >= maxPurchase : false;
					GameObject go;
					// An open purchase is checked before a full one. Only when neither applies is
					// the cost shown, in red if the player's silver coins are below it.
					if(isOpen) {
						go = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/PurchaseState") as GameObject);
						go.transform.localPosition = new Vector3(120f, 16f, 0f);
						go.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5024000);
					}
					else if(isPurchaseFull) {
						go = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/PurchaseState") as GameObject);
						go.transform.localPosition = new Vector3(120f, 16f, 0f);
						go.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5024002);
					}
					else {
						int cost = activity.Info.m_Parameters[2];
						go = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/PurchaseCost") as GameObject);
						go.transform.localPosition = new Vector3(106f, 16f, 0f);
						UILabel label = go.GetComponentInChildren<UILabel>();
						label.text = cost.ToString();
						label.color = Game.GameApp.Instance.SelfData.SilverCoin >= cost ? Color.white : Color.red;
					}
					storeItem = go;
					// Store entries never show the clear/new marker.
					clearNew.enabled = false;
				}
			}
		}
		get {
			return itemData;
		}
	}
	
	/// <summary>
	/// Purchase prefab spawned by ItemData; destroyed on every new ItemData or LevelGroup
	/// assignment.
	/// </summary>
	GameObject storeItem;
	
	Game.LevelGroup levelGroup;
	public Game.LevelGroup LevelGroup {
		// Removing storeItem here stops a purchase overlay from staying when a plain group is
		// assigned directly.
		set {
			if(storeItem != null)
				Destroy(storeItem);
			
			levelGroup = value;
			// A null group hides the whole item and skips every label update.
			if(levelGroup == null) {
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);
			
			SetupBackground(levelGroup.Info.m_Camp);
			Expert(levelGroup.Info.Type == Game.LevelGroupType.Hard);
			
			labelTitle.text = levelGroup.Info.Name;
			labelTitle.transform.localPosition = new Vector3(-146f, -20f, -1f);
			
			Game.Activity bonus = levelGroup.BonusActivity;	
			
			Game.Activity open = levelGroup.OpenActivity;
			// With no opening activity the group is always clickable. A Purchase-type opening
			// activity also stays clickable while unavailable; for any other type, availability
			// decides, and a disabled button gets the index 3 tint.
			if(open == null) {
				button.isEnabled = true;
				button.target.color = Color.white;				
			}
			else { 
				button.isEnabled = open.Type == Game.ActivityType.Purchase ? true : open.IsAvailable;
				button.target.color = button.isEnabled ? Color.white : bottomLabelColor[3];
			}
			
			// An available bonus activity is shown in preference to the opening activity.
			// Purchase-type activities get no bonus or countdown text, and both labels are cleared
			// instead.
			Game.Activity disp = bonus != null && bonus.IsAvailable ? bonus : open;
			if(disp != null && disp.Type != Game.ActivityType.Purchase) {
				int index = (int)disp.Type - 1;
				// BonusFactor is divided by 100 before formatting, so 150 becomes 1.5.
				labelBottom1.text = formationString[index] < 0 ? string.Empty : string.Format(MainUIGeneral.FormatString(formationString[index]), disp.BonusFactor / 100f);
				labelBottom1.pivot = UIWidget.Pivot.Right;
				labelBottom1.color = bottomLabelColor[0];
				labelBottom1.transform.localPosition = new Vector3(186f, 9f, -1f);
				labelBottom1.transform.localScale = new Vector3(18f, 18f, 18f);
				
				// No countdown is shown for an activity that runs every day for the whole day.
				if(!disp.IsEveryDay || !disp.IsWholeDay) {
					bool isAva = disp.IsAvailable;
					// A running activity counts down to its end, otherwise to its next start; isIn
					// picks the matching column of timeFormationString.
					DateTimeOffset dateline = isAva ? disp.EndTime : disp.NextStartTime;
					int isIn = isAva ? 0 : 1;
					TimeSpan time = dateline - ServerTime.Now;
					if(time.Days > 0) {
						labelBottom3.text = string.Format(MainUIGeneral.FormatString(timeFormationString[0, isIn]), time.Days);
					}
					else if(time.Hours > 0) {
						labelBottom3.text = string.Format(MainUIGeneral.FormatString(timeFormationString[1, isIn]), time.Hours);
					}
					else {
						labelBottom3.text = string.Format(MainUIGeneral.FormatString(timeFormationString[2, isIn]), time.Minutes);				
					}
				}
				else {
					labelBottom3.text = string.Empty;
				}
				labelBottom3.pivot = UIWidget.Pivot.Right;
				labelBottom3.color = bottomLabelColor[2];
				labelBottom3.transform.localPosition = new Vector3(190f, -19f, -1f);
				labelBottom3.transform.localScale = new Vector3(18f, 18f, 18f);
			}
			else {
				labelBottom1.text = string.Empty;
				labelBottom3.text = string.Empty;
			}
			
			labelBottom2.text = levelGroup.Info.Title;
			labelBottom2.pivot = UIWidget.Pivot.Left;
			labelBottom2.color = bottomLabelColor[1];
			labelBottom2.transform.localPosition = new Vector3(-146f, 9f, -1f);
			labelBottom2.transform.localScale = new Vector3(20f, 20f, 20f);
		
			// Cleared takes precedence over new; when neither applies the marker is hidden.
			clearNew.enabled = true;
			if(Game.GameApp.Instance.SelfData.IsLevelGroupClear(levelGroup.Info.m_ID)) {
				SetupClear();
			}
			else {
				if(Game.GameApp.Instance.SelfData.IsNewLevelGroup(levelGroup.Info.m_ID)) {
					SetupNew();
				}
				else {
					clearNew.enabled = false;
				}
			}
		}
		get {
			return levelGroup;
		}
	}
	
	Game.Level level;
	public Game.Level Level {
		// Shows a single level: the stamina cost goes in labelBottom2 and the difficulty in
		// labelBottom3. The cost text and the button tint switch to warning colors when the
		// player's total stamina is below the cost. The background and expert badge change only
		// when the level has group info.
		set {
			level = value;
			if(level == null) {
    			gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true); 
			
			Game.LevelGroupInfo lgi = level.LevelGroupInfo;
			if(lgi != null) {
				SetupBackground(lgi.m_Camp);
				Expert(lgi.Type == Game.LevelGroupType.Hard);
			}
			
			labelTitle.text = level.Info.Name;
			labelBottom1.text = string.Empty;
			labelBottom1.color = bottomLabelColor[0];
			labelBottom2.text = CommonData.Instance.TranslatedString(5000310) + level.StaminaCost.ToString();
			if(Game.GameApp.Instance.SelfData.StaminaTotal >= (uint)level.StaminaCost)
				labelBottom2.color = bottomLabelColor[1];
			else
				labelBottom2.color = new Color(1.0f,0,0);
			labelBottom3.text = CommonData.Instance.TranslatedString(5000311) + level.Info.m_Difficulty.ToString();
			labelBottom3.color = bottomLabelColor[2];
			
			clearNew.enabled = true;
			if(Game.GameApp.Instance.SelfData.IsLevelClear(level.Info.m_ID)) {
				SetupClear();
			}
			else {
				if(Game.GameApp.Instance.SelfData.IsNewLevel(level.Info.m_ID)) {
					SetupNew();
				}
				else {
					clearNew.enabled = false;
				}
			}
			
			button.target.color = Game.GameApp.Instance.SelfData.StaminaTotal >= (uint)level.StaminaCost ? Color.white : bottomLabelColor[3];
		}
		get {
			return level;
		}
	}

	Game.Activity activity;
	Game.ActivityPurchase purchase;
	
	/// <summary>
	/// Removing the TweenAlpha and resetting the color to opaque white keeps an earlier new-marker
	/// pulse from leaving the cleared sprite faded or blinking.
	/// </summary>
	void SetupClear() {
		clearNew.spriteName = "k02_p63";
		TweenAlpha ta = clearNew.GetComponent<TweenAlpha>();
		if(ta != null) {
			Destroy(ta);
			clearNew.color = new Color(1f, 1f, 1f);
		}
	}
	
	/// <summary>
	/// The tween is added only when absent, so repeated calls do not stack animations. It eases the
	/// marker's alpha toward 0.3 over one second and ping-pongs back.
	/// </summary>
	void SetupNew() {
		clearNew.spriteName = "k02_p64";
		if(clearNew.GetComponent<TweenAlpha>() == null) {
			TweenAlpha ta = TweenAlpha.Begin(clearNew.gameObject, 1f, 0.3f);
			ta.method = UITweener.Method.EaseIn;
			ta.style = UITweener.Style.PingPong;
		}
	}
	
	/// <summary>
	/// Copies all four button state sprites from the skin and sets the visible sprite to the normal
	/// one, so the change shows at once.
	/// </summary>
	void SetupBackground(int style) {
		if(backgroundSkin != null && backgroundSkin.Length > style) {
			var skin = backgroundSkin[style];
			button.normalSprite = skin.normalSprite;
			button.hoverSprite = skin.hoverSprite;
			button.pressedSprite = skin.pressedSprite;
			button.disabledSprite = skin.disabledSprite;
			button.target.spriteName = skin.normalSprite;
		}
	}
	
	/// <summary>
	/// Does nothing when no badge is assigned.
	/// </summary>
	void Expert(bool enabled) {
		if(imgExpert != null)
			imgExpert.gameObject.SetActive(enabled);
	}

	/// <summary>
	/// Passes this component to MRelease.ClearAllObjectPoint when the object is destroyed.
	/// </summary>
	void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}
}
