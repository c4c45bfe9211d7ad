using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// The stories of the DiningRoom level.
    /// </summary>
    public class DiningRoomStoryController : MonoBehaviour
    {
        public Transform m_Container;

        public void StopLevelEndAnim()
        {
        }
    }
}
