// Stand-in for the Unity engine: the part of Unity that the host drives (no counterpart in Unity's API). The host
// example and the tests call it, the game never does: the scene table, prefabs and resources the host provides, and
// the frames, run in virtual time.
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        // The fixed step of virtual time: Time.deltaTime at timeScale 1.
        public const float FrameTime = PlayerLoop.FrameTime;

        // The host's scene table: build makes the scene's root objects (new GameObject, AddComponent, fields). Messages
        // wait until build returns; then null serialized fields get placeholders and the scripts get Awake/OnEnable.
        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Register(name, build);
        }

        // A prefab asset: in no scene, gets no messages; Instantiate copies it. Its components' null serialized
        // fields get placeholders at once, so the host can set up what they hold.
        public static GameObject Prefab(string name, params Type[] components)
        {
            return Resources.MakePrefab(name, components);
        }

        // What Resources.Load finds at the path: a prefab carrying the components.
        public static void RegisterResource(string path, params Type[] components)
        {
            Resources.Register(path, components);
        }

        // One frame: Time advances by FrameTime; web requests sent before finish; queued scene loads happen; then
        // Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys.
        public static void Frame()
        {
            PlayerLoop.Frame();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                PlayerLoop.Frame();
            }
        }

        // The player leaves the game (the host quits or its input ends): the active scripts get OnApplicationPause(true),
        // then OnApplicationQuit, as Unity sends them.
        public static void Quit()
        {
            PlayerLoop.Quit();
        }

        // Runs frames for the virtual (unscaled) seconds.
        public static void RunFor(float seconds)
        {
            RunFrames(Frames(seconds));
        }

        // Runs frames until the condition holds (checked before each frame) or maxSeconds of virtual time have passed;
        // says whether it holds.
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = Frames(maxSeconds);
            for (int i = 0; i < frames; i++)
            {
                if (condition())
                {
                    return true;
                }
                PlayerLoop.Frame();
            }
            return condition();
        }

        private static int Frames(float seconds)
        {
            return Math.Max(0, (int)Math.Ceiling(seconds / FrameTime - 0.001));
        }

        // The root objects of the loaded scenes in load order, then those kept with DontDestroyOnLoad: the
        // hierarchy as Unity's editor shows it.
        public static List<GameObject> RootObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (SceneData scene in SceneManager.LoadedWithDontDestroyOnLoad())
            {
                roots.AddRange(GameObject.RootsIn(scene));
            }
            return roots;
        }

        // The billing stand-in charges nothing and declines every purchase; a test alone may set this so that purchases are
        // paid (Engine.Reset clears it). A field, so that the host's `call` (methods only) cannot reach it.
        public static bool PurchasesPaid;

        // Destroys everything (without messages) and forgets the scene table, the loaded scenes, resources, asset
        // bundles, requests in flight, time and the PlayerPrefs read (the next use reads the file again).
        public static void Reset()
        {
            PlayerLoop.Reset();
            SceneManager.Reset();
            Resources.Reset();
            AssetBundle.Reset();
            UnityWebRequest.Reset();
            Time.Reset();
            Application.Reset();
            PlayerPrefs.ClearCache();
            PurchasesPaid = false;
        }
    }
}
