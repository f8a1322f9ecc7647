// Stand-in for the Unity engine: UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) over the engine loop's scenes.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly string m_Name;
        private readonly int m_BuildIndex;

        internal Scene(string name, int buildIndex)
        {
            m_Name = name;
            m_BuildIndex = buildIndex;
        }

        public string name
        {
            get { return m_Name; }
        }

        public int buildIndex
        {
            get { return m_BuildIndex; }
        }

        public string path
        {
            // This is always the Assets folder plus the scene's name. Unity gives the scene file's
            // real path, subfolders included.
            get { return "Assets/" + m_Name + ".unity"; }
        }

        public bool isLoaded
        {
            get { return m_Name != null && m_BuildIndex == EngineLoop.s_LoadedScene; }
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs.m_Name == rhs.m_Name && lhs.m_BuildIndex == rhs.m_BuildIndex;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            return other is Scene && this == (Scene)other;
        }

        public override int GetHashCode()
        {
            return m_BuildIndex;
        }
    }

    public class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            int index = EngineLoop.s_LoadedScene;
            return index < 0 ? new Scene() : new Scene(EngineLoop.SceneName(index), index);
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded == null)
            {
                return;
            }
            try
            {
                sceneLoaded(scene, mode);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void ResetEvents()
        {
            sceneLoaded = null;
        }
    }
}
