/*
 * Drives the party portrait HUD: the main player's head, camp frame and HP bar, plus two member
 * slots. Start finds the slot objects and their widgets by name and hides both members; the Show
 * methods then fill a slot with a head texture fetched through the main controller and a frame
 * sprite chosen by camp. ChangePlayer swaps the main portrait with one member's, while Setup
 * rearranges all three from an index list. SP updates go through delegates bound to an optional SP
 * bar, and a cooldown greys member heads until their rapid-fire callback restores them.
 */
using UnityEngine;

public class HUDPlayerState : MonoBehaviour
{
	private ABFMainController	_pMainController = null;
	
	public delegate void OnIntChange(int _iValue);
	public delegate void OnFlaotChange(float _fValue);
	public OnIntChange		OnChangeMPchip;
	public OnFlaotChange	OnChangeMPPercentage;
	
	/// <summary>
	/// Child object names that findObjects searches for under this transform; these must match the
	/// scene objects.
	/// </summary>
	public string  _HUDMainPlyer = "HUD_MainPlayer";
	public string  _HUDMember1 =  "HUD_Member1";
	public string  _HUDMember2 =  "HUD_Member2";
	

	public string  _MainPlayerPic = "HUD_Main_Head";
	public string  _MainPlayerHPBar = "HUD_Main_HP";
	public string  _MainPlayerMPValue = "HUD_MP_Value";
	public string  _MainPlayerMPCell = "HUD_MP_Back";
	/// <summary>
	/// Overwritten by MainPlayerSP with the maximum divided by 100.
	/// </summary>
	public int		_MPCellUnit = 6;
	protected UITexture 	_spMainHead = null;
	protected UISprite		_spMainFrame = null;
	protected UIFilledSprite _fspHPBar = null;
	internal GameObject 	_goMainPlayer = null;
	
	internal GameObject 	_goMember1 = null;
	internal GameObject 	_goMember2 = null;
	internal HUDMember		_Member1=new HUDMember();
	internal HUDMember		_Member2=new HUDMember();
		
	/// <summary>
	/// Sprite names indexed by camp; entry 0 is empty, and a camp outside 0 to 4 throws.
	/// </summary>
	private static string[] _sCamp = new string[] {string.Empty, "HUD_p26", "HUD_p25", "HUD_p24", "HUD_p27"};
	/* ----- SET METHOD ------ */
	public void MainPlayerHP (int iHP, int iMaxHP)
	{
		// The fraction of HP filled; an iMaxHP of zero gives a non-finite fill, since this path
		// has no guard.
		_fspHPBar.fillAmount = (float)iHP / (float)iMaxHP;
	}
	
	public void MainPlayerSP (int iSP, int iMaxSP)
	{
		// Integer division, e.g. a maximum of 650 gives 6 chips and 99 gives 0.
		_MPCellUnit = iMaxSP / 100;
		_MPChanged(iSP, iMaxSP, _MPCellUnit, OnChangeMPchip, OnChangeMPPercentage);
	}
	
	public void ShowMainPlayer(bool b, string head_name, int camp)
	{
		// The controller is looked up by tag on the first Show call, and all three Show methods
		// share the cached reference.
		if(null==_pMainController)
		{
			GameObject mainControlObj = GameObject.FindGameObjectWithTag("main_control");
			if(mainControlObj)
			{
				_pMainController = mainControlObj.GetComponent<ABFMainController>();
			}
		}
		
		if (b)
			_goMainPlayer.SetActive(true);
		else
			_goMainPlayer.SetActive(false);
		
		// Needs a main controller to have been found; the texture comes from its asset store,
		// looked up by head_name.
		_spMainHead.mainTexture = _pMainController.AssetModelObj.GetAsset(head_name) as Texture;
		_spMainHead.MakePixelPerfect();
		_spMainFrame.spriteName = _sCamp[camp];
	}
	
