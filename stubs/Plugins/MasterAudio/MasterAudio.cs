// Stand-in for the MasterAudio plug-in: the MasterAudio object and its play calls. No sound is made.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        /// <summary>
        /// Plays a sound of the named group. There is no audio device, so the sound counts as
        /// played at once and no variation acts it.
        /// </summary>
        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            PlaySoundResult result = new PlaySoundResult();
            result.SoundPlayed = !string.IsNullOrEmpty(sType);
            return result;
        }

        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            return PlaySound(sType, volumePercentage, pitch, delaySoundTime).SoundPlayed;
        }
    }
}
