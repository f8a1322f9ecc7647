// Stand-in for the Unity engine: UnityEngine.CanvasGroup (alpha and the interactable/raycast flags that Selectable reads).
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        [SerializeField]
        private float m_Alpha = 1f;

        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private bool m_BlocksRaycasts = true;

        [SerializeField]
        private bool m_IgnoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = System.Math.Max(0f, System.Math.Min(1f, value)); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return blocksRaycasts;
        }
    }
}
