// Stand-in of the Unity engine (UnityEngine.Matrix4x4): only carried by Mesh.bindposes; nothing reads its values.
namespace UnityEngine
{
    public struct Matrix4x4
    {
    }
}
