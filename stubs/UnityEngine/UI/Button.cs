// Stand-in for the Unity engine's UI button (UnityEngine.UI.Button): the event system clicks it on a mouse click or on Submit while it is selected.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : UIBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();
        private bool _interactable = true;

        public ButtonClickedEvent onClick
        {
            get
            {
                if (_onClick == null) _onClick = new ButtonClickedEvent();
                return _onClick;
            }
            set { _onClick = value; }
        }

        public bool interactable
        {
            get { return _interactable; }
            set
            {
                _interactable = value;
                // A button that can no longer be used loses the selection.
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject)
                    es.SetSelectedGameObject(null);
            }
        }

        public Image image => GetComponent<Image>();

        // Active, interactable, and no enabled CanvasGroup above it turns interaction off.
        internal bool Usable => IsActive() && _interactable && CanvasGroup.AllowInteraction(gameObject);

        internal void Click()
        {
            if (Usable) onClick.Invoke();
        }
    }
}
