// Stand-in for Unity's UI (UnityEngine.UI): graphics keep their state; buttons and toggles take the host's pointer clicks.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        /// <summary>False lets the pointer through to what lies below.</summary>
        public bool raycastTarget { get; set; } = true;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;

        /// <summary>Sizes the rect to the sprite's pixels.</summary>
        public void SetNativeSize()
        {
            if (sprite != null && transform is RectTransform rt) rt.sizeDelta = sprite.Size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour { }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();
        internal ToggleGroup m_Group;
        internal bool m_IsOn;

        /// <summary>Raises onValueChanged only when the value changes; turning on turns the rest of its group off.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null)
                    foreach (Toggle t in m_Group.m_Toggles.ToArray())
                        if (t != this) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // In a group (which cannot be switched off), tapping the toggle that is on leaves it on
            // and, as Unity's does, reports it again.
            if (m_IsOn && m_Group != null)
            {
                onValueChanged.Invoke(true);
                return;
            }
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal List<Toggle> m_Toggles = new List<Toggle>();

        public void SetAllTogglesOff()
        {
            foreach (Toggle t in m_Toggles.ToArray()) t.isOn = false;
        }
    }
}
