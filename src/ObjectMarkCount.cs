/*
 * Holds one inspector-editable integer, objectCount, on its GameObject.
 */
using UnityEngine;

public class ObjectMarkCount : MonoBehaviour {

	public int objectCount;
}
