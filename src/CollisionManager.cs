/*
 * Logs a message whenever another collider enters this object's trigger.
 */
using UnityEngine;

internal class CollisionManager : MonoBehaviour
{
	private GameObject objMain;

	private void Start()
	{
	}

	private void OnTriggerEnter(Collider other)
	{
		Debug.Log("OnTriggerEnter!!!");
	}
}
