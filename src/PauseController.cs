/*
 * Controls game-wide pausing, animation slow motion and a few camera effects through one lazily
 * created singleton. PauseGame and PauseAnimation disable every enabled Animation and remember it
 * in _vPauseAnimations, so resuming re-enables just those. The slow-motion methods record each
 * AnimationState's speed in _vSlowAnimations the first time they touch it, and restore it from
 * that record later. Slowing and pausing also SendMessage "SlowAnimation" with the new speed to
 * each affected object. Camera zoom and culling-mask edits go through the SmoothFollow that Awake
 * finds on the MainCamera-tagged object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pairs one AnimationState with the speed it had before slow motion was applied, so that speed can
/// be put back later.
/// </summary>
public class CSlowAnimeState
{
	public AnimationState pAnimetionState;
	public float fSpeed = 1.0f;
	
	public CSlowAnimeState( AnimationState anim_state, float speed ) {
		pAnimetionState = anim_state;
		fSpeed = speed;
	}
	~CSlowAnimeState( ) { pAnimetionState = null; }
	
	/// <summary>
	/// Two records are equal when they refer to the same AnimationState; the stored speed is
	/// ignored.
	/// </summary>
	public bool Equals( CSlowAnimeState other ) {
		if ( other.pAnimetionState == pAnimetionState )
			return true;
		return false;
	}	
}

public class PauseController : MonoBehaviour
{
	#region Instance
	static PauseController _pInstance = null;	
	#endregion

	#region Public
	public bool IsPauseGame {
		get { return _bPauseGame; }
	}
	
	public bool IsPauseInput {
		get { return _bPauseInput; }
	}
	
	public bool IsSlowAnimation {
		get { return _bSlowAnimation; }
	}
	
	/// <summary>
	/// Pause takes priority over slow motion: this returns 0 while the game is paused, the slow
	/// factor while slow motion is on, and otherwise 1.
	/// </summary>
	public float SlowSpeed {
		get {
			if ( _bPauseGame )
				return 0.0f;
			else if( _bSlowAnimation )
				return _fSlowSpeed;
			else
				return 1.0f;
		}
	}
	#endregion
	#region Private 
	bool _bPauseGame = false;
	bool _bPauseInput = false;
	
	bool _bSlowAnimation = false;
	float _fSlowSpeed = 1.0f;
		
	/// <summary>
	/// Holds the animations this controller disabled, so a resume re-enables only those and not
	/// ones that were already off.
	/// </summary>
	List<Animation> _vPauseAnimations = new List<Animation>();
	/// <summary>
	/// Each state appears here at most once, because the slow paths look a state up before adding
	/// it.
	/// </summary>
	List<CSlowAnimeState> _vSlowAnimations = new List<CSlowAnimeState>();
	
	SmoothFollow _pCameraController;
	#endregion
	
	/// <summary>
	/// On first access this creates a new GameObject that holds the controller. Awake runs during
	/// AddComponent, so the camera lookup is already done when the instance is returned.
	/// </summary>
	public static PauseController Instance {
		get {
			if(_pInstance == null )
			{
				// Create Singleton Object
				GameObject go = new GameObject("PauseController");
					
				// Add Controller
				_pInstance = go.AddComponent<PauseController>();
			}
			return _pInstance;
		}
	}
	
	void Awake()
	{
		GameObject mainCam = GameObject.FindGameObjectWithTag("MainCamera");
		if(mainCam)
		{
			_pCameraController = mainCam.GetComponent<SmoothFollow>();
		}
	}
	
	/// <summary>
	/// Clearing the static lets the next Instance access build a fresh controller. CancelInvoke
	/// drops a pending _MissionClearEnd.
	/// </summary>
	void OnDestroy () {
		_pInstance = null;
		CancelInvoke();
	}
	
	public void PauseInput( bool pause ) {
		_bPauseInput = pause;
	}
	
	/// <summary>
	/// Runs as a coroutine. A pause completes inside this call, because that branch never yields.
	/// </summary>
	public void PauseGame( bool pause ) {
		StartCoroutine(PauseProcess( pause ));
	}
			
	private IEnumerator PauseProcess( bool pause ) {
		Time.timeScale = pause ? 0 : 1;
		_bPauseGame = pause;
			
		if (pause) {
			Animation[] all_animes = GameObject.FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach (var anim in all_animes) {
				if (anim && anim.enabled) {
					_vPauseAnimations.Add(anim);
					anim.enabled = false;
				}
			}
		} else {			
			// Animations are re-enabled one frame after timeScale goes back to 1.
			yield return 0;
			foreach (var anim in _vPauseAnimations) {
				if (anim) {
					anim.enabled = true;
				}
			}
			
			_vPauseAnimations.Clear();
		}
	}
	
	public void SlowAnimation( bool slow , float speed )
	{
		_bSlowAnimation = slow;
		_fSlowSpeed = speed;
		
		// Speeds are set from the recorded original, not the current value, so repeated calls
		// don't compound. A state at 1.0 slowed by 0.5 becomes 0.5; slowing it again by 0.25 gives
		// 0.25, not 0.125.
		if( slow ) {
			Animation[] all_animes = GameObject.FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach (var anim in all_animes) {
				if (anim && anim.enabled) {
					foreach( AnimationState anim_state in anim) {
						CSlowAnimeState slowA = _vSlowAnimations.Find(slow_anim_state => slow_anim_state.pAnimetionState == anim_state);
						if( slowA == null ) {
							_vSlowAnimations.Add( new CSlowAnimeState( anim_state, anim_state.speed ) );
							anim_state.speed *= speed;
						} else {
							anim_state.speed = slowA.fSpeed * speed;
						}
					}
					anim.gameObject.SendMessage("SlowAnimation",speed,SendMessageOptions.DontRequireReceiver);
				}
			}
		} else {
			// Every recorded state is restored, not only those on currently enabled animations,
			// and then all records are forgotten. States whose object no longer exists are
			// skipped.
			foreach (var anim_state in _vSlowAnimations) {
				if (anim_state.pAnimetionState) {
					anim_state.pAnimetionState.speed = anim_state.fSpeed;
				}
			}
			_vSlowAnimations.Clear();
			
			Animation[] all_animes = GameObject.FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach (var anim in all_animes) {
				if (anim && anim.enabled) {
					anim.gameObject.SendMessage("SlowAnimation",speed,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	public void SlowAnimation( bool slow , float speed, GameObject target ) {
		_bSlowAnimation = slow;
		_fSlowSpeed = speed;
		
		if( slow ) {
			var anim = target.GetComponent<Animation>();
			{
				if (anim && anim.enabled) {
					foreach( AnimationState anim_state in anim) {
						CSlowAnimeState slowA = _vSlowAnimations.Find(slow_anim_state => slow_anim_state.pAnimetionState == anim_state);
						if( slowA == null ) {
							_vSlowAnimations.Add( new CSlowAnimeState( anim_state, anim_state.speed ) );
							anim_state.speed *= speed;
						} else {
							anim_state.speed = slowA.fSpeed * speed;
						}
					}
					anim.gameObject.SendMessage("SlowAnimation",speed,SendMessageOptions.DontRequireReceiver);
				}
			}
		} else {
			// Only the target's states are restored and removed from the record; other slowed
			// animations stay slowed.
			var anim = target.GetComponent<Animation>();
			if( anim && anim.enabled ) {
				foreach( AnimationState anim_state in anim) {
					int findIndex = _vSlowAnimations.FindIndex(slow_anim_state => slow_anim_state.pAnimetionState == anim_state);
					if( findIndex != -1 ) {
						_vSlowAnimations[findIndex].pAnimetionState.speed = _vSlowAnimations[findIndex].fSpeed;
						_vSlowAnimations.RemoveAt( findIndex );
					}
				}
				target.SendMessage("SlowAnimation", speed,SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void SlowAnimationExcept( bool slow , float speed, GameObject except ) {
		_bSlowAnimation = slow;
		_fSlowSpeed = speed;
		
		if( slow ) {
			Animation[] all_animes = GameObject.FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach (var anim in all_animes) {
				// The excluded object keeps its speed and gets no message. The restore branch
				// below still resets every recorded state.
				if(anim && anim.enabled && anim.gameObject != except) {
					foreach( AnimationState anim_state in anim) {
						CSlowAnimeState slowA = _vSlowAnimations.Find(slow_anim_state => slow_anim_state.pAnimetionState == anim_state);
						if( slowA == null ) {
							_vSlowAnimations.Add( new CSlowAnimeState( anim_state, anim_state.speed ) );
							anim_state.speed *= speed;
						} else {
							anim_state.speed = slowA.fSpeed * speed;
						}
					}
					anim.gameObject.SendMessage("SlowAnimation",speed,SendMessageOptions.DontRequireReceiver);
				}
			}
		} else {
			foreach (var anim_state in _vSlowAnimations) {
				if (anim_state.pAnimetionState) {
					anim_state.pAnimetionState.speed = anim_state.fSpeed;
				}
			}
			_vSlowAnimations.Clear();
			
			Animation[] all_animes = GameObject.FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach (var anim in all_animes) {
				if (anim && anim.enabled && anim.gameObject != except ) {
					anim.gameObject.SendMessage("SlowAnimation",speed,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	public void PauseAnimation( bool pause ) {	
		if (pause) {
			Animation[] all_animes = GameObject.FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach (var anim in all_animes) {
				if (anim && anim.enabled) {
					_vPauseAnimations.Add(anim);
					anim.enabled = false;
					// Listeners get a speed of 0 on pause and 1.0 on resume.
					anim.gameObject.SendMessage("SlowAnimation",0,SendMessageOptions.DontRequireReceiver);
				}
			}
		} else {
			foreach (var anim in _vPauseAnimations) {
				if (anim) {
					anim.enabled = true;
				}
			}
			_vSlowAnimations.Clear();
			Animation[] all_animes = GameObject.FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach (var anim in all_animes) {
				if (anim && anim.enabled) {
					anim.gameObject.SendMessage("SlowAnimation",1.0f,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	public void MissionClearStart() {
		CameraZoom( 0.5f, 8.0f );
		Time.timeScale = 0.1f;
		// Invoke counts scaled time. With timeScale at 0.1, the 0.1-second delay lasts about one
		// real second before zoom and time are restored.
		Invoke("_MissionClearEnd",0.1f);
	}
	
	void _MissionClearEnd() {
		CameraZoom( 0.8f, 1.0f );
		Time.timeScale = 1;
	}
	
	public void CameraZoom( float length, float speed ) {
		if(_pCameraController) {
		    _pCameraController.OrthoGraphicZoom(length,speed);
		}
	}
	
	/// <summary>
	/// The mask has one bit for the named layer; layer 8, for example, gives 256. XOR clears that
	/// bit only after the check shows it is set, so a second call leaves it cleared.
	/// </summary>
	public void DisableCullingMask( string layer ) {
		int remove_mask = 1 << LayerMask.NameToLayer (layer);
		int test_mask = _pCameraController.camera.cullingMask & remove_mask;
		if ( test_mask == remove_mask )
			_pCameraController.camera.cullingMask = _pCameraController.camera.cullingMask ^ remove_mask;
	}
	
	/// <summary>
	/// Mirror of DisableCullingMask: XOR sets the layer bit only when it is currently clear.
	/// </summary>
	public void VisibleCullingMask( string layer ) {
		int append_mask = 1 << LayerMask.NameToLayer (layer);
		int test_mask = _pCameraController.camera.cullingMask & append_mask;
		if ( test_mask == 0 )
			_pCameraController.camera.cullingMask = _pCameraController.camera.cullingMask ^ append_mask;
	}
}
