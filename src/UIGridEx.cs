using UnityEngine;

/// <summary>
/// Lays out its active children in a grid, in their order under it: maxPerLine to a row (0 for one
/// row), cellWidth apart across and cellHeight apart down, the first at its origin. It lays them out
/// on its first frame and on the frame after repositionNow is set.
/// </summary>
public class UIGridEx : MonoBehaviour
{
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			Reposition();
		}
	}

	void Reposition()
	{
		repositionNow = false;
		int index = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			int x = maxPerLine > 0 ? index % maxPerLine : index;
			int y = maxPerLine > 0 ? index / maxPerLine : 0;
			child.localPosition = new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z);
			index++;
		}
	}
}
