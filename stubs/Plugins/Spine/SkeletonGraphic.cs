// Stand-in for the Spine runtime: SkeletonGraphic, a Spine skeleton drawn as a UI graphic.
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>
    /// The skeleton and its animation state are built by Initialize, or on first use.
    /// </summary>
    public class SkeletonGraphic : Graphic
    {
        public string initialSkinName;
        public string startingAnimation;
        public bool startingLoop;

        private Skeleton m_Skeleton;
        private AnimationState m_AnimationState;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return m_Skeleton;
            }
        }

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return m_AnimationState;
            }
        }

        /// <summary>
        /// Builds the skeleton with initialSkinName and plays startingAnimation on track 0. Without
        /// overwrite an existing skeleton is kept.
        /// </summary>
        public void Initialize(bool overwrite)
        {
            if (m_Skeleton != null && !overwrite)
            {
                return;
            }
            m_Skeleton = new Skeleton(initialSkinName);
            m_AnimationState = new AnimationState();
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                m_AnimationState.SetAnimation(0, startingAnimation, startingLoop);
            }
        }
    }
}
