using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// A sprite of a page or popup and the preloaded picture it shows.
    /// </summary>
    [System.Serializable]
    public class SpriteRendererInfo
    {
        public SpriteRenderer m_SpriteRenderer;
        public string ImageName;
    }
}
