using UnityEngine;
using UnityEngine.EventSystems;

namespace JALTARIO
{
    /// <summary>
    /// Taps on world sprites: on a press and a release it finds the topmost collider under the
    /// finger on its layers and sends OnDown, OnUp and (press and release on the same object)
    /// OnClick with a TouchEvent to its receivers. Presses on the UI are not for the sprites.
    /// </summary>
    public class SpriteLayerInputManager : MonoBehaviour
    {
        public class TouchEvent
        {
            // The object under the finger now, and the one that was pressed.
            public GameObject pointerOnObject;
            public GameObject pressObject;
        }

        public int m_LayerMask = ~0;
        public GameObject[] m_Receivers = new GameObject[0];

        GameObject m_Pressed;
        bool m_Pressing;

        void Update()
        {
            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                m_Pressing = true;
                m_Pressed = ObjectUnderFinger();
                Send("OnDown", new TouchEvent { pointerOnObject = m_Pressed, pressObject = m_Pressed });
            }
            else if (Input.GetMouseButtonUp(0) && m_Pressing)
            {
                m_Pressing = false;
                TouchEvent evt = new TouchEvent { pointerOnObject = ObjectUnderFinger(), pressObject = m_Pressed };
                Send("OnUp", evt);
                if (evt.pointerOnObject != null && evt.pointerOnObject == evt.pressObject)
                {
                    Send("OnClick", evt);
                }
            }
        }

        GameObject ObjectUnderFinger()
        {
            Collider2D top = SpriteDrag.TopCollider(Camera.main.ScreenToWorldPoint(Input.mousePosition), m_LayerMask);
            return top != null ? top.gameObject : null;
        }

        void Send(string method, TouchEvent evt)
        {
            for (int i = 0; i < m_Receivers.Length; i++)
            {
                if (m_Receivers[i])
                {
                    m_Receivers[i].SendMessage(method, evt, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
