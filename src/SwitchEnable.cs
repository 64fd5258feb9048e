/*
 * Disables the listed components while this object's renderer is visible to no camera, and enables
 * them again when it becomes visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwitchEnable : MonoBehaviour {

    public List<MonoBehaviour>  listComp = new List<MonoBehaviour>();

    void OnDestroy()
    {
        listComp.Clear();
        MRelease.ClearAllObjectPoint(this);
    }

	void OnBecameInvisible() {

        foreach (MonoBehaviour comp in listComp)
        {
            comp.enabled = false;
        }
	}

    void OnBecameVisible() {

        foreach (MonoBehaviour comp in listComp)
        {
            comp.enabled = true;
        }
    }
}
