/*
 * Straightens a found cell path into world waypoints. Init shares the finder's cell list and a
 * caller-owned output list by reference. AdjustPath runs _CalCombine, which records spans of cells
 * that can be skipped because the grid rectangle between their ends has no obstacle, and then
 * _CalCombinedLineToResult, which walks the cells, emits their centres and jumps across those
 * spans. For paths of more than two cells, it then moves the first and last points to the cell
 * edges that face their neighbours and puts the caller's start position in front.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFindAdjuster
{
    /// <summary>
    /// Side of a cell rectangle; None selects the centre in _GetRectPosition.
    /// </summary>
    private enum Direction
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
    }

    private PathFindData m_Data = null;
    private List<PathFindFindInfo> m_InfoList = null;
    private List<Vector3> m_ResultList = null;

    /// <summary>
    /// A shortcut from the cell at m_StInfoIndex straight to the cell at m_EdInfoIndex; the indexes
    /// from the start up to, but not including, the end are covered.
    /// </summary>
    private class CombineInfo
    {
        public int m_StInfoIndex;
        public int m_EdInfoIndex;
    }

    private List<CombineInfo> m_CombineInfoList = new List<CombineInfo>();
    public Vector3 m_StPoint = Vector3.zero;
    public Vector3 m_EdPoint = Vector3.zero;

    /// <summary>
    /// Returns the first recorded span whose start is at or before findInfoIndex and whose end is
    /// after it, or null when no span covers that index.
    /// </summary>
    private CombineInfo _FindCombineInfo(int findInfoIndex)
    {
        CombineInfo combineRet = null;
        foreach (CombineInfo combineInfo in m_CombineInfoList)
        {
            if (findInfoIndex >= combineInfo.m_StInfoIndex &&
                findInfoIndex < combineInfo.m_EdInfoIndex)
            {
                combineRet = combineInfo;
                break;
            }
        }
        return combineRet;
    }

    /// <summary>
    /// For each start index, searches backwards from the last cell for the farthest cell at least
    /// two steps ahead whose row and column rectangle with the start holds no obstacle. If a new
    /// span begins inside the previous one and reaches further, the previous span is cut back to
    /// end at the new start. A span beginning after the previous end is appended, and any other is
    /// dropped. Example: with six cells, [0,3) followed by [1,5) leaves [0,1) and [1,5).
    /// </summary>
    private void _CalCombine()
    {
        m_CombineInfoList.Clear();

        // The last two cells have no cell two steps ahead, so they start no span.
        for (int stIndex = 0; stIndex < m_InfoList.Count - 2; stIndex++)
        {
            CombineInfo combineRet = null;
            for (int edIndex = m_InfoList.Count - 1; edIndex > stIndex + 1; edIndex--)
            {
                int stRetIndexInList = m_InfoList[stIndex].m_Node.m_iIndexInList;
                int edRetIndexInList = m_InfoList[edIndex].m_Node.m_iIndexInList;

                if (m_Data.HaveObstacle(m_Data.GetRow(stRetIndexInList),
                    m_Data.GetCol(stRetIndexInList), m_Data.GetRow(edRetIndexInList), 
                    m_Data.GetCol(edRetIndexInList)) == false)
                {
                    combineRet = new CombineInfo();
                    combineRet.m_StInfoIndex = stIndex;
                    combineRet.m_EdInfoIndex = edIndex;

                    break;
                }
            }

            if (combineRet == null) continue;

            if (m_CombineInfoList.Count == 0)
            {
                m_CombineInfoList.Add(combineRet);
            }
            else
            {
                if (combineRet.m_StInfoIndex < m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex &&
                   combineRet.m_EdInfoIndex > m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex)
                {
                    m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex = combineRet.m_StInfoIndex;
                    m_CombineInfoList.Add(combineRet);
                }
                else if (combineRet.m_StInfoIndex > m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex)
                {
                    m_CombineInfoList.Add(combineRet);
                }
            }
        }
    }

    /// <summary>
    /// Emits the centre of cell 0. It then repeatedly jumps to the end of the span that covers the
    /// current index, or steps to the next cell, and adds that cell's centre each time. The Rect's
    /// x and y become world x and z, with y left at zero. m_InfoList must hold at least one entry.
    /// </summary>
    private void _CalCombinedLineToResult()
    {
        m_ResultList.Clear();
        Vector3 v = Vector3.zero;
        Rect rcSt = m_InfoList[0].m_Node.m_Rect;
        v.x = rcSt.xMin + rcSt.width / 2;
        v.z = rcSt.yMin + rcSt.height / 2;
        m_ResultList.Add(v);

        int index = 0;
        while (index < m_InfoList.Count - 1)
        {
            CombineInfo combineInfo = _FindCombineInfo(index);
            if (combineInfo != null)
            {
                Rect rcEd = m_InfoList[combineInfo.m_EdInfoIndex].m_Node.m_Rect;
                v.x = rcEd.xMin + rcEd.width / 2;
                v.z = rcEd.yMin + rcEd.height / 2;
                m_ResultList.Add(v);
                index = combineInfo.m_EdInfoIndex;
            }
            else
            {
                Rect rcEd = m_InfoList[index + 1].m_Node.m_Rect;
                v.x = rcEd.xMin + rcEd.width / 2;
                v.z = rcEd.yMin + rcEd.height / 2;
                m_ResultList.Add(v);
                index++;
            }
        }
    }

    /// <summary>
    /// Side of the cell at infoIndex that faces the cell before it. In PathFindData, a higher row
    /// lies at smaller x and a higher column at smaller z, so a previous cell with the higher row
    /// sits on the low-x side, giving Left.
    /// </summary>
    private Direction _GetReturnPreviousDirectionInInfoList(int infoIndex)
    {
        if (m_Data == null || m_InfoList == null || m_InfoList.Count < 2)
        {
            return Direction.None;
        }

        if (infoIndex == 0)
        {
            return Direction.None;
        }

        PathFindFindInfo tmpCur = m_InfoList[infoIndex - 1];
        PathFindFindInfo tmp = m_InfoList[infoIndex];

        int curRow = m_Data.GetRow(tmpCur.m_Node.m_iIndexInList);
        int curCol = m_Data.GetCol(tmpCur.m_Node.m_iIndexInList);
        int nextRow = m_Data.GetRow(tmp.m_Node.m_iIndexInList);
        int nextCol = m_Data.GetCol(tmp.m_Node.m_iIndexInList);

        if (curRow != nextRow)
        {
            return (curRow > nextRow) ? Direction.Left : Direction.Right;
        }

        return (curCol > nextCol) ? Direction.Bottom : Direction.Top;
    }

    /// <summary>
    /// Side of the cell at infoIndex that faces the next cell, with the same orientation: a next
    /// cell with a lower row lies at larger x, giving Right, and one with a lower column lies at
    /// larger z, giving Top. Returns None for the last index.
    /// </summary>
    private Direction _GetGoNextDirectionInInfoList(int infoIndex)
    {
        if (m_Data == null || m_InfoList == null || m_InfoList.Count < 2)
        {
            return Direction.None;
        }

        if (infoIndex == m_InfoList.Count - 1)
        {
            return Direction.None;
        }           

        PathFindFindInfo tmpCur = m_InfoList[infoIndex];
        PathFindFindInfo tmp = m_InfoList[infoIndex + 1];

        int curRow = m_Data.GetRow(tmpCur.m_Node.m_iIndexInList);
        int curCol = m_Data.GetCol(tmpCur.m_Node.m_iIndexInList);
        int nextRow = m_Data.GetRow(tmp.m_Node.m_iIndexInList);
        int nextCol = m_Data.GetCol(tmp.m_Node.m_iIndexInList);

        if (curRow != nextRow)
        {
            return (curRow > nextRow) ? Direction.Right : Direction.Left;
        }

        return (curCol > nextCol) ? Direction.Top : Direction.Bottom;
    }

    /// <summary>
    /// Midpoint of the chosen side of the cell's rectangle, or its centre for None, as an x/z point
    /// with y zero.
    /// </summary>
    private Vector3 _GetRectPosition(PathFindFindInfo findInfo, Direction dir)
    {
        Vector3 v = Vector3.zero;
        Rect rc = findInfo.m_Node.m_Rect;

        switch (dir)
        {
            case Direction.Left:
                v.x = rc.xMin;
                v.z = rc.yMin + rc.height / 2;
                break;
            case Direction.Top:
                v.x = rc.xMin + rc.width / 2;
                v.z = rc.yMin + rc.height;
                break;
            case Direction.Right:
                v.x = rc.xMax;
                v.z = rc.yMin + rc.height / 2;
                break;
            case Direction.Bottom:
                v.x = rc.xMin + rc.width / 2;
                v.z = rc.yMin;
                break;
            default:
                v.x = rc.xMin + rc.width / 2;
                v.z = rc.yMin + rc.height / 2;
                break;
        }
        return v;
    }

    /// <summary>
    /// With one or two cells, the result stays as plain cell centres without st. Otherwise, the
    /// list ends up holding st, the start cell's exit edge, the intermediate waypoints and the goal
    /// cell's entry edge.
    /// </summary>
    public void AdjustPath(Vector3 st)
    {
        //Adjust the path
        _CalCombine();
        _CalCombinedLineToResult();

        if (m_InfoList.Count > 2)
        {
            Direction stDir = _GetGoNextDirectionInInfoList(0);
            Direction edDir = _GetReturnPreviousDirectionInInfoList(m_InfoList.Count - 1);

            //Create new path
            if (stDir != Direction.None && edDir != Direction.None)
            {
                Vector3 newStPos = _GetRectPosition(m_InfoList[0], stDir);
                Vector3 newEdPos = _GetRectPosition(m_InfoList[m_InfoList.Count - 1], edDir);
                m_ResultList[0] = newStPos;
                m_ResultList[m_ResultList.Count - 1] = newEdPos;
                m_ResultList.Insert(0, st);
            }


        }
    }

    /// <summary>
    /// Stores references only; AdjustPath writes into resList in place, so the caller reads the
    /// result from its own list.
    /// </summary>
    public void Init(PathFindData data, List<PathFindFindInfo> list, List<Vector3> resList)
    {
        m_Data = data;
        m_InfoList = list;
        m_ResultList = resList;
    }
}
