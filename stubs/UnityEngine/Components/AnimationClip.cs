// Stand-in of the Unity engine (UnityEngine.AnimationClip, AnimationEvent, AnimationCurve): a clip is its length and its events; curves only give it a length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A blank clip (a placeholder for art this build does not hold) has length 0.</summary>
    public sealed class AnimationClip : Object
    {
        [NonSerialized] float m_Length;
        [NonSerialized] internal List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip() { }

        public float length { get { return m_Length; } }

        /// <summary>A clip described by a Resources/&lt;path&gt;.anim file, JSON {"length": seconds}: the art's length, no curves.</summary>
        internal static AnimationClip Load(string name, string json)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = name;
            using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(json))
                clip.m_Length = doc.RootElement.GetProperty("length").GetSingle();
            return clip;
        }

        /// <summary>Keeps the events ordered by time; events of equal time keep the order they were added in.</summary>
        public void AddEvent(AnimationEvent evt)
        {
            int i = m_Events.Count;
            while (i > 0 && m_Events[i - 1].time > evt.time) i--;
            m_Events.Insert(i, evt);
        }

        /// <summary>Only the curve's time span is kept: the clip lasts at least until its last key.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve != null && curve.m_EndTime > m_Length) m_Length = curve.m_EndTime;
        }

        internal AnimationClip CopyNamed(string newName)
        {
            AnimationClip copy = new AnimationClip();
            copy.name = newName;
            copy.m_Length = m_Length;
            copy.m_Events.AddRange(m_Events);
            return copy;
        }
    }

    /// <summary>Sent by SendMessage to the Animation's GameObject when its clip's time passes it.</summary>
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = string.Empty;
        public string stringParameter = string.Empty;
        public int intParameter;
    }

    public sealed class AnimationCurve
    {
        internal float m_EndTime;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            AnimationCurve curve = new AnimationCurve();
            curve.m_EndTime = Mathf.Max(timeStart, timeEnd);
            return curve;
        }
    }
}
