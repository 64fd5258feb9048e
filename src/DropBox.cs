/*
 * Reward box that, once broken, reports its drop entries to the main controller and then pops one
 * card every 0.16 seconds out of a spawned effect. Init(GameObject) sets chest mode with an
 * explicit move target, and the parameterless Init sets random-mob mode with the HUD reward panel
 * as target. AddDropInfo queues entries before OnDead, which reports them and starts the break.
 * Update then drains the queue through _PopCard, and each card flies to the target's
 * HUDPlayerRewards.
 */
using UnityEngine;

public class DropBox : MonoBehaviour
{
	public void Init (GameObject moveTarget)
	{
		SObjAnimation obj_animation = GetComponent<SObjAnimation> ();
		obj_animation.fDeadTime = 2f;	
        _MoveTarget = moveTarget;

		GameObject control = GameObject.FindGameObjectWithTag ("main_control");
		cmpMainController = control != null ? control.GetComponent<ABFMainController> () : null;
	}

	public void Init(){
		// In this mode Update destroys the object on any frame when it is not popping cards.
		// OnDead must therefore run before the first Update, and the box disappears as soon as the
		// queue empties.
		bRandomMobUsage = true;
		GameObject control = GameObject.FindGameObjectWithTag ("main_control");
		cmpMainController = control != null ? control.GetComponent<ABFMainController> () : null;
		if (cmpMainController != null && cmpMainController.HUDPlayerReward!=null)
			_MoveTarget = cmpMainController.HUDPlayerReward.gameObject;		
	}

	void Update ()
	{
		// The timer starts at 0, so the first card pops on the first frame after the break and
		// each later one waits 0.16 seconds. In chest mode nothing here destroys the box.
		if (bBreak == true && arrayDropInfo.Count>0) {
			m_fPopCardTimer -= Time.deltaTime;
			if (arrayDropInfo.Count > 0 && m_fPopCardTimer <= 0f) {										
				_PopCard ();
				m_fPopCardTimer = 0.16f;										
			}
		}else if(bRandomMobUsage == true)
			Destroy(gameObject);
	}

	public void AddDropInfo (ABFMainController.DropBoxInfo info)
	{
		arrayDropInfo.Add (info);			
	}

	public System.Collections.ArrayList GetDropInfo ()
	{
		return arrayDropInfo;			
	}

	public void OnDead ()
	{
        // With no controller nothing is reported and bBreak stays false, so no cards ever pop.
        if (null != cmpMainController)
        {
			foreach(ABFMainController.DropBoxInfo infolist in arrayDropInfo){
				if(infolist!=null){
					if(bRandomMobUsage==true)
						cmpMainController.AddRandomDropIndex(infolist._iIndex);
					else
			            cmpMainController.AddChestDrop(infolist._iIndex);
				}
			}		            
            m_pSFX = Instantiate(cmpMainController.AssetModelObj.GetAsset("box_card_rander")) as GameObject;
            m_pSFX.transform.position = transform.position;

            bBreak = true;
        }
	}


	void OnDestroy ()
	{
		_MoveTarget = null;
		MRelease.ClearAllObjectPoint (this);
	}

	private void _PopCard ()
	{
		if (arrayDropInfo.Count > 0 && cmpMainController != null && m_pSFX != null) {
			// Cards attach to effect children named care01, care02 and so on, and iCounter
			// advances only when that child exists. The front entry is removed even when no point
			// or card is found, so a missing point still consumes one drop.
			Transform PopPointList = m_pSFX.transform.FindChild ("care_fly");
			if (PopPointList != null) {
				Transform PopPoint = PopPointList.FindChild ("care0" + iCounter);
				if (PopPoint != null) {
					ABFMainController.DropBoxInfo info = (ABFMainController.DropBoxInfo)arrayDropInfo [0];
					if (info._pCardInfo != null) {
						GameObject CardReward = null;
						// Quality 0 to 3 selects the card prefab; any other quality spawns
						// nothing, but the entry is still consumed.
						if (info._pCardInfo.Quality == 0)
							CardReward = Instantiate (cmpMainController.AssetModelObj.GetAsset ("box_card_white")) as GameObject;
						else if (info._pCardInfo.Quality == 1)
							CardReward = Instantiate (cmpMainController.AssetModelObj.GetAsset ("box_card_green")) as GameObject;
						else if (info._pCardInfo.Quality == 2)
							CardReward = Instantiate (cmpMainController.AssetModelObj.GetAsset ("box_card_blue")) as GameObject;
						else if (info._pCardInfo.Quality == 3)
							CardReward = Instantiate (cmpMainController.AssetModelObj.GetAsset ("box_card_purple")) as GameObject;
						if (CardReward != null) {
							CardReward.transform.parent = PopPoint.transform;
							CardReward.transform.localPosition = Vector3.zero;
							GameSoundManager.Instance.PlaySE ("Sound/UI/UI_getcard", 0f);
							RewardGain rg = CardReward.gameObject.GetComponent<RewardGain> ();
							if (null == rg)
								rg = CardReward.gameObject.AddComponent<RewardGain> ();
							rg.quality = info._pCardInfo.Quality;
							rg.stars = info._pCardInfo.Rank;
							if (cmpMainController) {
								rg.uiHUDCamera = cmpMainController.UIHUDCamera;
								rg.maiCamera = cmpMainController.MainCamera;
							}
							HUDPlayerRewards hUDPlayerRewards = _MoveTarget.GetComponent<HUDPlayerRewards> ();
							if (null != hUDPlayerRewards) {
								rg.moveTarget = hUDPlayerRewards.TargetPosition;
								rg.OnMoveFinishCallBack = hUDPlayerRewards.AddNewReward;
							}
						}
					}
					iCounter++;
				}
			}
			arrayDropInfo.RemoveAt (0);
		}
	}
	
	private System.Collections.ArrayList arrayDropInfo = new System.Collections.ArrayList ();
	
	private bool bBreak = false;
	private int iCounter = 1;
	private GameObject _MoveTarget = null;
	private float m_fPopCardTimer = 0f;
	private ABFMainController cmpMainController = null;
	private GameObject m_pSFX = null;
	private bool bRandomMobUsage = false;
}
