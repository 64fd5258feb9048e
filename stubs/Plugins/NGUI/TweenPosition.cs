// Replacement of NGUI's TweenPosition (a Unity plug-in no registry serves): tweens the local position of a transform.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	Vector3 position
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }
}
