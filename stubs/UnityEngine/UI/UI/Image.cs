// Stand-in for the Unity engine: UnityEngine.UI.Image (holds its sprite and fill amount; nothing is drawn).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        // Kept within 0..1, as Unity does.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = System.Math.Max(0f, System.Math.Min(1f, value)); }
        }
    }
}
