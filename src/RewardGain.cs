/*
 * Two seconds after Start, moves this object from its world position into the HUD camera's space
 * and tweens it over one second to a target slot. It then reports its quality and stars through
 * OnMoveFinishCallBack and destroys itself.
 */
using UnityEngine;

public class RewardGain : MonoBehaviour {

    public delegate void    OnMoveFinish( int _iQuality ,bool bPlaySFX,int iSFX,int iStars);
    public OnMoveFinish     OnMoveFinishCallBack = null;

    public Camera       maiCamera;
    public Camera       uiHUDCamera;
    public GameObject   moveTarget;

    public int          quality;
    public int          stars = 0;


	// Use this for initialization
	void Start () {

        Invoke("TransformToHUD", 2.0f);
    }

    void TransformToHUD()
    {
        Vector2 c0 = (Vector2)maiCamera.WorldToViewportPoint(transform.position);
        Vector2 c1 = (Vector2)uiHUDCamera.WorldToViewportPoint(moveTarget.transform.position);

        

        // Shifts viewport coordinates from 0..1 to -0.5..0.5 around the screen centre before
        // scaling them to screen size.
        c0.x -= 0.5f;
        c0.y -= 0.5f;
        c1.x -= 0.5f;
        c1.y -= 0.5f;

        c0 = Vector2.Scale(c0, new Vector2(UIAutoResize.ScreenScale.x, UIAutoResize.ScreenScale.y));
        c1 = Vector2.Scale(c1, new Vector2(UIAutoResize.ScreenScale.x, UIAutoResize.ScreenScale.y));

        // Each quality level moves the destination 64 units right, e.g. quality 2 adds 128.
        c1.x += this.quality * 64;

        gameObject.transform.parent = uiHUDCamera.transform;
        gameObject.transform.localPosition = c0;

        TweenPosition tween = gameObject.AddComponent<TweenPosition>();

        tween.from = gameObject.transform.localPosition;
        tween.to = c1;
        tween.duration = 1.0f;
        tween.eventReceiver = gameObject;
        tween.callWhenFinished = "_OnMoveFinish";
   }

    void _OnMoveFinish()
    {
        this.OnMoveFinishCallBack(quality,true,1,stars);

        Destroy(gameObject);
    }
	
    void OnDestroy() {
        this.maiCamera = null;
        this.uiHUDCamera = null;
        this.moveTarget = null;

        // Cancels the pending TransformToHUD if the object is destroyed within the two-second
        // delay.
        this.CancelInvoke();
        
        MRelease.ClearAllObjectPoint(this);
    }
}
