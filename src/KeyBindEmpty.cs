/*
 * Joins a UIKeyBindManager group without a key binding of its own: Initialize stores the group and
 * registers, and destruction unregisters.
 */
using UnityEngine;

public class KeyBindEmpty : MonoBehaviour, UIKeyBindManager.KeyBindComponent
{
	private GameObject _belongGO;

	public GameObject Target {
		get {return this.gameObject;}
	}

	public GameObject BelongGroup {
		get {return _belongGO;}
	}
	
	void Start() {}
	
	public void Initialize(GameObject belongGO, KeyCode keyCode)
	{
		_belongGO = belongGO;

		if (UIKeyBindManager.Instance != null)
			UIKeyBindManager.Instance.RegisterComponent(this);
	}

	/// <summary>
	/// Empty because there is no binding to switch.
	/// </summary>
	public void Enable (bool enable) {}

	void OnDestroy() 
	{
		if (UIKeyBindManager.Instance != null)
			UIKeyBindManager.Instance.RemoveComponent(this);
		_belongGO = null;
	}
}
