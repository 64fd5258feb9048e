/*
 * Makes its object a course component that can be gated. Its ID joins catagory and number with an
 * underscore, so "Shop" and "2" give "Shop_2". Enable toggles its BoxCollider. It registers with
 * CourseManager on Start and unregisters on destroy, in both cases only when an instance exists.
 */
using UnityEngine;

public class CourseScrollPanel : MonoBehaviour, CourseManager.CourseComponent {
	public string catagory;
	public string number;

	public string ID {
		get { return catagory + "_" + number; }
	}

	public void Enable(bool enable) {
		try{
			if (GetComponent<BoxCollider>() != null) {
				GetComponent<BoxCollider>().enabled = enable;
			}
		} catch (System.NullReferenceException ex){
			Debug.LogError("Cannot get component UIImageButton (" + name + ")\n" + ex.Message);
		}
	}
	public GameObject Target{ get { return gameObject; } }

	private void Start() {
		if(CourseManager.Instance != null) {
			CourseManager.Instance.RegisterComponent(this);
		}
	}

	private void OnDestroy() {
		if(CourseManager.Instance != null) {
			CourseManager.Instance.RemoveComponent(this);
		}
	}
}
