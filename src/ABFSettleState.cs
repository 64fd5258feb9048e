using UnityEngine;

/// <summary>
/// Placeholder component; its Start and Update do nothing, so adding it to an object has no effect
/// yet.
/// </summary>
public class ABFSettleState : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
