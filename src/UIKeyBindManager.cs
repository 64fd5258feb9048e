using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the keys bound on screen to one group at a time: of the registered key bindings, only
/// those of the group registered last are enabled, so the back key acts on the top dialog or page
/// and on nothing under it. A group that binds nothing (KeyBindEmpty) still takes the keys from the
/// groups under it. While a tutorial runs, no key is enabled.
/// </summary>
public class UIKeyBindManager
{
	/// <summary>
	/// A key binding: Target is the object it lives on, BelongGroup the dialog or page it belongs
	/// to.
	/// </summary>
	public interface KeyBindComponent
	{
		GameObject Target { get; }
		GameObject BelongGroup { get; }
		void Enable(bool enable);
	}

	private static UIKeyBindManager instance = new UIKeyBindManager();

	private List<KeyBindComponent> components = new List<KeyBindComponent>();

	public static UIKeyBindManager Instance
	{
		get { return instance; }
	}

	public void RegisterComponent(KeyBindComponent component)
	{
		// A binding registered again moves to the top.
		components.Remove(component);
		components.Add(component);
		UpdateState();
	}

	public void RemoveComponent(KeyBindComponent component)
	{
		components.Remove(component);
		UpdateState();
	}

	/// <summary>
	/// Enables the bindings of the top group and disables the others.
	/// </summary>
	public void UpdateState()
	{
		// Bindings whose object is gone without having removed themselves are dropped.
		for (int i = components.Count - 1; i >= 0; i--)
		{
			if (components[i].Target == null)
			{
				components.RemoveAt(i);
			}
		}

		GameObject topGroup = null;
		bool training = CourseManager.Instance != null && CourseManager.Instance.TrainingEnable;
		if (!training && components.Count > 0)
		{
			topGroup = components[components.Count - 1].BelongGroup;
		}

		for (int i = 0; i < components.Count; i++)
		{
			components[i].Enable(topGroup != null && components[i].BelongGroup == topGroup);
		}
	}
}
