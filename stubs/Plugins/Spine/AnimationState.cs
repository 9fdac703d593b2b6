// Stand-in for the Spine runtime: the animation state, its track entries and the skeleton.
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// Which animation plays on each track. Nothing is drawn, so an animation is only a name.
    /// </summary>
    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> m_Tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry(trackIndex, animationName, loop);
            m_Tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            return m_Tracks.TryGetValue(trackIndex, out entry) ? entry : null;
        }
    }

    public class TrackEntry
    {
        public readonly int TrackIndex;
        public readonly string AnimationName;
        public readonly bool Loop;

        public TrackEntry(int trackIndex, string animationName, bool loop)
        {
            TrackIndex = trackIndex;
            AnimationName = animationName;
            Loop = loop;
        }
    }

    public class Skeleton
    {
        public string SkinName;

        public Skeleton(string skinName)
        {
            SkinName = skinName;
        }

        /// <summary>
        /// Puts bones and slots back to the setup pose; the stand-in has neither.
        /// </summary>
        public void SetToSetupPose()
        {
        }
    }
}
