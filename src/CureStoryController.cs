using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    /// <summary>
    /// The opening and closing stories of the Cure level.
    /// </summary>
    public class CureStoryController : BaseView
    {
        public Animator m_StoryAnimator;

        public void Init()
        {
        }

        public IEnumerator StartLevelStartStoryAnim()
        {
            yield break;
        }

        public IEnumerator StartLevelEndStoryAnim()
        {
            yield break;
        }
    }
}
