// Stand-in for the Unity engine: AsyncOperation (scene loads) and ResourceRequest (Resources.LoadAsync).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_Progress; }
        }

        public int priority { get; set; }

        /// <summary>A scene load stops at progress 0.9 while this is false.</summary>
        public bool allowSceneActivation { get; set; } = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset
        {
            get { return m_Asset; }
        }
    }
}
