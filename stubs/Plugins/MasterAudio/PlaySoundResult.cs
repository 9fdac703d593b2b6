// Stand-in for the MasterAudio plug-in: the result of a play call and the variation that plays it.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
        public bool SoundPlayed;
        // The variation playing the sound; null when none does.
        public SoundGroupVariation ActingVariation;
    }

    public class SoundGroupVariation : MonoBehaviour
    {
        public bool IsPlaying;

        public void FadeOutNow(float fadeTime)
        {
            IsPlaying = false;
        }
    }
}
