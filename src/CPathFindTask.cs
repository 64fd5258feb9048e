/*
 * Runs one search from st to ed through m_pMachine, passes the state and ed to the optional
 * callback, and returns false only on ExpandTooMuch.
 */
using UnityEngine;

public class CPathFindTask
{
    public delegate void FnPathFindState(PathFindState state, Vector3 targetpos);
    public FnPathFindState OnPathFindState;

    public PathFindMachine m_pMachine;
    public Vector3 st;
    public Vector3 ed;

    public bool DoTask()
    {
        PathFindState state = m_pMachine.FindPath(st, ed);

        if (OnPathFindState != null)
        {
            OnPathFindState(state, ed);
        }

        if (state == PathFindState.ExpandTooMuch)
        {
            return false;
        }


        return true;
    }
}
