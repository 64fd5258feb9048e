using UnityEngine;

/// <summary>
/// Counts the UILabel on its object from one number to another over a time, showing whole numbers,
/// and calls back when the count is done. MaxNum is the number counted to.
/// </summary>
public class UICountLabel : MonoBehaviour
{
	public delegate void CountLabelCallBack(UICountLabel countLabel);

	private float m_StartNum = 0f;
	private float m_MaxNum = 0f;
	private float m_Duration = 0f;
	private float m_Elapsed = 0f;
	private bool m_Counting = false;
	private bool m_Pause = false;
	private CountLabelCallBack m_OnFinish;

	public float MaxNum
	{
		get { return m_MaxNum; }
	}

	/// <summary>
	/// While true the count holds where it is.
	/// </summary>
	public bool PauseCounter
	{
		set { m_Pause = value; }
	}

	public GameObject TargetLabel
	{
		get { return gameObject; }
	}

	public void StartCountLabel(float startNum, float maxNum, float duration, CountLabelCallBack onFinish = null)
	{
		m_StartNum = startNum;
		m_MaxNum = maxNum;
		m_Duration = duration;
		m_Elapsed = 0f;
		m_OnFinish = onFinish;
		m_Counting = true;
		Show(startNum);
	}

	/// <summary>
	/// Stops the count where it is and calls onStop, if given, in place of the finish callback.
	/// </summary>
	public void StopCountLabel(CountLabelCallBack onStop)
	{
		m_Counting = false;
		m_OnFinish = null;
		if (onStop != null)
		{
			onStop(this);
		}
	}

	void Update()
	{
		if (!m_Counting || m_Pause)
		{
			return;
		}
		m_Elapsed += Time.deltaTime;
		if (m_Elapsed < m_Duration)
		{
			Show(Mathf.Lerp(m_StartNum, m_MaxNum, m_Elapsed / m_Duration));
			return;
		}
		m_Counting = false;
		Show(m_MaxNum);
		CountLabelCallBack onFinish = m_OnFinish;
		m_OnFinish = null;
		if (onFinish != null)
		{
			onFinish(this);
		}
	}

	void Show(float num)
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null)
		{
			label.text = ((int)num).ToString();
		}
	}
}
