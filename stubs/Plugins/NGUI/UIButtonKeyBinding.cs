// Replacement of NGUI's UIButtonKeyBinding (a Unity plug-in no registry serves): the key bound to a button; headless there is no keyboard, so it never fires.
using UnityEngine;

/// <summary>
/// Binds a key to the button on its object. NGUI presses and clicks the button when the key goes
/// down and up; the engine stand-in has no keyboard (Input reports nothing pressed), so here the
/// binding only keeps its key.
/// </summary>
public class UIButtonKeyBinding : MonoBehaviour
{
	public KeyCode keyCode = KeyCode.None;
}
