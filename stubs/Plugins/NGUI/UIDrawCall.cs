// Replacement of NGUI's UIDrawCall (a Unity plug-in no registry serves): only its Clipping modes; nothing is drawn, so there are no draw calls.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}
