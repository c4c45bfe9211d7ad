// Plain stand-in for the DragonBones runtime (DragonBones): an armature keeps its animation name and whether it plays.
using UnityEngine;

namespace DragonBones
{
    public class Animation
    {
        internal bool m_Playing;

        public void Play() => m_Playing = true;
        public void Stop() => m_Playing = false;
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        public string animationName;

        public Animation animation { get; } = new Animation();
    }
}
