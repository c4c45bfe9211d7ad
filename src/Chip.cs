using UnityEngine.UI;

namespace JALTARIO
{
    /// <summary>
    /// One piece of a picture puzzle and its preloaded picture.
    /// </summary>
    [System.Serializable]
    public class Chip
    {
        public Image m_Chilp;
        public string m_ImageName;
    }
}
