/*
 * Unity component that owns one grid scanner, one grid data set and one path machine. Start finds
 * the line-drawing component on the named camera, scans the objects named in m_strScanObjName into
 * the grid and hands the grid to the machine. RescanPathFind rebuilds the same grid object without
 * re-initialising the machine. Obstacles can be added or removed per object, and queued path tasks
 * run one at a time from Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PathFinder : MonoBehaviour
{
    public bool m_bIsDrawGrid = false;
    public bool m_bIsDrawObstacle = false;
    public float m_DrawHeight;
    public string[] m_strScanObjName;
    public string m_strCameraName;

    private CameraLineMaker m_comCameraLineMaker;
    private PathFindGridScanner m_GridScanner = new PathFindGridScanner();
    private PathFindData m_PathFindData = new PathFindData();
    private PathFindMachine m_Machine = new PathFindMachine();

    public Color m_GridColor = Color.red;
    public Color m_ObstacleColor = Color.black;


    Queue<CPathFindTask> qTask = new Queue<CPathFindTask>();
    private float fPathTaskTimer = 0.1f;

    void _GetCameraLineMaker()
    {
        // The lookup happens only while no component is cached; when the camera object is missing
        // it returns quietly and the field stays null.
        if (m_comCameraLineMaker == null)
        {
            GameObject obj = GameObject.Find(m_strCameraName);
            if (obj == null)
            {
                return;
            }

            m_comCameraLineMaker = obj.GetComponent("CameraLineMaker") as CameraLineMaker;
            if (m_comCameraLineMaker == null)
            {
                Debug.Log("_GetCameraLineMaker FAILED");
            }
        }
    }

    public PathFindMachine Machine
    {
        get { return m_Machine; }
    }
    /// <summary>
    /// Lets another machine share this component's grid data.
    /// </summary>
    public virtual void InitPathFindMachine(PathFindMachine machine)
    {
        machine.Init(m_PathFindData);
    }

    // Use this for initialization
    void Start()
    {
        _GetCameraLineMaker();
        m_GridScanner.Init(gameObject, m_strScanObjName);
        m_PathFindData.Init(m_GridScanner);

        m_Machine.Init(m_PathFindData);

    }

    public virtual void RescanPathFind()
    {
        _GetCameraLineMaker();
        m_GridScanner.Init(gameObject, m_strScanObjName);
        m_PathFindData.Init(m_GridScanner);
    }

    public virtual bool CheckObstacle(Vector3 pos)
    {
        return m_PathFindData.CheckObstacle(pos);
    }

    public virtual void RemoveObstacle(GameObject obj)
    {
        List<int> addList = m_GridScanner.CalObstacleGrid(obj);
        m_PathFindData.RemoveObstacle(addList);
        addList.Clear();
    }

    public virtual void AddObstacle(GameObject obj)
    {
        List<int> addList = m_GridScanner.CalObstacleGrid(obj);
        m_PathFindData.AddObstacle(addList);
        addList.Clear();

    }

    public void AddFindPathTask(CPathFindTask task)
    {
        qTask.Enqueue(task);
    }

    public Vector3 randomPos(Vector3 pos, float sqrMin, float sqrMax)
    {
        return m_PathFindData.randomPos(pos, sqrMin, sqrMax);
    }

    // Update is called once per frame
    void Update()
    {
        // Grid and obstacle drawing are debug aids switched by the public flags; the grid
        // rectangle comes from the scanner's bounds.
        if (m_bIsDrawGrid)
        {
            m_PathFindData.DrawGrid(m_comCameraLineMaker, new Rect(m_GridScanner.left, m_GridScanner.top, m_GridScanner.width, m_GridScanner.height),
                m_PathFindData.SizeX, m_PathFindData.SizeY,
                m_DrawHeight, m_GridColor);
        }
        if (m_bIsDrawObstacle)
        {
            m_PathFindData.DrawObstacle(m_comCameraLineMaker, m_DrawHeight, m_ObstacleColor);
        }

        // Only the front task runs each frame, and it stays queued until DoTask returns true, so
        // later tasks wait behind it.
        if (qTask.Count > 0)
        {
            CPathFindTask task = qTask.Peek();
            if (task.DoTask()) { qTask.Dequeue(); }
        }




    }
}
