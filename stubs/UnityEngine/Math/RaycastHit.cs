// Stand-in of the Unity engine (UnityEngine.RaycastHit): the members the game's scripts use.
namespace UnityEngine
{
    /// <summary>What a physics raycast reports; the physics stand-in fills the fields of a hit.</summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public int triangleIndex;
        public Vector2 textureCoord;
    }
}
