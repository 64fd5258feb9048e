// Stand-in of the Unity engine (UnityEngine.Mesh, MeshFilter, BoneWeight, CombineInstance): mesh data kept as arrays, never drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct BoneWeight
    {
        public float weight0;
        public float weight1;
        public float weight2;
        public float weight3;
        public int boneIndex0;
        public int boneIndex1;
        public int boneIndex2;
        public int boneIndex3;
    }

    public struct CombineInstance
    {
        public Mesh mesh;
    }

    /// <summary>Vertex data as set; a blank mesh (a placeholder for art this build does not hold) has no vertices.</summary>
    public sealed class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] Vector3[] m_Normals = new Vector3[0];
        [SerializeField] Vector4[] m_Tangents = new Vector4[0];
        [SerializeField] Vector2[] m_UV = new Vector2[0];
        [SerializeField] Vector2[] m_UV1 = new Vector2[0];
        [SerializeField] Vector2[] m_UV2 = new Vector2[0];
        [SerializeField] Color[] m_Colors = new Color[0];
        [SerializeField] Color32[] m_Colors32 = new Color32[0];
        [SerializeField] BoneWeight[] m_BoneWeights = new BoneWeight[0];
        [SerializeField] Matrix4x4[] m_BindPoses = new Matrix4x4[0];
        [SerializeField] int[][] m_SubMeshes = new int[][] { new int[0] };

        public Mesh() { }

        public Vector3[] vertices { get { return m_Vertices; } set { m_Vertices = value ?? new Vector3[0]; } }
        public Vector3[] normals { get { return m_Normals; } set { m_Normals = value ?? new Vector3[0]; } }
        public Vector4[] tangents { get { return m_Tangents; } set { m_Tangents = value ?? new Vector4[0]; } }
        public Vector2[] uv { get { return m_UV; } set { m_UV = value ?? new Vector2[0]; } }
        public Vector2[] uv1 { get { return m_UV1; } }
        public Vector2[] uv2 { get { return m_UV2; } }
        public Color[] colors { get { return m_Colors; } set { m_Colors = value ?? new Color[0]; } }
        public Color32[] colors32 { get { return m_Colors32; } set { m_Colors32 = value ?? new Color32[0]; } }
        public BoneWeight[] boneWeights { get { return m_BoneWeights; } set { m_BoneWeights = value ?? new BoneWeight[0]; } }
        public Matrix4x4[] bindposes { get { return m_BindPoses; } set { m_BindPoses = value ?? new Matrix4x4[0]; } }

        public int vertexCount { get { return m_Vertices.Length; } }
        public int subMeshCount { get { return m_SubMeshes.Length; } }

        /// <summary>All submeshes' triangles; setting it makes one submesh.</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in m_SubMeshes) all.AddRange(sub);
                return all.ToArray();
            }
            set { m_SubMeshes = new int[][] { value ?? new int[0] }; }
        }

        public int[] GetTriangles(int submesh)
        {
            return (int[])m_SubMeshes[submesh].Clone();
        }

        /// <summary>
        /// Empty here, so vertex and triangle order stay exactly as set; Unity's Optimize reorders
        /// the mesh's data for drawing.
        /// </summary>
        public void Optimize() { }

        /// <summary>
        /// Appends the meshes' vertex data, with each mesh's triangles offset to its vertices and its bone indices offset to
        /// its bind poses; one submesh a mesh, or one in all with mergeSubMeshes. Matrices are not applied.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            List<BoneWeight> weights = new List<BoneWeight>();
            List<Matrix4x4> poses = new List<Matrix4x4>();
            int vertexBase = 0;
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                // Only each mesh's first submesh is taken here, where Unity takes the submesh that
                // the instance's subMeshIndex names.
                int[] tris = m.GetTriangles(0);
                for (int i = 0; i < tris.Length; i++) tris[i] += vertexBase;
                if (mergeSubMeshes) merged.AddRange(tris);
                else subs.Add(tris);
                int boneBase = poses.Count;
                foreach (BoneWeight w in m.m_BoneWeights)
                {
                    BoneWeight b = w;
                    b.boneIndex0 += boneBase;
                    b.boneIndex1 += boneBase;
                    b.boneIndex2 += boneBase;
                    b.boneIndex3 += boneBase;
                    weights.Add(b);
                }
                poses.AddRange(m.m_BindPoses);
                vertexBase += m.vertexCount;
            }
            m_Vertices = Join(combine, delegate(Mesh m) { return m.m_Vertices; });
            m_Normals = Join(combine, delegate(Mesh m) { return m.m_Normals; });
            m_Tangents = Join(combine, delegate(Mesh m) { return m.m_Tangents; });
            m_UV = Join(combine, delegate(Mesh m) { return m.m_UV; });
            m_UV1 = Join(combine, delegate(Mesh m) { return m.m_UV1; });
            m_UV2 = Join(combine, delegate(Mesh m) { return m.m_UV2; });
            m_Colors = Join(combine, delegate(Mesh m) { return m.m_Colors; });
            m_Colors32 = Join(combine, delegate(Mesh m) { return m.m_Colors32; });
            m_BoneWeights = weights.Count == m_Vertices.Length ? weights.ToArray() : new BoneWeight[0];
            m_BindPoses = poses.ToArray();
            if (mergeSubMeshes) subs.Add(merged.ToArray());
            if (subs.Count == 0) subs.Add(new int[0]);
            m_SubMeshes = subs.ToArray();
        }

        /// <summary>One vertex attribute of all meshes, default values standing in for a mesh that lacks it; empty if none has it.</summary>
        static T[] Join<T>(CombineInstance[] combine, Func<Mesh, T[]> attribute)
        {
            List<T> list = new List<T>();
            bool any = false;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                T[] a = attribute(ci.mesh);
                int n = ci.mesh.vertexCount;
                if (n > 0 && a.Length == n)
                {
                    list.AddRange(a);
                    any = true;
                }
                else
                {
                    for (int i = 0; i < n; i++) list.Add(default(T));
                }
            }
            return any ? list.ToArray() : new T[0];
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        /// <summary>A filter without a mesh gets a new empty one, as Unity's does.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh();
                return m_Mesh;
            }
            // Unity's mesh getter gives the filter its own copy of a shared mesh on first read.
            // This one returns the assigned mesh itself, so edits through it reach every filter
            // holding that mesh.
            set { m_Mesh = value; }
        }
    }
}
