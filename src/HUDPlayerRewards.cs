/*
 * Counts rewards by quality tier and shows floating money labels above the main player.
 * AddNewReward raises a per-tier counter, reveals that tier's icon and the board on its first
 * reward, and may call ShowMessage, which shows a banner with a sound and, for type 2, queues the
 * amount. Each frame UpdateMoneyLabel turns queued amounts into labels at most once per half
 * second, lifts them along with the player's screen position, and destroys each after 2.5 seconds.
 * Start must run before AddNewReward, because it builds the label and counter arrays sized to
 * qualityLevel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDPlayerRewards : MonoBehaviour 
{
	public GameObject[]	qualityLevel;
	public GameObject	TargetPosition;
	
	public GameObject	Board;
	public GameObject	SFXGetCardPoint;
	
	/// <summary>
	/// Parallel to qualityLevel: the label found in each tier object's children and the count
	/// written on it, both sized in Start.
	/// </summary>
	UILabel[]			qualityLable;
	int[]				qualityCount;
	
	public GameObject	pHUDMissionMessage;
	
	public ABFMainController m_pMainController;
	Queue<CMessageSFX> MessageSFXQueue = new Queue<CMessageSFX>();
	
	public GameObject HUDScreenFront;
	
	private class CStoredMoneyLabel
	{
		public GameObject pMoneyLabel;
		public float fTimeToDestory;
		public float fUpwardOffset;
	}
	/// <summary>
	/// Money amounts waiting to become floating labels; UpdateMoneyLabel takes one at a time.
	/// </summary>
	private System.Collections.Generic.Queue<int>	qMoneyLabelTask = new System.Collections.Generic.Queue<int>();
	private List<CStoredMoneyLabel> listMoneyLabel = new List<CStoredMoneyLabel>();
	/// <summary>
	/// Counts down every frame; a new label may appear only once it is zero or below, after which
	/// it is reset to 0.5 seconds.
	/// </summary>
	private float fMoneyShowTimer = 0.0f;
	private float fGainMoneyTimer = 0.0f;
	
	/* ----- SET METHOD ------ */
	// Use this for initialization
	void Start () 
	{
		if( null == TargetPosition ) 
		{
			// Falls back to this object when nothing is assigned.
			TargetPosition = gameObject;
		}
		
		if( null != Board )
		{
			Board.SetActive(false);
		}
		
		if( null != qualityLevel )
		{
			qualityLable = new UILabel[qualityLevel.Length];
			qualityCount = new int[qualityLevel.Length];
			
			int index_camp = 0;
			// Hides every tier icon, so only tiers that later receive a reward become visible.
			foreach (GameObject obj in qualityLevel) 
			{
				UILabel lable = obj.GetComponentInChildren<UILabel>();
				qualityLable[index_camp] = lable;
				qualityLevel[index_camp].SetActive(false);
				index_camp++;
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{
		UpdateMoneyLabel();
	}
	
	/* ----- CUSTOM METHOD ------ */
	public void AddNewReward(int _iQuality, bool bPlaySFX, int iSFXType, int iStars)
	{
		// Negative or too-large tiers are ignored; qualityLable must already have been built by
		// Start.
		if( _iQuality > -1 && qualityLable.Length > _iQuality )
		{
			// Only a tier's first reward shows its icon and the board; later ones just raise the
			// count, e.g. a third tier-1 reward sets the label to "x3".
			if( qualityCount[_iQuality] == 0 && null != qualityLevel[_iQuality] )
			{
				qualityLevel[_iQuality].SetActive(true);
				Board.SetActive(true);
			}
			qualityCount[_iQuality]++;	
			qualityLable[_iQuality].text = string.Format("x{0}", qualityCount[_iQuality]);
			
			if( bPlaySFX )
			{
				PlayerGetCardSFX(iSFXType, _iQuality, iStars);
			}
		}
	}
	
	public void PlayerGetCardSFX(  int iSFX, int iQuality, int iStars  )
	{
		// Peek returns the oldest entry, so a message is shown only when its type differs from the
		// queue head or the queue is empty.
		if( MessageSFXQueue.Count > 0 )
		{
			CMessageSFX pLastMessageSFX = MessageSFXQueue.Peek();
			if( pLastMessageSFX.m_iSFX != iSFX )
			{
				ShowMessage( iSFX, 0, iQuality, Vector2.zero, iStars );
			}
		}
		else 
		{
			ShowMessage( iSFX, 0, iQuality, Vector2.zero, iStars );	
		}
	}
	
	public void ShowMessage( int iSFX, int iMoney, int iQuality, Vector2 vPos, int iStars )
	{
		if( pHUDMissionMessage == null )
			return;
		
		// Destroys every pending card effect before the new message is shown.
		while( MessageSFXQueue.Count > 0 )
		{
			RemoveGetCardSFX();
		}
				
		if( iSFX == 1 )
		{
			HUDMissionInfo pHUDMissionInfo = pHUDMissionMessage.GetComponent<HUDMissionInfo>();
			if( pHUDMissionInfo != null )
			{
				string str = string.Empty;
				// Quality 0 to 3 picks a translated text; any other value leaves str empty, and it
				// is still passed to ShowMission.
				switch(iQuality)
				{
				case 0:		str += MainUIGeneral.FormatString(800000020);		break;
				case 1:		str += MainUIGeneral.FormatString(800000030);		break;
				case 2:		str += MainUIGeneral.FormatString(800000040);		break;
				case 3:		str += MainUIGeneral.FormatString(800000050);		break;
				}
				
				if( str != null )
				{
					pHUDMissionInfo.ShowMission(str, 1.5f);
					
					//Sound
					GameSoundManager.Instance.PlaySE("Sound/UI/UI_Cash", 0.0f);
				}
			}
		}
		else if( iSFX == 2 )
		{
			HUDMissionInfo pHUDMissionInfo = pHUDMissionMessage.GetComponent<HUDMissionInfo>();
			if( pHUDMissionInfo != null )
			{
				// The translated text is used as a format pattern with the amount as its first
				// argument.
				string str = MainUIGeneral.FormatString(800000001);
				str = string.Format(str, iMoney.ToString());
				pHUDMissionInfo.ShowMission(str, 1.5f);
				
				//Sound
				GameSoundManager.Instance.PlaySE("Sound/UI/UI_Cash", 0.0f);
			}
			// Queued even when no HUDMissionInfo is found, so the floating label still appears.
			qMoneyLabelTask.Enqueue(iMoney);
		}
	}
	
	public void RemoveGetCardSFX()
	{
		if( MessageSFXQueue.Count > 0 )
		{
			CMessageSFX pMessageSFX = MessageSFXQueue.Dequeue();
			
			if( pMessageSFX != null && pMessageSFX.m_pSFX != null )
			{
				Destroy(pMessageSFX.m_pSFX);	
			}
		}
	}
	
	void OnDestroy()
	{
		for( int i = 0; i < qualityLevel.Length; i++ )
		{
			qualityLevel[i] = null;	
		}
		qualityLevel = null;
		
		TargetPosition = null;
		
		Board = null;
		
		for( int i = 0; i < qualityLable.Length; i++ )
		{
			qualityLable[i] = null;	
		}
		qualityLable = null;

		m_pMainController = null;
		
		MessageSFXQueue.Clear();
		
		MRelease.ClearAllObjectPoint(this);
	}
	
	void UpdateMoneyLabel()
	{
		// Without a controller or main player, no label is spawned, moved or expired this frame.
		if( m_pMainController == null || m_pMainController.MainPC == null )
		{
			return;
		}
		CharAnimation controller = m_pMainController.MainPC.GetComponent<CharAnimation>();
		Vector2 vPos = Vector2.zero;
		if(null != controller)
		{
			// Projects the player's anchor to the screen, scales it to UI units, moves the origin
			// to the screen centre, clamps it to the half-size, then raises it by 150. Example:
			// scale 1, centre (480,320), screen point (1000,100) gives (520,-220), which is
			// clamped to (480,-220) and raised to (480,-70).
			vPos = m_pMainController.MainCamera.WorldToScreenPoint(controller.APControl.position);
			vPos *= UIAutoResize.UIScale;
			vPos -= UIAutoResize.ScreenCenter;
			
			vPos.x = Mathf.Clamp(vPos.x, -UIAutoResize.ScreenCenter.x, UIAutoResize.ScreenCenter.x);
			vPos.y = Mathf.Clamp(vPos.y, -UIAutoResize.ScreenCenter.y, UIAutoResize.ScreenCenter.y);
			vPos.y += 150.0f;
		}
		
		fMoneyShowTimer -= Time.deltaTime;
		// The timer keeps falling while idle, so after a pause the next queued amount shows at
		// once.
		if( qMoneyLabelTask.Count > 0 && fMoneyShowTimer <= 0.0f )
		{
			_ShowMoneyLabel(qMoneyLabelTask.Dequeue(), vPos);
			fMoneyShowTimer = 0.5f;
		}
		
		// Decrementing i after RemoveAt revisits the element that moved into the freed slot, so no
		// label is skipped.
		for( int i=0 ; i<listMoneyLabel.Count ; ++i )
		{
			listMoneyLabel[i].fTimeToDestory -= Time.deltaTime;
			if( listMoneyLabel[i].fTimeToDestory <= 0.0f )
			{
				Destroy(listMoneyLabel[i].pMoneyLabel);
				listMoneyLabel.RemoveAt(i);
				--i;
			}
			else
			{
				// Rises 15 units per second above the current anchor, so labels follow the player;
				// without a controller they stay where they are.
				listMoneyLabel[i].fUpwardOffset += Time.deltaTime*15.0f;
				if(null != controller)
				{
					listMoneyLabel[i].pMoneyLabel.transform.localPosition = new Vector3(vPos.x, vPos.y+listMoneyLabel[i].fUpwardOffset, 0.0f);
				}
			}
		}
	}
	
	void _ShowMoneyLabel( int iMoney, Vector2 vPos )
	{
		// The prefab is loaded and instantiated for each amount; if the result is not a
		// GameObject, that amount is dropped.
		GameObject pMoneyLabelPref = Instantiate(Resources.Load("UILocal/Prefabs/GainMoneyLabel")) as GameObject;
		if( pMoneyLabelPref != null )
		{
			// Parented under the front HUD layer, so the centred coordinates from UpdateMoneyLabel
			// work as a local position.
			pMoneyLabelPref.transform.parent = HUDScreenFront.transform;
			pMoneyLabelPref.transform.localPosition = new Vector3(vPos.x, vPos.y, 0.0f);
			UILabel pLabel = pMoneyLabelPref.GetComponent<UILabel>();
			pLabel.text = "+" + iMoney;
			
			CStoredMoneyLabel store = new CStoredMoneyLabel();
			store.pMoneyLabel = pMoneyLabelPref;
			store.fTimeToDestory = 2.5f;
			listMoneyLabel.Add(store);
		}
	}
}
