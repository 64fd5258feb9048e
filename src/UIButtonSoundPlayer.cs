using UnityEngine;

/// <summary>
/// Plays a sound through GameAudioManager when its button is clicked; the clip is named by its
/// Resources path.
/// </summary>
public class UIButtonSoundPlayer : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
	}

	public string clipName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick && !string.IsNullOrEmpty(clipName))
		{
			GameAudioManager.PlaySound(clipName);
		}
	}
}
