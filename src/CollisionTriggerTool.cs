/*
 * Each frame of a drag, finds which target collider the dragged picture lies over and reports it.
 * The target gets SendMessage calls when hover starts, when it ends, and when the drag ends over
 * it, while onHover listeners hear every hovering frame. Awake hooks the drag's begin and end
 * actions. Update tests for hits only while the UGUIDrag reports dragging. m_Over remembers the
 * previous frame's collider, so enter and leave messages are sent once for each change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace JALTARIO
{
    /// <summary>
    /// A tool dragged by the UGUIDrag beside it onto target colliders. While the dragged picture
    /// is over one of its colliders and the tool is enabled, onHover is raised every frame with
    /// currentCollider set; the collider's object hears OnToolHover, OnToolHoverOut and OnDrop.
    /// </summary>
    public class CollisionTriggerTool : MonoBehaviour
    {
        [System.Serializable]
        public class ToolEvent : UnityEvent<CollisionTriggerTool>
        {
        }

        public UGUIDrag drager;
        public Collider2D[] colliders = new Collider2D[0];
        [HideInInspector]
        public Collider2D currentCollider;
        public ParticleSystem dragingParticle;
        // A hint at the tool, hidden once it has been used.
        public GameObject draggingTip;

        public ToolEvent onStartDrag = new ToolEvent();
        public ToolEvent onEndDrag = new ToolEvent();
        public ToolEvent onHover = new ToolEvent();

        /// <summary>
        /// The collider hovered in the last frame, or null; it is the one OnDrop goes to.
        /// </summary>
        Collider2D m_Over;
        Sprite m_DefaultSprite;

        void Awake()
        {
            // With no drager assigned, the UGUIDrag on the same object is used. Awake subscribes
            // to it right away, so one must exist.
            if (drager == null)
            {
                drager = GetComponent<UGUIDrag>();
            }
            drager.OnBeginDragAction += OnBeginDrag;
            drager.OnEndDragAction += OnEndDrag;
        }

        void Start()
        {
            // The sprite is read at Start so that SetDefauleSprite can restore the drag picture's
            // sprite after other code changes it.
            Image image = drager.dragTarget.GetComponent<Image>();
            if (image != null)
            {
                m_DefaultSprite = image.sprite;
            }
        }

        void OnBeginDrag(UGUIDrag drag, PointerEventData eventData)
        {
            if (dragingParticle != null)
            {
                dragingParticle.Play();
            }
            onStartDrag.Invoke(this);
        }

        void OnEndDrag(UGUIDrag drag, PointerEventData eventData)
        {
            // A release over a target sends OnDrop but no OnToolHoverOut. m_Over is then cleared
            // so the next drag starts fresh.
            if (m_Over)
            {
                m_Over.SendMessage("OnDrop", null, SendMessageOptions.DontRequireReceiver);
                m_Over = null;
            }
            if (dragingParticle != null)
            {
                dragingParticle.Stop();
            }
            onEndDrag.Invoke(this);
        }

        void Update()
        {
            if (!drager || !drager.IsDragging)
            {
                return;
            }
            Collider2D hit = null;
            // The first collider in array order that is enabled, active and contains the picture's
            // position wins, so overlapping targets are decided by their order.
            for (int i = 0; i < colliders.Length; i++)
            {
                Collider2D col = colliders[i];
                if (col && col.enabled && col.gameObject.activeInHierarchy && col.OverlapPoint(drager.dragTarget.position))
                {
                    hit = col;
                    break;
                }
            }
            // Messages go out only when the target changes: first the leave to the old one, then
            // the enter to the new one, with this tool's object as the argument.
            if (hit != m_Over)
            {
                if (m_Over)
                {
                    m_Over.SendMessage("OnToolHoverOut", null, SendMessageOptions.DontRequireReceiver);
                }
                if (hit)
                {
                    hit.SendMessage("OnToolHover", gameObject, SendMessageOptions.DontRequireReceiver);
                }
                m_Over = hit;
            }
            if (hit)
            {
                currentCollider = hit;
                onHover.Invoke(this);
            }
        }

        public void HideDraggingTip()
        {
            if (draggingTip != null)
            {
                draggingTip.SetActive(false);
            }
        }

        public void SetDragEnable(bool enable)
        {
            drager.enabled = enable;
        }

        /// <summary>
        /// The tool now takes only the collider on target or under it.
        /// </summary>
        public void SetCollider(Transform target)
        {
            // If target has no collider, the single entry is null. Update skips null entries, so
            // nothing can be hit.
            colliders = new Collider2D[] { target.GetComponentInChildren<Collider2D>() };
        }

        public void SetDefauleSprite()
        {
            drager.dragTarget.GetComponent<Image>().sprite = m_DefaultSprite;
        }
    }
}
