// Replacement of NGUI's SpringPosition (a Unity plug-in no registry serves): springs the transform towards a target position.
using UnityEngine;

/// <summary>While enabled, moves the local (or world) position towards target, closing the gap at rate strength per second; stops when there.</summary>
public class SpringPosition : IgnoreTimeScale
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	public bool ignoreTimeScale = false;

	void Update()
	{
		float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
		float t = 1f - (float)System.Math.Exp(-strength * delta);
		Vector3 pos = worldSpace ? transform.position : transform.localPosition;
		pos = Vector3.Lerp(pos, target, t);
		if ((pos - target).sqrMagnitude < 0.0001f) { pos = target; enabled = false; }
		if (worldSpace) transform.position = pos;
		else transform.localPosition = pos;
	}
}
