// Replacement of NGUI's UICamera (a Unity plug-in no registry serves): delivers UI events to objects by message; casts no rays.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NGUI's event source. Headless there is no touch to raycast: the host plays the finger by calling
/// <see cref="Notify"/> (for instance Notify(button, "OnClick", null)), which sends the event to the
/// object as NGUI's own event loop does, with the UI camera's state set for the receivers.
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>The UICamera handling the current event.</summary>
	static UICamera current;
	/// <summary>The camera of the UICamera handling the current event.</summary>
	public static Camera currentCamera;
	/// <summary>Where the last event hit: the receiving object's position.</summary>
	public static RaycastHit lastHit;

	static readonly List<UICamera> s_List = new List<UICamera>();

	[System.NonSerialized] Camera mCam;

	Camera cachedCamera { get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; } }

	void Awake() { if (!s_List.Contains(this)) s_List.Add(this); }

	void OnDestroy()
	{
		s_List.Remove(this);
		if (current == this) { current = null; currentCamera = null; }
	}

	/// <summary>Sends the event funcName with obj to go (when go is active), as NGUI's event loop does.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (current == null)
		{
			for (int i = 0; i < s_List.Count; i++)
				if (s_List[i] != null && s_List[i].enabled && s_List[i].gameObject.activeInHierarchy) { current = s_List[i]; break; }
		}
		if (current != null && currentCamera == null) currentCamera = current.cachedCamera;
		RaycastHit hit = new RaycastHit();
		hit.point = go.transform.position;
		hit.collider = go.GetComponent<Collider>();
		lastHit = hit;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
