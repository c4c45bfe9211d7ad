using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// Base of the tool-bar tools. A tool of a paid shop type that is locked stays locked until
    /// the purchase unlocks it: using it shows the purchase popup instead.
    /// </summary>
    public class BaseTool : MonoBehaviour
    {
        public IapPopUp.IapShopType iapShopType;
        public bool m_IsLocked;
        // The lock drawn over a locked tool.
        public GameObject m_Lock;

        public void Unlock()
        {
            m_IsLocked = false;
            if (m_Lock != null)
            {
                m_Lock.SetActive(false);
            }
        }

        /// <summary>
        /// True when the tool is locked: the purchase popup is shown and the use stops there. A
        /// tool bought in an earlier scene unlocks here.
        /// </summary>
        protected bool CheckLock()
        {
            if (!m_IsLocked)
            {
                return false;
            }
            if (PluginManager.Instance.IsPurchased(iapShopType))
            {
                Unlock();
                return false;
            }
            BasePopUp.Show<IapPopUp>("IapPopUp", transform);
            return true;
        }
    }
}
