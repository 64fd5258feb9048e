// Stand-in of the Unity engine (UnityEngine.Touch): the members the game's scripts use.
namespace UnityEngine
{
    /// <summary>One finger on the screen, as Input reports it.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }
}
