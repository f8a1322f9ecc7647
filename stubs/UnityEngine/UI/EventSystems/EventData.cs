// Stand-in for the Unity engine: UnityEngine.EventSystems event data (BaseEventData, PointerEventData, AxisEventData).
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used
        {
            get { return m_Used; }
        }

        public virtual void Reset()
        {
            m_Used = false;
        }

        public virtual void Use()
        {
            m_Used = true;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// Stored but never read: this stub has no selectedObject or currentInputModule, which
        /// Unity's BaseEventData reaches through this field.
        /// </summary>
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            pointerId = -1;
            button = InputButton.Left;
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
    }

    public enum MoveDirection
    {
        Left,
        Up,
        Right,
        Down,
        None
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
            moveVector = Vector2.zero;
            moveDir = MoveDirection.None;
        }

        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }
}
