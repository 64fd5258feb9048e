/*
 * A modal page about the battle helper player: either an add-friend prompt with OK and Cancel, or
 * a friendship result with only OK. The caller first calls ShowAddFriendPage or
 * ShowPointResultPage to store the helper, the callbacks and the button layout. Start then fills
 * in the labels, wires the buttons, adds outlines and the page clips, shows the helper's name,
 * level, reward points and card, and plays the entry animation. Either button advances the course
 * step, plays the leave animation and hands the matching stored callback to LeaveFunction.
 */
using System;
using UnityEngine;
using Game;

public class BattleHelperPage : UIPageControl
{
	/// <summary>
	/// Set only by ShowAddFriendPage or ShowPointResultPage; ShowStringContent reads IsFriend from
	/// it, so one of those must be called before Start.
	/// </summary>
	private ContactInfo _helperInfo = null;
	public ContactInfo HelperInfo
	{
		get { return _helperInfo; }
	}
	
	#region String Data
	
	private string catagory = "BattleHelper";
	/// <summary>
	/// Button ids registered as course buttons under the "BattleHelper" category: index 0 for OK,
	/// index 1 for Cancel.
	/// </summary>
	private string[] names = { "OK", "Cancel" };
	
	/// <summary>
	/// Field initializers, so the translated texts are fetched when the component is created, not
	/// when the page is shown.
	/// </summary>
	private string titleAddStr = CommonData.Instance.TranslatedString(5000061);		// 添加好友
	private string titleResultStr = CommonData.Instance.TranslatedString(5000065);	// 好友获得胜利
	private string rewardStr = CommonData.Instance.TranslatedString(5000062); 		// 当前获得友情点
	private string totalStr = CommonData.Instance.TranslatedString(5000063);		// 总友情点
	private string pageInfoStr = CommonData.Instance.TranslatedString(5000064);		// 添加好友页文字信息
	private string okBtnStr = CommonData.Instance.TranslatedString(5000014);		// 确认
	private string cancelBtnStr = CommonData.Instance.TranslatedString(5000023);	// 取消
	private string lvStr = CommonData.Instance.TranslatedString(5000214);			// LV
	
	#endregion
	
	#region UI Controls
	
	// 助拳玩家的伙伴卡
	public GameObject cardBtnPref;
	public GameObject title;
	public GameObject cardBtnPos;
	
	// 助拳玩家姓名
	public GameObject playerName;
	
	// 助拳玩家等级
	public GameObject playerLV;
	
	// 当前友情点文本
	public GameObject rewardPoint;
	
	// 当前获得友情点数
	public GameObject rewardValue;
	
	// 总友情点文本
	public GameObject totalPoint;
	
	// 显示当前总友情点
	public GameObject totalValue;
	
	public GameObject pageInfo;
	
	public GameObject okBtn;
	public GameObject cancelBtn;
	
	// 层级结构下最上层的物体
	public GameObject windows;
	
	#endregion
	
	#region Animation
	
	public AnimationClip pageIn;
	public AnimationClip pageOut;
	
	private string pageInName = "PageIn";
	private string pageOutName = "PageOut";
	
	/// <summary>
	/// Length in seconds passed to both StartFunction and LeaveFunction.
	/// </summary>
	private float animationDuration = 0.25f;
	
	#endregion
	
	#region Callback Delegate
	
	public delegate void HelperPageCallBack(BattleHelperPage page);
	
	private HelperPageCallBack OnOkFN;
	private HelperPageCallBack OnCancelFN;
	
	#endregion
	
	#region Show Value
	// 今日已获得过友情点时的奖励点数
	private int AlreadyHirePoint
	{
		get
		{
			// Constant 0, so a helper already rewarded today shows zero points.
			return 0;
		}
	}
	
	// 总友情
	private int TotalFriendShip
	{
		get
		{
			// Read at display time, so the total shown is whatever the player data holds when
			// Start runs.
			return GameApp.Instance.SelfData.FriendshipValue;
		}
	}
	#endregion
	
	#region Unity Function
	
	private void Start ()
	{
		ShowStringContent();
		
		AddBtnMsgSender();
		
		InitializeLabelColor();
		
		AddMenuBtnSoundPlayer();
		
		AddLabelEffect();
		
		AddPageAnimation();
		
		// The name, level and point labels were blanked by ShowStringContent and are filled here
		// only when a helper was supplied.
		if (HelperInfo != null)
		{
			ShowHelperInforation(HelperInfo);
	        
			ShowRewardPointInfo(HelperInfo);
			
	        ShowHelperCardButton(HelperInfo);
		}
		
		// Passes no completion handler; only the leave path hands one to the base class.
		StartFunction(null, animationDuration);
	}
	
	#endregion
	
	#region Button Event

	void OnOKLeaveFN(UIPageAnimation page)
	{
		// Stored by ShowAddFriendPage or ShowPointResultPage and called with this page once the
		// leave handler fires.
		if (OnOkFN != null)
			OnOkFN(this);
	}

	void OnCancelLeaveFN(UIPageAnimation page)
	{
		if (OnCancelFN != null)
			OnCancelFN(this);
	}	
	

