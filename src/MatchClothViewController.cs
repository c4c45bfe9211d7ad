using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// The scene of the MatchCloth level.
    /// </summary>
    public class MatchClothViewController : MonoBehaviour
    {
        public SpriteRendererInfo[] m_SpriteRendererList;

        /// <summary>
        /// Every ImageName must already be in the page's loadedSprite.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < m_SpriteRendererList.Length; i++)
            {
                m_SpriteRendererList[i].m_SpriteRenderer.sprite = BasePageManager.loadedSprite[m_SpriteRendererList[i].ImageName];
            }
        }
    }
}
