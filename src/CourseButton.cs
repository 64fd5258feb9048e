/*
 * Lets a scene object act as a course step. It registers with CourseManager on Start, unregisters
 * on destroy, passes presses to NextStep, and switches its BoxCollider to allow or block clicks.
 */
using UnityEngine;

public class CourseButton : MonoBehaviour, CourseManager.CourseComponent
{
	
	public string catagory;
	public string number;
	
	/// <summary>
	/// Joins catagory and number with an underscore, so catagory "A" and number "3" give "A_3".
	/// </summary>
	public string ID{
		get{
			return catagory + "_" + number;
		}
	}
	
	public void Enable (bool enable)
	{
		try{
			if(GetComponent<BoxCollider>() != null )
				GetComponent<BoxCollider>().enabled = enable;
		}
		catch(System.NullReferenceException e){
			Debug.LogError("Cannot get component UIImageButton (" + name + ")\n" + e.Message);
		}
	}
	
	public GameObject Target {
		get {return this.gameObject;}
	}
	
	void Start(){
		if (  CourseManager.Instance != null )
			CourseManager.Instance.RegisterComponent( this );
	}
	
	void OnDestroy() 
	{
		if (  CourseManager.Instance != null )
			CourseManager.Instance.RemoveComponent (this);
	}
	

	public void OnButtonPressed(){
		if( CourseManager.Instance != null )
			CourseManager.Instance.NextStep(this);
	}
}
