/*
 * PathFinder whose grid-related overrides do nothing and report no obstacles; Start, AddObstacle
 * and randomPos still use the base behaviour.
 */
using UnityEngine;

public class PathFinderNull : PathFinder
{
	public PathFinderNull()
	{

	}
	public override void InitPathFindMachine(PathFindMachine machine)
	{
	}

	public override void RescanPathFind()
	{
	}

	public override bool CheckObstacle(Vector3 pos)
	{
		return false;
	}

	public override void RemoveObstacle(GameObject obj)
	{
	}


}
