/*
 * Static audio front end that builds one hidden manager object when first needed. That object
 * holds a child AudioSource for effects, one for music, and any extra GameAudioPlayer components.
 * Play calls store pitch and loop in shared static fields and then request the clip from the
 * ABAssetModel with a callback, which applies those stored settings when the clip arrives. Because
 * the fields are shared, a second call made before the callback runs replaces the first call's
 * settings. Update drives music fades by scaling the music source volume toward MusicVolume. Both
 * volumes are read lazily from PlayerPrefs, written back on change and saved on application pause.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine;

public class GameAudioManager : MonoBehaviour
{	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; Instance uses it together with m_ManagerObject to
	/// decide whether to build a new manager object.
	/// </summary>
	private static GameAudioManager	m_Instance = null;
	/// <summary>
	/// Holds the requested music name. The load callbacks start a clip only when its name matches,
	/// so a clip from an older request is ignored. It is cleared when music stops or when
	/// non-looping music ends.
	/// </summary>
	public static string 			PlayingMusicName = string.Empty;
	private static GameObject		m_ManagerObject = null;
	private static AudioListener	m_Listener = null;

	// Sound & Music use asset management
	private static ABAssetModel	 m_AssetModel	= new ABAssetModel();

	// Effect audio setting
	private static float 		m_SoundVolume 	= 1;
	private static string 		m_SoundKey 		= "CGameSound";
	private static GameObject	m_SoundPlayer	= null;
	/// <summary>
	/// Stays false until the sound volume is first read from PlayerPrefs; the setter also sets it
	/// so a later get does not overwrite the new value with the stored one.
	/// </summary>
	private static bool 		m_SLoaded		= false;
	private static float		m_SoundPitch	= 1.0f;
	private static bool 		m_SoundLoop		= false;

	// Music audio setting
	private static float 		m_MusicVolume 	= 1;
	private static string 		m_MusicKey 		= "CGameMusic";
	private static GameObject	m_MusicPlayer	= null;
	private static bool 		m_MLoaded		= false;
	private static float		m_MusicPitch	= 1.0f;
	private static bool 		m_MusicLoop		= false;
	/// <summary>
	/// True between a music request and its callback; while it is true, Update does not clear
	/// PlayingMusicName just because the source is silent.
	/// </summary>
	private static bool 		m_MusicPending	= false;
	
	/// <summary>
	/// Each name is appended at most once, on every play request.
	/// </summary>
	private static List<string> m_SoundClipNames	= new List<string>();
	private static List<string> m_MusicClipNames 	= new List<string>();

	// Music fading
	private enum FadeType {undefined = -1, FadeIn, FadeOut, FadeTo};
	/// <summary>
	/// undefined means no fade is running; m_FadeTime is the absolute Time.time at which the
	/// current fade ends.
	/// </summary>
	private static FadeType 		m_Fading		= FadeType.undefined;
	private static float 			m_FadeTime		= 0f;
	private static float			m_FadeDuration 	= 0f;

	// fading param pack
	class FadePack
	{
		public string clipName = null;
		public bool loop = false;
		public float duration = 1;
		public float pitch = 1;
		
		public FadePack() {Default();}
		/// <summary>
		/// Duration resets to 1, not 0, because Update divides by the pack duration while a fade
		/// runs.
		/// </summary>
		public void Default()
		{
			duration = 1;
			clipName = null;
			loop = false;
			pitch = 1;
		}
	}
	
	/// <summary>
	/// Supplies the fade duration for Update's volume factor, and for FadeTo the clip, loop and
	/// pitch passed to FadeIn once the fade-out ends.
	/// </summary>
	private static FadePack m_FadePack = new FadePack();
	
	
	// multiple sound player
	private static List<GameAudioPlayer> m_AudioPlayerList = new List<GameAudioPlayer>();
	
	public GameAudioManager() {}
	
	void Awake()
	{
		m_Instance = this;
		m_ManagerObject = this.gameObject;
		// Reads the listener and both source properties, which creates them at startup.
		_AdjustListeners();
	}	
	
	void OnDestroy() 
	{

		// Children are destroyed explicitly and the static references nulled, so a later access
		// builds fresh players.
		if (m_SoundPlayer)
			Destroy(m_SoundPlayer);
		m_SoundPlayer = null;
		
		if (m_MusicPlayer)
			Destroy(m_MusicPlayer);
		m_MusicPlayer = null;
	
		foreach(GameAudioPlayer ap in m_AudioPlayerList)
			Destroy(ap.gameObject);

		m_Instance = null;
        MRelease.ClearAllObjectPoint(this);
	}
	

    // Add / Remove a audio player ********************************************************
	public static GameAudioPlayer AddAudioPlayer()
	{
		// Reading Instance creates the manager if needed; null comes back only when no instance
		// exists even after that. The new player sits on the manager object and starts at the
		// current sound volume.
		if (Instance == null) return null;

		GameAudioPlayer ap = m_ManagerObject.AddComponent<GameAudioPlayer>();
		m_AudioPlayerList.Add(ap);
		ap.Volume = m_SoundVolume;
		
		return ap;
	}

	public static void RemoveAudioPlayer(GameAudioPlayer ap)
	{
		if (ap == null) return;
		
		// Removes only the component from the list and destroys it, not its GameObject.
		m_AudioPlayerList.Remove(ap);
		Destroy(ap);
	}
	
    // Sound mute *************************************************************************
    public static bool SoundMuted
    {
        // Only an exact 0 counts as muted.
        get {return (SoundVolume == 0);}
    }

    public static void MuteSound()
    {
        // Goes through the SoundVolume setter, so the 0 is also written to PlayerPrefs.
        SoundVolume = 0;
        foreach(GameAudioPlayer item in m_AudioPlayerList)
            item.Volume = 0;
    }

    public static void UnMuteSound()
    {
        // Unmuting always sets full volume 1, not the level in use before the mute.
        SoundVolume = 1;

        foreach(GameAudioPlayer item in m_AudioPlayerList)
            item.Volume = 1;
    }
	
    // Sound PlayOneShot ******************************************************************
    public static void PlaySound(string clipName)
    {
        PlaySound(clipName, 1);
    }

    public static void PlayMultiSound(string clipName)
    {
        PlayMultiSound(clipName, 1);
    }

    public static void PlaySound(string clipName, float pitch)
    {
        if (string.IsNullOrEmpty(clipName)) return;
        
        if (SoundAudio != null && _IsAvailable())
        {
			if (!m_SoundClipNames.Contains(clipName))
				m_SoundClipNames.Add(clipName);
			
            // These statics are read later by SoundAssetCallBack, whenever the asset model
            // delivers the clip.
            m_SoundLoop = false;
            m_SoundPitch = pitch;
			m_AssetModel.GetAsset(clipName, SoundAssetCallBack);
        }
    }
    
    public static void PlayMultiSound(string clipName, float pitch)
    {
        if (string.IsNullOrEmpty(clipName)) return;
        
        if (SoundAudio != null && _IsAvailable())
        {
			if (!m_SoundClipNames.Contains(clipName))
				m_SoundClipNames.Add(clipName);
			
            m_SoundLoop = false;
            m_SoundPitch = pitch;
			m_AssetModel.GetAsset(clipName, MultiSoundAssetCallBack);
        }
    }
	
    public static void PlaySound(string clipName, bool loop)
    {
        if (string.IsNullOrEmpty(clipName)) return;
        
        if (SoundAudio != null && _IsAvailable())
        {
			if (!m_SoundClipNames.Contains(clipName))
				m_SoundClipNames.Add(clipName);
			
            m_SoundLoop = loop;
            m_SoundPitch = 1;
			m_AssetModel.GetAsset(clipName, SoundAssetCallBack);
        }
    }

    public static void StopSound()
    {
        if (SoundAudio) SoundAudio.Stop();
    }

    /// <summary>
    /// Swaps the clip on the single effects source, so a new sound cuts off the one before it.
    /// Assets that are not AudioClips are ignored.
    /// </summary>
    private static void SoundAssetCallBack(Object asset)
    {
        AudioClip clip = asset as AudioClip;
        if (clip == null) return;

        AudioSource sA = SoundAudio;
        sA.pitch = m_SoundPitch;
        sA.volume = SoundVolume;
        sA.loop = m_SoundLoop;
        sA.volume = SoundVolume;
        sA.clip = clip;

        sA.Play();
    }
    
    /// <summary>
    /// PlayClipAtPoint plays through a temporary source at the world origin, so several of these
    /// sounds can overlap.
    /// </summary>
    private static void MultiSoundAssetCallBack(Object asset)
    {
        AudioClip clip = asset as AudioClip;
        if (clip == null) return;
        
        AudioSource.PlayClipAtPoint(clip, Vector3.zero, SoundVolume);
    }

    /// <summary>
    /// Only detaches the clip from the effects source; the asset model keeps its assets.
    /// </summary>
    public static void UnloadSoundAssets()
    {
        SoundAudio.clip = null;
    }


    // Music control **********************************************************************
    public static bool MusicMuted 
    {
        get {return (MusicVolume == 0);}
        // Setting false sets full volume 1, not the previous level.
        set {MusicVolume = (value)? 0 : 1;}
    }

    public static void StopMusic()
    {
        if (MusicAudio)
        {
            MusicAudio.Stop();
            PlayingMusicName = string.Empty;
        }
    }

    public static void PauseMusic()
    {
        if (MusicAudio) MusicAudio.Pause();
    }

    public static void PlayMusic(string fileName)
    {
        PlayMusic(fileName, true, 1);
    }
	
    public static void PlayMusic(string fileName, bool loop)
    {
        PlayMusic(fileName, loop, 1);
    }
    
    public static void PlayMusic(string fileName, bool loop, float pitch)
    {
        // Keeps only the last path segment as the name, so "Music/Level1/theme" gives "theme". An
        // empty path, or one made only of separators, yields no name and the call returns.
        char[] splitChars = {'\\', '/'};
        string[] strArray = fileName.Split(splitChars, System.StringSplitOptions.RemoveEmptyEntries);
        string music_name = (strArray.Length > 0)? strArray[strArray.Length - 1] : string.Empty;
        if (string.IsNullOrEmpty(music_name)) return;
		
        if (MusicAudio != null && _IsAvailable())
        {

			if (!m_MusicClipNames.Contains(music_name))
				m_MusicClipNames.Add(music_name); 

            // Set before the request so MusicAssetCallBack can reject clips from earlier requests
            // whose names differ.
            PlayingMusicName = music_name;
            m_MusicPending = true;
            m_MusicPitch = pitch;
            m_MusicLoop = loop;
			// The full path goes to the asset model, while only the bare name is kept for matching
			// in the callback.
			m_AssetModel.GetAsset(fileName, MusicAssetCallBack);
        }
    }
    
    private static void MusicAssetCallBack(Object asset)
    {	
        AudioClip clip = asset as AudioClip;
        if (clip == null || clip.name != PlayingMusicName) return;
        m_MusicPending = false;

        AudioSource source = MusicAudio;
        source.pitch = m_MusicPitch;
        source.loop	 = m_MusicLoop;
        source.clip = clip;
        source.volume = MusicVolume;

        source.Play();
    }


    // Music fading ***********************************************************************
    public static void FadeIn(float duration, string clipName)
    {
        FadeIn(duration, clipName, true, 1);
    }
	
    public static void FadeIn(float duration, string clipName, bool loop)
    {
        FadeIn(duration, clipName, loop, 1);
    }
	
    public static void FadeIn(float duration, string clipName, bool loop, float pitch)
    {
        if (string.IsNullOrEmpty(clipName)) return;

        // A zero or negative duration skips the fade and plays at once at full MusicVolume.
        if (duration <= 0)
        {
            PlayMusic(clipName, loop, pitch);
            return;
        }

        if (MusicAudio != null && _IsAvailable())
        {
			
			if (!m_MusicClipNames.Contains(clipName))
				m_MusicClipNames.Add(clipName);
			
            // Stores clipName as given, possibly with a path; FadeInCallBack compares only its
            // last segment with clip.name.
            PlayingMusicName = clipName;
            m_MusicPending = true;
            m_MusicLoop = loop;
            m_MusicPitch = pitch;
            m_FadeDuration = duration;
			m_AssetModel.GetAsset(clipName, FadeInCallBack);
        }
    }

    private static void FadeInCallBack(Object asset)
    {
        AudioClip clip = asset as AudioClip;
        string[] parts = PlayingMusicName.Split('\\', '/');
        // For PlayingMusicName "bgm/intro" the clip must be named "intro", otherwise it is
        // ignored.
        if (clip == null || clip.name != parts[parts.Length - 1]) return;
        m_MusicPending = false;

        AudioSource source = MusicAudio;
        source.Stop();
        source.pitch = m_MusicPitch;
        source.loop = m_MusicLoop;
        source.clip = clip;
        // Starts silent; Update raises the volume from 0 to MusicVolume over m_FadeDuration
        // seconds from now.
        source.volume = 0;
        m_FadeTime = Time.time + m_FadeDuration;
        m_Fading = FadeType.FadeIn;
        m_FadePack.Default();
        m_FadePack.duration = m_FadeDuration;

        source.Play();
    }

    public static void FadeOut(float duration)
    {
        if (MusicAudio != null && _IsAvailable())
        {
            // With nothing playing there is nothing to fade, so no fade state is set.
            if (!MusicAudio.isPlaying) return;
			//do not unload memory
            AudioSource source = MusicAudio;
			
            m_FadeTime = duration + Time.time;
            m_Fading = FadeType.FadeOut;
            m_FadePack.Default();
            m_FadePack.duration = duration;
        }
    }
	

    public static void FadeTo(float duration, string clipName)
    {
        FadeTo(duration, clipName, true, 1);
    }
	
    public static void FadeTo(float duration, string clipName, bool loop)
    {
        FadeTo(duration, clipName, loop, 1);
    }
	
    public static void FadeTo(float duration, string clipName, bool loop, float pitch)
    {
        if (string.IsNullOrEmpty(clipName)) return;

        if (MusicAudio != null && _IsAvailable())
        {
			if (!m_MusicClipNames.Contains(clipName))
				m_MusicClipNames.Add(clipName);
			
            // With nothing playing there is nothing to fade out, so this works the same as FadeIn.
            if (!MusicAudio.isPlaying)
            {
                FadeIn(duration, clipName, loop, pitch);
                return;
            }

            // Fetches the clip by the overload without a callback, only to confirm it exists; if
            // it does not, the current music keeps playing untouched.
            AudioClip clip = m_AssetModel.GetAsset(clipName) as AudioClip;
            if (clip == null) return;

            AudioSource source = MusicAudio;
            
            //build param
            m_FadePack.pitch = pitch;
            m_FadePack.loop	= loop;
            m_FadePack.clipName = clipName;
			m_FadePack.duration = duration;
			
			// First fades the current music out; when the time runs out, Update calls FadeIn with
			// the pack's clip, loop, pitch and the same duration.
			m_FadeTime = duration + Time.time;
            m_Fading = FadeType.FadeTo;
        }
    }

    public static void UnloadMusicAssets()
    {
        m_AssetModel.UnloadAllAsset(false);
        // Clears the music source clip after unloading through the asset model.
        MusicAudio.clip = null;
    }

    void Update()
    {
        if (m_Fading != FadeType.undefined)
        {
            if (m_FadeTime > Time.time)
            {
                // Factor is the fraction of the fade still to go. With duration 2 and 0.5 s gone,
                // it is 1.5/2 = 0.75: a fade-out plays at 0.75 × MusicVolume and a fade-in at 0.25
                // × MusicVolume.
                float factor = (m_FadeTime - Time.time) / m_FadePack.duration;
                if (m_Fading == FadeType.FadeIn) factor = 1 - factor;
                if (MusicAudio != null)
                {
                    MusicAudio.volume = MusicVolume * factor;
                }
            }
            else
            {
                // A finished fade-in just ends the fade state; the volume stays where the last
                // frame set it.
                if (m_Fading == FadeType.FadeIn) m_Fading = FadeType.undefined;
                if (m_Fading == FadeType.FadeOut)
                {
                    m_Fading = FadeType.undefined;
                    MusicAudio.Stop();
                    PlayingMusicName = string.Empty;
                    // Restores the volume after stopping so the next play is not silent.
                    MusicAudio.volume = MusicVolume;
                }
                else if (m_Fading == FadeType.FadeTo)
                {
                    m_Fading = FadeType.undefined;
                    FadeIn(m_FadePack.duration, m_FadePack.clipName, m_FadePack.loop, m_FadePack.pitch);
                }
            }
        }
        
        // Non-looping music that has finished clears PlayingMusicName, except while a requested
        // clip is still loading.
        if (MusicAudio != null && !m_MusicPending && !MusicAudio.loop && !MusicAudio.isPlaying)
            PlayingMusicName = string.Empty;
    }


    // Listener & AudioSource *************************************************************
    private void _AdjustListeners()
    {
        // The branches are empty; reading each property creates the listener and sources when they
        // don't exist yet.
        if (Listener)
        {
        }
        
        if (SoundAudio) 
        {
        }

        if (MusicAudio)
        {
        }
    }
    private static bool _IsAvailable()
    {
        // Always returns true, so the availability checks in the play and fade methods always
        // pass.
        return true;
    }


    // Properties *************************************************************************
    public static GameAudioManager Instance
    {
        get
        {
            // Creates "_CGameAudioManager", which persists across scene loads. AddComponent runs
            // Awake at once, which sets m_Instance, so the value returned is the new manager.
            if (m_Instance == null && m_ManagerObject == null)
            {
                m_ManagerObject = new GameObject("_CGameAudioManager");
                DontDestroyOnLoad(m_ManagerObject);
                m_ManagerObject.AddComponent<GameAudioManager>();
            }
            
            return m_Instance;
        }
    }

    public static AudioListener Listener
    {
        get
        {
            // Reuses any AudioListener in the scene and moves the manager, and so its child
            // sources, to its position; without one, a listener is added to the manager itself.
            if (m_Listener == null)
            {
                m_Listener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
                if (m_Listener != null)
                {
                    Instance.gameObject.transform.position = m_Listener.transform.position;
                }
                else
                {
                    m_Listener = m_Instance.gameObject.AddComponent<AudioListener>() as AudioListener;
                }
            }
            
            return m_Listener;
        }
    }
    
    //sound audio
    public static float SoundVolume
    {
        // Read from PlayerPrefs only once, defaulting to 1 when no value is stored.
        get {
            if(!m_SLoaded){
                m_SLoaded = true;
                m_SoundVolume = PlayerPrefs.GetFloat(m_SoundKey, 1);
            }
            return m_SoundVolume;
        }
        set {
            // The early return compares the raw value; values are then clamped to [0, 1], so 1.5
            // is stored as 1 and -0.2 as 0.
            if (m_SoundVolume == value) return;
            m_SLoaded = true;
            
            float s_value = value;
            if (s_value < 0) s_value = 0;
            if (s_value > 1) s_value = 1;
            
            m_SoundVolume = s_value;
            SoundAudio.volume = m_SoundVolume;
            PlayerPrefs.SetFloat(m_SoundKey, m_SoundVolume);
        }
    }
    
    private static AudioSource SoundAudio 
    {
        get 
        {
            if (Instance == null) return null;
            
            if (m_SoundPlayer == null)
            {
                // Created lazily as a child of the manager at its local origin and kept across
                // scene loads.
                m_SoundPlayer = new GameObject("_ManagerSoundPlayer");
                m_SoundPlayer.transform.parent = Instance.gameObject.transform;
                m_SoundPlayer.transform.localPosition = Vector3.zero;
                m_SoundPlayer.AddComponent<AudioSource>();
                m_SoundPlayer.audio.volume = MusicVolume;
                DontDestroyOnLoad(m_SoundPlayer);
            }
            
            if (m_SoundPlayer == null) return null;
            return m_SoundPlayer.audio;
        }
    }

	//get / set music volume
    public static float MusicVolume
    {
        // Read once from PlayerPrefs, defaulting to 1.
        get {
            if(!m_MLoaded){
                m_MLoaded = true;
                m_MusicVolume = PlayerPrefs.GetFloat(m_MusicKey, 1);
            }
            return m_MusicVolume;
        }
        
        set {
            if (m_MusicVolume == value) return;
            m_MLoaded = true;
            
            // Clamped to [0, 1] before it is applied to the music source and persisted.
            float m_Value = value;
            if (m_Value < 0) m_Value = 0;
            if (m_Value > 1) m_Value = 1;
            
            m_MusicVolume = m_Value;
            MusicAudio.volume = m_MusicVolume;
			PlayerPrefs.SetFloat(m_MusicKey, m_MusicVolume);
        }
    }
    
    private static AudioSource MusicAudio
    {
        get 
        {
            if (Instance == null) return null;
            if (m_MusicPlayer == null)
            {
                // Created lazily as a child of the manager at its local origin and kept across
                // scene loads; it starts at MusicVolume.
                m_MusicPlayer = new GameObject("_ManagerMusicPlayer");
                m_MusicPlayer.transform.parent = Instance.gameObject.transform;
                m_MusicPlayer.transform.localPosition = Vector3.zero;
                m_MusicPlayer.AddComponent<AudioSource>();
                m_MusicPlayer.audio.volume = MusicVolume;
                DontDestroyOnLoad(m_MusicPlayer);
            }
            
            if (m_MusicPlayer == null) 
                return null;
            
            return m_MusicPlayer.audio;
        }
    }

    void OnApplicationPause()
    {
        // Flushes the volume values that the setters wrote to PlayerPrefs.
        PlayerPrefs.Save();
    }
}
