// Stand-in for the Unity engine: UnityEngine.SceneManagement.SceneManager. A scene is built from the host's scene table
// (Engine.RegisterScene). As in Unity a load happens on the next frame: the request is queued here and the player loop
// carries it out at the start of the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Unlike Unity's SceneManager, this stub loads scenes only by name, with no build-index
    /// overloads, and has no sceneCount, GetSceneAt, SetActiveScene or activeSceneChanged.
    /// </summary>
    public static class SceneManager
    {
        private class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        private static readonly Dictionary<string, Action> s_Table = new Dictionary<string, Action>();
        private static readonly List<string> s_BuildOrder = new List<string>();
        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        private static SceneData s_Active;
        private static SceneData s_Building;
        private static SceneData s_DontDestroyOnLoad;
        private static int s_NextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager()
        {
            Reset();
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_Loaded.Find(s => s.name == name));
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        // An unknown scene is logged as an error and gives null, as in Unity.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !s_Table.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            // The scene is built whole in the next frame's LoadPending, so progress stays at 0
            // until then and is set to 0.9 only while activation is held back, where Unity raises
            // it step by step over the load.
            PendingLoad load = new PendingLoad();
            load.name = sceneName;
            load.mode = mode;
            load.operation = new AsyncOperation();
            s_Pending.Add(load);
            return load.operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || s_Loaded.Count < 2)
            {
                return null;
            }
            // Unloads at once and raises sceneUnloaded before returning, and the operation is
            // already complete, where Unity finishes an async unload on a later frame.
            Unload(scene.m_Data);
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        // ---- for the engine ----

        internal static SceneData dontDestroyOnLoadScene
        {
            get { return s_DontDestroyOnLoad; }
        }

        // Where a new GameObject goes: the scene being built, else the active scene.
        internal static SceneData SceneForNewObject()
        {
            return s_Building ?? s_Active;
        }

        internal static void Register(string name, Action build)
        {
            if (!s_Table.ContainsKey(name))
            {
                s_BuildOrder.Add(name);
            }
            s_Table[name] = build;
        }

        // The loaded scenes in load order, then the DontDestroyOnLoad one.
        internal static List<SceneData> LoadedWithDontDestroyOnLoad()
        {
            List<SceneData> scenes = new List<SceneData>(s_Loaded);
            scenes.Add(s_DontDestroyOnLoad);
            return scenes;
        }

        // Carries out the loads asked for before this frame, in order. A load whose operation holds back
        // activation (allowSceneActivation false) waits, and the loads after it too.
        internal static void LoadPending()
        {
            foreach (PendingLoad load in s_Pending.ToArray())
            {
                if (!load.operation.allowSceneActivation)
                {
                    load.operation.progress = 0.9f;
                    return;
                }
                s_Pending.Remove(load);
                Load(load);
            }
        }

        private static void Load(PendingLoad load)
        {
            if (load.mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Loaded.ToArray())
                {
                    Unload(old);
                }
            }
            SceneData scene = new SceneData(load.name, ++s_NextHandle, s_BuildOrder.IndexOf(load.name));
            s_Loaded.Add(scene);
            if (load.mode == LoadSceneMode.Single || s_Active == null)
            {
                s_Active = scene;
            }
            PlayerLoop.s_Deferred++;
            s_Building = scene;
            try
            {
                s_Table[load.name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_Building = null;
            }
            try
            {
                foreach (GameObject root in GameObject.RootsIn(scene))
                {
                    PlayerLoop.FillTree(root);
                }
            }
            finally
            {
                PlayerLoop.s_Deferred--;
            }
            foreach (GameObject root in GameObject.RootsIn(scene))
            {
                PlayerLoop.Refresh(root);
            }
            if (load.mode == LoadSceneMode.Single)
            {
                Time.ResetLevelTime();
            }
            try
            {
                if (sceneLoaded != null)
                {
                    sceneLoaded(new Scene(scene), load.mode);
                }
                load.operation.Complete();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject root in GameObject.RootsIn(scene))
            {
                root.DestroyNow();
            }
            scene.loaded = false;
            s_Loaded.Remove(scene);
            if (s_Active == scene)
            {
                s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
            }
            if (sceneUnloaded != null)
            {
                sceneUnloaded(new Scene(scene));
            }
        }

        // Forgets the scene table, the loaded scenes and the queued loads; an empty untitled scene is active.
        internal static void Reset()
        {
            s_Table.Clear();
            s_BuildOrder.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Building = null;
            s_Active = new SceneData("", ++s_NextHandle, -1);
            s_Loaded.Add(s_Active);
            s_DontDestroyOnLoad = new SceneData("DontDestroyOnLoad", ++s_NextHandle, -1);
        }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
