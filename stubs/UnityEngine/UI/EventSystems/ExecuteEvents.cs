// Stand-in for the Unity engine: UnityEngine.EventSystems.ExecuteEvents (sends an event to a GameObject's handlers).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only eight event functions and Execute exist here; Unity also has pointer enter, submit,
    /// scroll and other functions, plus ExecuteHierarchy and GetEventHandler.
    /// </summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T result = data as T;
            if (result == null && data != null)
            {
                throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data.GetType(), typeof(T)));
            }
            return result;
        }

        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IPointerUpHandler> pointerUpHandler
        {
            get { return (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IBeginDragHandler> beginDragHandler
        {
            get { return (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IDragHandler> dragHandler
        {
            get { return (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IEndDragHandler> endDragHandler
        {
            get { return (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<ISelectHandler> selectHandler
        {
            get { return (h, d) => h.OnSelect(d); }
        }

        public static EventFunction<IDeselectHandler> deselectHandler
        {
            get { return (h, d) => h.OnDeselect(d); }
        }

        /// <summary>
        /// Calls the handler on each component of the target that implements T and is active and
        /// enabled. Returns whether any did.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            // An inactive target still reaches handler components that are not Behaviours here;
            // Unity returns early for a target that is not active in the hierarchy.
            if (target == null)
            {
                return false;
            }

            List<T> handlers = new List<T>();
            foreach (Component component in target.GetComponents<Component>())
            {
                if (!(component is T))
                {
                    continue;
                }
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                handlers.Add((T)(object)component);
            }

            foreach (T handler in handlers)
            {
                // A handler's exception is logged and the event goes on, as in the engine.
                try
                {
                    functor(handler, eventData);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }
}
