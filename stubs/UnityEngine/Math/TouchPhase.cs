// Stand-in of the Unity engine (UnityEngine.TouchPhase): the members the game's scripts use.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }
}
