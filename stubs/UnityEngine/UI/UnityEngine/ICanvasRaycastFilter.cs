// Stand-in for the Unity engine: UnityEngine.ICanvasRaycastFilter.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
