using UnityEngine;

/// <summary>
/// Moves the UISlider on its object from startNum to endNum over a time, as shares of maxNum, and
/// calls back when it gets there.
/// </summary>
public class UICountSlider : MonoBehaviour
{
	public delegate void CountSliderCallBack(UICountSlider countSlider);

	private float m_StartNum = 0f;
	private float m_EndNum = 0f;
	private float m_MaxNum = 0f;
	private float m_Duration = 0f;
	private float m_Elapsed = 0f;
	private bool m_Counting = false;
	private CountSliderCallBack m_OnFinish;

	public float EndNum
	{
		get { return m_EndNum; }
	}

	public float MaxNum
	{
		get { return m_MaxNum; }
	}

	public GameObject TargetSlider
	{
		get { return gameObject; }
	}

	public void StartCountSlider(float startNum, float endNum, float maxNum, float duration, CountSliderCallBack onFinish)
	{
		m_StartNum = startNum;
		m_EndNum = endNum;
		m_MaxNum = maxNum;
		m_Duration = duration;
		m_Elapsed = 0f;
		m_OnFinish = onFinish;
		m_Counting = true;
		Show(startNum);
	}

	/// <summary>
	/// Stops the slider where it is and calls onStop, if given, in place of the finish callback.
	/// </summary>
	public void StopCountSlider(CountSliderCallBack onStop)
	{
		m_Counting = false;
		m_OnFinish = null;
		if (onStop != null)
		{
			onStop(this);
		}
	}

	/// <summary>
	/// Puts the slider at the end of the last count.
	/// </summary>
	public void DisplayEndingValue()
	{
		Show(m_EndNum);
	}

	void Update()
	{
		if (!m_Counting)
		{
			return;
		}
		m_Elapsed += Time.deltaTime;
		if (m_Elapsed < m_Duration)
		{
			Show(Mathf.Lerp(m_StartNum, m_EndNum, m_Elapsed / m_Duration));
			return;
		}
		m_Counting = false;
		Show(m_EndNum);
		CountSliderCallBack onFinish = m_OnFinish;
		m_OnFinish = null;
		if (onFinish != null)
		{
			onFinish(this);
		}
	}

	void Show(float num)
	{
		UISlider slider = GetComponent<UISlider>();
		if (slider != null)
		{
			slider.sliderValue = m_MaxNum > 0f ? num / m_MaxNum : 0f;
		}
	}
}
