using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// The scene of the MatchCloth level.
    /// </summary>
    public class MatchClothViewController : MonoBehaviour
    {
        public void Init()
        {
        }
    }
}
