using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// The talk bubbles of a level's UI.
    /// </summary>
    public class TalkUIController : MonoBehaviour
    {
    }
}
