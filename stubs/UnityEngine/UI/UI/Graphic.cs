// Stand-in for the Unity engine: UnityEngine.UI.Graphic and MaskableGraphic (hold their colour; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
