/*
 * Holds the walkable grid built from a PathFindGridScanner. Nodes are stored row-major, with row =
 * index % SizeX and column = index / SizeX, and each is linked to its up to four side neighbours.
 * Init copies the scanner's cell rectangles, derives the world bounds used to map x and z to row
 * and column, stamps rectangle, circle and index obstacles onto node counters, and then labels
 * connected free areas with resetZone. Searches use the m_check and a_check flags as visit marks,
 * which the reset methods clear; AddObstacle and RemoveObstacle change counters later and relabel
 * zones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PathFindData
{
    private float m_NodePreSizeX = 0;
    private float m_NodePreSizeZ = 0;

    private int m_iSizeX = -1;
    private int m_iSizeY = -1;

    private List<PathFindNode> m_arNodeList = new List<PathFindNode>();

    private Rect m_RECT = new Rect();
    public int SizeX { get { return m_iSizeX; } }
    public int SizeY { get { return m_iSizeY; } }

    /// <summary>
    /// Clears the visit mark used by randomPos; resetZone instead seeds this mark from the obstacle
    /// flag.
    /// </summary>
    public void resetCheck()
    {
        for (int a = 0; a < m_arNodeList.Count; a++)
        {
            m_arNodeList[a].m_check = false;
        }
    }

    /// <summary>
    /// Clears the mark PathFindFinder sets on every node it queues and never clears itself; without
    /// this reset between searches, those nodes would be skipped.
    /// </summary>
    public void resetACheck()
    {
        for (int a = 0; a < m_arNodeList.Count; a++)
        {
            m_arNodeList[a].a_check = false;
        }
    }

    public int Size { get { return m_arNodeList.Count; } }
    public PathFindNode Index(int index)
    {
        if (index >= m_arNodeList.Count) return null;

        return m_arNodeList[index];
    }

    /// <summary>
    /// Row is the position within a run of SizeX nodes, or -1 outside the list. Example: with SizeX
    /// 10, index 23 gives row 3, and GetCol gives 2.
    /// </summary>
    public int GetRow(int index)
    {
        if (index < 0 || index >= m_arNodeList.Count) { return -1; }

        return index % this.SizeX;
    }

    public int GetCol(int index)
    {
        if (index < 0 || index >= m_arNodeList.Count) { return -1; }

        return index / this.SizeX;
    }

    /// <summary>
    /// Inverse of GetRow/GetCol: row 3, column 2 with SizeX 10 gives 23. Any coordinate off the
    /// grid gives -1, which RowCol turns into null.
    /// </summary>
    public int GetIndexByRowCol(int row, int col)
    {
        if (row >= m_iSizeX || col >= m_iSizeY || row < 0 || col < 0)
        {
            return -1;
        }

        return m_iSizeX * col + row;
    }

    public PathFindNode RowCol(int row, int col)
    {
        int index = GetIndexByRowCol(row, col);
        if (index < 0) return null;

        return m_arNodeList[index];
    }

    /// <summary>
    /// Rows run opposite to x, so row SizeX-1 starts at m_RECT.xMin. Example: with xMin 0, cell
    /// width 1 and SizeX 10, x 2.5 gives 9 - 2 = 7. At exactly xMax the quotient is SizeX, so the
    /// result is -1.
    /// </summary>
    public int GetRowByPositionX(float posX)
    {
        if (posX < m_RECT.xMin || posX > m_RECT.xMax)
            return -1;

        return m_iSizeX - 1 - (int)((posX - m_RECT.xMin) / m_NodePreSizeX);
    }

    /// <summary>
    /// Same mapping for z against columns, with column SizeY-1 at m_RECT.yMin.
    /// </summary>
    public int GetColByPositionZ(float posZ)
    {
        if (posZ < m_RECT.yMin || posZ > m_RECT.yMax)
            return -1;

        return m_iSizeY - 1 - (int)((posZ - m_RECT.yMin) / m_NodePreSizeZ);
    }

    // For range ends: below xMin maps to one past the last row, so a sorted range stays on the right side.
    private int GetRowByPositionXForRange(float posX)
    {
        if (posX < m_RECT.xMin) return m_iSizeX;
        return GetRowByPositionX(posX);
    }

    // For range ends: below yMin maps to one past the last column.
    private int GetColByPositionZForRange(float posZ)
    {
        if (posZ < m_RECT.yMin) return m_iSizeY;
        return GetColByPositionZ(posZ);
    }

    /// <summary>
    /// Positions off the grid count as free.
    /// </summary>
    public bool CheckObstacle(Vector3 pos)
    {
        int row = GetRowByPositionX(pos.x);
        int col = GetColByPositionZ(pos.z);

        PathFindNode node = RowCol(row, col);

        if (node != null)
            return node.m_bIsObstacle;
        else
            return false;
    }

    /// <summary>
    /// Moves the node's obstacle counter by one per call, so stamps from several sources add up;
    /// cells off the grid are ignored.
    /// </summary>
    public void EnableObstacle(int row, int col, bool enable)
    {
        PathFindNode node = RowCol(row, col);
        if (node == null) return;

        node.ObstacleCount += enable ? 1 : -1;
    }

    /// <summary>
    /// Corners may come in either order, and the inclusive rectangle between them is updated.
    /// Coordinates off the grid, such as the -1 or SizeX ends produced in Init, are skipped.
    /// </summary>
    public void EnableObstacle(int row1, int col1, int row2, int col2, bool enable)
    {
        int stRow = (row1 > row2) ? row2 : row1;
        int stCol = (col1 > col2) ? col2 : col1;
        int edRow = (row1 > row2) ? row1 : row2;
        int edCol = (col1 > col2) ? col1 : col2;

        for (int col = stCol; col <= edCol; col++)
        {
            for (int row = stRow; row <= edRow; row++)
            {
                PathFindNode node = RowCol(row, col);
                if (node != null)
                {
                    node.ObstacleCount += enable ? 1 : -1;
                }
            }
        }
    }

    /// <summary>
    /// Reports whether any cell of the inclusive rectangle spanned by the two cells is an obstacle,
    /// stopping at the first one found. PathFindAdjuster uses this to decide whether cells between
    /// two path points can be skipped.
    /// </summary>
    public bool HaveObstacle(int row1, int col1, int row2, int col2)
    {
        int stRow = (row1 > row2) ? row2 : row1;
        int stCol = (col1 > col2) ? col2 : col1;
        int edRow = (row1 > row2) ? row1 : row2;
        int edCol = (col1 > col2) ? col1 : col2;

        bool bRet = false;

        for (int col = stCol; col <= edCol; col++)
        {
            for (int row = stRow; row <= edRow; row++)
            {
                PathFindNode node = RowCol(row, col);
                if (node != null)
                {
                    if (node.m_bIsObstacle)
                    {
                        bRet = true;
                        break;
                    }
                }
                else
                    Debug.Log("ERROR:HaveObstacle()");
            }

            //匡到都還沒找完, 代表有Obstacle ,所以此區域不可當昰合格區域
            if (bRet == true) break;
        }

        return bRet;
    }

    /// <summary>
    /// Nodes are appended to the list, so a second call would add a second set. A negative size is
    /// only logged, and construction goes on.
    /// </summary>
    public void Init(PathFindGridScanner scanner)
    {
        if (scanner.SizeX < 0 || scanner.SizeY < 0)
            Debug.Log("ERROR PathFindData::Init() param invaild");

        m_iSizeX = scanner.SizeX;
        m_iSizeY = scanner.SizeY;

        for (int i = 0; i < scanner.Size; i++)
        {
            PathFindNode newNode = new PathFindNode();
            Rect scannerRect = scanner.Index(i);

            newNode.m_Rect.x = scannerRect.x;
            newNode.m_Rect.y = scannerRect.y;
            newNode.m_Rect.width = scannerRect.width;
            newNode.m_Rect.height = scannerRect.height;
            newNode.m_iIndexInList = i;
            newNode.m_arLinkNodeList = new List<PathFindNode>();

            m_arNodeList.Add(newNode);
        }

        // Links are added in the order row-1, column+1, row+1, column-1; nodes on the grid edge
        // get fewer.
        for (int i = 0; i < m_arNodeList.Count; i++)
        {
            int row = m_arNodeList[i].m_iIndexInList % m_iSizeX;
            int col = m_arNodeList[i].m_iIndexInList / m_iSizeX;

            int newIndex = -1;
            if ((newIndex = GetIndexByRowCol(row - 1, col)) >= 0)
            {
                m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[newIndex]);
            }

            if ((newIndex = GetIndexByRowCol(row, col + 1)) >= 0)
            {
                m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[newIndex]);
            }

            if ((newIndex = GetIndexByRowCol(row + 1, col)) >= 0)
            {
                m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[newIndex]);
            }

            if ((newIndex = GetIndexByRowCol(row, col - 1)) >= 0)
            {
                m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[newIndex]);
            }
        }

        //For Mapping Index To Position
        PathFindNode zeroNode = RowCol(0, 0);
        // Bounds come from corner cells: row SizeX-1 holds the smallest x and row 0 the largest,
        // while column SizeY-1 holds the smallest z and column 0 the largest. Cell size is read
        // from cell (0,0) alone, so the position mapping treats every cell as that size.
        PathFindNode rowSize1Node = RowCol(SizeX - 1,0);
        PathFindNode SizeZ1Node = RowCol(0, SizeY - 1);

        m_RECT.xMin = rowSize1Node.m_Rect.xMin;
        m_RECT.xMax = zeroNode.m_Rect.xMax;
        m_RECT.yMin = SizeZ1Node.m_Rect.yMin;
        m_RECT.yMax = zeroNode.m_Rect.yMax;

        m_NodePreSizeX = zeroNode.m_Rect.width;
        m_NodePreSizeZ = zeroNode.m_Rect.height;

        //MapObstacle To Index
        for (int i = 0; i < scanner.m_arObstacleList.Count; i++)
        {
            //For row
            int stRow = GetRowByPositionXForRange(scanner.m_arObstacleList[i].xMin);
            //For col
            int stCol = GetColByPositionZForRange(scanner.m_arObstacleList[i].yMin);
            
            // The rectangle's z extent runs from yMin down to yMin minus height. All four ends
            // pass through the range helpers, so parts off the grid become -1, SizeX or SizeY and
            // are skipped by EnableObstacle.
            int edRow = GetRowByPositionXForRange(scanner.m_arObstacleList[i].xMax);
            int edCol = GetColByPositionZForRange(scanner.m_arObstacleList[i].yMin + scanner.m_arObstacleList[i].height * (-1));

            EnableObstacle(stRow, stCol, edRow, edCol, true);
        }

        // Each sphere entry holds its centre in x and z and its radius in y. The candidate box
        // runs from centre plus radius, the low row, to centre minus radius, the high row, because
        // rows grow as x falls.
        for (int i = 0; i < scanner.m_arSphereObstacleList.Count; i++)
        {
            float cr = scanner.m_arSphereObstacleList[i].y;
            int stRow = GetRowByPositionXForRange(scanner.m_arSphereObstacleList[i].x + cr);
            int stCol = GetColByPositionZForRange(scanner.m_arSphereObstacleList[i].z + cr);

            int edRow = GetRowByPositionXForRange(scanner.m_arSphereObstacleList[i].x - cr);
            int edCol = GetColByPositionZForRange(scanner.m_arSphereObstacleList[i].z - cr);

            Vector3 center = new Vector3(scanner.m_arSphereObstacleList[i].x, 0, scanner.m_arSphereObstacleList[i].z);
            float radia = scanner.m_arSphereObstacleList[i].y;

            for (int row = stRow; row <= edRow; row++)
            {
                for (int col = stCol; col <= edCol; col++)
                {
                    PathFindNode node = RowCol(row, col);
                    if (node == null) continue;

                    float cx = node.m_Rect.xMin + node.m_Rect.width * 0.5f;
                    float cz = node.m_Rect.yMin + node.m_Rect.height * 0.5f;

                    // A cell whose centre is left of the circle tests its xMax edge, and one whose
                    // centre is at or below it tests its top edge; other cells test their centre.
                    // Example: with centre (5,5), radius 1 and a cell spanning x 3–4 and z 5–6,
                    // the test point is (4, 5.5) at distance about 1.12, so the cell stays free.
                    if (cx < center.x) cx = node.m_Rect.xMin + node.m_Rect.width;
                    if (cz <= center.z) cz = node.m_Rect.yMin + node.m_Rect.height;

                    Vector3 close = new Vector3(cx, 0, cz);

                    float distance = (center - close).magnitude;
                    if (distance <= radia)
                    {
                        EnableObstacle(row, col, true);
                    }
                }
            }
        }


        // Explicit cell indexes from the scanner are marked one by one.
        for (int i = 0; i != scanner.m_arObstacleIndex.Count; i++)
        {
            int index = scanner.m_arObstacleIndex[i];

            int row = index % m_iSizeX;
            int col = index / m_iSizeX;
            EnableObstacle(row, col, true);
        }
        // set each grid zone.
        resetZone();
    }


    /// <summary>
    /// Find position to random.
    /// </summary>
    public Vector3 randomPos(Vector3 pos, float sqrMin, float sqrMax)
    {
        // Picks a random free cell centre near pos by a breadth-first walk over links from pos's
        // cell, limited to cells whose centre lies within squared distance sqrMax of pos. Free
        // cells farther than sqrMin are preferred, and closer ones are used only if none qualify.
        // If neither list has entries, or pos is off the grid, pos comes back unchanged. pos's own
        // cell is never chosen, and y is kept. Example: sqrMin 4 and sqrMax 25 prefer cells 2 to 5
        // units away.
        int row = GetRowByPositionX(pos.x);
        int col = GetColByPositionZ(pos.z);

        PathFindNode node = RowCol(row, col);
        if (node == null) return pos;

        List<PathFindNode> lsin = new List<PathFindNode>();
        List<PathFindNode> lsout = new List<PathFindNode>();

        Vector2 vpos;
        Vector2 vpos2 = new Vector2(pos.x, pos.z);

        PathFindNode ift = null;
        PathFindNode tmp = null;

        resetCheck();
        ift = node;

        ift.m_check = true;

        // The shared queue field is empty here because each walk below runs until it drains.
        queue.Enqueue(ift);

        // From an obstacle cell, the walk passes through obstacle cells to reach free ones beyond
        // them. From a free cell it never enters obstacles, so only the reachable area is sampled.
        if (node.m_bIsObstacle)
        {
            while (queue.Count != 0)
            {
                ift = queue.Dequeue();
                for (int i = 0; i < ift.m_arLinkNodeList.Count; i++)
                {
                    tmp = ift.m_arLinkNodeList[i];

                    if (tmp.m_check)
                        continue;

                    vpos = vpos2 - tmp.m_Rect.center;

                    if (vpos.sqrMagnitude > sqrMax)
                        continue;

                    tmp.m_check = true;
                    queue.Enqueue(tmp);

                    if (tmp.m_bIsObstacle == false)
                    {
                        if (vpos.sqrMagnitude > sqrMin)
                        {
                            lsin.Add(tmp);
                        }
                        else
                        {
                            lsout.Add(tmp);
                        }
                    }
                }
            }
        }
        else
        {
            while (queue.Count != 0)
            {
                ift = queue.Dequeue();
                for (int i = 0; i < ift.m_arLinkNodeList.Count; i++)
                {
                    tmp = ift.m_arLinkNodeList[i];

                    if (tmp.m_bIsObstacle)
                        continue;

                    if (tmp.m_check)
                        continue;

                    vpos = vpos2 - tmp.m_Rect.center;


                    if (vpos.sqrMagnitude > sqrMax)
                        continue;

                    tmp.m_check = true;
                    queue.Enqueue(tmp);

                    if (vpos.sqrMagnitude > sqrMin)
                    {
                        lsin.Add(tmp);
                    }
                    else
                    {
                        lsout.Add(tmp);
                    }

                }
            }
        }

        Vector3 targetPos = pos;

        if (lsin.Count != 0)
        {
            // Random.Range with integer bounds excludes the upper bound, so any entry can be
            // picked. The Rect's y is world z.
            int rn = UnityEngine.Random.Range(0, lsin.Count);
            targetPos.x = lsin[rn].m_Rect.center.x;
            targetPos.z = lsin[rn].m_Rect.center.y;
        }
        else if (lsout.Count != 0)
        {
            int rn = UnityEngine.Random.Range(0, lsout.Count);
            targetPos.x = lsout[rn].m_Rect.center.x;
            targetPos.z = lsout[rn].m_Rect.center.y;
        }

        return targetPos;
    }

    /// <summary>
    /// Labels connected free areas. m_check starts equal to the obstacle flag, so obstacles are
    /// never visited and keep zone -1. Each pass takes the first unvisited node, opens a new zone
    /// number starting at 1, and floods it through links with a breadth-first queue. Nodes are
    /// marked when queued, so none is queued twice, and the loop ends when no unvisited node
    /// remains.
    /// </summary>
    void resetZone()
    {
        for(int i = 0; i < m_arNodeList.Count; i++)
        {
            m_arNodeList[i].m_check = m_arNodeList[i].m_bIsObstacle;
            m_arNodeList[i].zone = -1;
        }

        int zoneCNT = 0;
        PathFindNode st = null;
        Queue<PathFindNode> queue = new Queue<PathFindNode>();
        
        while (true)
        {
            st = null;

            // find no mark one.
            for(int i = 0; i < m_arNodeList.Count; i++)
            {
                if (m_arNodeList[i].m_check == false)
                {
                    st = m_arNodeList[i];
                    break;
                }

            }

            if (st != null)
                zoneCNT++;
            else
                break;

            st.m_check = true;
            queue.Enqueue(st);

            while (queue.Count > 0)
            {
                st = queue.Dequeue();
                st.zone = zoneCNT;

                for (int i = 0; i < st.m_arLinkNodeList.Count; i++)
                {
                    if (st.m_arLinkNodeList[i].m_check == false)
                    {
                        st.m_arLinkNodeList[i].m_check = true;
                        queue.Enqueue(st.m_arLinkNodeList[i]);
                    }
                }
            }
        }

        Debug.Log("zone: " + zoneCNT);
    }

    private Queue<PathFindNode> queue = new Queue<PathFindNode>();
    #region Debug

    /// <summary>
    /// Outlines a rectangle at a fixed height with four lines; the top and bottom parameters are z
    /// values.
    /// </summary>
    private void _DrawRect(CameraLineMaker lineMaker, float left, float top, float right, float bottom, float height, Color color)
    {
        if(lineMaker == null)
        {
            return;
        }

        //Top
        Vector3 vStart = Vector3.zero;
        Vector3 vCenter = Vector3.zero;

        vStart.x = left;
        vStart.y = height;
        vStart.z = top;
        vCenter.x = right;
        vCenter.y = height;
        vCenter.z = top;

        lineMaker.AddLine(vStart, vCenter, color);

        //right
        vStart.x = vCenter.x;
        vStart.y = height;
        vStart.z = vCenter.z;
        vCenter.x = right;
        vCenter.y = height;
        vCenter.z = bottom;

        lineMaker.AddLine(vStart, vCenter, color);

        //Bottom
        vStart.x = right;
        vStart.y = height;
        vStart.z = bottom;
        vCenter.x = left;
        vCenter.y = height;
        vCenter.z = bottom;

        lineMaker.AddLine(vStart, vCenter, color);

        //Left
        vStart.x = left;
        vStart.y = height;
        vStart.z = bottom;
        vCenter.x = left;
        vCenter.y = height;
        vCenter.z = top;

        lineMaker.AddLine(vStart, vCenter, color);
    }

    public void DrawGrid(CameraLineMaker lineMaker, float height, Color color)
    {
        if (lineMaker == null)
        {
            return;
        }

        for (int i = 0; i < Size; i++)
        {
            Rect rc = Index(i).m_Rect;
            _DrawRect(lineMaker, rc.xMin, rc.yMin, rc.xMax, rc.yMax, height, color);
        }
    }

    /// <summary>
    /// Draws an evenly spaced lattice over rc, with rowSize+1 lines along z and colSize+1 along x,
    /// both to the editor's debug view and to the line maker.
    /// </summary>
    public void DrawGrid(CameraLineMaker lineMaker, Rect rc, int rowSize, int colSize, float height, Color color)
    {
        if (lineMaker == null)
        {
            return;
        }

        for (int i = 0; i <= rowSize; i++)
        {
            Vector3 vStart = Vector3.zero;
            Vector3 vEnd = Vector3.zero;
            vStart.x = (rc.xMin) + ((rc.width / rowSize) * i);
            vStart.y = height;
            vStart.z = (rc.yMin);
            vEnd.x = vStart.x;
            vEnd.y = height;
            vEnd.z = (rc.yMax);
            Debug.DrawLine(vStart, vEnd, color);
            lineMaker.AddLine(vStart, vEnd, color);
        }

        for (int i = 0; i <= colSize; i++)
        {
            Vector3 vStart = Vector3.zero;
            Vector3 vEnd = Vector3.zero;
            vStart.x = (rc.xMin);
            vStart.y = height;
            vStart.z = (rc.yMin)+ ((rc.height / colSize) * i);
            vEnd.x = (rc.xMax);
            vEnd.y = height;
            vEnd.z = vStart.z;
            Debug.DrawLine(vStart, vEnd, color);
            lineMaker.AddLine(vStart, vEnd, color);
        }
    }

    /// <summary>
    /// Crosses out each obstacle cell with its two diagonals.
    /// </summary>
    public void DrawObstacle(CameraLineMaker lineMaker, float height, Color color)
    {
        if (lineMaker == null)
        {
            return;
        }
        for (int i = 0; i < Size; i++)
        {
            Rect rc = Index(i).m_Rect;
            if (Index(i).m_bIsObstacle)
            {
                Vector3 vStart = Vector3.zero;
                Vector3 vEnd = Vector3.zero;
                vStart.x = (rc.xMin);
                vStart.y = height;
                vStart.z = (rc.yMin);
                vEnd.x = (rc.xMax);
                vEnd.y = height;
                vEnd.z = (rc.yMax);
                Debug.DrawLine(vStart, vEnd, color);
                lineMaker.AddLine(vStart, vEnd, color);

                vStart = Vector3.zero;
                vEnd = Vector3.zero;
                vStart.x = (rc.xMax);
                vStart.y = height;
                vStart.z = (rc.yMin);
                vEnd.x = (rc.xMin);
                vEnd.y = height;
                vEnd.z = (rc.yMax);
                Debug.DrawLine(vStart, vEnd, color);
                lineMaker.AddLine(vStart, vEnd, color);
            }
        }
    }

    /// <summary>
    /// Takes one from the counter of each listed cell, given as a list index, then relabels zones;
    /// an empty list leaves zones as they are.
    /// </summary>
    public void RemoveObstacle(List<int> obstacle_grid)
    {
        foreach (int i in obstacle_grid)
        {
            int row = i % m_iSizeX;
            int col = i / m_iSizeX;

            EnableObstacle(row, col, false);
        }


        if (obstacle_grid.Count != 0)
        {
            resetZone();
        }
       

    }

    /// <summary>
    /// Adds one per listed cell, the counterpart of RemoveObstacle, then relabels zones.
    /// </summary>
    public void AddObstacle(List<int> obstacle_grid)
    {
        foreach (int i in obstacle_grid)
        {
            int row = i % m_iSizeX;
            int col = i / m_iSizeX;

            EnableObstacle(row, col, true);
        }

        if (obstacle_grid.Count != 0)
        {
            resetZone();
        }
    }
    #endregion
}  
