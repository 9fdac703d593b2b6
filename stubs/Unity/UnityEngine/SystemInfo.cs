// Stand-in for the Unity engine: UnityEngine.SystemInfo, facts about the device (fixed values for the stand-in device).
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "Stand-in Device";
        public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
        public static int graphicsMemorySize { get; set; } = 2048;
        public static int graphicsShaderLevel { get; set; } = 50;
        public static int systemMemorySize { get; set; } = 4096;
        public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
    }
}
