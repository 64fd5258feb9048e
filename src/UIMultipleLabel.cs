using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One line of text made of several labels side by side, so each part can have its own colour or
/// effect. The labels are copies of the first UILabel under this object (or plain labels if it has
/// none), one a content, each starting where the one before it ends; the line starts at the given
/// position when left-aligned, else it is centred on it.
/// </summary>
public class UIMultipleLabel : MonoBehaviour
{
	private List<UILabel> m_Labels = new List<UILabel>();
	private Vector3 m_Position;
	private Vector3 m_Scale = Vector3.one;
	private bool m_LeftAligned;
	private UILabel m_Template;

	/// <summary>
	/// Adds a MultipleLabel prefab under parent and shows contents in it.
	/// </summary>
	public static UIMultipleLabel SetupMultiLabel(GameObject parent, Vector3 position, Vector3 scale, bool leftAligned, params string[] contents)
	{
		GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/MultipleLabel") as GameObject);
		UIMultipleLabel multiLabel = go.GetComponent<UIMultipleLabel>();
		if (multiLabel == null)
		{
			multiLabel = go.AddComponent<UIMultipleLabel>();
		}
		multiLabel.Show(position, scale, leftAligned, contents);
		return multiLabel;
	}

	/// <summary>
	/// The labels, one a content, in order.
	/// </summary>
	public List<UILabel> Labels
	{
		get { return m_Labels; }
	}

	/// <summary>
	/// Shows new texts where the last Show put the line.
	/// </summary>
	public string[] Contents
	{
		set
		{
			SetContents(value);
			Layout();
		}
	}

	/// <summary>
	/// Shows contents as one line at position, each label at scale (its font size).
	/// </summary>
	public void Show(Vector3 position, Vector3 scale, bool leftAligned, string[] contents)
	{
		m_Position = position;
		m_Scale = scale;
		m_LeftAligned = leftAligned;
		SetContents(contents);
		Layout();
	}

	private void SetContents(string[] contents)
	{
		if (m_Template == null)
		{
			m_Template = GetComponentInChildren<UILabel>();
			if (m_Template != null)
			{
				m_Labels.Add(m_Template);
			}
		}
		while (m_Labels.Count < contents.Length)
		{
			UILabel label;
			if (m_Template != null)
			{
				label = NGUITools.AddChild(gameObject, m_Template.gameObject).GetComponent<UILabel>();
			}
			else
			{
				label = NGUITools.AddChild(gameObject).AddComponent<UILabel>();
			}
			m_Labels.Add(label);
		}
		// Labels past the last content are taken away, so Labels always matches the contents.
		while (m_Labels.Count > contents.Length)
		{
			UILabel last = m_Labels[m_Labels.Count - 1];
			m_Labels.RemoveAt(m_Labels.Count - 1);
			if (last == m_Template)
			{
				last.text = string.Empty;
				last.enabled = false;
			}
			else
			{
				Destroy(last.gameObject);
			}
		}
		for (int i = 0; i < contents.Length; i++)
		{
			m_Labels[i].enabled = true;
			m_Labels[i].text = contents[i];
			m_Labels[i].name = "Label" + i;
		}
	}

	private void Layout()
	{
		float x = 0f;
		float[] widths = new float[m_Labels.Count];
		for (int i = 0; i < m_Labels.Count; i++)
		{
			Transform t = m_Labels[i].transform;
			t.localScale = m_Scale;
			m_Labels[i].pivot = UIWidget.Pivot.Left;
			t.localPosition = Vector3.zero;
			widths[i] = NGUIMath.CalculateRelativeWidgetBounds(transform, t).size.x;
			x += widths[i];
		}
		x = m_LeftAligned ? m_Position.x : m_Position.x - x * 0.5f;
		for (int i = 0; i < m_Labels.Count; i++)
		{
			m_Labels[i].transform.localPosition = new Vector3(x, m_Position.y, m_Position.z);
			x += widths[i];
		}
	}
}
