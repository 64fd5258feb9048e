/*
 * Positions a radar marker sprite on the HUD and sets its look from a color enum. Start works out
 * clamp limits from the transform scale, the ratio of screen height to a reference height, and the
 * parent's offset. UpdatePosition then keeps the marker's local position inside those limits.
 * SwitchSprite swaps the sprite name and tints an optional flash particle. If _RadarSprite is
 * unassigned when Start runs, the limits stay zero and every position clamps to the origin.
 */
using UnityEngine;

public class HUDTargetRadarSprite:MonoBehaviour
{
	public enum RadarColor
	{
		Radar_RED,
		Radar_BLUE,
		Radar_GREEN,
		Radar_YELLOW,
		Radar_GEM
	}
	
	public UISprite _RadarSprite;
	public GameObject _GemFlash;
	
	RadarColor _RadarColor;
	
	/// <summary>
	/// Indexed by the RadarColor value, so the order here must follow the enum's five members.
	/// </summary>
	string[] _SpriteName = new string[5]{
				"HUD_p43",
				"HUD_p42",
				"HUD_p40",
				"HUD_p39",
				"HUD_p41",
	};
	
	// Radar 5個顏色按序號傳出名稱列表
	Vector2 _texSize = new Vector2 ();				// 貼圖寬高
	Vector2 _SafeSreen = new Vector2 ();			// 最小點紀錄
	Vector2 _ScreenCenter = new Vector2 ();			// 最中心點紀錄
	
	void OnDestroy()
	{
        _RadarSprite = null;
		// 釋放此物件參考
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Use this for initialization
	public void Start ()
	{
		if(_RadarSprite)
		{
			UISprite RadarSprite = GetComponent<UISprite>();
			if(RadarSprite != null)
			{
				RadarSprite.MakePixelPerfect();
				// The size below is read from this enlarged scale.
				transform.localScale *= 1.35f;
			}


			_texSize.x = transform.localScale.x * UIAutoResize.OffsetScale; 
			_texSize.y = transform.localScale.y * UIAutoResize.OffsetScale;

			// 把該值換成UI座標
			// 雷達大小跟著解析度變化
			float rate = (float)Screen.height / (float)UIAutoResize.RootManualHeight ;
			// For example, a screen height of 1080 against a RootManualHeight of 720 gives a rate
			// of 1.5, so the marker's extent grows by half.
			_texSize *= rate;

			// 座標需加上Parent
			Vector3 scPos = Vector3.zero;
			if(transform.parent != null) {
				scPos = transform.parent.localPosition;
			}


			// 螢幕中心點座標為原點, 往左往下為負座標
			_ScreenCenter = UIAutoResize.ScreenCenter + new Vector2(scPos.x,scPos.y);
			// 雷達最大Delta Pos
			_SafeSreen.x = _ScreenCenter.x - _texSize.x;
			// Parent offset is already folded into _ScreenCenter, so it counts once in both limits.
			_SafeSreen.y = -_ScreenCenter.y + _texSize.y;
		}

		
	}

	public void UpdatePosition(Vector2 pos)
	{
		// 雷達排列位置超出四周的時候, 定在最大X,Y
		pos.x =  Mathf.Clamp(pos.x,-_ScreenCenter.x,_SafeSreen.x);
		// X runs from -_ScreenCenter.x to _ScreenCenter.x minus the width, and Y from
		// -_ScreenCenter.y plus the height up to _ScreenCenter.y, so the texture size is inset
		// only on the right and bottom edges.
		pos.y =  Mathf.Clamp(pos.y,_SafeSreen.y,_ScreenCenter.y);
		gameObject.transform.localPosition = new Vector3(pos.x, pos.y, 0);
	}
	
	public void ShowSprite(bool b)
	{
		gameObject.SetActive(b);
	}
	
	public void SwitchSprite(RadarColor rc)
	{
		_RadarColor = rc;
		if(_RadarSprite)
		{
			_RadarSprite.spriteName = _SpriteName[(int)rc];
		}

		// A gem color leaves the flash settings unchanged; blue tints it blue and every other
		// color tints it red.
		if(_RadarColor != RadarColor.Radar_GEM)
		{
			if(_GemFlash && _GemFlash.particleSystem != null)
			{
				_GemFlash.particleSystem.startSize = 0.4f; 

				if(_RadarColor == RadarColor.Radar_BLUE)
					_GemFlash.particleSystem.startColor = Color.blue;
				else
					_GemFlash.particleSystem.startColor = Color.red;
			}
		}

	}
}
