using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace JALTARIO
{
    /// <summary>
    /// The world-sprite tool: dragged by its SpriteDrag onto target colliders. While the dragged
    /// sprite is over one of cols and the tool is enabled, onHover is raised every frame with
    /// hoverCollider2D set. A drop elsewhere sends the sprite back.
    /// </summary>
    public class SpriteCollisionTriggerTool : MonoBehaviour
    {
        [System.Serializable]
        public class ToolEvent : UnityEvent<SpriteCollisionTriggerTool>
        {
        }

        public SpriteDrag m_drag;
        public Collider2D[] cols = new Collider2D[0];
        [HideInInspector]
        public Collider2D hoverCollider2D;
        // Hints at the tool, hidden once it has been used.
        public GameObject[] m_DraggingTips = new GameObject[0];

        public UnityEvent onStartDrag = new UnityEvent();
        public ToolEvent onHover = new ToolEvent();

        Vector3 m_Rest;
        bool m_Hovered;

        void Awake()
        {
            if (m_drag == null)
            {
                m_drag = GetComponent<SpriteDrag>();
            }
            m_drag.OnBeginDragAction += (drag) =>
            {
                m_Rest = drag.dragTarget.position;
                m_Hovered = false;
                onStartDrag.Invoke();
            };
            m_drag.OnEndDragAction += (drag) =>
            {
                if (!m_Hovered && enabled)
                {
                    drag.dragTarget.DOMove(m_Rest, 0.3f);
                }
            };
        }

        void Update()
        {
            if (!m_drag || !m_drag.IsDragging)
            {
                return;
            }
            for (int i = 0; i < cols.Length; i++)
            {
                Collider2D col = cols[i];
                if (col && col.enabled && col.gameObject.activeInHierarchy && col.OverlapPoint(m_drag.dragTarget.position))
                {
                    hoverCollider2D = col;
                    m_Hovered = true;
                    onHover.Invoke(this);
                    return;
                }
            }
        }

        public void HideDraggingTips()
        {
            for (int i = 0; i < m_DraggingTips.Length; i++)
            {
                m_DraggingTips[i].SetActive(false);
            }
        }
    }
}
