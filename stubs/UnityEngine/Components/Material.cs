// Stand-in of the Unity engine (UnityEngine.Material, ProceduralMaterial, Shader): keep the values set on them, render nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] Texture m_MainTexture;
        [NonSerialized] Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        /// <summary>A blank material, such as a placeholder for art this build does not hold.</summary>
        internal Material()
        {
            m_Shader = new Shader();
            m_Shader.name = "Diffuse";
        }

        /// <summary>Takes shader source; only the shader's name is kept.</summary>
        public Material(string contents)
        {
            m_Shader = new Shader();
            int open = contents.IndexOf('"');
            int close = open < 0 ? -1 : contents.IndexOf('"', open + 1);
            m_Shader.name = close < 0 ? string.Empty : contents.Substring(open + 1, close - open - 1);
        }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_MainTexture = source.m_MainTexture;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Texture mainTexture
        {
            get { return m_MainTexture; }
            set { m_MainTexture = value; }
        }

        /// <summary>The main texture and color properties every material here has, and the floats set on it.</summary>
        public bool HasProperty(string propertyName)
        {
            return propertyName == "_MainTex" || propertyName == "_Color" || m_Floats.ContainsKey(propertyName);
        }

        public void SetFloat(string propertyName, float value)
        {
            m_Floats[propertyName] = value;
        }

        public bool SetPass(int pass)
        {
            return true;
        }
    }

    /// <summary>A substance material; here it is never generating its textures.</summary>
    public sealed class ProceduralMaterial : Material
    {
        internal ProceduralMaterial() { }

        public bool isProcessing { get { return false; } }
    }

    public sealed class Shader : Object
    {
        internal Shader() { }
    }
}
