using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// Shows its sprite only inside maskSize (in world units, from the object's left edge), so
    /// growing the width reveals the sprite from left to right.
    /// </summary>
    public class SpriteMask2 : MonoBehaviour
    {
        public Rect maskSize;
    }
}
