// Stand-in for the Unity engine: UnityEngine.UI.Selectable (the interactable flag, with the CanvasGroups above it).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// False when the flag is off or an enabled CanvasGroup on this object or above it (up to
        /// one that ignores parent groups) is not interactable.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }

            Transform t = transform;
            while (t != null)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        break;
                    }
                }
                t = t.parent;
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem == null || eventSystem.alreadySelecting)
            {
                return;
            }
            eventSystem.SetSelectedGameObject(gameObject);
        }
    }
}
