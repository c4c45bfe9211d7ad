// Plain stand-in for the Spine runtime (Spine.Unity): a skeleton keeps the animation it was told to play.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public bool loop;

        /// <summary>Setting the name starts that animation with the current loop flag.</summary>
        public string AnimationName { get; set; }
    }
}
