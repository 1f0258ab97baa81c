// Stand-in for the Unity engine's selectable UI control base (UnityEngine.UI.Selectable).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                // A control that can no longer be used loses the selection, as in Unity.
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject)
                    es.SetSelectedGameObject(null);
            }
        }

        // Unity's editor fills this with the object's own Graphic when the control is added; here
        // that happens on first use when it was not set.
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        // Interactable, and no enabled CanvasGroup above it turns interaction off.
        public virtual bool IsInteractable()
        {
            return m_Interactable && CanvasGroup.AllowInteraction(gameObject);
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) Select();
        }
    }
}
