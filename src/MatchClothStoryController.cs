using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    /// <summary>
    /// The opening and closing stories of the MatchCloth level.
    /// </summary>
    public class MatchClothStoryController : BaseView
    {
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
