// Stand-in of the Unity engine (UnityEngine.AudioClip, AudioSource, AudioListener): plays nothing; a source counts as playing for its clip's length on the host's time.
using System;

namespace UnityEngine
{
    /// <summary>A blank clip (a placeholder for a sound this build does not hold) has length 0.</summary>
    public sealed class AudioClip : Object
    {
        [NonSerialized] float m_Length;

        public float length { get { return m_Length; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        public float pitch = 1f;
        public bool loop;

        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] float m_StartTime;
        [NonSerialized] float m_PausedAt;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        /// <summary>True from Play until the clip's length has passed (a blank clip: not at all); a looping clip plays until Stop.</summary>
        public bool isPlaying
        {
            get { return m_Playing && !m_Paused && m_Clip != null && (loop || Elapsed < m_Clip.length); }
        }

        /// <summary>The playback position in the clip, in seconds.</summary>
        public float time
        {
            get
            {
                if (!m_Playing || m_Clip == null) return 0f;
                float t = Elapsed;
                float l = m_Clip.length;
                if (loop) return l > 0f ? Mathf.Repeat(t, l) : 0f;
                return t < l ? t : 0f;
            }
        }

        float Elapsed
        {
            get { return m_Paused ? m_PausedAt : (Time.time - m_StartTime) * Mathf.Abs(pitch); }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_PausedAt = Elapsed;
            m_Paused = true;
        }

        public void PlayOneShot(AudioClip clip) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
