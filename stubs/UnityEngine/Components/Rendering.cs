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

        public bool isVisible { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public int lightmapIndex { get; set; }
        public Vector4 lightmapScaleOffset { get; set; }
        public bool receiveShadows { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; }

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

        public Material sharedMaterial
        {
            get
            {
                Material[] shared = sharedMaterials;
                return shared.Length > 0 ? shared[0] : null;
            }
            set
            {
                Material[] shared = sharedMaterials;
                if (shared.Length == 0)
                {
                    shared = new Material[1];
                }
                shared[0] = value;
                sharedMaterials = shared;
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
                return new Bounds(transform.position, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; }
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];

        public bool useWorldSpace { get; set; }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        public void SetVertexCount(int count)
        {
            positionCount = count;
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public bool autodestruct { get; set; }

        public void Clear()
        {
        }
    }

    public class SpriteRenderer : Renderer
    {
        private Color m_Color = Color.white;

        public Sprite sprite { get; set; }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh();
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                sharedMesh = value;
            }
        }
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

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public int vertexCount { get { return m_Vertices.Length; } }
        public int[] triangles { get; set; }
        public Vector3[] normals { get; set; }
        public Vector2[] uv { get; set; }
        public Color[] colors { get; set; }
        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            triangles = new int[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        public void RecalculateNormals()
        {
        }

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
        public Texture2D lightmapNear { get; set; }
        public Texture2D lightmapColor { get { return lightmapFar; } set { lightmapFar = value; } }
        public Texture2D lightmapDir { get { return lightmapNear; } set { lightmapNear = value; } }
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