	private void OnOkClick(GameObject go)
	{
		// The course step advances before the page starts leaving.
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		
		// The OK callback is not called here but handed to LeaveFunction together with the
		// animation duration.
		LeaveFunction(OnOKLeaveFN, animationDuration);
	}

	private void OnCancelClick(GameObject go)
	{
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		
		LeaveFunction(OnCancelLeaveFN, animationDuration);
	}
	
	#endregion
	
	#region Set Controls Methodes
	
	#region Text Content & Position
	
	private void ShowStringContent()
	{
		if (title != null && title.GetComponent<UILabel>() != null)
		{
			// 当前玩家是否已经拥有该助手玩家
			if (HelperInfo.IsFriend)
			{
				title.GetComponent<UILabel>().text = titleResultStr;	
			}
			else
			{
				title.GetComponent<UILabel>().text = titleAddStr;
			}
		}
		
		if (playerName != null && playerName.GetComponent<UILabel>() != null)
		{
			// Placeholder text until ShowHelperInforation overwrites it.
			playerName.GetComponent<UILabel>().text = string.Empty;
		}
		
		if (playerLV != null && playerLV.GetComponent<UILabel>() != null)
		{
			playerLV.GetComponent<UILabel>().text = string.Empty;
		}
		
		// 当前获得友情点文本
		if (rewardPoint != null && rewardPoint.GetComponent<UILabel>() != null)
		{
			rewardPoint.GetComponent<UILabel>().text = rewardStr;
		}
		
		// 当前获得友情点数值
		if (rewardValue != null && rewardValue.GetComponent<UILabel>() != null)
		{
			rewardValue.GetComponent<UILabel>().text = string.Empty;
		}
		
		// 总友情点文本
		if (totalPoint != null && totalPoint.GetComponent<UILabel>() != null)
		{
			totalPoint.GetComponent<UILabel>().text = totalStr;
		}
		
		if (totalValue != null && totalValue.GetComponent<UILabel>() != null)
		{
			totalValue.GetComponent<UILabel>().text = string.Empty;
		}
		
		if (pageInfo != null && pageInfo.GetComponent<UILabel>() != null)
		{
			// 非好友状态时添加提示信息
			if (HelperInfo.IsFriend)
			{
				pageInfo.GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				pageInfo.GetComponent<UILabel>().text = pageInfoStr;
			}
		}
		
		if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
		{
			okBtn.GetComponentInChildren<UILabel>().text = okBtnStr;
		}
		
		if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
		{
			cancelBtn.GetComponentInChildren<UILabel>().text = cancelBtnStr;
		}
	}
	
	#endregion
	
	#region Add Method
	
	private void AddBtnMsgSender()
	{
		if (okBtn != null)
		{
			// The message names must match the private OnOkClick and OnCancelClick methods, which
			// are reached only through these messages.
			MainUIGeneral.AddUIButtonMessage(okBtn, gameObject, "OnOkClick", UIButtonMessage.Trigger.OnClick);
		
			MainUIGeneral.AddCourseButton(okBtn, catagory, names[0]);
		}
		
		if (cancelBtn != null)
		{
			MainUIGeneral.AddUIButtonMessage(cancelBtn, gameObject, "OnCancelClick", UIButtonMessage.Trigger.OnClick);
		
			MainUIGeneral.AddCourseButton(cancelBtn, catagory, names[1]);
		}
	}
	
	private void InitializeLabelColor()
	{
		// do nothing
	}
	
	private void AddMenuBtnSoundPlayer()
	{
		if (okBtn != null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(okBtn, MainUIGeneral.SoundAgree);
		}
		
		if (cancelBtn != null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(cancelBtn, MainUIGeneral.SoundCancel);
		}
	}
	
	private void AddLabelEffect()
	{
		if (title != null && title.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(title);
		}
		
		if (playerName != null && playerName.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(playerName);
		}
		
		if (playerLV != null && playerLV.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(playerLV);
		}
		
		if (rewardPoint != null && rewardPoint.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(rewardPoint);
		}
		
		if (rewardValue != null && rewardValue.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(rewardValue);
		}
		
		if (totalPoint != null && totalPoint.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(totalPoint);
		}
		
		if (totalValue != null && totalValue.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(totalValue);
		}
		
		if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(okBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		
		if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(cancelBtn.GetComponentInChildren<UILabel>().gameObject);
		}
	}
	
	// 添加页动画
	private void AddPageAnimation()
	{
		// Clips are added only when the object has no Animation yet and both clips are assigned;
		// otherwise StartFunction and LeaveFunction play by name on whatever Animation is already
		// there, or skip playing if there is none.
		if (gameObject.animation == null && pageIn != null && pageOut != null)
		{
			Animation animation = gameObject.AddComponent<Animation>();
			
			animation.AddClip(pageIn, pageInName);
			
			animation.AddClip(pageOut, pageOutName);
		}
	}
	
	#endregion
	
