// Stand-in for the Unity engine: UnityEngine.Canvas and RenderMode (a state holder; nothing is drawn).
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        private RenderMode m_RenderMode;

        [SerializeField]
        private int m_SortingOrder;

        [SerializeField]
        private Camera m_Camera;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public static void ForceUpdateCanvases()
        {
        }
    }
}
