/*
 * Runs the new-player creation flow. StartCreatPlayer first builds a default level-1 card for each
 * creatable entry in the game settings, then opens the character-select panel. That panel reports
 * the chosen name and type back through ReciveChacterInto, and its confirm button opens an info
 * panel. Confirming there sends a create request to the server. Server errors and names containing
 * spaces open a single-button message box, and dismissing it returns to character select. The
 * _current* fields hold the open panel and message box so that each is created at most once while
 * it still exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

public class CreatPlayerManager : MonoBehaviour {
    /// <summary>
    /// Signature of OnCancelCreat; takes no arguments.
    /// </summary>
    public delegate void CallBackDelegate();
	
	/// <summary>
	/// Filled only by ReciveChacterInto. Before a create request is sent, it is checked for spaces.
	/// </summary>
	private string _name = string.Empty;
	/// <summary>
	/// Used as an index into creatCards when the info panel is opened.
	/// </summary>
	private int _chacterType;
	
	/// <summary>
	/// Holds element 0 of each entry returned by GetCreatPlayerCards, in settings order.
	/// </summary>
	private List<int> cardInfoIDs;
	/// <summary>
	/// Parallel to cardInfoIDs: entry i is the default card built from cardInfoIDs[i].
	/// </summary>
	private List<Card> creatCards;
	
	/// <summary>
	/// While one of these is non-null, the matching Show method does nothing, so duplicates cannot
	/// be stacked.
	/// </summary>
	private GameObject _currentCharSelect;
	private GameObject _currentMsgBox;
	private GameObject _currentCharInfo;
	
	public GameObject chacterSelectPref = null;
	public GameObject uiMsgBoxPref = null;
	public GameObject chacterInfoPref = null;
	public GameObject background = null;
	
	/// <summary>
	/// Called by OnCancelCreatWork just before this manager destroys its own GameObject.
	/// </summary>
	public CallBackDelegate OnCancelCreat;
	
	public string PlayerName
	{
		get{
			return _name;
		}
	}
	
	public int ChacterType
	{
		get{
			return _chacterType;
		}
	}
	
	public List<int> CardInfoIDs
	{
		set{
			cardInfoIDs = value;
		}
		
		get{
			return cardInfoIDs;
		}
	}
	
	public List<Card> CreatCards
	{
		set{
			creatCards = value;
		}
		
		get{
			return creatCards;
		}
	}
	
	void Start () {
	       
	}
	
	/// <summary>
	/// The cards must be built first because the select panel receives CreatCards.
	/// </summary>
	public void StartCreatPlayer()
	{
	    GetCreatCardInfo();
	    ShowChacterSelect();
	}
	
	//角色選擇
	private void ShowChacterSelect()
	{
		// Unity's overloaded == treats a destroyed GameObject as null, so a new panel is created
		// only once the previous one has been destroyed.
		if (_currentCharSelect == null)
		{
		    NGUITools.SetActive(background, true);

            // The panel is parented under this manager, so destroying the manager destroys the
            // panel too.
            GameObject obj = NGUITools.AddChild(this.gameObject, chacterSelectPref);
			CharacterSelect chaSelect = obj.GetComponent<CharacterSelect>();
			chaSelect.OnBack = OnCancelCreatWork;
			chaSelect.OnSelectOK = EnterChacterConfirm;
			chaSelect.OnAcceptPlayerInfo = ReciveChacterInto;
			// Passing the stored name and type lets a reopened panel show the previous choice.
			chaSelect.ShowCracterSelect(PlayerName, ChacterType, CreatCards);
			_currentCharSelect = obj;
		}
	}
	
		//名字含非法字元
	private void ShowIllegalNameMsgBox(string illegalChar)
	{
		// If a message box is already open, a second error is dropped instead of queued.
		if (_currentMsgBox == null)
		{
		    UIMessageBoxInfo info = new UIMessageBoxInfo();
		    
		    info.title = CommonData.Instance.TranslatedString(5001011);
            // The server-supplied text, already decoded, is placed into the translated format
            // string.
            info.infomation = string.Format(MainUIGeneral.FormatString(5001012), illegalChar);
            info.chechInfo = string.Empty;
            info.warningInfo = string.Empty;
            info.okString = CommonData.Instance.TranslatedString(5000014);
            
           	GameObject obj = NGUITools.AddChild(this.gameObject, uiMsgBoxPref);
    			
    		UIMessageBox msg = obj.GetComponent<UIMessageBox>();
    		msg.ShowSingleBtnMesageBox(info, OnMsgBoxOK);
    		
    		_currentMsgBox = obj;
		}
	}
	
		//名字長度過限
	private void ShowIllegalLengthMsgBox(string llegallength)
	{
		if (_currentMsgBox == null)
		{
		    UIMessageBoxInfo info = new UIMessageBoxInfo();
		    
		    info.title = CommonData.Instance.TranslatedString(5001031);
            info.infomation = string.Format(MainUIGeneral.FormatString(5001032), llegallength);
            info.chechInfo = string.Empty;
            info.warningInfo = string.Empty;
            info.okString = CommonData.Instance.TranslatedString(5000014);
            
           	GameObject obj = NGUITools.AddChild(this.gameObject, uiMsgBoxPref);
    			
    		UIMessageBox msg = obj.GetComponent<UIMessageBox>();
    		msg.ShowSingleBtnMesageBox(info, OnMsgBoxOK);
    		
    		_currentMsgBox = obj;
		}
	}
	
	//名字重複
	private void ShowNameRepeatMsgBox()
	{
		if (_currentMsgBox == null)
		{
		    UIMessageBoxInfo info = new UIMessageBoxInfo();
		    
		    info.title = CommonData.Instance.TranslatedString(5001021);
		    string des = CommonData.Instance.TranslatedString(5001022);
            info.infomation = des;
            info.chechInfo = string.Empty;
            info.warningInfo = string.Empty;
            info.okString = CommonData.Instance.TranslatedString(5000014);
            
           	GameObject obj = NGUITools.AddChild(this.gameObject, uiMsgBoxPref);
    			
    		UIMessageBox msg = obj.GetComponent<UIMessageBox>();
    		msg.ShowSingleBtnMesageBox(info, OnMsgBoxOK);
    		
    		_currentMsgBox = obj;
		}
	}
	
	//名字有空的
	private void ShowNameHaveSpaceMsgBox()
	{
		if (_currentMsgBox == null)
		{
		    UIMessageBoxInfo info = new UIMessageBoxInfo();
		    
		    info.title = CommonData.Instance.TranslatedString(5001041);
		    string des = CommonData.Instance.TranslatedString(5001042);
            info.infomation = des;
            info.chechInfo = string.Empty;
            info.warningInfo = string.Empty;
            info.okString = CommonData.Instance.TranslatedString(5000014);
            
           	GameObject obj = NGUITools.AddChild(this.gameObject, uiMsgBoxPref);
    			
    		UIMessageBox msg = obj.GetComponent<UIMessageBox>();
    		msg.ShowSingleBtnMesageBox(info, OnMsgBoxOK);
    		
    		_currentMsgBox = obj;
		}
	}
	
	
	//角色資訊
	private void ShowChacterInfo()
	{
		if (_currentCharInfo == null)
		{
		    NGUITools.SetActive(background, true);

            GameObject obj = NGUITools.AddChild(this.gameObject, chacterInfoPref);
			
			CreatInfo chaInfo	 = obj.GetComponent<CreatInfo>();
			chaInfo.OnOK = StartCreatPlayerWork;
			chaInfo.OnCancel = ShowCurrentCharSelect;
			// The chosen type indexes creatCards, so it must lie between 0 and creatCards.Count -
			// 1.
			chaInfo.ShowCreatChacterInfo(PlayerName,	ChacterType, CreatCards[ChacterType]);
			_currentCharInfo = obj;
		}
	}
	
	private void OnCancelCreatWork(UIPageAnimation uiPageAnim)
	{
		if (OnCancelCreat != null)
		{
			OnCancelCreat();
		}
		
		Destroy(this.gameObject);
	}
	
	private void EnterChacterConfirm(UIPageAnimation uiPageAnim)
	{
		ShowChacterInfo();
	}
	
	private void StartCreatPlayerWork(UIPageAnimation uiPageAnim)
	{
		// Both the ASCII space and the full-width ideographic space are rejected locally. For
		// example, "A B" shows the space warning and sends nothing.
		if (PlayerName.Contains(" ") || PlayerName.Contains("　"))
		{
			ShowNameHaveSpaceMsgBox();
		}
		else
		{
		    NGUITools.SetActive(background, false);
			// The result handler is registered before the request is sent, so the reply is routed
			// to CreatPlayerResult.
			GameApp.Instance.MsgHandler.Listener.OnCreatePlayerResult = CreatPlayerResult;
			GameApp.Instance.MsgHandler.CreatePlayer(PlayerName, ChacterType, GameApp.Instance.PlayerInitType);
		}
	}
	
	private void CreatPlayerResult( WebMsg msg)
	{
		CreatePlayerMsg createPlayer_Msg = msg as CreatePlayerMsg;
		
		// Only these three error strings are handled. For any other value, this method does
		// nothing.
		if (createPlayer_Msg.m_Error1 == "player exist")
		{
			ShowNameRepeatMsgBox();
		}
		else if (createPlayer_Msg.m_Error1 == "invalid characters")
		{
			// m_Error2 is passed through HexUTF8Decode before it is shown to the player.
			string decodeString = GLib.GUtJsSerializeRead.HexUTF8Decode(createPlayer_Msg.m_Error2);
			ShowIllegalNameMsgBox(decodeString);
		}
		else if (createPlayer_Msg.m_Error1 == "invalid length")
		{
			string decodeString = GLib.GUtJsSerializeRead.HexUTF8Decode(createPlayer_Msg.m_Error2);
			ShowIllegalLengthMsgBox(decodeString);
		}
	}
	
	//接收清單中的角色資料
	private void ReciveChacterInto(string playerName, int type)
	{
		_name = playerName;
		_chacterType = type;
	}
	
	private void OnMsgBoxOK()
	{
        // If the box still has its UIMessageBox, that component runs its leave routine and then
        // calls back to reopen character select. Otherwise the select panel is reopened at once.
        if (_currentMsgBox != null && _currentMsgBox.GetComponent<UIMessageBox>() != null)
        {
		    _currentMsgBox.GetComponent<UIMessageBox>().LeaveFunction(ShowCurrentCharSelect);
		}
		else
		{
			ShowCurrentCharSelect(null);
		}
	}
	
	//獲得可創角卡牌
	private void GetCreatCardInfo()
	{
		List<List<int>> cardInfo = CommonData.Instance.GameSettings.GetCreatPlayerCards();
		
		cardInfoIDs = new List<int>();
	        for (int i = 0; i < cardInfo.Count; i++)
	        {
	        	// Only the first element of each inner list is used. An empty inner list would
	        	// throw here.
	        	cardInfoIDs.Add(cardInfo[i][0]);
	        }
	        
	        if (cardInfoIDs != null)
	        {
			creatCards = new List<Card>();
			
		        for (int i = 0; i < cardInfoIDs.Count; i++)
		        {
				creatCards.Add(GenerateDefaultCard(cardInfoIDs[i]));
			}
		}
	}
	
	/// <summary>
	/// Builds a template card from the card info: level 1, every skill level set to 1, and ID "-1".
	/// </summary>
	private Card GenerateDefaultCard(int cardID)
	{
		Card cardOut = new Card();
		cardOut.Info = CommonData.Instance.FindCardInfo(cardID);
		cardOut.Level = 1;
		
		for (int i = 0; i < cardOut.SkillLevelList.Length; i++)
		{
			cardOut.SkillLevelList[i] = 1;
		}
		
		cardOut.ID = "-1";
		
		return cardOut;
	}
	
	/// <summary>
	/// Wraps ShowChacterSelect in the UIPageAnimation callback signature. The argument is ignored.
	/// </summary>
	private void ShowCurrentCharSelect(UIPageAnimation uiPageAnim)
	{
		ShowChacterSelect();
	}

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
