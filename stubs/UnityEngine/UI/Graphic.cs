// Stand-in for the Unity engine's UI graphics base (UnityEngine.UI.Graphic, MaskableGraphic); plain: keeps colour and flags.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        // Set when the look changed since it was last drawn; nothing draws here, so it only records it.
        internal bool verticesDirty;
        internal bool materialDirty;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                return rt != null ? rt : GetComponent<RectTransform>();
            }
        }

        public virtual void SetAllDirty()
        {
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetVerticesDirty()
        {
            verticesDirty = true;
        }

        public virtual void SetMaterialDirty()
        {
            materialDirty = true;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
