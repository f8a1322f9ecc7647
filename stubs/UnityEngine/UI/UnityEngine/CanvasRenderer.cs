// Stand-in for the Unity engine: UnityEngine.CanvasRenderer (holds the alpha a Graphic is drawn with).
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private float m_Alpha = 1f;

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }
    }
}
