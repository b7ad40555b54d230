// Stands in for TextMeshPro's TMP_Text and TextMeshProUGUI: the text shown, its color and font size
// with the auto-sizing settings.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;

        [SerializeField] protected float m_fontSize = 36;

        [SerializeField] protected float m_fontSizeMin = 18;

        [SerializeField] protected float m_fontSizeMax = 72;

        [SerializeField] protected bool m_enableAutoSizing;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public void SetText(string text)
        {
            this.text = text;
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public float fontSizeMin
        {
            get { return m_fontSizeMin; }
            set { m_fontSizeMin = value; }
        }

        public float fontSizeMax
        {
            get { return m_fontSizeMax; }
            set { m_fontSizeMax = value; }
        }

        public bool enableAutoSizing
        {
            get { return m_enableAutoSizing; }
            set { m_enableAutoSizing = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
