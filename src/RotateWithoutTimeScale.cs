using UnityEngine;

public class RotateWithoutTimeScale : MonoBehaviour {

    public float speed = -5.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Degrees per frame, not per second, so the speed depends on frame rate. Time.timeScale
        // does not affect it.
        transform.Rotate(Vector3.forward, speed);
	}
}
