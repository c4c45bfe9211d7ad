using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace JALTARIO
{
    /// <summary>
    /// An icon of a decoration bar; a tap passes the icon to onClick. A paid icon stays locked
    /// until the purchase unlocks it: tapping it shows the purchase popup instead. Nothing happens
    /// while it is disabled.
    /// </summary>
    public class ToolIconButton : MonoBehaviour, IPointerClickHandler
    {
        [System.Serializable]
        public class ClickEvent : UnityEvent<Transform>
        {
        }

        public bool m_IsLocked;
        // The lock drawn over a locked icon.
        public GameObject m_Lock;
        public ClickEvent onClick = new ClickEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (m_IsLocked && PluginManager.Instance.IsPurchased(IapPopUp.IapShopType.Full_Level))
            {
                Unlock(false);
            }
            if (m_IsLocked)
            {
                BasePopUp.Show<IapPopUp>("IapPopUp", transform);
                return;
            }
            onClick.Invoke(transform);
        }

        /// <summary>
        /// With anim the lock shrinks away, else it goes at once.
        /// </summary>
        public void Unlock(bool anim)
        {
            m_IsLocked = false;
            if (m_Lock == null)
            {
                return;
            }
            if (anim)
            {
                GameObject lockIcon = m_Lock;
                lockIcon.transform.DOScale(0f, 0.3f).OnComplete(() => lockIcon.SetActive(false));
            }
            else
            {
                m_Lock.SetActive(false);
            }
        }
    }
}
