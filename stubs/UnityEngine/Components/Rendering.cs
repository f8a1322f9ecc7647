// Stand-in for the Unity engine: renderers, meshes and lightmaps, plain state holders (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_SharedMaterials;

        // This renderer's own copies; a copy made by Instantiate makes its own.
        [NonSerialized]
        private Material[] m_Materials;

        public Renderer()
        {
            lightmapIndex = -1;
            lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
            receiveShadows = true;
        }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>
        /// isVisible here only checks that the renderer is enabled and its object active; Unity
        /// reports whether any camera renders it, which also depends on culling.
        /// </summary>
        public bool isVisible { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public int lightmapIndex { get; set; }
        public Vector4 lightmapScaleOffset { get; set; }
        public bool receiveShadows { get; set; }

        // A renderer with no material set gets one blank placeholder material.
        public Material[] sharedMaterials
        {
            get
            {
                if (m_SharedMaterials == null)
                {
                    m_SharedMaterials = new Material[] { Material.Blank("Default-Material") };
                }
                return (Material[])m_SharedMaterials.Clone();
            }
            set
            {
                m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                m_Materials = null;
            }
        }

        // As in Unity, reading materials gives this renderer its own copies, made once.
        public Material[] materials
        {
            get
            {
                if (m_Materials == null)
                {
                    Material[] shared = sharedMaterials;
                    m_Materials = new Material[shared.Length];
                    for (int i = 0; i < shared.Length; i++)
                    {
                        m_Materials[i] = shared[i] != null ? Material.Instance(shared[i]) : null;
                    }
                }
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
            }
        }

        public Material material
        {
            get
            {
                Material[] mats = materials;
                return mats.Length > 0 ? mats[0] : null;
            }
            set
            {
                Material[] mats = materials;
                if (mats.Length == 0)
                {
                    mats = new Material[1];
                }
                mats[0] = value;
                materials = mats;
            }
        }

        // The box of a unit mesh placed by the transform.
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                // The real mesh is not consulted and rotation is ignored, so the box is the
                // absolute lossy scale centred on the position; Unity derives bounds from the
                // actual mesh turned into world space.
                return new Bounds(transform.position, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];

        public Mesh()
        {
            triangles = new int[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
        }

        public int[] triangles { get; set; }
        public Vector3[] normals { get; set; }
        public Vector2[] uv { get; set; }
        public Color[] colors { get; set; }
        public Bounds bounds { get; set; }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.name = name;
            copy.m_Vertices = (Vector3[])m_Vertices.Clone();
            copy.triangles = (int[])triangles.Clone();
            copy.normals = (Vector3[])normals.Clone();
            copy.uv = (Vector2[])uv.Clone();
            copy.colors = (Color[])colors.Clone();
            copy.bounds = bounds;
            return copy;
        }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
    }

    public sealed class LightmapSettings : Object
    {
        private static LightmapData[] s_Lightmaps = new LightmapData[0];

        public static LightmapData[] lightmaps
        {
            get { return s_Lightmaps; }
            set { s_Lightmaps = value ?? new LightmapData[0]; }
        }
    }
}
