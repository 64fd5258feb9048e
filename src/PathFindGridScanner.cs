/*
 * Builds a grid of cells over an area framed by four trigger cubes and records which cells
 * obstacles cover. Init reads the cube bounds, fills m_arRectList at ten cells per unit, then
 * walks the children of the named objects. Box colliders are tested cell by cell with downward
 * rays and their cell indices go to m_arObstacleIndex. Sphere and capsule colliders are stored as
 * (x, radius, z). Init must run before CalObstacleGrid, because the box test reads the cell size
 * from the first rectangle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathFindGridScanner
{
	public float left;

	public float top;

	public float width;

	public float height;

	private int m_iGridSizeX = -1;

	private int m_iGridSizeY = -1;

	private List<Rect> m_arRectList = new List<Rect>();

	public List<Rect> m_arObstacleList = new List<Rect>();

	public List<Vector3> m_arSphereObstacleList = new List<Vector3>();

	public List<int> m_arObstacleIndex = new List<int>();

	public int SizeX
	{
		get
		{
			return this.m_iGridSizeX;
		}
	}

	public int SizeY
	{
		get
		{
			return this.m_iGridSizeY;
		}
	}

	public int Size
	{
		get
		{
			return this.m_arRectList.Count;
		}
	}

	public Rect Index(int index)
	{
		return this.m_arRectList[index];
	}

	private void _ScanBaseGrid(GameObject gameObj)
	{
		Transform transform = gameObj.transform.Find("BaseGrid");
		if (transform == null)
		{
			return;
		}
		MeshFilter meshFilter = transform.gameObject.GetComponent("MeshFilter") as MeshFilter;
		if (meshFilter == null)
		{
			return;
		}
		this.m_iGridSizeX = -1;
		this.m_iGridSizeY = -1;
		this.m_arRectList.Clear();
		// Row length comes from the next vertex that shares vertex 0's x. In an 11 by 11 vertex
		// mesh that is vertex 11, which gives 10 cells across, and 121 / 11 - 1 gives 10 rows.
		this.m_iGridSizeX = meshFilter.mesh.vertexCount;
		for (int i = 1; i < meshFilter.mesh.vertexCount; i++)
		{
			if (meshFilter.mesh.vertices[0].x == meshFilter.mesh.vertices[i].x)
			{
				this.m_iGridSizeX = i - 1;
				break;
			}
		}
		this.m_iGridSizeY = meshFilter.mesh.vertexCount / (this.m_iGridSizeX + 1) - 1;
		float scaleX = transform.localScale.x;
		float scaleZ = transform.localScale.z;
		for (int j = 0; j < this.m_iGridSizeY; j++)
		{
			for (int k = 0; k < this.m_iGridSizeX; k++)
			{
				int vertexIndex = j * (this.m_iGridSizeX + 1) + k;
				float cellWidth = meshFilter.mesh.vertices[vertexIndex].x - meshFilter.mesh.vertices[vertexIndex + 1].x;
				float cellHeight = meshFilter.mesh.vertices[vertexIndex].z - meshFilter.mesh.vertices[vertexIndex + (this.m_iGridSizeX + 1)].z;
				this.m_arRectList.Add(new Rect(meshFilter.mesh.vertices[vertexIndex + 1].x * scaleX + transform.localPosition.x, meshFilter.mesh.vertices[vertexIndex + (this.m_iGridSizeX + 1)].z * scaleZ + transform.localPosition.z, cellWidth * scaleX, cellHeight * scaleZ));
			}
		}
	}

	private void _ScanObstacle(GameObject gameObj)
	{
		Transform transform = gameObj.transform.Find("Obstacles");
		if (transform == null)
		{
			return;
		}
		this.m_arObstacleList.Clear();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!(child == null))
			{
				BoxCollider boxCollider = child.gameObject.GetComponent<BoxCollider>();
				float scaleX = child.localScale.x;
				float scaleZ = child.localScale.z;
				// Each rectangle is the scaled box shrunk by 0.1 on every side; a box 2 wide at x
				// 5 with scale 1 spans x 4.1 to 5.9. Every child must carry a BoxCollider.
				Rect obstacleRect = new Rect(child.localPosition.x - boxCollider.size.x * scaleX / 2f + 0.1f, child.localPosition.z + boxCollider.size.z * scaleZ / 2f - 0.1f, boxCollider.size.x * scaleX - 0.2f, boxCollider.size.z * scaleZ - 0.2f);
				this.m_arObstacleList.Add(obstacleRect);
			}
		}
	}

	private void scanBoxObstacle(GameObject go, List<int> list)
	{
		BoxCollider boxCollider = go.GetComponent<BoxCollider>();
		if (boxCollider != null && boxCollider.size != Vector3.zero)
		{
			Transform transform = go.transform;
			float scaleX = transform.localScale.x;
			float scaleY = transform.localScale.y;
			float scaleZ = transform.localScale.z;
			float cellWidth = this.m_arRectList[0].width;
			float cellHeight = this.m_arRectList[0].height;
			// extent is the largest full scaled box dimension, and three cells of margin are added
			// below, so the search window is generous. Cells outside the grid are skipped.
			float extent = boxCollider.size.x * scaleX;
			if (boxCollider.size.y * scaleY > extent)
			{
				extent = boxCollider.size.y * scaleY;
			}
			if (boxCollider.size.z * scaleZ > extent)
			{
				extent = boxCollider.size.z * scaleZ;
			}
			int minX = (int)((-this.left + transform.position.x - extent) / cellWidth) - 3;
			int minY = (int)((-this.top + transform.position.z - extent) / cellHeight) - 3;
			int maxX = (int)((-this.left + transform.position.x + extent) / cellWidth) + 3;
			int maxY = (int)((-this.top + transform.position.z + extent) / cellHeight) + 3;
			for (int i = minY; i != maxY; i++)
			{
				for (int j = minX; j != maxX; j++)
				{
					if (j >= 0 && j < this.m_iGridSizeX && i >= 0 && i < this.m_iGridSizeY)
					{
						if (this._ObstacleRayTest(boxCollider, j, i))
						{
							// Grid coordinates count from (left, top), but _MakeBaseGrid fills the
							// list from the opposite corner, so the index is mirrored. For 4 by 3
							// cells, x 1, y 2 gives 12 - (8 + 1 + 1) = 2. A cell is added once per
							// box covering it.
							int gridIndex = this.m_arRectList.Count - (i * this.m_iGridSizeX + j + 1);
							list.Add(gridIndex);
						}
					}
				}
			}
		}
	}

	private void _ScanObstacleInGameObject(string gameObjName)
	{
		GameObject gameObject = GameObject.Find(gameObjName);
		if (gameObject == null)
		{
			return;
		}
		// Only m_arObstacleList is cleared, so the index and sphere lists accumulate across every
		// call Init makes.
		this.m_arObstacleList.Clear();
		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			Transform child = gameObject.transform.GetChild(i);
			if (!(child == null))
			{
				this.scanBoxObstacle(child.gameObject, this.m_arObstacleIndex);
				SphereCollider sphereCollider = child.gameObject.GetComponent<SphereCollider>();
				if (sphereCollider)
				{
					float sphereScale = child.localScale.x;
					if (child.localScale.y > sphereScale)
					{
						sphereScale = child.localScale.y;
					}
					if (child.localScale.z > sphereScale)
					{
						sphereScale = child.localScale.z;
					}
					// The radius is scaled by the largest axis scale and packed into y; capsules
					// are stored the same way.
					Vector3 sphere = new Vector3(child.position.x, sphereCollider.radius * sphereScale, child.position.z);
					this.m_arSphereObstacleList.Add(sphere);
				}
				CapsuleCollider capsuleCollider = child.gameObject.GetComponent<CapsuleCollider>();
				if (capsuleCollider)
				{
					float capsuleScale = child.localScale.x;
					if (child.localScale.y > capsuleScale)
					{
						capsuleScale = child.localScale.y;
					}
					if (child.localScale.z > capsuleScale)
					{
						capsuleScale = child.localScale.z;
					}
					Vector3 capsule = new Vector3(child.position.x, capsuleCollider.radius * capsuleScale, child.position.z);
					this.m_arSphereObstacleList.Add(capsule);
				}
			}
		}
	}

	private bool _ObstacleRayTest(BoxCollider box, int grid_x, int grid_y)
	{
		if (box == null)
		{
			return false;
		}
		float cellWidth = this.m_arRectList[0].width;
		float cellHeight = this.m_arRectList[0].height;
		for (int i = 0; i != 4; i++)
		{
			// Rays start at height 9 and reach 10 units down, and they are tested only against
			// this box. i walks the corners (x, z), (x+w, z), (x+w, z+h) and (x, z+h), and a
			// single hit marks the cell.
			Vector3 origin = new Vector3((float)grid_x * cellWidth + this.left, 9f, (float)grid_y * cellHeight + this.top);
			if (i != 0)
			{
				if (i == 1)
				{
					origin.x += cellWidth;
				}
				else if (i == 2)
				{
					origin.x += cellWidth;
					origin.z += cellHeight;
				}
				else if (i == 3)
				{
					origin.z += cellHeight;
				}
			}
			RaycastHit hit;
			if (box.Raycast(new Ray(origin, Vector3.down), out hit, 10f))
			{
				return true;
			}
		}
		return false;
	}

	private void _MakeBaseGrid(Rect rc, int rowSize, int colSize)
	{
		for (int i = 0; i < colSize; i++)
		{
			for (int j = 0; j < rowSize; j++)
			{
				// List index i * rowSize + j holds the cell j+1 widths short of xMax and i+1
				// heights short of yMax. The list is appended to, not cleared.
				float cellWidth = rc.width / (float)rowSize;
				float cellHeight = rc.height / (float)colSize;
				Rect cell = new Rect(rc.xMax - cellWidth * (float)(j + 1), rc.yMax - cellHeight * (float)(i + 1), cellWidth, cellHeight);
				this.m_arRectList.Add(cell);
			}
		}
		this.m_iGridSizeX = rowSize;
		this.m_iGridSizeY = colSize;
	}

	public void Init(GameObject gameObj, string[] scanCameObjName)
	{
		// left and top are the Right and Top cubes' max edges less 1. width and height run to the
		// Left and Bottom cubes' min edges plus 1.
		float rightBound = GameObject.Find("Trigger Cube Right").GetComponent<BoxCollider>().bounds.max.x - 1f;
		float leftBound = GameObject.Find("Trigger Cube Left").GetComponent<BoxCollider>().bounds.min.x + 1f;
		float topBound = GameObject.Find("Trigger Cube Top").GetComponent<BoxCollider>().bounds.max.z - 1f;
		float bottomBound = GameObject.Find("Trigger Cube Bottom").GetComponent<BoxCollider>().bounds.min.z + 1f;
		this.left = rightBound;
		this.top = topBound;
		this.width = leftBound - this.left;
		this.height = bottomBound - this.top;
		// Cell counts are truncated, so a width of 12.57 gives 125 cells, each about 0.1006 wide.
		int rowSize = (int)(10f * this.width);
		int colSize = (int)(10f * this.height);
		this._MakeBaseGrid(new Rect(this.left, this.top, this.width, this.height), rowSize, colSize);
		// The object named Collider is always scanned; a nonempty name list replaces the Obstacles
		// scan of gameObj.
		this._ScanObstacleInGameObject("Collider");
		if (scanCameObjName.Length > 0)
		{
			for (int i = 0; i != scanCameObjName.Length; i++)
			{
				this._ScanObstacleInGameObject(scanCameObjName[i]);
			}
		}
		else
		{
			this._ScanObstacle(gameObj);
		}
	}

	public List<int> CalObstacleGrid(GameObject obj)
	{
		if (!obj)
		{
			return null;
		}
		List<int> list = new List<int>();
		this.scanBoxObstacle(obj, list);
		return list;
	}
}
