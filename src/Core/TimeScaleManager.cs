using UnityEngine;

namespace Core
{
    /// <summary>
    /// The game's base time scale (normal or sped-up play).
    /// </summary>
    public static class TimeScaleManager
    {
        public static void SetBaseTimeScale(float timeScale)
        {
            Time.timeScale = timeScale;
        }
    }
}
