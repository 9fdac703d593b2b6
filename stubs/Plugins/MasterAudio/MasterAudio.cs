// Stand-in for the MasterAudio plug-in: the MasterAudio object, its play calls and its music playlist (the
// playlist playing is kept, so that it can be read back). No sound is made.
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

        /// <summary>
        /// The playlist playing; null when the music is stopped.
        /// </summary>
        public static string CurrentPlaylistName { get; private set; }

        public static void StartPlaylist(string playlistName)
        {
            CurrentPlaylistName = playlistName;
        }

        public static void StopAllPlaylists()
        {
            CurrentPlaylistName = null;
        }

        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            return PlaySound(sType, volumePercentage, pitch, delaySoundTime).SoundPlayed;
        }
    }
}
