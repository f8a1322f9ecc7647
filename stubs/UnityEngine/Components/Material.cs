// Stand-in for the Unity engine: Material and Shader, keeping their property values (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
        private Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
        private Dictionary<int, Vector2> m_Offsets = new Dictionary<int, Vector2>();
        private Dictionary<int, Vector2> m_Scales = new Dictionary<int, Vector2>();
        private HashSet<string> m_Keywords = new HashSet<string>();
        private int m_RenderQueue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        private Material()
        {
        }

        internal static Material Blank(string name)
        {
            Material m = new Material();
            m.name = name;
            return m;
        }

        internal static Material Instance(Material source)
        {
            Material m = new Material(source);
            m.name = source.name + " (Instance)";
            return m;
        }

        public Shader shader { get; set; }

        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); }
            set { m_RenderQueue = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            shader = mat.shader;
            m_RenderQueue = mat.m_RenderQueue;
            m_Floats = new Dictionary<int, float>(mat.m_Floats);
            m_Colors = new Dictionary<int, Color>(mat.m_Colors);
            m_Vectors = new Dictionary<int, Vector4>(mat.m_Vectors);
            m_Textures = new Dictionary<int, Texture>(mat.m_Textures);
            m_Offsets = new Dictionary<int, Vector2>(mat.m_Offsets);
            m_Scales = new Dictionary<int, Vector2>(mat.m_Scales);
            m_Keywords = new HashSet<string>(mat.m_Keywords);
        }

        // A property exists once it has been set on this material.
        public bool HasProperty(string propertyName)
        {
            return HasProperty(Shader.PropertyToID(propertyName));
        }

        /// <summary>
        /// Unity answers from the shader's declared properties, so there a property exists before
        /// it is set; here only set floats, colors, vectors and textures count.
        /// </summary>
        public bool HasProperty(int nameID)
        {
            return m_Floats.ContainsKey(nameID) || m_Colors.ContainsKey(nameID) || m_Vectors.ContainsKey(nameID) || m_Textures.ContainsKey(nameID);
        }

        public void SetFloat(string propertyName, float value) { SetFloat(Shader.PropertyToID(propertyName), value); }
        public void SetFloat(int nameID, float value) { m_Floats[nameID] = value; }

        public void SetColor(string propertyName, Color value) { SetColor(Shader.PropertyToID(propertyName), value); }
        public void SetColor(int nameID, Color value) { m_Colors[nameID] = value; }
        public Color GetColor(string propertyName) { return GetColor(Shader.PropertyToID(propertyName)); }

        public Color GetColor(int nameID)
        {
            Color value;
            return m_Colors.TryGetValue(nameID, out value) ? value : Color.white;
        }

        public void SetTexture(string propertyName, Texture value) { SetTexture(Shader.PropertyToID(propertyName), value); }
        public void SetTexture(int nameID, Texture value) { m_Textures[nameID] = value; }
        public Texture GetTexture(string propertyName) { return GetTexture(Shader.PropertyToID(propertyName)); }

        public Texture GetTexture(int nameID)
        {
            Texture value;
            return m_Textures.TryGetValue(nameID, out value) ? value : null;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<int, float> s_Floats = new Dictionary<int, float>();
        private static readonly Dictionary<int, Vector4> s_Vectors = new Dictionary<int, Vector4>();
        private static readonly Dictionary<int, Color> s_Colors = new Dictionary<int, Color>();
        private static readonly Dictionary<int, Texture> s_Textures = new Dictionary<int, Texture>();

        internal Shader()
        {
            renderQueue = 2000;
        }

        public int renderQueue { get; private set; }

        /// <summary>
        /// Always true here; Unity reports false when the shader cannot run on the current graphics
        /// hardware.
        /// </summary>
        public bool isSupported { get { return true; } }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                int id;
                if (!s_Ids.TryGetValue(name, out id))
                {
                    id = s_Ids.Count + 1;
                    s_Ids[name] = id;
                }
                return id;
            }
        }

        public static void SetGlobalFloat(string propertyName, float value) { s_Floats[PropertyToID(propertyName)] = value; }
        public static void SetGlobalVector(string propertyName, Vector4 value) { s_Vectors[PropertyToID(propertyName)] = value; }
        public static void SetGlobalTexture(string propertyName, Texture value) { s_Textures[PropertyToID(propertyName)] = value; }
    }
}
