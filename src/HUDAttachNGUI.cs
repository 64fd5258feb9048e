using UnityEngine;

/// <summary>
/// attach the UI object in HUD Camera (for NGUI graphic preview)
/// </summary>
public class HUDAttachNGUI : MonoBehaviour
{
    public Vector3 LocalPosition = Vector3.zero;
    public Vector3 LocalScale = Vector3.one;

    void Awake ()
    {
        GameObject   hud_camera = GameObject.Find("HUDCamera");
        if(hud_camera)
        {
            // Attach to HUD layer
            gameObject.GetComponent<UIAnchor>().uiCamera = hud_camera.camera;
            gameObject.transform.parent = hud_camera.transform;
            gameObject.transform.localScale = LocalScale;
            gameObject.transform.localPosition = LocalPosition;
        }
        // The component removes itself after placing its object once.
        Destroy(this);
	}
}
