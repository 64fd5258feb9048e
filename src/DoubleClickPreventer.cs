/*
 * Blocks repeat clicks on a button for 0.3 seconds. A click disables the object's collider and
 * button components, then a coroutine waits and turns them back on unless course training is
 * active. A pending delay is remembered so that OnEnable can restart the wait if the object was
 * deactivated in between.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class DoubleClickPreventer : MonoBehaviour {
	/// <summary>
	/// Set when the coroutine starts and cleared when its wait ends. Unity stops coroutines when
	/// the object is deactivated, so this flag lets OnEnable finish the re-enable later.
	/// </summary>
	private bool delayPending = false;

	void OnEnable () {
		if ( delayPending ) {
			StartCoroutine( BtnDelayEnable( gameObject ) );
		}
	}

	void Start () {
	
	}
	
	void OnClick() {
		if ( gameObject.activeSelf ) {
			StartCoroutine( BtnDelayEnable( gameObject ) );
		}
	}

	private IEnumerator BtnDelayEnable ( GameObject btn ) {
		delayPending = true;
		if ( btn.activeSelf && btn != null) {
			if ( btn.GetComponent<BoxCollider>() != null ) {
				btn.GetComponent<BoxCollider>().enabled = false;
			}
			if ( btn.GetComponent<UIButtonKeyBinding>() != null ) {
				btn.GetComponent<UIButtonKeyBinding>().enabled = false;
			}
			if ( btn.GetComponent<UIButtonMessage>() != null ) {
				btn.GetComponent<UIButtonMessage>().enabled = false;
			}
			if ( btn.GetComponent<UIButtonMessageEx>() != null ) {
				btn.GetComponent<UIButtonMessageEx>().enabled = false;
			}
		}

		yield return new WaitForSeconds ( 0.3f );
		delayPending = false;

		// While CourseManager reports training enabled, the components stay disabled after the
		// wait.
		if ( CourseManager.Instance == null || CourseManager.Instance.TrainingEnable == false ) {
			if (btn.activeSelf && btn != null) {
				if ( btn.GetComponent<BoxCollider>() != null ) {
					btn.GetComponent<BoxCollider>().enabled = true;
				}
				if ( btn.GetComponent<UIButtonKeyBinding>() != null ) {
					btn.GetComponent<UIButtonKeyBinding>().enabled = true;
				}
				if ( btn.GetComponent<UIButtonMessage>() != null ) {
					btn.GetComponent<UIButtonMessage>().enabled = true;
				}
				if ( btn.GetComponent<UIButtonMessageEx>() != null ) {
					btn.GetComponent<UIButtonMessageEx>().enabled = true;
				}
			}
		}
	}

	void OnDestroy() {
		StopAllCoroutines ();
	}
}
