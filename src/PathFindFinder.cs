/*
 * Searches the grid for a four-way path of free cells from one cell to another. Each cell reached
 * becomes a PathFindFindInfo, scored by Manhattan distance to the goal and pushed into a
 * BinaryHeap. A search that needs more than 171 pops stops, sets IsExpandTooMuch, and resumes from
 * the saved heap on the next call. Once the goal is popped, the chain of m_ReturnInfo links is
 * walked back into m_ResultList, start first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Search record holding the cell, the record it was reached from, and a score that the heap reads
/// as fValue.
/// </summary>
public class PathFindFindInfo : IfValue
{
    public PathFindNode m_Node;
    public PathFindFindInfo m_ReturnInfo = null;
    public int m_iDistance = 999999;
    public int fValue
    {
        get { return m_iDistance; }
        set { m_iDistance = value; }
    }
}

public class PathFindFinder
{
    private BinaryHeap<PathFindFindInfo> heap = new BinaryHeap<PathFindFindInfo>();
    private PathFindData m_Data = null;

    private bool m_IsExpandTooMuch = false;
    public bool IsExpandTooMuch
    {
        get { return m_IsExpandTooMuch; }
        set { m_IsExpandTooMuch = value; }
    }

    private List<PathFindFindInfo> m_InfoList = new List<PathFindFindInfo>();
    public List<PathFindFindInfo> m_ResultList = new List<PathFindFindInfo>();

    /// <summary>
    /// Manhattan distance: (2,3) to (5,1) gives 3 + 2 = 5.
    /// </summary>
    private int _CalDistance(int row1, int col1, int row2, int col2)
    {
        int disRow = (row1 > row2) ? row1 - row2 : row2 - row1;
        int disCol = (col1 > col2) ? col1 - col2 : col2 - col1;

        return disRow + disCol;
    }

    /// <summary>
    /// Outlines the node's rect at y zero for time seconds in the editor's debug view.
    /// </summary>
    public void drawNode(PathFindNode node, Color color, float time = 1)
    {
        Vector3 vSt = new Vector3(node.m_Rect.x, 0, node.m_Rect.y);
        Vector3 vEd = new Vector3(node.m_Rect.xMax, 0, node.m_Rect.y);

        Debug.DrawLine(vSt, vEd, color, time);

        vSt = new Vector3(node.m_Rect.xMax, 0, node.m_Rect.yMax);
        Debug.DrawLine(vEd, vSt, color, time);

        vEd = new Vector3(node.m_Rect.x, 0, node.m_Rect.yMax);
        Debug.DrawLine(vSt, vEd, color, time);

        vSt = new Vector3(node.m_Rect.x, 0, node.m_Rect.y);
        Debug.DrawLine(vEd, vSt, color, time);
    }

    /// <summary>
    /// Endpoints that are off the grid or blocked return at once, leaving m_ResultList from the
    /// previous call. Nodes are marked a_check when queued and never unmarked here, so
    /// PathFindData.resetACheck is needed before each fresh search, but not before a resumed one.
    /// </summary>
    public void FindByRowCol(int stRow, int stCol, int edRow, int edCol)
    {
        if (m_Data == null) return;

        PathFindNode stNode = m_Data.RowCol(stRow, stCol);
        PathFindNode edNode = m_Data.RowCol(edRow, edCol);
        if (stNode == null || edNode == null)
        {
            return;
        }

        if (stNode.m_bIsObstacle || edNode.m_bIsObstacle)
        {
            return;
        }

        // A resumed call skips this reset and continues with the heap, records and marks kept from
        // the interrupted call, whose scores were computed for that call's goal.
        if (m_IsExpandTooMuch == false)
        {
            heap.clear();
            m_InfoList.Clear();
            m_ResultList.Clear();

            PathFindFindInfo info = new PathFindFindInfo();
            info.m_Node = stNode;
            info.m_ReturnInfo = null;
            info.m_iDistance = _CalDistance(stRow, stCol, edRow, edCol);

            info.m_Node.a_check = true;
            heap.addNode(info);
            m_InfoList.Add(info);
        }

        int loopCnt = 0;
        while (true)
        {
            // loopCnt counts pops, so 171 expansions happen before the call gives up.
            if (loopCnt > 170)
            {
                m_IsExpandTooMuch = true;
                return;
            }

            PathFindFindInfo infoRoot = heap.popRoot();

            // An empty heap means every reachable cell was expanded without meeting the goal.
            // Clearing m_InfoList makes the method log and return with no path.
            if (infoRoot == null)
            {
                heap.clear();                
                m_InfoList.Clear();
                break;
            }

            if (infoRoot.m_Node.m_iIndexInList == m_Data.GetIndexByRowCol(edRow, edCol)) break;

            for(int i = 0; i < infoRoot.m_Node.m_arLinkNodeList.Count; i++)
            {
                PathFindNode node = infoRoot.m_Node.m_arLinkNodeList[i];

                if (node.a_check == true) continue;

                if (node.m_bIsObstacle) continue;
                PathFindFindInfo info = new PathFindFindInfo();
                info.m_Node = node;
                info.m_ReturnInfo = infoRoot;
                info.m_iDistance = _CalDistance(m_Data.GetRow(node.m_iIndexInList),
                    m_Data.GetCol(node.m_iIndexInList), edRow, edCol);

                info.m_Node.a_check = true;
                heap.addNode(info);
                m_InfoList.Add(info);
            }

            loopCnt++;
        }

        m_IsExpandTooMuch = false;

        if (m_InfoList.Count == 0)
        {
            Debug.Log("No way to target...");
            return;
        }
        
        //From ed to st Get the right and short info
        PathFindFindInfo edInfo = null;
        // The goal's record was added when it was first queued, so it is found here whenever the
        // loop broke on the goal.
        foreach (PathFindFindInfo info in m_InfoList)
        {
            if (info.m_Node.m_iIndexInList == edNode.m_iIndexInList)
            {
                edInfo = info;
                break;
            }
        }

        if (edInfo != null)
        {
            for (PathFindFindInfo ret = edInfo; ret != null; ret = ret.m_ReturnInfo)
            {
                m_ResultList.Add(ret);
            }
            m_ResultList.Reverse();
        }
    }

    public void Init(PathFindData data)
    {
        m_Data = data;
    }
}
