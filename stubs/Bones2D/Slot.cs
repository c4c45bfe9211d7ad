// Plain stand-in for the Bones2D runtime (Bones2D): a slot keeps which display it shows and its colour.
using UnityEngine;

namespace Bones2D
{
    public class Slot : MonoBehaviour
    {
        public int displayIndex;
        public Color color { get; set; } = Color.white;
        internal int m_ShownIndex;

        /// <summary>Shows the display at displayIndex; -1 shows none.</summary>
        public void UpdateCurrentDisplay() => m_ShownIndex = displayIndex;
    }
}
