using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace JALTARIO
{
    /// <summary>
    /// A world sprite that reacts to a press on its collider, the topmost under the finger, with
    /// onDown. A press on the UI does not reach it; nothing happens while it is disabled.
    /// </summary>
    public class SpriteTouch : MonoBehaviour
    {
        public UnityEvent onDown = new UnityEvent();

        void Update()
        {
            if (!Input.GetMouseButtonDown(0) || EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            Collider2D top = SpriteDrag.TopCollider(Camera.main.ScreenToWorldPoint(Input.mousePosition), ~0);
            if (top != null && top.transform == transform)
            {
                onDown.Invoke();
            }
        }
    }
}
