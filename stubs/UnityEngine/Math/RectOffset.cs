// Stand-in of the Unity engine (UnityEngine.RectOffset): the members the game's scripts use.
namespace UnityEngine
{
    /// <summary>Padding or margin of a GUI style, in pixels on each side.</summary>
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }
}
