using UnityEngine;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;

namespace JALTARIO
{
    /// <summary>
    /// Drags a tool's picture (dragTarget) with the finger. While dragged the picture lies on top
    /// of the UI; BackPosition tweens it back under prevParent to where the drag began and then
    /// raises OnTweenOverAction. Disabling the component stops the drag where it is.
    /// </summary>
    public class UGUIDrag : BaseTool, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Transform dragTarget;
        [HideInInspector]
        public Transform prevParent;

        public Action<UGUIDrag, PointerEventData> OnBeginDragAction;
        public Action<UGUIDrag, PointerEventData> OnEndDragAction;
        public Action<UGUIDrag> OnTweenOverAction;

        Vector3 m_RestPosition;
        Vector3 m_RestScale;
        Quaternion m_RestRotation;
        bool m_Dragging;
        bool m_Returning;

        public bool IsDragging
        {
            get { return m_Dragging; }
        }

        void Awake()
        {
            if (dragTarget == null)
            {
                dragTarget = transform;
            }
            prevParent = dragTarget.parent;
            m_RestPosition = dragTarget.localPosition;
            m_RestScale = dragTarget.localScale;
            m_RestRotation = dragTarget.localRotation;
        }

        void OnDisable()
        {
            m_Dragging = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (CheckLock())
            {
                return;
            }
            m_Dragging = true;
            // A picture caught on its way back keeps the spot it was going to.
            if (!m_Returning)
            {
                m_RestPosition = dragTarget.localPosition;
            }
            m_Returning = false;
            dragTarget.DOKill();
            // The picture is lifted to the top of the UI so it shows above everything it crosses;
            // the UI ends at the last RectTransform, as the page holding the canvas has none.
            Transform top = transform;
            while (top.parent is RectTransform)
            {
                top = top.parent;
            }
            dragTarget.SetParent(top);
            dragTarget.SetAsLastSibling();
            if (OnBeginDragAction != null)
            {
                OnBeginDragAction(this, eventData);
            }
            Follow(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_Dragging)
            {
                Follow(eventData);
            }
        }

        /// <summary>
        /// A drop that no hover has taken sends the tool back.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!m_Dragging)
            {
                return;
            }
            m_Dragging = false;
            if (OnEndDragAction != null)
            {
                OnEndDragAction(this, eventData);
            }
            BackPosition();
        }

        void Follow(PointerEventData eventData)
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
            pos.z = dragTarget.position.z;
            dragTarget.position = pos;
        }

        public void BackPosition()
        {
            m_Dragging = false;
            if (dragTarget.parent != prevParent)
            {
                dragTarget.SetParent(prevParent);
            }
            m_Returning = true;
            dragTarget.DOLocalMove(m_RestPosition, 0.3f).OnComplete(() =>
            {
                m_Returning = false;
                if (OnTweenOverAction != null)
                {
                    OnTweenOverAction(this);
                }
            });
        }

        /// <summary>
        /// Puts back the picture's rest scale and rotation; a BackPosition tween goes on.
        /// </summary>
        public void SetDefaultPosition()
        {
            dragTarget.localScale = m_RestScale;
            dragTarget.localRotation = m_RestRotation;
        }
    }
}
