// Replacement of NGUI's UITweener (a Unity plug-in no registry serves): the tween base, run by its Update on game or real time.
using UnityEngine;

/// <summary>
/// Base of the tweens. While enabled it advances its factor by the elapsed time over duration (after
/// delay; real time if ignoreTimeScale), eases it by method and samples it. A Once tween that reaches
/// its end calls onFinished, sends callWhenFinished to eventReceiver, then disables itself unless one
/// of them restarted it; Loop and PingPong tweens run until disabled. As in NGUI 2.x.
/// </summary>
public abstract class UITweener : IgnoreTimeScale
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public bool steeperCurves = false;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	[System.NonSerialized] bool mStarted;
	[System.NonSerialized] float mStartTime;
	[System.NonSerialized] float mDuration;
	[System.NonSerialized] float mAmountPerDelta = 1f;
	[System.NonSerialized] float mFactor;

	/// <summary>Factor change per second: 1 / duration, negative while playing in reverse.</summary>
	float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	void Start() { Update(); }

	void Update()
	{
		float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
		float time = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			// Stays enabled if a callback above played it again.
			if ((mFactor == 1f && mAmountPerDelta > 0f) || (mFactor == 0f && mAmountPerDelta < 0f)) enabled = false;
		}
		else Sample(mFactor, false);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		mStarted = false;
	}

	/// <summary>Applies the tween at factor (0 = from, 1 = to) through the easing method.</summary>
	internal void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn)
		{
			val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
			if (steeperCurves) val *= val;
		}
		else if (method == Method.EaseOut)
		{
			val = Mathf.Sin(0.5f * Mathf.PI * val);
			if (steeperCurves) { val = 1f - val; val = 1f - val * val; }
		}
		else if (method == Method.EaseInOut)
		{
			const float pi2 = Mathf.PI * 2f;
			val = val - Mathf.Sin(val * pi2) / pi2;
			if (steeperCurves)
			{
				val = val * 2f - 1f;
				float sign = Mathf.Sign(val);
				val = 1f - Mathf.Abs(val);
				val = 1f - val * val;
				val = sign * val * 0.5f + 0.5f;
			}
		}
		OnUpdate(val, isFinished);
	}

	/// <summary>Plays the tween forward (from → to) or in reverse from where it is.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	/// <summary>Goes back to the start of the current direction (from when forward, to when reversed) and samples it.</summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>The T tween of go (added if missing), restarted from the beginning over duration, forward, once.</summary>
	internal static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}
}