	public void ShowPlayer1(bool b, string head_name, int camp)
	{
		if(null==_pMainController)
		{
			GameObject mainControlObj = GameObject.FindGameObjectWithTag("main_control");
			if(mainControlObj)
			{
				_pMainController = mainControlObj.GetComponent<ABFMainController>();
			}
		}
		
		if (b)
			_goMember1.SetActive(true);
		else
			_goMember1.SetActive(false);
		
		_Member1._spHead.mainTexture=_pMainController.AssetModelObj.GetAsset(head_name) as Texture;
		_Member1._spHead.MakePixelPerfect();
		_Member1._spFrame.spriteName = _sCamp[camp];
		
		// Cached for _StartChangePlayerCDTimer; a slot without this component gets no cooldown
		// effect.
		_Member1._pRapidFire = _goMember1.GetComponentInChildren<HUDPadRapidFire>();
	}
	
	public void ShowPlayer2(bool b, string head_name, int camp)
	{
		if(null==_pMainController)
		{
			GameObject mainControlObj = GameObject.FindGameObjectWithTag("main_control");
			if(mainControlObj)
			{
				_pMainController = mainControlObj.GetComponent<ABFMainController>();
			}
		}
		
		if (b)
			_goMember2.SetActive(true);
		else
			_goMember2.SetActive(false);
		
		_Member2._spHead.mainTexture=_pMainController.AssetModelObj.GetAsset(head_name) as Texture;
		_Member2._spHead.MakePixelPerfect();
		_Member2._spFrame.spriteName = _sCamp[camp];
		
		_Member2._pRapidFire = _goMember2.GetComponentInChildren<HUDPadRapidFire>();
	}
	
	public void ChangePlayer(int index)
	{
		
		// Index 0 or any unknown index returns null, so only members 1 and 2 can swap with the
		// main slot.
		HUDMember member = GetHUDMember(index);
		if (member == null)
			return ;
		
		//change photo
		Texture temp = _spMainHead.mainTexture;
		_spMainHead.mainTexture = member._spHead.mainTexture;
		member._spHead.mainTexture = temp;
		//change frame
		string stemp = _spMainFrame.spriteName;
		_spMainFrame.spriteName = member._spFrame.spriteName;
		member._spFrame.spriteName = stemp;
		
	}
	
	public void Setup(int[] indexs)
	{
		
		// Takes a snapshot first so every slot reads the values from before the change. Example:
		// indexs {2,0,1} puts member 2's look in the main slot, the main look in slot 1 and member
		// 1's look in slot 2.
		Texture[] tex = new Texture[3];
		string[] sname = new string[3];
		
		tex[0] = _spMainHead.mainTexture;
		tex[1] = _Member1._spHead.mainTexture;
		tex[2] = _Member2._spHead.mainTexture;
		sname[0] = _spMainFrame.spriteName;
		sname[1] = _Member1._spFrame.spriteName;
		sname[2] = _Member2._spFrame.spriteName;
		
		
		// Each entry must be 0 to 2; with more than three entries, the getters return null for the
		// extra slots.
		for (int i = 0; i < indexs.Length; i++)
		{
			GetMemberHead(i).mainTexture = tex[indexs[i]];
			GetMemberFrame(i).spriteName = sname[indexs[i]];
		}
	}
	

	/* ----- UNITY METHOD ------ */
	// Use this for initialization
	public void Start () 
	{
		// Must run before any Show or Setup call, since those use the widgets cached here.
		findObjects();
		
		_goMember1.SetActive(false);
		_goMember2.SetActive(false);
	}
	
	public void Awake () 
	{

	}
	
