using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace JALTARIO
{
    /// <summary>
    /// A UI element pulled by the finger: once the pull is long enough, onPull is raised with the
    /// element, one time only.
    /// </summary>
    public class UIPull : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        [System.Serializable]
        public class PullEvent : UnityEvent<UIPull>
        {
        }

        // How far, in screen pixels, a pull must go.
        public float m_PullDistance = 60;
        public PullEvent onPull = new PullEvent();

        Vector2 m_Start;
        bool m_Pulled;

        public void OnBeginDrag(PointerEventData eventData)
        {
            m_Start = eventData.position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 d = eventData.position - m_Start;
            if (!m_Pulled && d.x * d.x + d.y * d.y >= m_PullDistance * m_PullDistance)
            {
                m_Pulled = true;
                onPull.Invoke(this);
            }
        }
    }
}