	// 条件不同时显示按钮的方法不一样
	public void ShowAddFriendPage(ContactInfo info, HelperPageCallBack okFN, HelperPageCallBack cancelFN)
	{
		_helperInfo = info;
		
		OnOkFN = okFN;
		OnCancelFN = cancelFN;
		
		// Runs when called, before Start, and touches okBtn and cancelBtn directly without the
		// null checks used elsewhere.
		EnableButtonsState(true);
	}
	
	public void ShowPointResultPage(ContactInfo info, HelperPageCallBack okFN)
	{
		_helperInfo = info;
		
		OnOkFN = okFN;
		
		// Only OK is shown, and OnCancelFN keeps whatever value it had before.
		EnableButtonsState(false);
	}
	
	#region Member Set
	
	// 设置助拳对象的姓名和等级
	private void ShowHelperInforation(ContactInfo helper)
	{
		if (playerName != null && playerName.GetComponent<UILabel>() != null)
		{
			playerName.GetComponent<UILabel>().text = helper.Name;
		}
		
		if (playerLV != null && playerLV.GetComponent<UILabel>() != null)
		{
			playerLV.GetComponent<UILabel>().text = lvStr + helper.Level.ToString();
		}
	}
	
	// 设置友情点数值
	private void ShowRewardPointInfo(ContactInfo helper)
	{
		int rewardPoint;
		int baseFriendshipAdd = 0;
		int weekAddFriendship = 0;
		// Both values come from common data by ref; base applies to friends and the weekly value
		// to non-friends.
		CommonData.Instance.GetAssitReward(ref baseFriendshipAdd, ref weekAddFriendship);
		
		if (helper.IsFriend)
		{
			rewardPoint = baseFriendshipAdd;
		}
		else
		{
			rewardPoint = weekAddFriendship;
		}
		
		// 今日已从该助手获得过友情点时
		if (helper.IsValueGotToday)
		{
			rewardPoint = AlreadyHirePoint;
		}
		
		// 设置本次获得的友情点
		if (rewardValue != null && rewardValue.GetComponent<UILabel>() != null)
		{
			rewardValue.GetComponent<UILabel>().text = rewardPoint.ToString();
		}
		
		// 设置当前总友情点
		if (totalValue != null && totalValue.GetComponent<UILabel>() != null)
		{
			totalValue.GetComponent<UILabel>().text = TotalFriendShip.ToString();
		}
	}
	
	// 显示不同时的按钮状态
	private void EnableButtonsState(bool enable)
	{
		// 好友页面的两个按钮都可用
		if (enable)
		{
			NGUITools.SetActive(okBtn, true);
			NGUITools.SetActive(cancelBtn, true);
		}
		else
		{
			// 助拳结果页只有一个按钮
			
			NGUITools.SetActive(okBtn, true);
			
			// Hides Cancel and moves OK to x = 0 so the single button sits centered, keeping its y
			// and z.
			NGUITools.SetActive(cancelBtn, false);
			
			Vector3 pos = okBtn.transform.localPosition;
			pos.x = 0;
			okBtn.transform.localPosition = pos;
		}
	}
	
	#endregion
	
	#region Disable All Click Response
	
	/// <summary>
	/// Turns clicking of both buttons on or off through their UIImageButton without hiding them.
	/// </summary>
	public void EnableAllButton(bool enable)
	{
		if (okBtn != null && okBtn.GetComponent<UIImageButton>() != null)
		{
			okBtn.GetComponent<UIImageButton>().isEnabled = enable;
		}
		
		if (cancelBtn != null && cancelBtn.GetComponent<UIImageButton>() != null)
		{
			cancelBtn.GetComponent<UIImageButton>().isEnabled = enable;
		}
	}
	
	#endregion
	
	// 创建该助手ID对应的伙伴卡，可点击进入伙伴卡详情
	private void ShowHelperCardButton(ContactInfo helper)
	{
		if (cardBtnPref != null)
		{
			// The card is parented under windows, and only cardBtnPos's local position is copied,
			// so cardBtnPos and windows have to share the same coordinate space.
			GameObject obj = NGUITools.AddChild(windows, cardBtnPref);
			
			Vector3 pos = cardBtnPos.transform.localPosition;
			// A negative z puts the card in front of the page's other widgets.
			pos.z = -1; // 使卡片处于一个较高的位置
			obj.transform.localPosition = pos;
			
			CardButton btn = obj.GetComponent<CardButton>();
			
			if (btn != null)
			{
				// Fills the card from the helper's card data.
				btn.ShowCardButton(helper.CardInfo);
			}
		}
	}
	#endregion
	
	#region Action Function
	
	public override void StartFunction(UIPageEventHandler fn, float durationTime)
	{
		// 播放进入动画
		if (gameObject.animation != null)
		{
			gameObject.animation.Play(pageInName);
		}
		
		// The entry clip starts before the base class handles timing with the given duration.
		base.StartFunction(fn, durationTime);
	}
	
	public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
	{
		// 播放退出动画
		if (gameObject.animation != null)
		{
			// The exit clip starts first, and the base class then runs fn, which is where the OK
			// or Cancel callback fires.
			gameObject.animation.Play(pageOutName);
		}
		
		base.LeaveFunction(fn, durationTime);
	}
	
	#endregion
}
