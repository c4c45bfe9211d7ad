using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace JALTARIO
{
    /// <summary>
    /// Drags a world sprite with the finger: a press on its collider (the topmost under the
    /// finger, on the layers of dragRayCastMask) picks it up, OnDragAction follows every move and
    /// OnEndDragAction the release. With isDragOriginPoint the sprite's centre sits at the finger
    /// plus dragOffset; it is raised by dragOffsetZ while held. With dragCheckUGUI a press on the
    /// UI does not pick it up.
    /// </summary>
    public class SpriteDrag : MonoBehaviour
    {
        public Transform dragTarget;
        public bool dragCheckUGUI = true;
        public float dragOffsetZ;
        public bool isDragOriginPoint;
        public Vector2 dragOffset;
        public int dragRayCastMask = ~0;

        public Action<SpriteDrag> OnBeginDragAction;
        public Action<SpriteDrag> OnDragAction;
        public Action<SpriteDrag> OnEndDragAction;

        bool m_Dragging;
        Vector3 m_Grab;
        float m_Z;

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
        }

        void OnDisable()
        {
            m_Dragging = false;
        }

        void Update()
        {
            Vector3 finger = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (Input.GetMouseButtonDown(0))
            {
                if (dragCheckUGUI && EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }
                Collider2D top = TopCollider(finger, dragRayCastMask);
                if (top != null && top.transform == transform)
                {
                    m_Dragging = true;
                    m_Z = dragTarget.position.z;
                    m_Grab = isDragOriginPoint ? (Vector3)dragOffset : dragTarget.position - finger;
                    if (OnBeginDragAction != null)
                    {
                        OnBeginDragAction(this);
                    }
                }
            }
            else if (m_Dragging && Input.GetMouseButton(0))
            {
                Vector3 pos = finger + m_Grab;
                pos.z = m_Z + dragOffsetZ;
                dragTarget.position = pos;
                if (OnDragAction != null)
                {
                    OnDragAction(this);
                }
            }
            else if (m_Dragging)
            {
                m_Dragging = false;
                Vector3 pos = dragTarget.position;
                pos.z = m_Z;
                dragTarget.position = pos;
                if (OnEndDragAction != null)
                {
                    OnEndDragAction(this);
                }
            }
        }

        /// <summary>
        /// The collider nearest the camera at the point, the later sibling first among equals.
        /// </summary>
        public static Collider2D TopCollider(Vector3 point, int mask)
        {
            Collider2D top = null;
            foreach (Collider2D col in Physics2D.OverlapPointAll(point, mask))
            {
                if (top == null || col.transform.position.z <= top.transform.position.z)
                {
                    top = col;
                }
            }
            return top;
        }
    }
}
