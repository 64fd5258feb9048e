/*
 * Fills a list button's main label with the given text. For an activity whose type is 7 or higher
 * it also fills the sub label with a formatted parameter value and makes it fade in and out.
 */
using UnityEngine;
using Game;

public class ListButtonProperty : MonoBehaviour 
{
	#region public property
	public int Index { get { return _index; } set { _index = value; } }
#endregion

	#region private property
	private int				_index		= -1;
	private Activity		_activity	= null;
	private string			_mainStr	= string.Empty;
	private string			_subStr		= string.Empty;
	#endregion

	#region public UI widget
	public UILabel mainLabel;
	public UILabel subLabel;
#endregion
	
	#region private parameter
	private int CardActivityStartIndex = 7;
	private int numIndex = 1;
	private float denominator = 100.0f;
	private int[] activityStrID = new int[] {
			5000146,
			5000147,
			5000148,
			5000149,
			5000150
	};
	#endregion
	
	#region public method
	public string pushPage = string.Empty;
	public string functionName = string.Empty;
	#endregion

	void Start()
	{
	}

	public void DisplayInfo(string mainStr, Activity activity)
	{
		_mainStr = mainStr;
		mainLabel.text = _mainStr;
		_activity = activity;

		// A null activity or a type below 7 clears the sub text and adds no tween.
		if (_activity == null || (int)_activity.Info.m_Type < CardActivityStartIndex)
		{
			_subStr = string.Empty;
		}
		else
		{
			_subStr = GenerateActivityInfoStr(activity);
		}
		subLabel.text = _subStr;

		if (_subStr != string.Empty)
		{
			AddSubLabelTween();
		}
	}

	private string GenerateActivityInfoStr(Activity activity)
	{
		// Divides m_Parameters[1] by 100, so 250 gives 2.5; types 7 to 11 select the five string
		// IDs in order.
		float parameter = (float)activity.Info.m_Parameters[numIndex] / denominator;
		return string.Format(MainUIGeneral.FormatString(activityStrID[(int)activity.Info.m_Type - CardActivityStartIndex]), parameter);
	}

	private void AddSubLabelTween()
	{
		// Any earlier TweenColor is removed first so repeated calls don't stack tweens.
		TweenColor subLabelTC = subLabel.gameObject.GetComponent<TweenColor>();
		if (subLabelTC != null) { Destroy(subLabelTC); }

		subLabelTC = subLabel.gameObject.AddComponent<TweenColor>();
		subLabelTC.style = UITweener.Style.PingPong;
		subLabelTC.method = UITweener.Method.EaseInOut;
		// Ping-pongs between the label's current color and the same color at zero alpha.
		subLabelTC.from = subLabel.color;
		Color to = subLabel.color;
		to.a = 0;
		subLabelTC.to = to;
		subLabelTC.Reset();
		subLabelTC.Play(true);
	}
}
