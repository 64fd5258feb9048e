/*
 * Completes the mission when the player character enters this trigger. It sends _MissionCompleted
 * to the ABFFightingState found at Start on the main_control object, then destroys itself; if that
 * state was not found, the point stays and does nothing.
 */
using UnityEngine;
public class MissionPoint : MonoBehaviour
{
	/// <summary>
	/// The _p fighting state.
	/// </summary>
	ABFFightingState _pFightingState;
	
	// Use this for initialization
	void Start ()
	{
		GameObject cObjMainController = GameObject.FindGameObjectWithTag("main_control");
		if (cObjMainController)
		{
			_pFightingState = cObjMainController.GetComponent<ABFFightingState>();
		}
	}
	
    void OnDestroy()
    {
        _pFightingState = null;
    }

	void OnTriggerEnter(Collider other)
	{
		CharacterAttribute cCharAttr = other.gameObject.GetComponent<CharacterAttribute>();

		if (cCharAttr && cCharAttr.IsPC && _pFightingState) 
		{
			_pFightingState.SendMessage("_MissionCompleted", SendMessageOptions.DontRequireReceiver);
			
			Destroy(gameObject);
		}
	}
}
