// Stand-in for the Unity engine: Camera, with plain projection maths and no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        Forward = 1,
        DeferredLighting = 2,
        DeferredShading = 3
    }

    public class Camera : Behaviour
    {
        private float m_Aspect = -1f;
        private float[] m_LayerCullDistances = new float[32];

        public Camera()
        {
            fieldOfView = 60f;
            nearClipPlane = 0.3f;
            farClipPlane = 1000f;
            orthographicSize = 5f;
            cullingMask = -1;
            clearFlags = CameraClearFlags.Skybox;
            backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
            rect = new Rect(0f, 0f, 1f, 1f);
            renderingPath = RenderingPath.UsePlayerSettings;
            useOcclusionCulling = true;
        }

        public float fieldOfView { get; set; }
        public float nearClipPlane { get; set; }
        public float farClipPlane { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; }
        public float depth { get; set; }
        public int cullingMask { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; }
        public RenderingPath renderingPath { get; set; }
        public bool useOcclusionCulling { get; set; }

        public float[] layerCullDistances
        {
            get { return (float[])m_LayerCullDistances.Clone(); }
            set { m_LayerCullDistances = value != null ? (float[])value.Clone() : new float[32]; }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        public float aspect
        {
            get
            {
                if (m_Aspect > 0f)
                {
                    return m_Aspect;
                }
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Always null here; Unity gives the camera being rendered during rendering callbacks and
        /// null otherwise, so the two agree only outside rendering.
        /// </summary>
        public static Camera current { get { return null; } }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled)
                    {
                        cameras.Add(camera);
                    }
                }
                return cameras.ToArray();
            }
        }

        // Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
        private Vector2 HalfExtents()
        {
            float halfHeight = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents();
            float scale = orthographic ? 1f : local.z;
            if (scale == 0f)
            {
                scale = 1E-06f;
            }
            float nx = local.x / (scale * half.x);
            float ny = local.y / (scale * half.y);
            return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents();
            float scale = orthographic ? 1f : position.z;
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x * scale, (position.y * 2f - 1f) * half.y * scale, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float w = r.width > 0f ? r.width : 1f;
            float h = r.height > 0f ? r.height : 1f;
            return new Vector3((position.x - r.x) / w, (position.y - r.y) / h, position.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic)
            {
                return new Ray(near, transform.rotation * Vector3.forward);
            }
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }
}
