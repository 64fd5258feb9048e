/// <summary>
/// Outcome of PathFindMachine.FindPath.
/// </summary>
public enum PathFindState
{
    None,
    OK,
    /// <summary>No PathFindData was given to the machine.</summary>
    NoInit,
    /// <summary>The start or the goal lies outside the grid.</summary>
    NotInBound,
    PathNotExist,
    /// <summary>The search stopped at its expansion cap; calling again resumes it.</summary>
    ExpandTooMuch,
}
