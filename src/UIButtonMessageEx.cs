using UnityEngine;

/// <summary>
/// Sends functionName to target (its own object if none), with this button's object as the argument,
/// once the button has been held down for longPressDuration seconds.
/// </summary>
public class UIButtonMessageEx : MonoBehaviour
{
	public enum Trigger
	{
		OnLongPress,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnLongPress;
	public float longPressDuration = 0.5f;

	private bool m_Pressed = false;
	private float m_PressTime = 0f;

	void OnPress(bool isPressed)
	{
		m_Pressed = isPressed && enabled;
		m_PressTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		if (m_Pressed && trigger == Trigger.OnLongPress && Time.realtimeSinceStartup - m_PressTime >= longPressDuration)
		{
			// One press sends once; the button must be released and pressed again.
			m_Pressed = false;
			Send();
		}
	}

	void OnDisable()
	{
		m_Pressed = false;
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		if (target == null)
		{
			target = gameObject;
		}
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
