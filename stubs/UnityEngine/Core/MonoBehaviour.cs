// Stand-in of the Unity engine (UnityEngine.MonoBehaviour): coroutines, Invoke and the life cycle state the Engine drives.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;
        [NonSerialized] internal bool m_OnEnableCalled;

        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Engine.CallByName(this, methodName, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName, null); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, null, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, null, null); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal object m_Waiting;
        internal float m_ResumeAt;
        internal int m_ResumeFrame;
        internal bool m_Done;

        internal void Stop() { m_Done = true; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// In this stub, progress is only 0 or 1. Unity reports values in between while loading,
        /// and a scene load held by allowSceneActivation stops at 0.9.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public int priority;
        public bool allowSceneActivation = true;
        internal void SetDone() { m_Done = true; }
    }
}
