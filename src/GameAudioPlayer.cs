/*
 * Plays clips through one AudioSource, which Awake adds to this component's own GameObject, taking
 * clips by direct lookup from the ABFMainController on that object. With QueuePlay on, requests
 * made while a clip is playing go into a list that LateUpdate drains one item per QueuePlayGap
 * seconds. With OnceAtTime on, such requests are dropped; with neither, each call replaces the
 * current clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameAudioPlayer : MonoBehaviour
{
	public bool OnceAtTime = false;			// only play for one time at a same time
	public bool QueuePlay = false;			// cache queue and play one by one
	public float QueuePlayGap = 0.5f;
	
	private float 				m_Volume = 1;
	private string			 	m_PlayerName = "_Player";
	private GameObject 			m_PlayerObj = null;
	private AudioListener		m_Listener = null;
	private AudioSource 		m_AudioSource = null;
	
	private bool 				m_Loop = false;

	/// <summary>
	/// Absolute Time.time after which the next queued sound may play.
	/// </summary>
	private float				m_QueuePlayTime = 0;
	private ABFMainController _pMainController;
	
	private List<QueuedSound> m_QueuedSounds = null;
	private struct QueuedSound
	{
		public string clipName;
		public float pitch;
	}
	
	public GameAudioPlayer() {}

	void Awake()
	{
		_pMainController = GetComponent<ABFMainController>();
		_AdjustPlayer();
		// The list is created after _AdjustPlayer; Awake does not touch it before this point.
		m_QueuedSounds = new List<QueuedSound>();
	}

    void OnDestroy()
    {
        m_PlayerObj = null;
        m_QueuedSounds = null;
        Object.Destroy(m_AudioSource);
        MRelease.ClearAllObjectPoint(this);
    }

    void LateUpdate()
	{
		if (QueuePlay && m_QueuedSounds != null && 
			m_QueuedSounds.Count > 0 && Time.time > m_QueuePlayTime)
		{
			// Takes the oldest request first and starts another gap only if more remain behind it.
			QueuedSound qs = m_QueuedSounds[0];
			m_QueuedSounds.RemoveAt(0);
			
			if (m_QueuedSounds.Count > 0)
				m_QueuePlayTime = Time.time + QueuePlayGap;

			_ReleaseQueueSound(qs);
		}
	}
    
    public AudioSource PlayAudio(string clipName)
    {
        return PlayAudio(clipName, 1);
    }
    
    public AudioSource PlayAudio(string clipName, float pitch)
    {
        if (Audio != null)
        {
			if (QueuePlay)
			{
				if (Audio.isPlaying)
				{
					QueuedSound qs;
					qs.clipName = clipName;
					qs.pitch = pitch;
					m_QueuedSounds.Add(qs);

					// Only the first queued item starts the gap timer: with gap 0.5 at time 10, it
					// plays no earlier than 10.5.
					if (m_QueuedSounds.Count == 1)
						m_QueuePlayTime = Time.time + QueuePlayGap;

					return null;
				}

				AudioClip clip = _pMainController.AssetModelObj.GetAsset(clipName) as AudioClip;
				if (clip == null) 
					return null;
				
				AudioSource source = Audio;
				if(source == null) return null;
				
				source.pitch = pitch;
				source.loop	 = m_Loop;
				source.clip  = clip;
				source.volume= m_Volume;
				
				source.Play();
				return source;
			}

		 	// Without OnceAtTime this branch runs even while playing and restarts the source with
		 	// the new clip.
		 	if (!OnceAtTime || !Audio.isPlaying)
			{
				AudioClip clip = _pMainController.AssetModelObj.GetAsset(clipName) as AudioClip;
				if (clip == null) 
					return null;
				
				AudioSource source = Audio;
				if(source == null) return null;
				
				source.pitch = pitch;
				source.loop	 = m_Loop;
				source.clip  = clip;
				source.volume= m_Volume;

				source.Play();
				return source;
			}
        }
        
        return null;
    }
	
	

	private AudioSource _ReleaseQueueSound(QueuedSound _QueuedSound)
	{
		string clipName = _QueuedSound.clipName;
		float pitch = _QueuedSound.pitch;

		AudioClip clip = _pMainController.AssetModelObj.GetAsset(clipName) as AudioClip;
		if (clip == null) 
			return null;
		
		AudioSource source = Audio;
		if(source == null) return null;
		
		source.pitch = pitch;
		source.loop	 = m_Loop;
		source.volume= m_Volume;

		// the wave playing will be broken when set clip to source
		if (Audio.isPlaying)
		{
			// PlayOneShot layers the clip over the running sound instead of replacing the source's
			// clip.
			source.PlayOneShot(clip);
		}
		else
		{
			source.clip = clip;
			source.Play();
		}

		return source;
	}


	private void _AdjustPlayer()
	{
		// Pointing m_PlayerObj at this object first makes the Audio getter add the source here
		// instead of creating a new object.
		m_PlayerObj = this.gameObject;
        if (Listener)
		{
		}
        
        if (Audio)
        {
        }
    }
    
    public float Volume
    {
        get {return m_Volume;}
        set 
        {
            if (m_Volume == value) return;
                
            // Clamped to [0, 1] and pushed to the source at once.
            float s_value = value;
            if (s_value < 0) s_value = 0;
            if (s_value > 1) s_value = 1;
                
            m_Volume = s_value;
            if(Audio)
                Audio.volume = m_Volume;
        }
    }
        
    public bool Loop
    {
        get {return m_Loop;}
        set {
                m_Loop = value; 
                if (Listener.audio) 
                    Listener.audio.loop = m_Loop;
            }
    }

    private AudioListener Listener
    {
        get
        {
            if (m_Listener == null)
                m_Listener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
            return m_Listener;
        }
    }

    public AudioSource Audio
    {
        get 
        {
            // A new persistent "_Player" object is made only when m_PlayerObj is null, such as
            // after OnDestroy cleared it.
            if (m_PlayerObj == null)
            {
                m_PlayerObj = new GameObject(m_PlayerName);
				DontDestroyOnLoad(m_PlayerObj);
            }
            
            if (m_PlayerObj == null) return null;
			
            if (m_AudioSource == null)
                m_AudioSource = m_PlayerObj.AddComponent<AudioSource>();
			
            return m_AudioSource;
        }
    }
}
