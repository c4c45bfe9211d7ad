using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// The punching mini-game of the Boxing level.
    /// </summary>
    public class BoxingGame : MonoBehaviour
    {
        public void StartGame()
        {
        }
    }
}
