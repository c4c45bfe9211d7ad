using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// The opening story of the DiningRoom level: the page plays it on this object, and its
    /// picture (m_Container) slides away when the room comes in.
    /// </summary>
    public class DiningRoomStoryController : MonoBehaviour
    {
        public Transform m_Container;

        /// <summary>
        /// Stops what plays on the story. The level's ending plays on the view, which the ending's
        /// skip stops itself.
        /// </summary>
        public void StopLevelEndAnim()
        {
            StopAllCoroutines();
        }
    }
}
