// Stand-in for the Unity engine: UnityEngine.RectTransformUtility (screen-space overlay: a RectTransform's world position is its screen position).
namespace UnityEngine
{
    public sealed class RectTransformUtility
    {
        private RectTransformUtility()
        {
        }

        /// <summary>
        /// Whether the point falls inside the rect placed at the transform's position; scale and
        /// rotation are not applied.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null)
            {
                return false;
            }

            Vector3 position = rect.position;
            Rect r = rect.rect;
            float x = screenPoint.x - position.x;
            float y = screenPoint.y - position.y;
            return x >= r.x && x <= r.x + r.width && y >= r.y && y <= r.y + r.height;
        }
    }
}
