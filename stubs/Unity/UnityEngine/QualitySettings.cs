// Stand-in for the Unity engine: UnityEngine.QualitySettings, the chosen quality level.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int s_Level;

        /// <summary>
        /// The level names are fixed here; Unity takes them from the project's quality settings.
        /// </summary>
        public static string[] names { get; } = new string[] { "Low", "Medium", "High" };
        public static int antiAliasing { get; set; }

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }
}
