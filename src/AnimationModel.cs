/*
 * Keeps the animation clips assigned in the inspector and looks them up by clip name.
 */
using UnityEngine;
using System.Collections.Generic;


public class AnimationModel : MonoBehaviour {
    public AnimationClip[] clips;
    Dictionary<string, AnimationClip> clipMap = new Dictionary<string, AnimationClip>();
	void Awake () {
		if (clips == null) return;
		foreach (AnimationClip clip in clips) {
			// Null entries are skipped; a later clip with the same name replaces an earlier one.
			if (clip != null) clipMap[clip.name] = clip;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public AnimationClip GetAnimationClip(string clipName)
    {
        // A missing or null name throws inside the try and comes back as null.
        try {
            return clipMap[clipName];
        }
        catch {
            return null;
        }
    }

}
