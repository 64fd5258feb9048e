/*
 * Runs a page's enter or leave step as a timed wait. A coroutine waits durationSec and then calls
 * the handler with this component. After a leave, the GameObject is destroyed unless CancelDestroy
 * was called first. Disabling the component also destroys the object at once.
 */
using UnityEngine;
using System.Collections;

public class UIPageControl : MonoBehaviour, UIPageAnimation
{
	public float durationSec = 0f;
	private bool destroyAct = true;

	void OnDisable()
	{
		SelfDestroy(0);
	}
	#region implements from UIPageAnimation
	public virtual void LeaveFunction(UIPageEventHandler fn)
	{
		// This overload ignores durationSec and waits zero seconds before the handler and the
		// destroy.
		StartCoroutine(WaitForLeave(fn, 0));
	}

	public virtual void StartFunction(UIPageEventHandler fn, float durationTime)
	{
		durationSec = durationTime;
		StartUIPageAnimation(fn);
	}

	public virtual void LeaveFunction(UIPageEventHandler fn, float durationTime)
	{
		durationSec = durationTime;
		LeaveUIPageAnimation(fn);
	}

	#endregion

	public void StartUIPageAnimation(UIPageEventHandler onFinished)
	{
		StartCoroutine(WaitForStart(onFinished, durationSec));
	}

	public void LeaveUIPageAnimation(UIPageEventHandler onFinished)
	{
		StartCoroutine(WaitForLeave(onFinished, durationSec));
	}

	public void CancelDestroy()
	{
		destroyAct = false;
	}

	IEnumerator WaitForLeave(UIPageEventHandler fn, float waitSec) 
	{
		yield return new WaitForSeconds(waitSec);
		if (fn != null)
		{
			fn(this);
		}

		if ( destroyAct )
		{
			// The destroy delay is counted again from the callback. With waitSec 0.5, the handler
			// runs at 0.5 s and the object goes at about 1 s.
			SelfDestroy(waitSec);
		}
	}

	IEnumerator WaitForStart(UIPageEventHandler fn, float waitSec) 
	{
		yield return new WaitForSeconds(waitSec);
		if (fn != null)
		{
			fn(this);
		}
	}

	private void SelfDestroy(float delaySec)
	{
		if (this)
		{
			Destroy(gameObject, delaySec);
		}
	}
}
