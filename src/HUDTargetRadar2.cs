/*
 * Shows an arrow at the screen edge pointing toward its object while that object is off-camera.
 * Start checks whether the object begins off-screen and registers with the HUD screen, which
 * creates the arrow sprite; visibility callbacks then switch tracking and the sprite on or off.
 * Each tracked frame maps the direction from the screen centre onto the screen border and passes
 * it to the sprite. Disabling or destroying the component removes both the arrow and the
 * component.
 */
using UnityEngine;
public class HUDTargetRadar2 : MonoBehaviour 
{
	/// <summary>
	/// True while the object is off-screen; Update does nothing otherwise.
	/// </summary>
	bool	_bEnable;
	Camera	_cameraMain;
    /// <summary>
    /// The screen centre in UI units, taken once in Start.
    /// </summary>
    Vector2 _vCenterPos;
	Vector2 _vCrossPos;
	
	HUDScreen		_hudScreen;
    internal GameObject _raderObject;
	internal HUDTargetRadarSprite	_radarTexture;
	public HUDTargetRadarSprite.RadarColor	_RadarType=HUDTargetRadarSprite.RadarColor.Radar_BLUE;

    public HUDTargetRadarSprite.RadarColor RadarType
    {
        get { return _RadarType; }
        set { _RadarType = value; }
    }

	void OnDestroy()
	{
        Remove();
		_cameraMain = null;
		_hudScreen = null;
		
		MRelease.ClearAllObjectPoint(this);
	}
	
	void OnDisable()
	{
		// Disabling removes the component rather than pausing it.
		Destroy(this);	
	}
	
	public void Remove()
	{
        // Unity's boolean check also skips an arrow that has already been destroyed.
        if (_raderObject)
        {
            Destroy(_raderObject);
        }
		Destroy(this);
	}
	
	// Use this for initialization
	void Start () 
	{
		GameObject cameraObj = GameObject.FindGameObjectWithTag("MainCamera");
		if(cameraObj)
		{
			_cameraMain = cameraObj.camera;
			// Tracking starts only if the projected point falls outside the pixel rectangle.
			Rect rectTarget = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
			Vector3 vTargetPos = _cameraMain.WorldToScreenPoint(transform.position);
			if( false == rectTarget.Contains(vTargetPos) )
			{
				_bEnable = true;
	        }
		}
		
		_vCenterPos = UIAutoResize.ScreenCenter;
		
		GameObject screen_font = GameObject.Find("HUD_Screen_Front");
		// Requires an object named HUD_Screen_Front that has a HUDScreen.
		_hudScreen = screen_font.GetComponent<HUDScreen>();
		_hudScreen.RegisterTarget(this);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!_bEnable)
			return ;
		
		// The direction from the centre to the projected point is normalised; a point exactly at
		// the centre leaves it zero.
		Vector3 vSrc = _cameraMain.WorldToScreenPoint(transform.position);
		_vCrossPos = new Vector2(vSrc.x, vSrc.y) - _vCenterPos;
		_vCrossPos.Normalize();
		
		// A component of at least 0.5 pins the arrow to that edge; the other axis is spread over
		// the screen. Example: centre (480,320), direction (0.8,0.6) gives x 480 then, since y
		// also passes, y 320 and x stays 480, so the arrow sits in the corner.
		bool _YisMax = (Mathf.Abs(_vCrossPos.y) >= 0.5f);
		bool _XisMax = (Mathf.Abs(_vCrossPos.x) >= 0.5f);
		if (_XisMax)
		{
			_vCrossPos.x = _vCenterPos.x * ((_vCrossPos.x > 0) ? 1 : -1);
			// On a side edge, y is spread over the full screen height. Example: centre (480,320)
			// and direction (0.9,0.44) give x 480 and y about 282.
			_vCrossPos.y *= _vCenterPos.y * 2;
		}

		if (_YisMax)
		{
			_vCrossPos.y = _vCenterPos.y * ((_vCrossPos.y > 0) ? 1 : -1);
			if (!_XisMax)
				_vCrossPos.x *= _vCenterPos.x * 2;
		}

		if(_radarTexture)
		{
			_radarTexture.UpdatePosition(_vCrossPos);	
		}
	}
	
	void OnBecameVisible()
	{
		if( transform.parent != null )
		{
			NPCController npc = transform.parent.GetComponent<NPCController>();
			// A dead NPC's arrow keeps its current state and visibility.
			if(npc != null && npc.Dead == true)
			{
				return ;
			}
		}
		
		_bEnable = false;
		if(_radarTexture)
		{
			_radarTexture.ShowSprite(false);
		}
	}
	
	void OnBecameInvisible()
	{		
		if( transform.parent != null )
		{
			NPCController npc = transform.parent.GetComponent<NPCController>();
			if(npc != null && npc.Dead == true)
			{
				return ;
			}
		}

		// Tracking resumes only if Start found a main camera.
		if(_cameraMain)
		{
			_bEnable = true;
			if(_radarTexture)
			{
				_radarTexture.ShowSprite(true);
			}
		}
	}
	
	float Cross(Vector2 v1, Vector2 v2)
	{
		return v1.x *v2.y - v1.y*v2.x;
	}
	
	/// <summary>
	/// Segment intersection using 2D cross products: d is zero for parallel segments, and once d is
	/// made positive, both d1/d and d2/d must lie in [0,1], or else Vector2.zero is returned.
	/// Example: segments (0,0)-(2,0) and (1,-1)-(1,1) give d 4 and d1 2, so the result is (1,0).
	/// </summary>
	Vector2 Intersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
		Vector2 p2_p1 = p2-p1;
		Vector2 p3_p1 = p3-p1;
		Vector2 p4_p3 = p4-p3;
		
		float d = Cross(p2_p1, p4_p3);
		float d1 = Cross(p3_p1, p4_p3);
		float d2 = Cross(p3_p1, p2_p1);
		if(d<0) 
		{
			d=-d; d1=-d1; d2=-d2;
		}
		
		Vector2 Intersect = Vector2.zero;
		
		if(d!=0 && d1>=0 && d1<=d && d2>=0 && d2<=d)
			Intersect = p1+p2_p1*(d1/d);
		return Intersect;
	}
}
