/*
 * Hands out effect instances by asset name from a singleton created on first use, reusing inactive
 * pooled copies. Each pooled copy carries a PoolUnit that plays it and deactivates it after the
 * requested time, which returns it to the pool. A name keeps at most 10 pooled copies; past that,
 * extra copies are made outside the pool and destroyed after one second. Calls return null until a
 * main controller with an asset model is found.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFXPools : MonoBehaviour
{
    static SFXPools _pInstance = null;

    public static SFXPools Instance
    {
        get
        {
            // Creates a new GameObject to carry the pool on first access.
            if (_pInstance == null)
            {
                GameObject pSFXPools = new GameObject("SFXPools");
                _pInstance = pSFXPools.AddComponent<SFXPools>();
            }
            return _pInstance;
        }
    }

    ABFMainController m_pMainController = null;
    Dictionary<string, List<GameObject>>    _SFXPools = new Dictionary<string, List<GameObject>>();

    void OnDestroy()
    {
        _SFXPools.Clear();

        MRelease.ClearAllObjectPoint(this);
    }

    public GameObject GetSFX( string name , float fRemainTime )
    {
		// The controller is looked up by tag on each call until one is found.
		if ( m_pMainController == null )
        {
            GameObject pMainControl = GameObject.FindGameObjectWithTag("main_control");

            if ( pMainControl )
            {
                m_pMainController = pMainControl.GetComponent<ABFMainController>();
            }
        }

        if (m_pMainController != null && m_pMainController.AssetModelObj != null)
        {
            // check have it or not
			//
            if (_SFXPools.ContainsKey(name))
            {
                //and try get in the pool
                //
                foreach (GameObject p in _SFXPools[name])
                {
                    // An inactive copy has used up its PoolUnit time and can be restarted with the
                    // new remaining time.
                    if (!p.activeSelf)
                    {
                        PoolUnit unit = p.GetComponent<PoolUnit>();
                        if (unit != null)
                        {
                            unit._Time = fRemainTime;
                            unit.Play();
                        }
                        p.SetActive(true);
                        return p;
                    }
                }

                // if there do not have any sfx ,create one and return
                //
                if (_SFXPools[name].Count < 10)
                {
                    Object pSFX = m_pMainController.AssetModelObj.GetAsset(name);
                    if (pSFX)
                    {
                        GameObject p = Instantiate(pSFX) as GameObject;
                        PoolUnit unit = p.AddComponent<PoolUnit>();
                        if (unit != null)
                        {
                            unit._Time = fRemainTime;
                            unit.Play();
                        }
                        _SFXPools[name].Add(p);
                        return p;
						
                    }
                }
                // if too much
                else
                {
                    // Overflow copies get no PoolUnit and ignore fRemainTime; they always last one
                    // second.
                    Object pSFX = m_pMainController.AssetModelObj.GetAsset(name);

                    if (pSFX)
                    {
                        GameObject go = Instantiate(pSFX) as GameObject;
                        Destroy(go, 1.0f);
                        return go;
                    }
                }
            }
            // first create SFX
            //
            else
            {
                // A name seen for the first time gets its list only if the asset loads; otherwise
                // no entry is made and the call returns null.
                Object pSFX = m_pMainController.AssetModelObj.GetAsset(name);
                if (pSFX)
                {
                    List<GameObject> lst = new List<GameObject>();
                    GameObject p = Instantiate(pSFX) as GameObject;
                    PoolUnit unit = p.AddComponent<PoolUnit>();
                    if (unit != null)
                    {
                        unit._Time = fRemainTime;
                        unit.Play();
                    }

                    lst.Add(p);
                    _SFXPools.Add(name, lst);
                    return p;
                }
            }
        }
        
        return null;
    }
}
