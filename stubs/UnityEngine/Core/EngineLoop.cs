// Stand-in for the Unity engine: the engine loop the Player and the tests drive (an extra hook of the stand-in, not Unity API).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Does Unity's part: scenes registered by name (build index = registration order), frames run on
    /// demand. One thread runs the loop; other threads hand work to it with Post.
    /// </summary>
    public static class EngineLoop
    {
        private sealed class SceneEntry
        {
            internal string Name;
            internal Action Build;
        }

        private sealed class PendingLoad
        {
            internal int Index;
            internal bool Additive;
            internal AsyncOperation Operation;
        }

        private static readonly List<SceneEntry> s_Scenes = new List<SceneEntry>();
        private static readonly List<PendingLoad> s_Loads = new List<PendingLoad>();
        private static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        internal static int s_LoadedScene = -1;
        private static bool s_InFrame;
        private static bool s_Loading;
        private static bool s_QuitSent;

        /// <summary>Game time each frame adds (Time.deltaTime at timeScale 1); 0.02 s by default.</summary>
        public static float FrameTime
        {
            get { return Time.s_FrameStep; }
            set { Time.s_FrameStep = value; }
        }

        /// <summary>When true, RunFrame sleeps so that a frame lasts FrameTime of wall-clock time.</summary>
        public static bool RealTime { get; set; }

        /// <summary>Set by Application.Quit; OnApplicationQuit has been sent by then.</summary>
        public static bool QuitRequested
        {
            get { return Application.s_QuitRequested; }
        }

        // ---- Scenes ----

        /// <summary>
        /// Registers the builder of a scene (build index = registration order). When the scene loads, the
        /// builder creates the scene's objects and sets their fields as the scene file would; Awake and
        /// OnEnable of what it creates wait until it has returned and the unset references are filled
        /// (FillSceneReferences), as for objects loaded from a scene file.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            foreach (SceneEntry entry in s_Scenes)
            {
                if (entry.Name == name)
                {
                    entry.Build = build;
                    return;
                }
            }
            SceneEntry added = new SceneEntry();
            added.Name = name;
            added.Build = build;
            s_Scenes.Add(added);
        }

        /// <summary>As SceneManager.LoadScene: at once between frames, at the end of the frame during one.</summary>
        public static void LoadScene(string name)
        {
            RequestLoad(SceneIndex(name, name), false, null);
        }

        internal static string SceneName(int index)
        {
            return index >= 0 && index < s_Scenes.Count ? s_Scenes[index].Name : string.Empty;
        }

        internal static int SceneIndex(string name, string label)
        {
            for (int i = 0; i < s_Scenes.Count; i++)
            {
                if (string.Equals(s_Scenes[i].Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return -1;
        }

        internal static void RequestLoad(int index, bool additive, AsyncOperation operation)
        {
            if (index < 0)
            {
                return;
            }
            // Between frames a load happens at once; during a frame or a load, at the end of the frame.
            if (!s_InFrame && !s_Loading && operation == null)
            {
                LoadNow(index, additive);
                return;
            }
            PendingLoad load = new PendingLoad();
            load.Index = index;
            load.Additive = additive;
            load.Operation = operation;
            s_Loads.Add(load);
        }

        internal static AsyncOperation RequestLoadAsync(int index, bool additive)
        {
            if (index < 0)
            {
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            RequestLoad(index, additive, operation);
            return operation;
        }

        // Loads waiting for the end of the frame; an async one waits while allowSceneActivation is false.
        private static void ProcessLoads()
        {
            foreach (PendingLoad load in s_Loads.ToArray())
            {
                if (load.Operation != null && !load.Operation.allowSceneActivation)
                {
                    load.Operation.m_Progress = 0.9f;
                    continue;
                }
                s_Loads.Remove(load);
                LoadNow(load.Index, load.Additive);
                if (load.Operation != null)
                {
                    load.Operation.m_Progress = 1f;
                    load.Operation.m_IsDone = true;
                }
            }
        }

        /// <summary>
        /// Destroys the roots not kept by DontDestroyOnLoad, runs the builder, fills the references the
        /// scene file would have set, wakes the new objects, then sends OnLevelWasLoaded and sceneLoaded.
        /// </summary>
        private static void LoadNow(int index, bool additive)
        {
            bool wasLoading = s_Loading;
            s_Loading = true;
            try
            {
                if (!additive)
                {
                    World.DestroyRoots(true);
                    s_LoadedScene = index;
                    Time.s_LevelLoadTime = Time.s_Time;
                }
                HashSet<GameObject> before = new HashSet<GameObject>(World.Objects, ReferenceEqualityComparer.Instance);
                World.DeferDepth++;
                try
                {
                    try
                    {
                        s_Scenes[index].Build();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    SceneReferences.Fill(World.Objects.Where(go => !before.Contains(go)).ToList(), true);
                }
                finally
                {
                    World.DeferDepth--;
                }
                if (World.DeferDepth == 0)
                {
                    World.ReconcileAll();
                }
                Messages.SendToAll("OnLevelWasLoaded", index, true);
                SceneManager.RaiseSceneLoaded(new Scene(s_Scenes[index].Name, index), additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            }
            finally
            {
                s_Loading = wasLoading;
            }
        }

        // ---- Frames ----

        /// <summary>
        /// One frame: posted actions, pending Starts, FixedUpdate, Update, coroutines, Invokes, LateUpdate,
        /// end-of-frame coroutines, deferred destroys, scene loads; then time advances by FrameTime.
        /// WWW requests started before the frame are awaited first, so their answer comes within a frame.
        /// </summary>
        public static void RunFrame()
        {
            if (s_InFrame)
            {
                throw new InvalidOperationException("RunFrame was called from inside a frame.");
            }
            Stopwatch watch = Stopwatch.StartNew();
            s_InFrame = true;
            try
            {
                Time.s_FrameCount++;
                RunPosted();
                WWW.WaitForPending();
                World.RunStarts();
                Time.s_InFixedUpdate = true;
                World.RunPhase("FixedUpdate");
                Scheduler.RunFixedUpdateWaits();
                Time.s_InFixedUpdate = false;
                World.RunPhase("Update");
                Scheduler.RunUpdateWaits();
                Scheduler.RunInvokes();
                World.RunPhase("LateUpdate");
                Scheduler.RunEndOfFrameWaits();
                World.ProcessDestroys();
                ProcessLoads();
            }
            finally
            {
                Time.s_InFixedUpdate = false;
                s_InFrame = false;
            }
            if (Application.s_QuitRequested && !s_QuitSent)
            {
                SendQuit();
            }
            Time.Advance();
            if (RealTime)
            {
                int left = (int)(FrameTime * 1000f - watch.ElapsedMilliseconds);
                if (left > 0)
                {
                    Thread.Sleep(left);
                }
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs frames until the condition holds (checked before each frame and after the last); false if it never did.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                RunFrame();
                // While waiting, other threads (sockets, the servers' stand-in) get time to answer.
                if (!RealTime)
                {
                    Thread.Sleep(1);
                }
            }
            return condition();
        }

        /// <summary>Runs the action on the loop's thread at the start of the next frame.</summary>
        public static void Post(Action action)
        {
            s_Posted.Enqueue(action);
        }

        private static void RunPosted()
        {
            Action action;
            while (s_Posted.TryDequeue(out action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void RequestQuit()
        {
            Application.s_QuitRequested = true;
            if (!s_InFrame && !s_QuitSent)
            {
                SendQuit();
            }
        }

        private static void SendQuit()
        {
            s_QuitSent = true;
            Messages.SendToAll("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
        }

        // ---- Objects ----

        /// <summary>
        /// Fills the tree's unset references as a scene file would (see SceneReferences): the scene's one
        /// object of the field's type, else a blank placeholder. Scene loads do this by themselves.
        /// </summary>
        public static void FillSceneReferences(GameObject root)
        {
            World.DeferDepth++;
            try
            {
                SceneReferences.Fill(new[] { root }, true);
            }
            finally
            {
                World.DeferDepth--;
            }
            if (World.DeferDepth == 0)
            {
                World.ReconcileAll();
            }
        }

        /// <summary>For tests: destroys every object and forgets scenes, prefabs, time, log callbacks and the PlayerPrefs cache.</summary>
        public static void Reset()
        {
            s_InFrame = false;
            World.DeferDepth = 0;
            World.PrefabDepth = 0;
            World.DestroyRoots(false);
            World.Clear();
            Scheduler.Clear();
            ScriptableObject.s_Live.Clear();
            s_Scenes.Clear();
            s_Loads.Clear();
            Action ignored;
            while (s_Posted.TryDequeue(out ignored))
            {
            }
            s_LoadedScene = -1;
            s_QuitSent = false;
            s_Loading = false;
            Resources.Clear();
            Time.Reset();
            PlayerPrefs.ResetCache();
            Application.ResetCallbacks();
            SceneManager.ResetEvents();
        }
    }
}
