using System.Collections.Generic;
using UnityEngine;

namespace Assets.XLua.Scripts
{
    /// <summary>
    /// The swing trail of a weapon dummy: while m_turnOn, it keeps the points the dummy passed
    /// through in the last moments; turned off, the points run out.
    /// </summary>
    public class XMotionTrail : MonoBehaviour
    {
        private const float TrailLifeTime = 0.2f;

        public bool m_turnOn;

        private List<Vector3> m_Points = new List<Vector3>();
        private List<float> m_Times = new List<float>();

        void LateUpdate()
        {
            float now = Time.time;
            while (m_Times.Count > 0 && now - m_Times[0] > TrailLifeTime)
            {
                m_Points.RemoveAt(0);
                m_Times.RemoveAt(0);
            }
            if (m_turnOn)
            {
                m_Points.Add(transform.position);
                m_Times.Add(now);
            }
        }
    }
}
