/*
 * Runs a pooled effect for a set time. Play restarts every particle system, inactive ones
 * included. Update counts _Time down while the object is active, then stops the particles and
 * deactivates the object so the pool can hand it out again.
 */
using UnityEngine;

public class PoolUnit : MonoBehaviour {

    Animation[]     m_pAnimation;
    /// <summary>
    /// Seconds left before deactivation; set again each time the object is handed out.
    /// </summary>
    public float    _Time = 1.0f;

    
	void Update () {
	    if (gameObject.activeSelf)
        {
            _Time -= Time.deltaTime;

            if ( _Time < 0.0f)
            {
                _Stop();

                gameObject.SetActive(false);
            }
        }
	}

    public void Play()
    {
        ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>(true);

        foreach (ParticleSystem p in particles)
        {
            if (p != null)
            {
                p.Clear(true);
                p.Play(true);
            }
        }
    }

    void _Stop()
    {
        ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>(true);

        foreach (ParticleSystem p in particles)
        {
            if (p != null)
            {
                p.Stop(true);
            }
        }
    }

}
