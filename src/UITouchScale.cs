using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace JALTARIO
{
    /// <summary>
    /// A tool tapped rather than dragged: it shrinks a little under the finger and its click
    /// event passes the tool itself. Nothing happens while it is disabled.
    /// </summary>
    public class UITouchScale : BaseTool, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [System.Serializable]
        public class ClickEvent : UnityEvent<UITouchScale>
        {
        }

        public ClickEvent onClick = new ClickEvent();

        Vector3 m_Scale = Vector3.one;

        public void OnPointerDown(PointerEventData eventData)
        {
            m_Scale = transform.localScale;
            transform.DOScale(m_Scale * 0.9f, 0.1f);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            transform.DOScale(m_Scale, 0.1f);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (CheckLock())
            {
                return;
            }
            onClick.Invoke(this);
        }
    }
}
