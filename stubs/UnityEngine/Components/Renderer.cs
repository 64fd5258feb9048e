// Stand-in of the Unity engine (UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer): keep their materials and settings, draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A renderer whose view gives it no materials has one slot holding the shared default material, as every renderer of
    /// the game's art has at least one. material/materials give this renderer's own copies, made on first read, as Unity does.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials;
        public bool castShadows = true;
        public bool receiveShadows = true;
        public bool useLightProbes;

        [NonSerialized] List<Material> m_Own = new List<Material>();
        static Material s_Default;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>Nothing is drawn; an enabled renderer of an active object counts as seen.</summary>
        public bool isVisible
        {
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get { return Slots[0]; }
            set
            {
                Material[] slots = (Material[])Slots.Clone();
                slots[0] = value;
                m_Materials = slots;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])Slots.Clone(); }
            set { m_Materials = value == null ? null : (Material[])value.Clone(); }
        }

        public Material material
        {
            get { return Own(0); }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[Slots.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Own(i);
                return result;
            }
            set { sharedMaterials = value; }
        }

        Material[] Slots
        {
            get
            {
                if (m_Materials == null || m_Materials.Length == 0)
                {
                    if (s_Default == null)
                    {
                        s_Default = new Material();
                        s_Default.name = "Default-Diffuse";
                    }
                    m_Materials = new Material[] { s_Default };
                }
                return m_Materials;
            }
        }

        Material Own(int index)
        {
            Material m = Slots[index];
            if (m == null || m_Own.Contains(m)) return m;
            Material copy = new Material(m);
            copy.name = m.name + " (Instance)";
            m_Materials[index] = copy;
            m_Own.Add(copy);
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
    }

    public sealed class TrailRenderer : Renderer
    {
    }
}
