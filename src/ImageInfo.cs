using UnityEngine.UI;

namespace JALTARIO
{
    /// <summary>
    /// An image of a page or popup and the preloaded picture it shows.
    /// </summary>
    [System.Serializable]
    public class ImageInfo
    {
        public Image m_Image;
        public string m_ImageName;

        public string ImageName
        {
            get { return m_ImageName; }
            set { m_ImageName = value; }
        }
    }
}
