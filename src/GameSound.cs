/*
 * Wraps one AudioSource, added in Awake, that plays a clip at once or after a delay and fades its
 * volume by Time.deltaTime per frame, so a full fade takes about one second. Update notices when a
 * clip has ended and calls Stop. After SetDestroy(true), Stop destroys the object; otherwise it
 * clears the clip and deactivates the object so it can be reused.
 */
using UnityEngine;

public class GameSound : MonoBehaviour
{
    private AudioSource _pAudioSource;
    private bool m_bFadeOut  = false;
    private bool m_bFadeIn   = false;
    private bool m_bDestroy  = false;
    /// <summary>
    /// True while a delayed start waits on Invoke. Stop ignores calls meanwhile, since Update would
    /// otherwise see a set but silent clip and stop it before it starts.
    /// </summary>
    private bool m_bDelay    = false;
    private bool _isPause    = false;

    public AudioSource Player
    {
        get { return _pAudioSource; }
    }

    void Awake()
    {
        _pAudioSource = gameObject.AddComponent<AudioSource>();
    }

    void OnDestroy()
    {
        CancelInvoke();
    }

    void Update()
    {
        if (m_bFadeOut)
        {
            _pAudioSource.volume-=Time.deltaTime;

            // clear
            if (_pAudioSource.volume <= 0)
            {
                Stop();
                return;
            }
        }
        else if (m_bFadeIn)
        {
            _pAudioSource.volume+=Time.deltaTime;

            // clear
            if (_pAudioSource.volume >= 1)
            {
                m_bFadeIn = false;
            }
        }

        // Catches a clip that ended on its own; once Stop clears the clip this no longer fires,
        // and _isPause holds it off while the application is paused.
        if (_pAudioSource.isPlaying == false && _pAudioSource.clip != null && _isPause == false)
        {
            Stop();
        }
    }

    public void Play(AudioClip clip, float volume, bool loop)
    {
        if(clip)
        {
            _pAudioSource.clip   = clip;
            _pAudioSource.volume = volume;
            _pAudioSource.loop   = loop;
            _pAudioSource.Play();
        }
    }

    public void Play(AudioClip clip, float volume, bool loop, float delay)
    {
        if(clip)
        {
            _pAudioSource.clip   = clip;
            _pAudioSource.volume = volume;
            _pAudioSource.loop   = loop;

            if(delay < 0.05f)
            {
                _Play();
            }
            else
            {
                m_bDelay = true;
                // Invoked by method name, so renaming _Play breaks delayed starts; OnDestroy
                // cancels a pending call.
                Invoke("_Play", delay);
            }
        }
    }

    private void _Play()
    {
        m_bDelay = false;
        _pAudioSource.Play();
    }
    
	public void Stop()
    {
        if (m_bDestroy)
        {
            Destroy(gameObject);
        }
        else if (m_bDelay == false)
        {
            m_bDelay = false;

            // Resetting the name drops this player from GameSoundManager._CheckList, which matches
            // players by object name.
            gameObject.name = "SE";

            _pAudioSource.Stop();
            _pAudioSource.clip = null;
            gameObject.SetActive(false);
        }
    }

    public void FadeOut()
    {
        m_bFadeOut = true;
    }

    public void FadeIn()
    {
        m_bFadeIn = true;
    }

    public void SetDestroy(bool is_destroy)
    {
        m_bDestroy = is_destroy;
    }

    public void OnApplicationPause(bool pause)
    {
        _isPause = pause;
    }
}
