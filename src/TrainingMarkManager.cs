/*
 * Places bouncing arrow marks on tutorial target buttons. DisplayTrainingMark clears existing
 * marks and, unless asked to hide, uses Invoke to schedule ShowContent after DelayTime seconds.
 * ShowContent builds a root under the panel when needed, and ShowMark adds a mark prefab as a
 * child of the button, shifts it by about half the button height and starts a ping-pong tween.
 * markObjs tracks every mark created so ClearOldMark can destroy them; ClearOldMark also cancels a
 * pending ShowContent. Initialize must be called first because it creates markObjs.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class TrainingMarkManager : MonoBehaviour {

	public enum MarkTpye : int
	{
		NonDisplay = 0,
		Down,
		Top,		
		
		Num,
	}	
	
	private GameObject panel;
	private GameObject contents;
	
	private List<GameObject> markObjs;
	
	private MarkTpye markType;
	private GameObject button;	
	private bool _inFightScene; // NPE Tutorial is in the fight scene
	
	// [ Properties ]
	[SerializeField] private string defaultMarkPrefab = "UILocal/Prefabs/TrainingMark";
	
	public string DefaultMarkPrefab{
		get{ return defaultMarkPrefab; }
		set{ defaultMarkPrefab = value; }
	}
	
	/// <summary>
	/// Seconds between a display request and the mark appearing.
	/// </summary>
	private float m_fDelayTime = 0.5f;

	private void Start(){
	}	
	////////////////////////////////
	// Methods
	public void Initialize(GameObject panel, bool inFightScene = false){
		this.panel = panel;
		
		markObjs = new List<GameObject>();
		_inFightScene = inFightScene;
	}
	
	public float DelayTime{
		get{ return m_fDelayTime; }
		set{ m_fDelayTime = value; }
	}
	
	/// <summary>
	/// Type and button are kept in fields because Invoke cannot pass arguments to ShowContent.
	/// </summary>
	public void DisplayTrainingMark(MarkTpye type, GameObject markBtn){		
		if(type == MarkTpye.NonDisplay){
			ClearOldMark();
			if(contents != null){
				FakeHiding();
			}
		}
		else{
			markType = type;
			button = markBtn;			
			
			// Clearing before scheduling also cancels any earlier pending ShowContent, so only the
			// latest request is shown.
			ClearOldMark();
			
			this.Invoke("ShowContent", DelayTime);
		}
	}
	
	private void ShowContent(){
		if(contents == null){
			SetupUIWidget();
		}
		
		ShowMark(markType, button);
	}
	////////////////////////////////
	private void SetupUIWidget(){
		contents = NGUITools.AddChild(panel);
		contents.name = "TrainingMarkContents";
		contents.transform.localPosition = Vector3.zero;
		
	}

	private void ShowMark(MarkTpye type, GameObject markBtn){
		// A null button produces no mark, and nothing is added to markObjs.
		if(markBtn == null){ return; }
		
		// The 30 is UITraining.trainingMark's offset to markBtn
		float centerOffset = 30f;
		// Half the button's widget height minus 30; for example, a 100-unit-tall button gives 50 -
		// 30 = 20 units of vertical shift.
		float backHeight = NGUIMath.CalculateRelativeWidgetBounds(markBtn.transform).size.y/2f - centerOffset;
		
		GameObject mark = null;
		mark = NGUITools.AddChild(markBtn, Resources.Load(defaultMarkPrefab) as GameObject);
		
        // Add a uiPanel here, or it will create one at the top or else and conform to many excpetians.
        mark.AddComponent<UIPanel>();
		
		// Adjust mark object to hint position
		{			
			// Adjust the world position of mark to be the same as the markBtn
			Vector3 wPos = mark.transform.position;
			wPos = markBtn.transform.position;
			mark.transform.position = wPos;
		}

		// Down rotates the mark 180 degrees and shifts it the other way, so a 20-unit shift
		// becomes -20.
		if(type == MarkTpye.Down){
			mark.transform.localEulerAngles = new Vector3(0, 0, 180f);
			backHeight *= -1;
		}
		
		// In the fight scene the local z is fixed at -10; elsewhere the world z is copied from the
		// panel.
		if(_inFightScene){			
			Vector3 mPos = mark.transform.localPosition;
			mPos.y += backHeight;		
			mPos.z = -10f;
			
			mark.transform.localPosition = mPos;	
		}
		else{
			Vector3 mPos = mark.transform.localPosition;
			mPos.y += backHeight;		
			mark.transform.localPosition = mPos;
			
			
			mPos = mark.transform.position;
			// Adjust mark's depth to be like panel
			mPos.z = panel.transform.position.z;

			mark.transform.position = mPos;
		}
		
		
		
		#region MARK_ANIMATION
		SetupMarkAnimation(mark);
		#endregion
		
		
		markObjs.Add(mark);
	}
	
	
	private void SetupMarkAnimation(GameObject mark){
		GameObject sprite = mark.transform.GetChild(0).gameObject;
		if(sprite == null){ return; }
		
		Vector3 originalPos = sprite.transform.localPosition;		
				
		// The first child sprite bobs 30 units up from its starting position and back again, each
		// leg taking 0.5 seconds, repeating in ping-pong style.
		float axisY = 30f;
		
		Vector3 endV3 = originalPos;
		endV3.y += axisY;
		
		// Replace the Tween component
		TweenPosition tween = sprite.GetComponent<TweenPosition>();
		// Any existing tween is replaced so that from and to are based on the sprite's current
		// position.
		if(tween != null){
			GameObject.Destroy(tween);
		}		
		tween = sprite.AddComponent<TweenPosition>();
		{
			tween.style = UITweener.Style.PingPong;
			tween.from = originalPos;
			tween.to = endV3;
			tween.duration = 0.5f;
			tween.Reset();
		}
		tween.Play(true);
	}
	
	public void ClearOldMark(){
		// CancelInvoke drops every pending invoke on this component, including a scheduled
		// ShowContent.
		this.CancelInvoke();	
		for(int i = 0; i < markObjs.Count; i++){
			Destroy(markObjs[i]);
		}

		markObjs.Clear();
		
	}
	
	private void FakeHiding(){
		Destroy(contents);
		CleanUp();
	}
	private void CleanUp(){
		contents = null;		
	}

	//////////////////////////
	// gets sets methods
	public bool IsEmptyMark{
		// True when no marks are tracked; a mark that is scheduled but not yet shown still counts
		// as empty.
		get {
			bool bRet = false;
			if(markObjs.Count == 0)
				bRet = true;
		
			return bRet;
		}
	
	}
}
