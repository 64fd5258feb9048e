// Stand-in of the Unity engine (UnityEngine.AnimationState): one clip's playback in an Animation, timed by the host's frames.
using System;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal Animation m_Animation;
        internal AnimationClip m_Clip;
        internal string m_Name;
        internal bool m_Enabled;
        internal bool m_Removed;
        float m_Time;
        bool m_FromStart;     // the next advance also fires the events at the start time
        int m_Run;            // changes when the state is started, stopped or its time set, so an advance can tell

        public float speed = 1f;
        public float weight;
        public int layer;
        public WrapMode wrapMode = WrapMode.Default;
        public AnimationBlendMode blendMode = AnimationBlendMode.Blend;

        internal AnimationState(Animation animation, AnimationClip clip, string name)
        {
            m_Animation = animation;
            m_Clip = clip;
            m_Name = name;
        }

        public string name { get { return m_Name; } }
        public AnimationClip clip { get { return m_Clip; } }
        public float length { get { return m_Clip == null ? 0f : m_Clip.length; } }

        /// <summary>Setting it true plays the state without stopping others; false pauses it where it is.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (value && !m_Enabled) { m_FromStart = true; m_Run++; }
                m_Enabled = value;
            }
        }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; m_FromStart = true; m_Run++; }
        }

        public float normalizedTime
        {
            get
            {
                float l = length;
                return l == 0f && m_Time == 0f ? 0f : m_Time / l;
            }
            set { time = value * length; }
        }

        /// <summary>False once the state is gone (its Animation destroyed or the clip list replaced), as Unity's TrackedReference.</summary>
        public static implicit operator bool(AnimationState state)
        {
            return !ReferenceEquals(state, null) && !state.m_Removed && state.m_Animation != null;
        }

        internal void Begin()
        {
            if (!m_Enabled) { m_FromStart = true; m_Run++; }
            m_Enabled = true;
            weight = 1f;
        }

        internal void Halt()
        {
            m_Enabled = false;
            m_Time = 0f;
            m_Run++;
        }

        WrapMode Wrap
        {
            get
            {
                WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : m_Animation.wrapMode;
                return mode == WrapMode.Default ? WrapMode.Once : mode;
            }
        }

        /// <summary>One frame: moves the time, sends the events passed, wraps or stops at the end.</summary>
        internal void Advance(float deltaTime)
        {
            int run = m_Run;
            float from = m_Time;
            bool fromStart = m_FromStart;
            m_FromStart = false;
            m_Time += deltaTime * speed;
            float l = length;
            WrapMode mode = Wrap;
            if (speed < 0f)
            {
                if (m_Time <= 0f && mode == WrapMode.Once) Halt();
                return;
            }
            if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
            {
                if (l <= 0f)
                {
                    if (fromStart) Fire(from, from, true, run);
                    return;
                }
                while (m_Time >= l)
                {
                    if (!Fire(from, l, fromStart, run)) return;
                    m_Time -= l;
                    from = 0f;
                    fromStart = true;
                }
                Fire(from, m_Time, fromStart, run);
                return;
            }
            if (from <= l && !Fire(from, m_Time < l ? m_Time : l, fromStart, run)) return;
            if (mode == WrapMode.Once && (l <= 0f || speed > 0f && m_Time >= l)) Halt();
        }

        /// <summary>Sends the events in (from, to], or [from, to] when fromStart; false when an event restarted or stopped the state.</summary>
        bool Fire(float from, float to, bool fromStart, int run)
        {
            if (m_Clip == null) return true;
            foreach (AnimationEvent evt in m_Clip.m_Events.ToArray())
            {
                if (evt.time > to) break;
                if (evt.time < from || evt.time == from && !fromStart) continue;
                m_Animation.SendEvent(evt);
                if (m_Run != run || !m_Enabled || !this) return false;
            }
            return true;
        }
    }
}
