// Stand-in for the Spine runtime: SkeletonAnimation, a Spine skeleton in the scene.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public bool loop;

        private readonly AnimationState m_AnimationState = new AnimationState();

        /// <summary>
        /// The animation on track 0; setting it plays that animation, looping when loop is set.
        /// </summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = m_AnimationState.GetCurrent(0);
                return entry != null ? entry.AnimationName : null;
            }
            set
            {
                m_AnimationState.SetAnimation(0, value, loop);
            }
        }
    }
}
