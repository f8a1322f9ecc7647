// Stand-in for the Unity engine: Light, LensFlare and Projector, plain state holders (nothing is lit).
using System;

namespace UnityEngine
{
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public enum LightRenderMode
    {
        Auto = 0,
        ForcePixel = 1,
        ForceVertex = 2
    }

    public sealed class Light : Behaviour
    {
        public Light()
        {
            type = LightType.Point;
            color = Color.white;
            intensity = 1f;
            range = 10f;
            spotAngle = 30f;
            cullingMask = -1;
            shadowStrength = 1f;
        }

        public LightType type { get; set; }
        public Color color { get; set; }
        public float intensity { get; set; }
        public float range { get; set; }
        public float spotAngle { get; set; }
        public int cullingMask { get; set; }
        public float shadowStrength { get; set; }
    }

    public sealed class LensFlare : Behaviour
    {
        public LensFlare()
        {
            brightness = 1f;
            color = Color.white;
            fadeSpeed = 3f;
        }

        public float brightness { get; set; }
        public Color color { get; set; }
        public float fadeSpeed { get; set; }
    }

    public sealed class Projector : Behaviour
    {
        public Projector()
        {
            nearClipPlane = 0.1f;
            farClipPlane = 100f;
            fieldOfView = 60f;
            aspectRatio = 1f;
            orthographicSize = 10f;
        }

        public float nearClipPlane { get; set; }
        public float farClipPlane { get; set; }
        public float fieldOfView { get; set; }
        public float aspectRatio { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; }
        public Material material { get; set; }
    }
}
