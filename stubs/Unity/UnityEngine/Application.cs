// Stand-in for the Unity engine: UnityEngine.Application, facts about the running player.
// persistentDataPath comes from the environment variable UNITY_PERSISTENT_DATA_PATH (else a folder under the temp folder).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string s_PersistentDataPath;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.example.game";
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static bool isPlaying
        {
            get { return true; }
        }

        // Set by Quit; the frame loop stops when it sees it.
        public static bool quitRequested { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
                    }
                    Directory.CreateDirectory(path);
                    s_PersistentDataPath = path;
                }
                return s_PersistentDataPath;
            }
        }

        // No browser here: the address is only logged.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        // Reads the setting again at the next use and forgets Quit (Engine.Reset).
        internal static void Reset()
        {
            s_PersistentDataPath = null;
            quitRequested = false;
        }

        public static void Quit()
        {
            quitRequested = true;
        }

        public static void Quit(int exitCode)
        {
            quitRequested = true;
        }
    }
}
