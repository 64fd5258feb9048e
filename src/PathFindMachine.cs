/*
 * Turns a world-space start and end point into a list of waypoints on a grid described by
 * PathFindData. FindPath maps both points to grid cells and moves a blocked end cell to the
 * nearest free cell. It returns PathNotExist for points in different zones. It gives a straight
 * two-point path when the cells match or nothing blocks between them; otherwise it runs the grid
 * search in m_Finder, whose cell list m_Adjuster turns into m_ResList. Init must be called first,
 * since it hands the data and both result lists to the finder and adjuster.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;



public class PathFindMachine
{
    private class DijkstraNode
    {
        public int row;
        public int col;

        public DijkstraNode(int x, int y)
        {
            row = x;
            col = y;
        }
    }

    private PathFindData m_Data;
    private int stRow = 0;
    private int stCol = 0;
    private int edRow = 0;
    private int edCol = 0;
    private Vector3 st;
    private Vector3 ed;

    public PathFindFinder m_Finder = new PathFindFinder();
    private PathFindAdjuster m_Adjuster = new PathFindAdjuster();
    /// <summary>
    /// Final waypoints in world space; this same list object is passed to the adjuster in Init.
    /// </summary>
    public List<Vector3> m_ResList = new List<Vector3>();

    /// <summary>
    /// Keys are row * 100000 + col, so cell (3, 42) is stored under 300042; the map only remembers
    /// which cells were already queued.
    /// </summary>
    private Dictionary<int, DijkstraNode> m_mapStoreDijkNode = new Dictionary<int, DijkstraNode>();
    private Queue<DijkstraNode> m_qDijkNode = new Queue<DijkstraNode>();

    public PathFindMachine()
    {

    }
    void _ClearResultList()
    {
        m_Finder.m_ResultList.Clear();
        m_ResList.Clear();
    }

    public void Init(PathFindData data)
    {
        m_Data = data;
        m_Finder.Init(data);
        m_Adjuster.Init(data, m_Finder.m_ResultList, m_ResList);
    }

    void _DirectlyStToEd(Vector3 st, Vector3 ed)
    {
        m_ResList.Clear();
        m_ResList.Add(st);
        m_ResList.Add(ed);
    }

    /// <summary>
    /// A result of exactly two cells becomes a direct line between the original points; longer
    /// results are handed to the adjuster, starting from st.
    /// </summary>
    PathFindState AStar()
    {
        m_Finder.FindByRowCol(stRow, stCol, edRow, edCol);

        if (m_Finder.IsExpandTooMuch)
        {
            return PathFindState.ExpandTooMuch;
        }
        else if (m_Finder.m_ResultList.Count == 0)
        {
            return PathFindState.PathNotExist;
        }
        else if (m_Finder.m_ResultList.Count == 2)
        {
            _DirectlyStToEd(st, ed);
            return PathFindState.OK;
        }
        else
        {
            m_Adjuster.AdjustPath(st);
            return PathFindState.OK;
        }
    }

    public PathFindState FindPath(Vector3 _st, Vector3 _ed)
    {
        // After a search stopped with ExpandTooMuch, the next call searches again with the
        // previously stored cells and points, ignoring the new arguments and without clearing the
        // result lists.
        if (m_Finder.IsExpandTooMuch)
        {
            return AStar();
        }

        st = _st;
        ed = _ed;

        if (m_Data == null)
        {
            return PathFindState.NoInit;
        }
        _ClearResultList();

        stRow = m_Data.GetRowByPositionX(st.x);
        stCol = m_Data.GetColByPositionZ(st.z);
        edRow = m_Data.GetRowByPositionX(ed.x);
        edCol = m_Data.GetColByPositionZ(ed.z);

        // A negative index from the data lookup is treated as a point off the grid.
        if (stRow < 0 || stCol < 0 || edRow < 0 || edCol < 0)
        {
            return PathFindState.NotInBound;
        }

        PathFindNode stNode = m_Data.RowCol(stRow, stCol);
        PathFindNode edNode = m_Data.RowCol(edRow, edCol);

        if (stNode.m_bIsObstacle)
        {
            PathFindNode newStNode = _FindNearNode(stRow, stCol);
            if (newStNode != null && !newStNode.m_bIsObstacle)
            {
                ed.x = newStNode.m_Rect.xMin + newStNode.m_Rect.width * 0.5f;
                ed.z = newStNode.m_Rect.yMin + newStNode.m_Rect.height * 0.5f;

                _DirectlyStToEd(st, ed);
                return PathFindState.OK;
            }
        }
        // A blocked end cell is replaced by the nearest free cell, and the end point moves to that
        // cell's centre; if no free cell is found, the original cell is kept.
        if (edNode.m_bIsObstacle)
        {
            PathFindNode newEdNode = _FindNearNode(edRow, edCol);
            if (newEdNode != null && !newEdNode.m_bIsObstacle)
            {
                edNode = newEdNode;
                edRow = m_Data.GetRow(edNode.m_iIndexInList);
                edCol = m_Data.GetCol(edNode.m_iIndexInList);
                ed.x = edNode.m_Rect.xMin + edNode.m_Rect.width * 0.5f;
                ed.z = edNode.m_Rect.yMin + edNode.m_Rect.height * 0.5f;
            }
        }

        // Cells in different zones return PathNotExist without any search.
        if (stNode.zone != edNode.zone)
        {
            return PathFindState.PathNotExist;
        }

        // The same cell, or no obstacle between the two cells, gives a straight two-point path.
        if (stRow == edRow && stCol == edCol)
        {
            _DirectlyStToEd(st, ed);
            return PathFindState.OK;
        }
        else if (m_Data.HaveObstacle(stRow, stCol, edRow, edCol) == false)
        {
            _DirectlyStToEd(st, ed);
            return PathFindState.OK;
        }

        m_Data.resetACheck();
        return AStar();

    }

    public void DrawFinderPath(CameraLineMaker lineMaker, Color color)
    {
        if (lineMaker == null)
        {
            return;
        }

        // Draws segments between the centres of successive search cells at height zero; m_ResList
        // is not used here.
        for (int i = 0; i < m_Finder.m_ResultList.Count - 1; ++i)
        {
            Vector3 pos = Vector3.zero, endPos = Vector3.zero;
            pos.x = 0;
            pos.z = 0;
            endPos.x = 0;
            endPos.z = 0;

            Rect outRect = m_Finder.m_ResultList[i].m_Node.m_Rect;
            pos.x = outRect.xMin + outRect.width / 2;
            pos.z = outRect.yMin + outRect.height / 2;

            outRect = m_Finder.m_ResultList[i + 1].m_Node.m_Rect;
            endPos.x = outRect.xMin + outRect.width / 2;
            endPos.z = outRect.yMin + outRect.height / 2;
            lineMaker.AddLine(pos, endPos, color);
        }
    }

    public void DrawResultPath(CameraLineMaker lineMaker, float height, Color color)
    {
        if (lineMaker == null)
        {
            return;
        }

        for (int i = 0; i < m_ResList.Count - 1; ++i)
        {
            Vector3 cPos = m_ResList[i];
            Vector3 endPos = m_ResList[i + 1];

            cPos.y = height;
            endPos.y = height;

            Debug.DrawLine(cPos, endPos, color, 1f);
            lineMaker.AddLine(cPos, endPos, color);
        }
    }

    /// <summary>
    /// Breadth-first search outward from (x, y). Neighbours are tried in the order col-1, row+1,
    /// col+1, row-1, and the first one that is non-null and free is returned. Null or blocked
    /// neighbours are queued for later expansion, once each.
    /// </summary>
    PathFindNode _FindNearNode(int x, int y)
    {
        int count = 0;
        PathFindNode ret = null;

        m_qDijkNode.Enqueue(new DijkstraNode(x, y));

        while (true)
        {
            DijkstraNode dNode = m_qDijkNode.Dequeue();
            if (_CheckDijNode(dNode.row, dNode.col - 1))
            {
                ret = m_Data.RowCol(dNode.row, dNode.col - 1);
                break;
            }
            else if (_CheckDijNode(dNode.row + 1, dNode.col))
            {
                ret = m_Data.RowCol(dNode.row + 1, dNode.col);
                break;
            }
            else if (_CheckDijNode(dNode.row, dNode.col + 1))
            {
                ret = m_Data.RowCol(dNode.row, dNode.col + 1);
                break;
            }
            else if (_CheckDijNode(dNode.row - 1, dNode.col))
            {
                ret = m_Data.RowCol(dNode.row - 1, dNode.col);
                break;
            }

            // count rises only after a cell with no free neighbour, so the search gives up and
            // returns null after 2001 such cells.
            if (++count > 2000)
            {
                break;
            }
        }

        // Both collections are emptied so the next search starts fresh.
        m_mapStoreDijkNode.Clear();
        m_qDijkNode.Clear();
        return ret;
    }

    bool _CheckDijNode(int x, int y)
    {
        PathFindNode node = m_Data.RowCol(x, y);
        if (node == null || node.m_bIsObstacle == true)
        {
            int index = x * 100000 + y;
            if (!m_mapStoreDijkNode.ContainsKey(index))
            {
                DijkstraNode dNode = new DijkstraNode(x, y);
                m_qDijkNode.Enqueue(dNode);
                m_mapStoreDijkNode.Add(index, dNode);
            }

            return false;
        }

        return true;
    }

}
