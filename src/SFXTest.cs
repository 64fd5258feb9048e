/*
 * Replays the Pose clip on Character in a cycle and spawns the SFX prefab on the character once
 * the clip reaches WaitTime. It can also pause the game through PauseController when the clip
 * passes PauseTime. Update does nothing unless Character, SFX, a valid Pose and Loop are all set.
 */
using UnityEngine;

public class SFXTest : MonoBehaviour {
	public string Pose = string.Empty;
	public bool Loop = true;
	private PauseController pauseController;
	public GameObject Character;
	public GameObject SFX;
	public float WaitTime;
	private bool bPlaySFX = false;
	
	private float PrePoseTime = 0;
	private bool PrePause = false;
	public bool Pause = false;
	public float PauseTime = 0;
	
	// Use this for initialization
	void Start () {
		if(Pose != string.Empty) {
			Character.animation.wrapMode = WrapMode.Loop;
			Character.animation.CrossFade(Pose);	
		}
		pauseController = PauseController.Instance;
		PrePause = Pause;
	}
	
	AnimationState PoseState = null;
	// Update is called once per frame
	void Update () {
		if(Character == null || SFX == null || Pose == string.Empty || Character.animation[Pose] == null || !Loop ){  return;}
		
		// A fresh pass resets the SFX flag and sets PrePoseTime to -1, so a PauseTime of 0 still
		// counts as crossed on the first frame.
		if( PoseState == null ) {
		    Character.animation.Stop();
			PoseState = Character.animation.CrossFadeQueued(Pose, 0.0f,QueueMode.PlayNow);
			PoseState.wrapMode = WrapMode.Once;
			bPlaySFX = false;
			PrePoseTime = -1;
		}
		
		if( PoseState )
		{
			
			if(PoseState.time >= WaitTime && !bPlaySFX ){
				_BindSFX();
				bPlaySFX = true;
			}
		
			if( pauseController && PrePause != Pause ) {
				
				// A pause applies only when the clip time passes PauseTime between two frames. For
				// example, a previous time of 0.4, a current time of 0.55 and a PauseTime of 0.5
				// trigger it. Unpausing, below, applies at once.
				if( PrePoseTime <= PauseTime && PoseState.time >= PauseTime ) {
					pauseController.PauseGame(Pause);
					PrePause = Pause;
				}
				
				if(!Pause) {
					pauseController.PauseGame(Pause);
					PrePause = Pause;	
				}
				
			}
			
			PrePoseTime = PoseState.time;
		}
	}
	
	void _BindSFX( ) {
		GameObject sfx = (GameObject)GameObject.Instantiate( SFX );
		if( sfx ) {
			
			// The spawned effect lives as long as the pose clip, takes the character's facing and
			// position, and is parented to the character.
			Destroy(sfx,PoseState.length);
			
			Transform transf = null;
			transf = Character.transform;
			sfx.transform.forward = Character.transform.forward;
			sfx.transform.position = transf.position;
			sfx.transform.parent = transf;
		}
	}
	
	/// <summary>
	/// Depth-first search that returns the first descendant with the given name, or null if there
	/// is none.
	/// </summary>
	Transform _FindSubTransform( Transform transf , string name ) {
		Transform retTransf = null;
		foreach (Transform child in transf) {
			if( child.gameObject.name == name ) {
				return child;
			} else {
				retTransf = _FindSubTransform(child, name);
				if( retTransf ) {
					return retTransf;
				}
			}
		}
		return null;
	}
}
