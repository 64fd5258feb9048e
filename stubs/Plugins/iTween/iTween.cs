// Replacement of iTween (a Unity plug-in no registry serves): MoveTo, interpolated in an added iTween component's Update on the engine's time.
using System.Collections;
using UnityEngine;

/// <summary>
/// The part of iTween the game calls: MoveTo with "position", "isLocal", "time" and "easeType"
/// arguments made by Hash. The move runs in an iTween component added to the object, which
/// removes itself at the end; a new MoveTo on the object replaces a running one, as iTween's do.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutExpo }

	[SerializeField] Vector3 position;
	[SerializeField] bool isLocal;
	[SerializeField] float time = 1f;
	[SerializeField] EaseType easeType = EaseType.easeOutExpo;

	[System.NonSerialized] Vector3 mFrom;
	[System.NonSerialized] float mElapsed;
	[System.NonSerialized] bool mRunning;
	[System.NonSerialized] bool mStopped;

	/// <summary>A table of name / value pairs: Hash("time", 0.5f, "isLocal", true…).</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2) table.Add(args[i], args[i + 1]);
		return table;
	}

	/// <summary>Moves target to args["position"] over args["time"] seconds (1 by default), eased by args["easeType"].</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		if (target == null || args == null) return;
		foreach (iTween old in target.GetComponents<iTween>())
		{
			old.mStopped = true;
			Destroy(old);
		}
		iTween tween = target.AddComponent<iTween>();
		if (args["position"] is Vector3) tween.position = (Vector3)args["position"];
		if (args["isLocal"] is bool) tween.isLocal = (bool)args["isLocal"];
		if (args["time"] != null) tween.time = System.Convert.ToSingle(args["time"]);
		if (args["easeType"] is EaseType) tween.easeType = (EaseType)args["easeType"];
	}

	Vector3 Position
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set { if (isLocal) transform.localPosition = value; else transform.position = value; }
	}

	void Update()
	{
		if (mStopped) return;
		if (!mRunning)
		{
			mRunning = true;
			mFrom = Position;
			mElapsed = 0f;
		}
		mElapsed += Time.deltaTime;
		float t = time > 0f ? Mathf.Clamp01(mElapsed / time) : 1f;
		float eased = easeType == EaseType.easeOutExpo ? 1f - Mathf.Pow(2f, -10f * t) : t;
		if (t >= 1f) eased = 1f;
		Position = mFrom + (position - mFrom) * eased;
		if (t >= 1f)
		{
			mStopped = true;
			Destroy(this);
		}
	}
}
