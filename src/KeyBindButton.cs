/*
 * Gives an object a key binding in a group. Initialize swaps in a new UIButtonKeyBinding for the
 * key and registers with UIKeyBindManager, Enable switches that binding on or off, and destruction
 * unregisters.
 */
using UnityEngine;

public class KeyBindButton : MonoBehaviour, UIKeyBindManager.KeyBindComponent
{
	private GameObject _belongGO;
	private UIButtonKeyBinding uiBKB;
	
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

		// Calling Initialize again replaces the old binding instead of stacking a second one.
		if (uiBKB != null)
			Destroy(uiBKB);

		uiBKB = this.gameObject.AddComponent<UIButtonKeyBinding>();
		uiBKB.keyCode = keyCode;

		if (UIKeyBindManager.Instance != null)
			UIKeyBindManager.Instance.RegisterComponent(this);	
	}

	public void Enable (bool enable)
	{
		if(uiBKB != null)
			uiBKB.enabled = enable;
	}

	void OnDestroy() 
	{
		if (UIKeyBindManager.Instance != null)
			UIKeyBindManager.Instance.RemoveComponent(this);
		_belongGO = null;
		uiBKB = null;
	}
}
