// Stands in for TextMeshPro's TMP_Text and TextMeshProUGUI: the text shown, its color and font size
// with the auto-sizing settings.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public void SetText(string text)
        {
            this.text = text;
        }

        public float fontSize { get; set; } = 36;

        public float fontSizeMin { get; set; } = 18;

        public float fontSizeMax { get; set; } = 72;

        public bool enableAutoSizing { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
