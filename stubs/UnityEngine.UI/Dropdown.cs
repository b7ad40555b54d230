// Stands in for UnityEngine.UI.Dropdown: its options, the chosen value (setting it shows the option in
// the caption and raises onValueChanged) and RefreshShownValue.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public OptionData(Sprite image)
            {
                this.image = image;
            }

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                this.image = image;
            }

            public string text { get; set; }

            public Sprite image { get; set; }
        }

        [System.Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private Text m_CaptionText;

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();

        [SerializeField] private int m_Value;

        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText
        {
            get { return m_CaptionText; }
            set { m_CaptionText = value; }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value; RefreshShownValue(); }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // Like Unity at play time: the same value, or a dropdown with no options, changes nothing; else
        // the value is kept within the options, shown, and sent to the listeners.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                    return;

                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        // The caption shows the chosen option's text (empty when there is none).
        public void RefreshShownValue()
        {
            OptionData data = null;
            if (m_Options.Count > 0)
                data = m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)];

            if (m_CaptionText != null)
            {
                m_CaptionText.text = data != null && data.text != null ? data.text : string.Empty;
            }
        }
    }
}
