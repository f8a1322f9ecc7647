using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CaltaTix.Legion.Tutorial.UI
{
    /// <summary>
    /// A button that reacts when pressed, not when released: each press calls the listeners added
    /// with AddOnMouseDownListener.
    /// </summary>
    public class UIButtonDown : MonoBehaviour, IPointerDownHandler
    {
        private readonly List<Action<PointerEventData>> _listeners = new List<Action<PointerEventData>>();

        public void AddOnMouseDownListener(Action<PointerEventData> listener)
        {
            _listeners.Add(listener);
        }

        public void RemoveOnMouseDownListener(Action<PointerEventData> listener)
        {
            _listeners.Remove(listener);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A copy, since a listener may remove itself.
            foreach (Action<PointerEventData> listener in _listeners.ToArray())
            {
                listener(eventData);
            }
        }
    }
}
