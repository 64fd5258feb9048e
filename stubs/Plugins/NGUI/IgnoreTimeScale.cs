// Replacement of NGUI's IgnoreTimeScale (a Unity plug-in no registry serves): a behaviour that measures time unaffected by Time.timeScale.
using UnityEngine;

/// <summary>Base of behaviours that run on real time, unaffected by Time.timeScale.</summary>
public class IgnoreTimeScale : MonoBehaviour
{
	[System.NonSerialized] float mTimeStart;
	[System.NonSerialized] bool mTimeStarted;

	protected virtual void OnEnable()
	{
		mTimeStarted = true;
		mTimeStart = Time.realtimeSinceStartup;
	}

	/// <summary>Measures the real time since the previous call (at most a second) and returns it.</summary>
	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		float delta = mTimeStarted ? Mathf.Min(1f, Mathf.Max(0f, now - mTimeStart)) : 0f;
		mTimeStarted = true;
		mTimeStart = now;
		return delta;
	}
}
