// Stand-in for Unity's InputField: holds the text (validated by onValidateInput and cut to
// characterLimit as Unity does), raises onValueChanged on change and onEndEdit when editing ends
// (EndEdit, called by the start program after it types), and shows the text in textComponent and the
// placeholder while empty.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;

        private OnValidateInput m_OnValidateInput;

        public Text textComponent
        {
            get { return m_TextComponent; }
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public Graphic placeholder
        {
            get { return m_Placeholder; }
            set
            {
                m_Placeholder = value;
                UpdateLabel();
            }
        }

        /// <summary>0 means no limit. A new limit cuts the current text.</summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
                {
                    text = m_Text.Substring(0, m_CharacterLimit);
                }
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public OnValidateInput onValidateInput
        {
            get { return m_OnValidateInput; }
            set { m_OnValidateInput = value; }
        }

        /// <summary>
        /// A new text drops NUL characters, passes each character through onValidateInput (a 0 result
        /// drops it), keeps at most characterLimit characters, then raises onValueChanged.
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                {
                    return;
                }
                if (value == null)
                {
                    value = string.Empty;
                }
                value = value.Replace("\0", string.Empty);
                string result;
                if (m_OnValidateInput != null)
                {
                    result = string.Empty;
                    int charactersToCheck = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
                    for (int i = 0; i < charactersToCheck; ++i)
                    {
                        char c = m_OnValidateInput(result, result.Length, value[i]);
                        if (c != 0)
                        {
                            result += c;
                        }
                    }
                }
                else
                {
                    result = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
                }
                if (result == m_Text)
                {
                    return;
                }
                m_Text = result;
                m_OnValueChanged.Invoke(m_Text);
                UpdateLabel();
            }
        }

        /// <summary>Ends the edit as Unity does when focus leaves the field: raises onEndEdit with the text.</summary>
        public void EndEdit()
        {
            m_OnEndEdit.Invoke(m_Text);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Text == null)
            {
                m_Text = string.Empty;
            }
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }
    }
}
