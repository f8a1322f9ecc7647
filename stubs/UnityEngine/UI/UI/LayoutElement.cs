// Stand-in for the Unity engine: UnityEngine.UI.LayoutElement (holds its layout settings; no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField]
        private bool m_IgnoreLayout = false;

        [SerializeField]
        private float m_PreferredWidth = -1f;

        [SerializeField]
        private float m_PreferredHeight = -1f;

        public virtual bool ignoreLayout
        {
            get { return m_IgnoreLayout; }
            set { m_IgnoreLayout = value; }
        }

        public virtual float preferredHeight
        {
            get { return m_PreferredHeight; }
            set { m_PreferredHeight = value; }
        }
    }
}
