/*
 * Grid cell for path finding, holding its rectangle, list index, linked neighbours and obstacle
 * count; any nonzero count marks it as an obstacle.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFindNode
{
	public Rect m_Rect = new Rect(0f, 0f, 0f, 0f);

	public int m_iIndexInList;

	public List<PathFindNode> m_arLinkNodeList;

	public int zone = -1;

	public int ObstacleCount;

	public bool m_check;

	public bool a_check;

	public bool m_bIsObstacle
	{
		get
		{
			return this.ObstacleCount != 0;
		}
	}
}
