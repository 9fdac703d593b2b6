// Stand-in for the Unity engine: UnityEngine.UI.InputField, an editable text box; its text is shown by textComponent.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField]
        protected Text m_TextComponent;

        [SerializeField]
        protected Graphic m_Placeholder;

        [SerializeField]
        private int m_CharacterLimit;

        [SerializeField]
        protected string m_Text = "";

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; }
        }

        public Graphic placeholder
        {
            get { return m_Placeholder; }
            set { m_Placeholder = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public bool isFocused { get; private set; }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        private void SetText(string value, bool sendCallback)
        {
            string s = value ?? "";
            if (m_CharacterLimit > 0 && s.Length > m_CharacterLimit)
            {
                s = s.Substring(0, m_CharacterLimit);
            }
            if (s == m_Text)
            {
                return;
            }
            m_Text = s;
            if (m_TextComponent != null)
            {
                m_TextComponent.text = s;
            }
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(s);
            }
        }

        public void ActivateInputField()
        {
            isFocused = true;
        }

        // Ends editing: the onEndEdit listeners get the text.
        public void DeactivateInputField()
        {
            if (!isFocused)
            {
                return;
            }
            isFocused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }
    }
}
