// Stand-in of the Unity engine (UnityEngine.Animation): plays clips on the host's time and fires their events, draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }

    /// <summary>
    /// The legacy animation component. Each clip has a state; a playing state's time moves by deltaTime * speed every
    /// frame (the Engine's ticker), its clip's AnimationEvents are sent as the time passes them, and a Once clip stops at
    /// its length. A blank placeholder clip has length 0, so it ends on the next frame. Cross-fades switch at once.
    /// </summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Animation;
        [SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
        [SerializeField] WrapMode m_WrapMode = WrapMode.Default;
        [SerializeField] bool m_PlayAutomatically = true;
        [SerializeField] AnimationCullingType m_CullingType = AnimationCullingType.BasedOnRenderers;

        [NonSerialized] List<AnimationState> m_States = new List<AnimationState>();
        [NonSerialized] AnimationClip[] m_StatesOf;     // the clip list m_States was made from
        [NonSerialized] bool m_Touched;                 // a script played or stopped something before the first frame
        [NonSerialized] bool m_FirstTickDone;
        [NonSerialized] AnimationState m_Queued;

        public Animation()
        {
            Engine.AddTicker(this, Tick);
        }

        /// <summary>The default clip, played by Play() and, with playAutomatically, on the first frame.</summary>
        public AnimationClip clip
        {
            get { return m_Animation; }
            set { m_Animation = value; }
        }

        public bool playAutomatically
        {
            get { return m_PlayAutomatically; }
            set { m_PlayAutomatically = value; }
        }

        /// <summary>Used by the states whose own wrapMode is Default.</summary>
        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        public AnimationCullingType cullingType
        {
            get { return m_CullingType; }
            set { m_CullingType = value; }
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in States)
                    if (s.m_Name == name) return s;
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States)
                    if (s.m_Enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.m_Enabled;
        }

        /// <summary>Adds the clip as the state newName, replacing a state of that name; a clip named otherwise is copied under newName.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                Debug.LogError("Animation.AddClip: the clip to add as '" + newName + "' is null.");
                return;
            }
            if (clip.name != newName) clip = clip.CopyNamed(newName);
            List<AnimationState> states = States;
            List<AnimationClip> clips = new List<AnimationClip>(m_Animations);
            AnimationState s = this[newName];
            if (s != null)
            {
                int i = clips.IndexOf(s.m_Clip);
                if (i >= 0) clips[i] = clip;
                else clips.Add(clip);
                s.m_Clip = clip;
            }
            else
            {
                clips.Add(clip);
                states.Add(new AnimationState(this, clip, newName));
            }
            m_Animations = clips.ToArray();
            m_StatesOf = m_Animations;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s == null ? null : s.m_Clip;
        }

        /// <summary>Plays the default clip.</summary>
        public bool Play()
        {
            m_Touched = true;
            if (m_Animation == null) return false;
            AnimationState found = null;
            foreach (AnimationState s in States)
                if (s.m_Clip == m_Animation) { found = s; break; }
            if (found == null) found = this[m_Animation.name];
            if (found == null)
            {
                AddClip(m_Animation, m_Animation.name);
                found = this[m_Animation.name];
            }
            return Play(found.m_Name, PlayMode.StopSameLayer);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        /// <summary>Starts the state where its time is (a state that is already playing goes on) and stops the others of its layer, or all.</summary>
        public bool Play(string animation, PlayMode mode)
        {
            m_Touched = true;
            AnimationState target = this[animation];
            if (target == null)
            {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in States.ToArray())
                if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer)) s.Halt();
            if (m_Queued == target) m_Queued = null;
            target.Begin();
            return true;
        }

        public void CrossFade(string animation)
        {
            Play(animation, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation, PlayMode.StopSameLayer);
        }

        /// <summary>PlayNow plays at once; CompleteOthers waits until nothing else plays.</summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
                return null;
            }
            if (queue == QueueMode.CompleteOthers && isPlaying) m_Queued = s;
            else Play(animation, PlayMode.StopSameLayer);
            return s;
        }

        public void Stop()
        {
            m_Touched = true;
            m_Queued = null;
            foreach (AnimationState s in States.ToArray()) s.Halt();
        }

        public IEnumerator GetEnumerator()
        {
            return States.ToArray().GetEnumerator();
        }

        List<AnimationState> States
        {
            get
            {
                if (m_StatesOf != m_Animations) SyncStates();
                return m_States;
            }
        }

        /// <summary>Makes one state per clip of m_Animations (set by a view or copied by Instantiate), keeping the states already made.</summary>
        void SyncStates()
        {
            List<AnimationState> old = m_States;
            m_States = new List<AnimationState>();
            if (m_Animations == null) m_Animations = new AnimationClip[0];
            foreach (AnimationClip c in m_Animations)
            {
                if (c == null) continue;
                AnimationState s = null;
                foreach (AnimationState o in old)
                    if (o.m_Clip == c) { s = o; break; }
                m_States.Add(s ?? new AnimationState(this, c, c.name));
            }
            foreach (AnimationState o in old)
                if (!m_States.Contains(o)) o.m_Removed = true;
            m_StatesOf = m_Animations;
        }

        void Tick(float deltaTime)
        {
            if (!m_FirstTickDone)
            {
                m_FirstTickDone = true;
                if (m_PlayAutomatically && !m_Touched && m_Animation != null) Play();
            }
            foreach (AnimationState s in States.ToArray())
                if (s.m_Enabled && !s.m_Removed) s.Advance(deltaTime);
            if (m_Queued != null && !isPlaying)
            {
                string name = m_Queued.m_Name;
                m_Queued = null;
                Play(name, PlayMode.StopSameLayer);
            }
        }

        internal void SendEvent(AnimationEvent evt)
        {
            if (gameObject != null && !string.IsNullOrEmpty(evt.functionName))
                gameObject.SendMessage(evt.functionName, evt, SendMessageOptions.DontRequireReceiver);
        }
    }
}
