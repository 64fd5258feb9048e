/*
 * Drives the battle lobby title bar: a label, a difficulty button with a lock sprite, and a set of
 * camp checkboxes. ShowTitle instantiates the prefab, stores the two callbacks, and routes clicks
 * to OnDifficultyClicked and OnCampClicked. It then sets the camp locks and the difficulty lock
 * from Main.Instance.CheckFunctionState. The click handlers check the function state again before
 * invoking a callback.
 */
using UnityEngine;
using Game;

//////////////////////////////////////////////////////////////////////////
// FUNCTION: Control the title of battle lobby page
public class UIBattlePageTitle : MonoBehaviour{
	
	public delegate void BtnCallBack(GameObject go);
	public UILabel title;
	public UIImageButton difficultyBtn;
	public UISprite difficultyLock;
	/// <summary>
	/// Each checkbox pairs with the campsFunction entry at the same index, so the two arrays must
	/// line up.
	/// </summary>
	public UICheckbox[] camps;
	public string difFunction;
	public string[] campsFunction;

    private BtnCallBack OnDifficultyChanged;
	private BtnCallBack OnCampChanged;

	public static UIBattlePageTitle ShowTitle(GameObject parent, string prefabPath, string title, BtnCallBack fnDifficulty, BtnCallBack fnCamp)
	{		
		GameObject content = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);		
		UIBattlePageTitle pageTile = content.GetComponent<UIBattlePageTitle>();
		
		pageTile.title.text = title;
		
		pageTile.OnDifficultyChanged = fnDifficulty;
		pageTile.OnCampChanged = fnCamp;
		
		// Click messages go to the spawned object, whose UIBattlePageTitle holds
		// OnDifficultyClicked.
		MainUIGeneral.AddUIButtonMessage(pageTile.difficultyBtn.gameObject, content, "OnDifficultyClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(pageTile.difficultyBtn.gameObject);
		
		MainUIGeneral.AddCourseButton(pageTile.difficultyBtn.gameObject, "UIPageTop", "BattleDifficultyBtn");
		
		foreach(UICheckbox box in pageTile.camps)
		{			
			MainUIGeneral.AddCourseButton(box.gameObject, "UIPageTop", box.gameObject.name);
			
			MainUIGeneral.AddUIButtonMessage(box.gameObject, pageTile.gameObject, "OnCampClicked", UIButtonMessage.Trigger.OnClick);
			
			// Index of this box within camps; the loop keeps the last match, and -1 skips the lock
			// update.
			int idx = -1;
			for(int i=0;i<pageTile.camps.Length;i++)
			{
				if(pageTile.camps[i] == box)
				{
					idx = i;
				}
			}
			CampCheckBoxController c = box.gameObject.GetComponent<CampCheckBoxController>();
			if(c != null && idx >= 0)
			{
				// The lock is the inverse of the function check made with false as its second
				// argument.
				c.isLocked = !Main.Instance.CheckFunctionState(pageTile.campsFunction[idx], false);
			}
		}
		
		// SetupDifficultyLock hides the lock sprite when this check returns true.
		pageTile.SetupDifficultyLock(Main.Instance.CheckFunctionState (pageTile.difFunction, false));
		
		return pageTile;
	}
	
	private void OnCampClicked(GameObject src)
	{
		UICheckbox c = src.GetComponent<UICheckbox>();
		CampCheckBoxController box = src.GetComponent<CampCheckBoxController>();
		if(c == null || box == null)
			return;

		int idx = -1;
		for(int i=0;i<camps.Length;i++)
		{
			if(camps[i] == c)
			{
				idx = i;
			}
		}
		if(idx < 0)
			return;
		// Checked with true here, unlike during setup; a false result leaves both the checkbox and
		// the callback untouched.
		if(!Main.Instance.CheckFunctionState(campsFunction[idx], true))
			return;
		
		// Forces the clicked box on; the callback receives that checkbox's object.
		c.isChecked = true;
		
		if(OnCampChanged != null)
			OnCampChanged(c.gameObject);
	}
	
	//////////////////////////
	// gets sets methods
	public UICheckbox checkboxSelected {
		// The first checked camp in array order, or null when none is checked.
		get {
			UICheckbox ret = null;
			
			foreach(UICheckbox check in camps)
			{
				if(check.isChecked == true)
				{
					ret = check;
					break;
				}
			}

			return ret;	
		}	
	}

	public void SetTitle (string text)
	{
		if(title != null)
		{
			title.text = text;
		}	
	}

	/// <summary>
	/// Called when dificulty button is clicked 
	/// </summary>
	public void OnDifficultyClicked(GameObject go)
	{	
		// The course step advances before the function check, so a tutorial click counts even if
		// the callback is then refused.
		if(CourseManager.Instance != null)
		{	
			CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		}
		
		if(Main.Instance.CheckFunctionState(difFunction, true) == false){ return; }
		if(OnDifficultyChanged != null){
			OnDifficultyChanged(go);
		} 
	}
	
	public void SetupDifficultyLock(bool isLock){
		if(difficultyLock != null){
			// The lock sprite is visible only when isLock is false.
			difficultyLock.enabled = !isLock;
		}
	}

#region RELEASE
	private void OnDestroy(){
		title = null;
		difficultyBtn = null;
		difficultyLock = null;
		// Only the array slots are cleared; the array itself is kept.
		for(int i = 0; i < camps.Length; i++){
			camps[i] = null;
		}
	}
#endregion
}
