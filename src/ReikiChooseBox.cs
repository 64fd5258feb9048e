using UnityEngine;

/// <summary>
/// Shows a popup with two ReikiInfoBar entries and two buttons. Clicking either button records its
/// index and plays the leave clip. After 0.25 s, OnLeaveComplete passes the index to the callback
/// and destroys the popup. Escape is bound to the second button.
/// </summary>
public class ReikiChooseBox : MonoBehaviour
{
	public AnimationClip[] contentsAni;
	public UILabel title;
	public GameObject animationTarget;
	public GameObject[] buttons;

	private ReikiInfoBar[] bars;

	private System.Action<int> button_event;

	private string catagory = "reikiChoose";

	private int button_index = -1;

	public ReikiInfoBar[] Bars
	{
		get{return bars;}
	}

	void Start()
	{

	}

	public static ReikiChooseBox Show(GameObject parent, Reiki[] reikis, System.Action<int> btnEvent)
	{
		ReikiChooseBox instance = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/ReikiChooseBox") as GameObject).GetComponent<ReikiChooseBox>();
		instance.SetupWidget(reikis, btnEvent);
		return instance;
	}

	void OnBtnClicked(GameObject src)
	{
		// IndexOf returns -1 if src is not in buttons.
		button_index = System.Array.IndexOf(buttons, src);
		PlayAnimation("leave", "OnLeaveComplete");
	}

	void OnLeaveComplete()
	{
		// The callback runs before the object is destroyed.
		button_event(button_index);
		Destroy(this.gameObject);
	}
	
	void SetupWidget(Reiki[] reikis, System.Action<int> btnEvent)
	{
		// The no-op default lets OnLeaveComplete call button_event without a null check.
		button_event = (index)=>{return;};

		if(btnEvent != null)
			button_event = btnEvent;

		// Only the first two reikis are shown, and at least two are needed.
		bars = new ReikiInfoBar[2];

		Vector3[] barLocalPos = new Vector3[2]{new Vector3(1.0f, 23.0f, 0.0f), new Vector3(1.0f, -126.0f, 0.0f)};
		
		for(int i=0; i<bars.Length; ++i)
		{
			ReikiInfoBar bar = NGUITools.AddChild(animationTarget, Resources.Load("UILocal/Prefabs/ReikiInfoBar_Easy") as GameObject).GetComponent<ReikiInfoBar>();
			bar.transform.localPosition = barLocalPos[i];
			bar.Initialize(reikis[i]);
			bars[i] = bar;
		}
		
		title.text = MainUIGeneral.FormatString(5001713);

		// btnStr has two entries, so more than two buttons would throw.
		int[] btnStr = new int[]{5000014, 5000023};
		
		for(int i=0; i<buttons.Length; ++i)
		{
			// The course numbers become "button0" and "button1".
			SetupBtn(buttons[i], MainUIGeneral.FormatString(btnStr[i]), "button" + i.ToString());
		}
		
		//按下ESC关闭窗口
		KeyBindButton btn_key_cancel= buttons[1].AddComponent<KeyBindButton>();
		btn_key_cancel.Initialize(this.gameObject, KeyCode.Escape);

		SetupAnimations();
		PlayAnimation("enter", null);
	}

	void SetupBtn(GameObject button, string text, string courseNumber, bool agreeSound = true)
	{
		if(button.GetComponent<UIImageButton>() != null)
		{
			button.GetComponentInChildren<UILabel>().text = text;
		}
		
		MainUIGeneral.AddCourseButton(button, catagory, courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked",UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, agreeSound ? MainUIGeneral.SoundAgree : 
			MainUIGeneral.SoundCancel);
	}

	void SetupAnimations()
	{
		// Clips are added only when no Animation exists. contentsAni[0] becomes "enter" and
		// contentsAni[1] becomes "leave".
		if(animationTarget.animation == null)
		{
			animationTarget.AddComponent<Animation>();
			animationTarget.animation.AddClip(contentsAni[0], "enter");
			animationTarget.animation.AddClip(contentsAni[1], "leave");
		}
	}

	void PlayAnimation(string clipName, string callback)
	{
		animationTarget.animation.Play(clipName);

		// Invoke calls the method by name after a fixed 0.25 s, whatever the clip's length.
		if(callback != null)
			Invoke(callback, 0.25f);
	}

	void OnDestroy() 
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
