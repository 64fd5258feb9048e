/*
 * Shows a small label with a background that displays the value for one StaterManager type. Show
 * instantiates the prefab, positions it and registers it with StaterManager, which can then match
 * it through CheckState and push text through SetValue. OnDestroy unregisters it.
 */
using UnityEngine;
using Game;

public class UIBottomStater : MonoBehaviour, StaterManager.StaterComponent {
	
	private StaterManager.Type type;
	
	public UILabel label;
	public UISprite background;
	////////////////////////////////
	// Properties
	public StaterManager.Type StaterType{
		get{ return type; }
	}
	
	private void Start(){
	}
	
	////////////////////////////////
	// Methods
	public static UIBottomStater Show(GameObject parent, Vector3 localPostion, StaterManager.Type type){
		GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/BottomStater") as GameObject);
		
		UIBottomStater uibs = go.GetComponent<UIBottomStater>();
		{
			uibs.transform.localPosition = localPostion;
			// Registration happens here; a component created without Show or initialize is never
			// registered.
			uibs.initialize(type);
		}
		
		return uibs;
	}
	
	public void initialize(StaterManager.Type type){
		this.type = type;
		Register();
	}
	
	private void Register(){
		if(StaterManager.Instance != null){
			StaterManager.Instance.RegisterComponents(this);
		}
	}
	
	//////////////////////////////
	// StaterManager.StaterComponent
	public bool CheckState (StaterManager.Type type){
		// Matches only the type given in initialize.
		return this.type == type;
	}
	
	public void SetValue(string value){
		// An empty string hides both the label and the background; any other value shows them.
		if(value != string.Empty){
			label.enabled = true;
			background.enabled = true;
		}
		else{
			label.enabled = false;
			background.enabled = false;
		}
		label.text = value;
	}
	
    private void OnDestroy() {
        if(StaterManager.Instance != null){
			StaterManager.Instance.RemoveComponents(this);
		}
		
			
		label = null;
		background = null;
		MRelease.ClearAllObjectPoint(this);
    }
}
