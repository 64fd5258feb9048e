/*
 * Hosts the HUD widgets that track world objects. RegisterTarget spawns a radar arrow for a
 * HUDTargetRadar2 and stores it on that target, and UnRegisterTarget detaches and destroys it.
 * RegisterHPBar creates or reuses a bar object, applies its scale and colour, and moves its mark
 * and name under this screen.
 */
using UnityEngine;

public class HUDScreen : MonoBehaviour {
	public	GameObject _PrefTargetRadarTexture;
	public	GameObject _PrefHPBarTexture;
	
	public void RegisterTarget(HUDTargetRadar2 target)
	{
		
		GameObject temp = (GameObject)Instantiate(_PrefTargetRadarTexture);
		Vector3 vScale = temp.transform.localScale;
		// Scale is saved before reparenting and reapplied, so the prefab keeps its own size under
		// this parent.
		temp.transform.parent = this.gameObject.transform;
		temp.transform.localScale = vScale;
		
		target._raderObject = temp;
		target._radarTexture = temp.GetComponent<HUDTargetRadarSprite>();
		// Must run after _radarTexture is set; the target's RadarType chooses the sprite.
		target._radarTexture.SwitchSprite(target.RadarType);
		
	}
	
	public void UnRegisterTarget(HUDTargetRadar2 target)
	{
		if(target == null)
		{
			Debug.Log("UnRegisterTarget Target is null");
			return;
		}
		// A second unregister returns here, because the first one cleared _radarTexture.
		if(target._radarTexture==null)
			return ;
		
		GameObject radar = target._radarTexture.gameObject;
		// Detached first so it leaves the hierarchy at once, since destruction is deferred until
		// the end of the frame.
		radar.transform.parent = null;
		target._radarTexture = null;
		
		DestroyObject(radar);
		radar = null;
	}
	
	public void RegisterHPBar (HUDHPBar bar)
	{
		GameObject temp = bar._hpBarObject;
		// An existing bar object is reused without scaling it again. Example: a prefab scale of
		// (1,1) with BarScale (2,0.5) gives (2,0.5).
		if (temp == null)
		{
			temp = (GameObject)Instantiate(_PrefHPBarTexture);
			Vector3 vScale = temp.transform.localScale;
			temp.transform.parent = this.gameObject.transform;
			vScale.x = vScale.x * bar.BarScale.x;
			vScale.y = vScale.y * bar.BarScale.y;
			temp.transform.localScale = vScale;
		}
		
		bar._hpBarObject = temp;
		bar._hpBarTexture = temp.GetComponent<HUDHPBarSprite>();
		bar._hpBarTexture.SwitchColor(bar.BarColor);
		bar._hpBarTexture.m_pMark = bar.m_pMark;
		bar._hpBarTexture.m_pName = bar.m_pName;
		
		if(null != bar._hpBarTexture.m_pMark)
		{
			// The mark is reset to this screen's origin at unit scale, while the name keeps its
			// own scale.
			bar._hpBarTexture.m_pMark.transform.parent = this.gameObject.transform;
			bar._hpBarTexture.m_pMark.transform.localPosition = Vector3.zero;
			bar._hpBarTexture.m_pMark.transform.localScale = Vector3.one 	;
		}
		
		if(null != bar._hpBarTexture.m_pName)
		{
			Vector3 vScale = bar._hpBarTexture.m_pName.transform.localScale;
			bar._hpBarTexture.m_pName.transform.parent = this.gameObject.transform;
			bar._hpBarTexture.m_pName.transform.localPosition = Vector3.zero;
			bar._hpBarTexture.m_pName.transform.localScale = vScale;
		}
		
		// Called last, after the bar texture, mark and name are set up.
		bar.ResizeShield();
	}
	
	public void UnRegisterHPBar (HUDHPBar bar)
	{
	}
	
	private void OnDestroy()
	{
		_PrefTargetRadarTexture = null;
		_PrefHPBarTexture = null;
		
		MRelease.ClearAllObjectPoint(this);
	}
}
