// Replacement of NGUI's NGUITools (a Unity plug-in no registry serves): the helpers the game calls — adding children, activation, colliders, sound.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Volume of NGUI's own sounds (button sounds).</summary>
	internal static float soundVolume = 1f;

	/// <summary>Plays clip through the scene's audio listener; returns the AudioSource used, or null if nothing would be heard.</summary>
	internal static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f) return null;
		AudioListener listener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
		if (listener == null) return null;
		AudioSource source = listener.GetComponent<AudioSource>();
		if (source == null) source = listener.gameObject.AddComponent<AudioSource>();
		source.pitch = pitch;
		source.volume = volume;
		source.PlayOneShot(clip);
		return source;
	}

	/// <summary>A new empty object under parent, at its origin with no rotation, unit scale and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>A copy of prefab under parent, at its origin with no rotation, unit scale and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (go == null || parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>Gives go a box collider (replacing another kind) that covers its widgets.</summary>
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		Collider col = go.GetComponent<Collider>();
		BoxCollider box = col as BoxCollider;
		if (box == null)
		{
			if (col != null) Object.DestroyImmediate(col);
			box = go.AddComponent<BoxCollider>();
		}
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	/// <summary>The T on go or on its nearest parent that has one.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// Activates or deactivates go. Activating an object none of whose children is active activates
	/// them too, down the tree (NGUI 2.x's bridge to Unity 3.5's activation, kept for Unity 4).
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}
}
