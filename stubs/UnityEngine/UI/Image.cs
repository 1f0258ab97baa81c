// Stand-in for the Unity engine's UI image (UnityEngine.UI.Image); plain: keeps its sprite and fill amount.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value) return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        // Kept between 0 and 1, as Unity's is.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_FillAmount) return;
                m_FillAmount = v;
                SetVerticesDirty();
            }
        }
    }
}
