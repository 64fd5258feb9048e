/*
 * Builds a login dialog with any number of buttons, each pairing a caption with a callback,
 * stacked below the title. Show instantiates the prefab and calls SetupWidget at once. SetupWidget
 * creates the buttons, grows the background to fit them and plays the enter clip. A click records
 * the button's position in the list, plays the leave clip and then runs the callback at that
 * position.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SelectLoginDialog_CN : MonoBehaviour 
{
	public delegate void BtnClicked();
	
	[SerializeField] AnimationClip[] contentsAni;
    [SerializeField] GameObject content;
	[SerializeField] UISprite background;
	[SerializeField] UILabel titleLabel;
	
	object titleText;
	int btn_count;
	string[] btn_des;
	Action[] click_callback;
	string[] btn_sprites;
	
	/// <summary>
	/// Buttons are added in the same order as btn_des and click_callback, so a button's list
	/// position maps straight to its callback.
	/// </summary>
	List<UIImageButton> buttons = new List<UIImageButton>();
	
	/// <summary>
	/// The first button sits at y 50 and each later one 70 units lower, every one scaled to 300 by
	/// 47. Three buttons land at 50, -20 and -90.
	/// </summary>
	private Vector3 start_pos = new Vector3(0, 50, 0);
	private Vector3 guestSize = new Vector3(170, 40, 1);
	private Vector3 normalSize = new Vector3(300, 47, 1);
	private int y_dis = -70;
	
	/// <summary>
	/// Holds -1 when the clicked object is not one of the created buttons.
	/// </summary>
	private int index = 0;
	
	public GameObject Content {
		get {
			return content;
		}
	}
	
	public static SelectLoginDialog_CN Show(GameObject parent, 
		object titleText, string[] btn_des, Action[] click_callback, string[] btn_sprites)
	{
		SelectLoginDialog_CN dialog = NGUITools.AddChild(parent, 
		                                              Resources.Load ("UILocal/Prefabs/SelectLoginPanel_CN") as GameObject)
													.GetComponent<SelectLoginDialog_CN>();	
		dialog.transform.localPosition = Vector3.zero;
		dialog.SetupWidget(titleText, btn_des, click_callback, btn_sprites);
		
		return dialog; 		
	}
	
	void Start()
	{
		
	}
	
	public void SetupWidget(
		object titleText, string[] btn_des, Action[] click_callback, string[] btn_sprites
	)
	{
		this.titleText = titleText;
		this.btn_des   = btn_des;
		this.click_callback = click_callback;
		this.btn_sprites = btn_sprites;
		// Entries beyond the shorter of the two arrays are ignored. btn_sprites is indexed up to
		// btn_count, so it must be at least that long.
		btn_count = Math.Min(btn_des.Length, click_callback.Length);
		
		titleLabel.text    = titleText is string ? 
							 (string)titleText : 
							 CommonData.Instance.TranslatedString((int)titleText);
		
		SetupBtns();
		SetupBackgroundSize();
		
		gameObject.AddComponent<KeyBindEmpty>();
		
		SetupAnimations();
		PlayAnimation("enter", null);
	}
	
	void SetupBtns()
	{
		for(int i = 0; i < btn_count; i++)
		{
			UIImageButton btn = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/SimpleButton") as GameObject).GetComponent<UIImageButton>();
			btn.name = "btn_" + i.ToString();
			// A null or empty sprite name falls back to a fixed default, which is applied to all
			// four button states and to the target sprite.
			string spriteName = String.IsNullOrEmpty(btn_sprites[i]) ? "k02_p78" : btn_sprites[i];
			
			btn.disabledSprite = spriteName;
			btn.hoverSprite    = spriteName;
			btn.normalSprite   = spriteName;
			btn.pressedSprite  = spriteName;
			btn.target.spriteName = spriteName;
			UILabel label = btn.gameObject.GetComponentInChildren<UILabel>();
			
			MainUIGeneral.AddUIButtonMessage     (btn.gameObject, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddUIButtonSoundPlayer (btn.gameObject, MainUIGeneral.SoundAgree);
			
			label.text = MainUIGeneral.FormatString(btn_des[i]); 
			label.transform.localPosition = new Vector3(0, -3, -1);
			btn.target.transform.localScale = normalSize;
			Vector3 pos = start_pos;
			pos.y += y_dis * i;
			btn.transform.localPosition = pos;
			
			buttons.Add(btn);
		}
	}
	
	void SetupBackgroundSize()
	{
		Vector3 scale = background.transform.localScale;
		// Adds one button height plus one gap per extra button. Three buttons add 47 + 70 * 2 =
		// 187 to the y scale, while zero buttons change it by 47 - 70 = -23.
		scale.y += normalSize.y + Math.Abs(y_dis) * (btn_count - 1);
		background.transform.localScale = scale;
	}
	
	void SetupAnimations() {
		if (content != null && content.animation == null &&
			contentsAni != null && contentsAni.Length > 1) {
			content.AddComponent<Animation>();
			content.animation.AddClip(contentsAni[0], "enter");
			content.animation.AddClip(contentsAni[1], "leave");
		}
	}
	
	void PlayAnimation(string clipName, System.Action callback) {
		if (content != null && content.animation != null) {
			if (callback != null)
				StartCoroutine(content.animation.PlayWithOptions(clipName, callback));
			else
		        content.animation.Play(clipName);
					
		}
		else
			if (callback != null)
				callback();
	}
	
	void OnBtnClicked(GameObject src)
	{
		UIImageButton button = src.GetComponent<UIImageButton>();
		index = buttons.IndexOf(button);
		
		PlayAnimation("leave", LeaveComplete);
	}
	
	void LeaveComplete()
	{
		// Runs a callback only when the sender was found in the list and the callback at that
		// position is not null.
		if(index >= 0 && click_callback[index] != null)
		{
			click_callback[index]();
		}

	}
	
	void Leave() {
		Destroy(gameObject);
	}
	
	void OnClick()
	{
		Destroy(gameObject);
	}
	void OnDestory()
	{
		contentsAni = null;
		content = null;
		titleLabel = null;
	}
}
