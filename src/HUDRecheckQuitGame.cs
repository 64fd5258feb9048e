/*
 * Confirmation dialog for quitting a fight. Awake caches the four labels, binds Escape to the
 * cancel button and moves the dialog under the HUD camera; Start then fills the labels with
 * translated text. OK tells the main controller to quit fighting and closes the dialog, while
 * Cancel reopens the option dialog and closes this one.
 */
using UnityEngine;

public class HUDRecheckQuitGame : MonoBehaviour {
	public GameObject Title;
	public GameObject Text;
	public GameObject OKBtnText;
	public GameObject CancelBtnText;
	
	UILabel _pTitleLabel = null;
	UILabel _pTextLabel = null;
	UILabel _pOKBtnLabel = null;
	UILabel _pCancelBtnLabel = null;
	
	void Awake()
	{
		_pTitleLabel = Title.GetComponent<UILabel>();
		_pTextLabel = Text.GetComponent<UILabel>();
		_pOKBtnLabel = OKBtnText.GetComponent<UILabel>();
		_pCancelBtnLabel = CancelBtnText.GetComponent<UILabel>();
		
		// The binding goes on the cancel text's parent, which holds the button, so pressing Escape
		// acts on Cancel.
		KeyBindButton key_bind = CancelBtnText.transform.parent.gameObject.AddComponent<KeyBindButton>();
		key_bind.Initialize(CancelBtnText, KeyCode.Escape);
		
		GameObject pCamera = GameObject.Find("HUDCamera");
		if( pCamera )
		{
			// Without a HUDCamera, the dialog keeps its current parent and anchor camera.
			this.gameObject.GetComponent<UIAnchor>().uiCamera = pCamera.camera;
			this.gameObject.transform.parent = pCamera.transform;	
			this.gameObject.transform.localScale = Vector3.one;
			this.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -8.0f);
		}
	}
	
	void OnDestroy()
	{
		_pTitleLabel = null;
		_pTextLabel = null;
		_pOKBtnLabel = null;
		_pCancelBtnLabel = null;
		
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Use this for initialization
	void Start () {
		_pTitleLabel.text = CommonData.Instance.TranslatedString(5002111);
		_pTextLabel.text = CommonData.Instance.TranslatedString(5002112);
		_pOKBtnLabel.text = CommonData.Instance.TranslatedString(5002113);
		_pCancelBtnLabel.text = CommonData.Instance.TranslatedString(5002114);
	}
	
	void OnOKClick()
	{
		// sound
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);

		// 通知戰鬥主程式,中斷戰鬥
		GameObject mainControlObj = GameObject.FindGameObjectWithTag("main_control");
		if(mainControlObj)
		{
			// QuitFighting always receives false from this dialog.
			bool moneyResult = false;
			ABFMainController mainCtrl = mainControlObj.GetComponent<ABFMainController>();
			mainCtrl.QuitFighting(moneyResult);
		}
		
		// The dialog closes even when no main controller is found.
		Destroy(this.gameObject);
	}
	
	void OnCancelClick()
	{
		// sound
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_cancel", Vector3.zero);

		// Renamed so that lookups by name find it without Unity's "(Clone)" suffix.
		GameObject ret = Instantiate(Resources.Load("UILocal/HUD/HUD_OptionDialog")) as GameObject;
		ret.name = "HUD_OptionDialog";
		Destroy(this.gameObject);
	}
}
