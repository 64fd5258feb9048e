using UnityEngine;

/// <summary>
/// Reports a key to its callback: "click" when the key is let go, as a button bound to the key
/// would be clicked. Used where no NGUI button takes the key, such as over a web view.
/// </summary>
public class UIKeyListener : MonoBehaviour
{
	public KeyCode keyCode = KeyCode.None;
	public System.Action<string> callback;

	void Update()
	{
		if (callback != null && keyCode != KeyCode.None && Input.GetKeyUp(keyCode))
		{
			callback("click");
		}
	}
}
