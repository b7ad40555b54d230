// Stands in for UnityEngine.UI.Image: the sprite shown, its draw type and fill amount.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        [SerializeField] private float m_FillAmount = 1.0f;

        public Sprite sprite { get; set; }

        public Type type { get; set; } = Type.Simple;

        // Kept between 0 and 1.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
