/*
 * Lets the player pick a game server and enter it, as a page in the page manager. Show builds a
 * panel and contents, loads a prefab whose collected widgets are read by index, picks a starting
 * server and fades the panel in. The server button opens a chooser that reports back through
 * OnCheck. OK asks LoginPage to select the server. On success the page saves the choice per
 * account, removes its contents and turns on the loading display.
 */
using UnityEngine;

public class ServerEnterPage : UIPageManager.UIPage
{
	GameObject panel;
	GameObject contents;
	
	UIPageManager manager;
	WidgetsCollector widgetCollector;
	int serverID;
	bool enteringGame;
	
	//overrides
	public override string Name {
		get {
			return "ServerEnterPage";
		}
	}
		
	public override UIPanel PagePanel {
		get {
			return panel.GetComponent<UIPanel>();
		}
	}
	
	bool TermsOfUseAgreed {
		get {
			return PlayerPrefs.GetInt("TermsOfUseAgreed", 0) != 0;
		}
		set {
			PlayerPrefs.SetInt("TermsOfUseAgreed", value ? 1 : 0);
		}
	}
	
	public override void Show(UIPageManager.UIPage topPage)
	{
		SetUIWeiget(topPage.PagePanel.gameObject);
	}
	
	public override void Hide()
	{
		if (panel != null) DestroyImmediate(panel);
		CleanUp();
	}
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	void SetUIWeiget(GameObject parent)
	{
		// Existing contents mean the page is already built, so repeated Show calls do nothing
		// until Hide or a successful entry clears them.
		if (contents != null)
			return;
		if (panel == null) {
			panel = NGUITools.AddChild(parent);
			panel.name = "ServerEnterPagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		contents = NGUITools.AddChild(panel);
		contents.name = "ServerEnterPagePanelContents";
		contents.transform.localPosition = Vector3.zero;
		
		SetupMain();
		SetupEnterAnimation();
		UpdatePage.Instance.ShowTipInfo(false);
		UpdatePage.Instance.ShowLoadingState(false);
	}
	
	void SetupMain()
	{
		widgetCollector = NGUITools.AddChild(contents, 
				Resources.Load("UILocal/Prefabs/ServerEnterContent") as GameObject)
						.GetComponent<WidgetsCollector>();			
		widgetCollector.gameObject.transform.localPosition = new Vector3(0,0,0);
		
		
		TitleLabel.text = CommonData.Instance.TranslatedLocalString(304);
		
		SetupBtn(ServerBtn, 1,   "server_serverBtn");
		SetupBtn(OkBtn,   305, "server_okBtn");
	
		// With no saved server, the first entry with status 0 in the dictionary's enumeration
		// order is chosen. If none has status 0, serverID stays 0 and the label keeps its prefab
		// text.
		serverID = LastServerID;
		if(serverID == 0)
		{
			foreach(LoginPage.ServerInfo server in LoginPage.serverList.Values)
			{
				if(server.status == 0)
				{
					serverID = server.id;
					ServerBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LoginPage.serverList[serverID].id + "." + LoginPage.serverList[serverID].name;
					break;
				}
			}
			
		}
		else
		{
			
			ServerBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LoginPage.serverList[LastServerID].id + "." + LoginPage.serverList[LastServerID].name;
		}
		
		float scale = 1;
		
		UIRoot rootUI = NGUITools.FindInParents<UIRoot>(panel);
		if(rootUI != null)
		{
			scale = UIRoot.GetPixelSizeAdjustment(Background);
		}
        // Stretches the background to the screen width in UI units. A 1136-pixel screen with an
        // adjustment of 0.5 gives an x scale of 568. Without a UIRoot the factor stays 1.
        float width = Screen.width * scale;
		
		Vector3 bgScale = Background.transform.localScale;
		bgScale.x = width;
		Background.transform.localScale = bgScale;
		
	}
	void SetupEnterAnimation()
	{
        // Any earlier TweenAlpha is removed first so each Show starts one fresh fade from 0.3 to
        // full opacity over 0.8 seconds.
        TweenAlpha comp = panel.GetComponent<TweenAlpha>();
        if (comp != null)
        {
            GameObject.Destroy(comp);
        }

        comp = panel.AddComponent<TweenAlpha>();
        comp.from = 0.3f;
        comp.to = 1;
        comp.duration = 0.8f;
        comp.Reset();
        comp.Play(true);
	}
	
	/// <summary>
	/// These accessors return null when no collector is loaded. Indices 0 to 3 must match the order
	/// of the prefab's collects list.
	/// </summary>
	UILabel TitleLabel {
		get {	
			return widgetCollector ? (widgetCollector.collects[0] as GameObject).GetComponent<UILabel>() : null;
		}		
	}

	GameObject ServerBtn {
		get {
			return widgetCollector ? (widgetCollector.collects[1] as GameObject) : null;
		}
	}
	
	GameObject OkBtn {
		get {
			return widgetCollector ? (widgetCollector.collects[2] as GameObject) : null;
		}
	}
	GameObject Background  {
		get {
			return widgetCollector ? (widgetCollector.collects[3] as GameObject) : null;
		}
	}
	
	
	
	void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedLocalString(textID);
		
		MainUIGeneral.AddCourseButton		 (button, "mainpage", courseNumber);
		MainUIGeneral.AddUIButtonMessage     (button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer (button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	// callback
	public void OnBtnClicked(GameObject src) {
		if (src == ServerBtn) {
			GameObject chooseServer = NGUITools.AddChild(contents, 
					Resources.Load("UILocal/Prefabs/ChooseServer") as GameObject);
			
			chooseServer.transform.localPosition = new Vector3(0,0, -65);
			if(LastServerID == 0)
			{
				chooseServer.GetComponent<ChooseServer>().ServerID = serverID;
			}
			else
			{
				chooseServer.GetComponent<ChooseServer>().ServerID = LastServerID;
			}
			chooseServer.GetComponent<ChooseServer>().OnCheck = OnCheck;

		}
		else if (src == OkBtn) {
			// enteringGame blocks a second request while one is pending. The callback assigns the
			// result to the flag, so a failure clears it and OK works again.
			if(!enteringGame)
			{
				enteringGame = true;
				LoginPage.Instance.SelectGameServer(serverID, (ok, msg) => {
					if(enteringGame = ok)
					{
						LastServerID = serverID;
						
						// Removes only the contents and resets the flags, keeping the panel so a
						// later Show can rebuild inside it.
						FakeHiding();
						UpdatePage.Instance.ShowTipInfo(true);
            			UpdatePage.Instance.ShowLoadingState(true);
					}
        		});
			}
		}
	}
	
	void OnCheck(int ID)
	{
		serverID = LoginPage.serverList[ID].id;
		ServerBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LoginPage.serverList[ID].id + "." + LoginPage.serverList[ID].name;
	}
	
		
	/// <summary>
	/// Stored per account under a key such as "42_ServerID" for account 42. Writes are skipped when
	/// the account id is 0, but reads still use the "0_ServerID" key and default to 0.
	/// </summary>
	int LastServerID {
		set {
			if (LoginPage.portalAccountId != 0) {
				PlayerPrefs.SetInt(string.Format("{0}_ServerID", LoginPage.portalAccountId), value);
			}
		}
		get {
			return PlayerPrefs.GetInt(string.Format("{0}_ServerID", LoginPage.portalAccountId), 0);
		}
	}
	void CleanUp() {
		CleanPart();	
		panel = null;
	}
	void CleanPart() {
		contents = null;
		widgetCollector = null;
		enteringGame = false;
	}
	void FakeHiding() {
		Destroy(contents);
		CleanPart();
	}
}
