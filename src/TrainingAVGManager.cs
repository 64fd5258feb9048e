/*
 * Shows a tutorial dialog inside a given panel, with a teacher icon and tip text that types itself
 * out. Initialize stores the panel and starts loading the icon, whose name Awake looked up.
 * DisplayTrainingAVG runs a coroutine that waits until the load-complete callback sets
 * _assetLoadOK, then either tears the widgets down or builds them once and fills them. A
 * full-screen invisible button under the same root handles clicks: while text is typing, a click
 * finishes it, and after OnTypewriterDone a click advances the course step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;

public class TrainingAVGManager : MonoBehaviour {
	
	/// <summary>
	/// Values double as indices into the dialog position list in ShowAVG, so the order NonDisplay,
	/// Down, Top must match it; Num is not a position.
	/// </summary>
	public enum AVGType : int
	{
		NonDisplay = 0,
		Down,
		Top,
		
		Num,
	}
	
	/// <summary>
	/// Set only by the load-complete callback; WaitDisplay polls it once per frame.
	/// </summary>
	private bool _assetLoadOK;
	
	private GameObject panel;
	private GameObject contents;
	private GameObject avgDialog;
	private GameObject screenBtn;
	
	/// <summary>
	/// False while the typewriter runs and true after OnTypewriterDone; it decides what a screen
	/// click does.
	/// </summary>
	private bool contentDisplayed;
	
	private ABAssetModel assetModel;
	
	private TypewriterEffectEx typewriterEffect;
	
	/// <summary>
	/// Teacher icon asset name, used both to build the load path and to fetch the loaded texture
	/// from assetModel.
	/// </summary>
	private string _tracherName = string.Empty;
	
	////////////////////////////////
	// Properties
	public UIPanel Panel{
		get{ return panel.GetComponent<UIPanel>(); }
	}
	
	public bool ContentDisplayed{
		get{ return contentDisplayed; }
	}
	
	/// <summary>
	/// The dialog prefab's WidgetsCollector holds the title, content and icon objects at slots 0, 1
	/// and 2, and these getters depend on that order.
	/// </summary>
	private UILabel AVGTitle{
		get{ return (avgDialog.GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>(); }
	}
	
	private UILabel AVGContent{
		get{ return (avgDialog.GetComponent<WidgetsCollector>().collects[1] as GameObject).GetComponent<UILabel>(); }
	}
	
	private UITexture AVGIcon{
		get{ return (avgDialog.GetComponent<WidgetsCollector>().collects[2] as GameObject).GetComponent<UITexture>(); }
	}
	
	////////////////////////////////
	// Basic methods
	void Awake(){		
		_tracherName = CommonData.Instance.GameSettings.GetTrainingTeacherIconName(Game.GameApp.Instance.PlayerTrainingDataKey);	
	}

	/////////////////////////////////
	// Methods
	public void Initialize(GameObject panel){
		this.panel = panel;			
		_assetLoadOK = false;
		
		ABAssetModel.Listener l = new ABAssetModel.Listener();
		{
			l.onLoadError		= _LoadIconAssetErroe;
			l.onLoadComplete	= _LoadIconAssetComplete;
		}
		
		string iconPrefixPath = "Texture/Icon/";
		
		List<string> loadTask = new List<string>();
		// The task list holds a single path: Texture/Icon/ followed by the teacher name read in
		// Awake.
		loadTask.Add(iconPrefixPath + _tracherName);
		
		assetModel = new ABAssetModel();
		assetModel.InceptTask(loadTask, l);
	}
	
	/// <summary>
	/// Returns at once and may display frames later; each call starts its own coroutine, so calls
	/// made before the icon finishes loading all run once it does.
	/// </summary>
	public void DisplayTrainingAVG(AVGType type, int tipID){
		StartCoroutine(WaitDisplay(type, tipID));
	}
	
	private IEnumerator WaitDisplay(AVGType type, int tipID){
		while(_assetLoadOK == false){
		    yield return null;
		}		
		
		// NonDisplay destroys the widget tree only if one exists; otherwise it does nothing.
		if(AVGType.NonDisplay == type){
			if(contents != null){
				FakeHiding();
			}
		}
		else{
			// Widgets are built on the first display and reused until they are hidden.
			if(contents == null){
				SetupUIWidget();
			}
			
			ShowAVG(type, tipID);
		}
	}	
	
	////////////////////////////////
	private void SetupUIWidget(){
		// All widgets hang under one child root so that FakeHiding can remove them with a single
		// Destroy.
		contents = NGUITools.AddChild(panel);
		contents.name = "TrainingAVGContents";
		contents.transform.localPosition = Vector3.zero;
		
		avgDialog = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/AVGDialog") as GameObject);
		
		screenBtn = NGUITools.AddChild(contents);
		BoxCollider btnCollider = NGUITools.AddWidgetCollider(screenBtn);
		// The 1136 by 768 collider covers the screen area, so a click anywhere reaches
		// OnScreenBtnClick.
		btnCollider.size = new Vector3(1136f, 768f, 1f);
		MainUIGeneral.AddCourseButton(screenBtn, "TrainingAVG", "Screen");
		MainUIGeneral.AddUIButtonMessage(screenBtn, gameObject, "OnScreenBtnClick", UIButtonMessage.Trigger.OnClick);
	}

	private void ShowAVG(AVGType type, int tipID){		
		AVGTitle.text = CommonData.Instance.TranslatedString(6002032);
		
		// The old typewriter is replaced with a new one so the text restarts from the beginning
		// for each tip.
		typewriterEffect = AVGContent.gameObject.GetComponent<TypewriterEffectEx>();
		if(typewriterEffect != null){
			Destroy(typewriterEffect);
		}
		typewriterEffect = AVGContent.gameObject.AddComponent<TypewriterEffectEx>();
		// eventListener points back at this object, which holds the OnTypewriterDone handler.
		typewriterEffect.eventListener = gameObject;
		typewriterEffect.FinalText = MainUIGeneral.FormatString(tipID);
		
		AVGIcon.mainTexture = assetModel.GetAsset(_tracherName) as Texture;
		
		List<Vector3> dialogPosition = new List<Vector3>();
		dialogPosition.Add(Vector3.zero);
		dialogPosition.Add(new Vector3(0, -237f, 0));
		dialogPosition.Add(new Vector3(0, 237f, 0));
		// The enum value picks the offset: Down (1) gives (0, -237, 0) and Top (2) gives (0, 237,
		// 0); NonDisplay never reaches here.
		avgDialog.transform.localPosition = dialogPosition[(int)type];
		
		contentDisplayed = false;
	}
	
	/// <summary>
	/// Only logs the error; _assetLoadOK is not changed here.
	/// </summary>
	private void _LoadIconAssetErroe(int index, string error){
		Debug.LogWarning("Icon Asset" + _tracherName + "Load error : " + error);
	}
	
	private void _LoadIconAssetComplete(int index){		
		_assetLoadOK = true;
	}
	
	/// <summary>
	/// Clearing the references after Destroy lets the next display call rebuild the widgets.
	/// </summary>
	private void FakeHiding(){
		Destroy(contents);
		CleanUp();
	}
	private void CleanUp(){
		contents = null;		
		typewriterEffect = null;
	}
	
	///////////////////////////////////////////
	// Events
	private void OnScreenBtnClick(GameObject go){
		// A click while the text is typing finishes it at once; a click after the text is complete
		// advances the course.
		if(contentDisplayed == true){
			CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());			
		}else{
			if(typewriterEffect){
				typewriterEffect.Finalize();
			}
		}
	}	
	
	private void OnTypewriterDone(){
		contentDisplayed = true;
		// Dropping the reference keeps a later click from finalizing an effect that has already
		// finished.
		this.typewriterEffect = null;
	}
}
