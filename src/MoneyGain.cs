/*
 * Reports a money pickup when this component is disabled. OnDisable calls OnMessageSFXPlay, if a
 * handler is set, with iMoney and vPos plus fixed values 2, 0 and 1.
 */
using UnityEngine;

public class MoneyGain : MonoBehaviour {


	public delegate void OnFnMessageSFXPlay(int iSFX, int iMoney, int iQuility, Vector2 vPos, int iStars);

	public OnFnMessageSFXPlay OnMessageSFXPlay;
	
	public int iMoney;
	
	public Vector2 vPos = Vector2.zero;
	
	// called when this object is set disable
    void OnDisable()
	{
		if (OnMessageSFXPlay != null) 
		{
			OnMessageSFXPlay(2, iMoney, 0, vPos, 1);	
		}
	}
    
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
