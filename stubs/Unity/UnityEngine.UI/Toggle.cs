// Stand-in for the Unity engine: UnityEngine.UI.Toggle, an on/off switch; a change calls the onValueChanged listeners.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField]
        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }
    }
}
