/*
 * Shows a dialog with received cards, plus two labels about friendship value when there is more
 * than one card. Show instantiates the prefab, sets Cards to build the card buttons, and stores
 * the ok callback. Unity calls Start afterwards. Start wires the OK button, the Escape key and the
 * top-title back button, and fills the labels. Every exit goes through OK, which runs the callback
 * and then destroys the dialog.
 */
using UnityEngine;

public class ReceiveCardDialog : MonoBehaviour {
	public delegate void Callback();
	
	public GameObject okBtn;
	public UILabel okLabel;
	public UILabel label1;
	public UILabel label2;
	
	public GameObject[] cardSlots;
	public GameObject cardBtnPrefab;
	
	private Game.Card[] cards;
	
	private Callback ok;
	
	public Game.Card[] Cards
	{
		// Each assignment adds new buttons. A null value, or more cards than cardSlots, throws.
		set
		{
			cards = value;
			
			for(int i=0; i<cards.Length; ++i)
			{
				CardButton btn = NGUITools.AddChild(this.gameObject, cardBtnPrefab).GetComponent<CardButton>();
				btn.transform.localPosition = cardSlots[i].transform.localPosition;
				btn.ShowNonLabelButton(cards[i], string.Empty, false);
				// The placeholder slot is hidden once a button takes its position.
				cardSlots[i].SetActive(false);
			}
			
			if(cards.Length == 1)
			{
				label1.text = label2.text = string.Empty;
			}
		}
	}
	
	public static ReceiveCardDialog Show(GameObject parent, Game.Card[] cards, Callback ok)
	{
		ReceiveCardDialog dialog = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/ReceiveCardDialog") as GameObject).GetComponent<ReceiveCardDialog>();
		dialog.transform.localPosition = new Vector3(0, 0, -40f);
		dialog.Cards = cards;
		dialog.ok = ok;
		return dialog;
	}
	
	// Use this for initialization
	void Start () 
	{
		SetupAniTop();
		// UIButtonMessage calls "OK" by name through Unity messaging, which reaches the private OK
		// method.
		MainUIGeneral.AddUIButtonMessage(okBtn, this.gameObject,"OK",UIButtonMessage.Trigger.OnClick);
		//引导链接
		MainUIGeneral.AddCourseButton(okBtn, "receivecarddialog", "ok");
		MainUIGeneral.AddUIButtonSoundPlayer(okBtn, MainUIGeneral.SoundAgree);
		
		//按下ESC关闭窗口
		KeyBindButton btn_key_cancel= okBtn.AddComponent<KeyBindButton>();
		btn_key_cancel.Initialize(this.gameObject, KeyCode.Escape);
		
		okLabel.text = CommonData.Instance.TranslatedString(5000014);	//确定
		
		// A null card array also clears both labels.
		if(cards != null && cards.Length != 1)
		{
			label1.text = string.Format(MainUIGeneral.FormatString(5000718), Game.GameApp.Instance.SelfData.FriendshipValue);
			
			int num = 0;
			GachaItemData.FeeData feeData = CommonData.Instance.GetGachaData(Game.GachaType.Friendship).fees[0];
			num = feeData.price;
			// Integer division: with friendship 250 and a fee price of 100, the label shows 2.
			label2.text = string.Format(MainUIGeneral.FormatString(5000719), Game.GameApp.Instance.SelfData.FriendshipValue / num);
		}
		else
		{
			label1.text = label2.text = string.Empty;
		}
	}
	
	private void SetupAniTop()
	{
		UIGeneralTopTitle topInfo = UIGeneralTopTitle.ShowTopTitle(this.gameObject,                                                          
		                                                           CommonData.Instance.TranslatedString(5000717),
		                                                           CommonData.Instance.TranslatedString(5000011),
		                                                           Back,null, null);
		topInfo.gameObject.name = "Ani_Top";
	}
	
	/// <summary>
	/// The top-title back button acts exactly like OK.
	/// </summary>
	private void Back(bool left)
	{
		OK();
	}
	
	private void OK()
	{
		if(ok != null)
			ok();
		// DestroyImmediate triggers OnDestroy at once, which drops the stored references.
		DestroyImmediate(this.gameObject);
	}

	void OnDestroy () 
	{
		cards = null;
		okBtn = null;
		okLabel = null;
		label1 = null;
		label2 = null;
		cardSlots = null;
		cardBtnPrefab = null;
	}
}