	void OnDestroy()
	{
		_Member1.OnDestroy();
		_Member2.OnDestroy();
		
		_spMainHead = null;
		_fspHPBar = null;
		
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Update is called once per frame
	public void Update () 
	{
		
	}
	
	/* ----- CUSTOM METHOD ------ */
	void findObjects()
	{
		// The three slot objects must be found, because every widget lookup below starts from
		// their transforms.
		_goMainPlayer = CGameObjectUtil.FindObjectWithName(transform, _HUDMainPlyer);
		_goMember1 = CGameObjectUtil.FindObjectWithName(transform, _HUDMember1);
		_goMember2 = CGameObjectUtil.FindObjectWithName(transform, _HUDMember2);
		
		bool bTran = true;
		CGameObjectUtil.FindComponentWithName(_goMainPlayer.transform, _MainPlayerPic, typeof(UITexture), ref _spMainHead, bTran);
		CGameObjectUtil.FindComponentWithName(_goMainPlayer.transform, "HUD_Main_Frame", typeof(UISprite), ref _spMainFrame, bTran);
		CGameObjectUtil.FindComponentWithName(_goMainPlayer.transform, _MainPlayerHPBar, typeof(UIFilledSprite), ref _fspHPBar, bTran);
		
		
		CGameObjectUtil.FindComponentWithName(_goMember1.transform, "HUD_Member_Head", typeof(UITexture), ref _Member1._spHead, bTran);
		CGameObjectUtil.FindComponentWithName(_goMember1.transform, "HUD_Member_Frame", typeof(UISprite), ref _Member1._spFrame, bTran);
		
		CGameObjectUtil.FindComponentWithName(_goMember2.transform, "HUD_Member_Head",  typeof(UITexture), ref _Member2._spHead, bTran);
		CGameObjectUtil.FindComponentWithName(_goMember2.transform, "HUD_Member_Frame", typeof(UISprite), ref _Member2._spFrame, bTran);
		
		HUDMPBar temp = null;
		// The SP bar is optional; without it the delegates stay null and MainPlayerSP skips
		// invoking them.
		CGameObjectUtil.FindComponentWithName(_goMainPlayer.transform, "HUD_Main_SP_Bar", typeof(HUDMPBar), ref temp, bTran);
		if(null != temp)
		{
			OnChangeMPchip = new OnIntChange(temp.SetChipNumber);
			OnChangeMPPercentage = new OnFlaotChange(temp.SetMPPercentage);
		}
	}
	
	public void UpdateStat()
	{
	}
	
	static void _MPChanged( int iValue, int iMax, int iUnit, OnIntChange _FunChangeMPchip, OnFlaotChange _FunChangeMPPercentage)
	{
		// Sends the chip count first and then the fill fraction; an iMax at or below zero becomes
		// 1, so the fraction equals iValue.
		if (null != _FunChangeMPchip)
			_FunChangeMPchip( iUnit );
		
		if (0 >= iMax) // This prevent Divided By Zero.
			iMax = 1;
		
		if (null != _FunChangeMPPercentage)
			_FunChangeMPPercentage( (float)iValue/(float)iMax );
	}
	
	UITexture GetMemberHead(int index)
	{
		UITexture member = null;
		// 0 maps to the main slot and 1 and 2 to the members; any other index returns null.
		switch (index)
		{
		
		case 0:
			member = _spMainHead;
			break;
			
		case 1:
			member = _Member1._spHead;
			break;
			
		case 2:
			member = _Member2._spHead;
			break;
		}
	
		return member;
	}
	
	UISprite GetMemberFrame(int index)
	{
		UISprite member = null;
		switch (index)
		{
		
		case 0:
			member = _spMainFrame;
			break;
			
		case 1:
			member = _Member1._spFrame;
			break;
			
		case 2:
			member = _Member2._spFrame;
			break;
		}
	
		return member;
	}
	
	HUDMember GetHUDMember (int index)
	{
		HUDMember temp = null;
		switch (index)
		{
		
		case 1:
			temp = _Member1;
			break;
			
		case 2:
			temp = _Member2;
			break;
		}

		return temp;		
	}
	
	void 
	_StartChangePlayerCDTimer(HUDMember member, float fCDTime)
	{
		// The head stays grey until the callback passed to StartCDtimer sets it back to white.
		if( null == member._pRapidFire )
			return;
		
		member._spHead.color = Color.gray;
		member._pRapidFire.StartCDtimer(fCDTime, () => {
			member._spHead.color = Color.white;
		});
	}

	public void StartChangePlayerCDTimer( float fCDTime )
	{
		// Both members get the same cooldown; the main slot gets none.
		_StartChangePlayerCDTimer(_Member1, fCDTime);
		_StartChangePlayerCDTimer(_Member2, fCDTime);
	}
}

public class HUDMember
{
	internal UITexture _spHead = null;
	internal UISprite _spFrame = null;
	internal UISprite[] _spMPValue = new UISprite[6];
	internal UISprite[] _spMPCell = new UISprite[6];
	internal HUDPadRapidFire	_pRapidFire = null;

	public void OnDestroy()
	{
		_spHead = null;
		_spFrame = null;
		_spMPValue = null;
		_spMPCell = null;
		_pRapidFire = null;
	}
}
