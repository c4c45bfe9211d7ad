using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// The story of the DecoNotebook level.
    /// </summary>
    public class DecoNotebookStoryController : MonoBehaviour
    {
    }
}
