/*
 * On selection, moves the pivot of the child named after this object plus " Input Caret" to (0.5,
 * 0.7), which shifts where the caret is drawn.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FixInputFieldCaret : MonoBehaviour, ISelectHandler
{
    public void OnSelect(BaseEventData eventData)
    {
        RectTransform caret = (RectTransform)transform.Find(gameObject.name + " Input Caret");
        if (caret != null)
        {
            caret.pivot = new Vector2(0.5f, 0.7f);
        }
    }
}
