/*
 * Shows a login panel built from a prefab, fills its captions with localized strings, and reports
 * the user's choice through a callback. Show creates the instance and stores the handler and
 * caller data. Unity's Start then fills the labels and finds both input fields. OnConfirmed or
 * OnCanceled passes this instance to the handler, which can then read Username, Password and
 * Userdata.
 */
using UnityEngine;

public class LoginScreen : MonoBehaviour 
{
	public delegate void EventHandler(LoginScreen.EventType t, LoginScreen target);
	
	public enum EventType
	{
		OK,
		Cancel
	}
	
	[SerializeField] UILabel labelTitle;
	[SerializeField] UILabel labelUsername;
	[SerializeField] UILabel labelPassword;
	[SerializeField] UILabel labelOK;
	[SerializeField] UILabel labelReturn;
	
	[SerializeField] GameObject goUsername;
	[SerializeField] GameObject goPassword;
	
	UIInput inputUsername;
	UIInput inputPassword;
	string _username = string.Empty;
	string _password = string.Empty;
	
	public string Username { get { return _username; } }
	public string Password { get { return _password; } }
	
	/// <summary>
	/// Starts as a no-op. Show replaces it with whatever the caller passes, possibly null, which
	/// the null checks below handle.
	/// </summary>
	LoginScreen.EventHandler eventHandler = (LoginScreen.EventType t, LoginScreen src) => {};
	object userdata = null;
	public object Userdata {get {return userdata;}}
	
	public static LoginScreen Show(GameObject parent, Vector3 localPosition, EventHandler eventHandler, object userdata)
	{
		LoginScreen loginScreen = NGUITools.AddChild(parent, 
		                                 Resources.Load ("UILocal/Prefabs/LoginScreen") as GameObject)
									.GetComponent<LoginScreen>();
		loginScreen.transform.localPosition = localPosition;
		loginScreen.eventHandler = eventHandler;
		loginScreen.userdata = userdata;
		
		return loginScreen; 		
	}
	
	void Start()
	{
		SetupLabels();
	}
	
	void SetupLabels()
	{
		labelTitle.text 	= CommonData.Instance.TranslatedLocalString(121);
		labelUsername.text 	= CommonData.Instance.TranslatedLocalString(122);
		labelPassword.text 	= CommonData.Instance.TranslatedLocalString(123);
		labelOK.text 		= CommonData.Instance.TranslatedLocalString(125);
		labelReturn.text 	= CommonData.Instance.TranslatedLocalString(126);
		
		// The UIInput is found among the children, so each input object must contain one or the
		// label access below throws. Both fields then get the same gray placeholder text.
		inputUsername = goUsername.GetComponentInChildren<UIInput>();
		inputUsername.label.color 	 = Color.gray;
		inputUsername.label.text 	 = CommonData.Instance.TranslatedLocalString(124);
				
		inputPassword = goPassword.GetComponentInChildren<UIInput>();
		inputPassword.label.color 	 = Color.gray;
		inputPassword.label.text 	 = CommonData.Instance.TranslatedLocalString(124);
	}
	
	void OnConfirmed()
	{
		// The input text is copied before the handler runs so the handler can read it through
		// Username and Password. Cancelling skips the copy and leaves the earlier values, which
		// start empty.
		_username = inputUsername.text;
		_password = inputPassword.text;
		
		if (eventHandler != null)
		{
			eventHandler(EventType.OK, this);
		}
	}
	
	void OnCanceled()
	{
		if (eventHandler != null)
		{
			eventHandler(EventType.Cancel, this);
		}
	}
	
	void OnDestroy() {
		labelTitle = null;
		labelUsername = null;
		labelPassword = null;
		labelOK = null;
		labelReturn = null;
		
		goUsername = null;
		goPassword = null;
		inputUsername = null;
		inputPassword = null;
			
		_username = null;
		_password = null;
		
		eventHandler = null;
		userdata = null;
	}
}
