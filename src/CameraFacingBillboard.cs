/*
 * Each frame, turns this object about the vertical axis to face the main camera, which is read at
 * Start.
 */
using UnityEngine;
public class CameraFacingBillboard : MonoBehaviour
{
    public Camera cameraToLookAt;
	void Start ()
    {
        cameraToLookAt = Camera.main;
	}
	
	void Update ()
    {
        Vector3 v = cameraToLookAt.transform.position - transform.position;
        v.x = v.z = 0.0f;
        transform.LookAt(cameraToLookAt.transform.position - v);
	}
}
