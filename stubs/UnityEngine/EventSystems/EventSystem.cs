// Stand-in for the Unity engine's EventSystem and its input module (UnityEngine.EventSystems.EventSystem): the mouse and Submit for the UI.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    // Each frame the current event system reads Input. Submit clicks the selected button. The object
    // under the mouse is the topmost active object whose enabled 2D collider's world bounds contain
    // Input.mousePosition (screen = world units here): a press there goes to its pointer-down handler
    // and selects its button (or nothing), a release over the same button clicks it, and the pointer
    // coming onto a new handler's object goes to its pointer-enter handler.
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _enabledSystems = new List<EventSystem>();

        [SerializeField] private GameObject _firstSelected;

        private GameObject _selected;
        private Button _pressed;
        private GameObject _entered;

        // The first enabled one.
        public static EventSystem current
        {
            get
            {
                _enabledSystems.RemoveAll(s => s == null);
                return _enabledSystems.Count > 0 ? _enabledSystems[0] : null;
            }
        }

        public GameObject firstSelectedGameObject
        {
            get { return _firstSelected; }
            set { _firstSelected = value; }
        }

        internal GameObject currentSelectedGameObject => _selected;

        public void SetSelectedGameObject(GameObject selected)
        {
            _selected = selected;
        }

        private void OnEnable()
        {
            if (!_enabledSystems.Contains(this)) _enabledSystems.Add(this);
        }

        private void OnDisable()
        {
            _enabledSystems.Remove(this);
        }

        private void Start()
        {
            if (_firstSelected != null && _selected == null) _selected = _firstSelected;
        }

        private void Update()
        {
            if (current != this) return;

            if (Input.GetButtonDown("Submit") && _selected != null)
            {
                Button selectedButton = _selected.GetComponent<Button>();
                if (selectedButton != null) selectedButton.Click();
            }

            Vector3 mouse = Input.mousePosition;
            GameObject over = ObjectUnderPointer(new Vector2(mouse.x, mouse.y));
            var data = new PointerEventData();

            if (Input.GetMouseButtonDown(0))
            {
                _pressed = NearestButton(over);
                _selected = _pressed != null && _pressed.Usable ? _pressed.gameObject : null;
                foreach (IPointerDownHandler h in NearestHandlers<IPointerDownHandler>(over)) h.OnPointerDown(data);
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (_pressed != null && NearestButton(over) == _pressed) _pressed.Click();
                _pressed = null;
            }

            List<IPointerEnterHandler> entered = NearestHandlers<IPointerEnterHandler>(over);
            GameObject enteredObject = entered.Count > 0 ? ((Component)entered[0]).gameObject : null;
            if (enteredObject != _entered)
            {
                _entered = enteredObject;
                foreach (IPointerEnterHandler h in entered) h.OnPointerEnter(data);
            }
        }

        private static Button NearestButton(GameObject go)
        {
            List<Button> buttons = NearestHandlers<Button>(go);
            return buttons.Count > 0 ? buttons[0] : null;
        }

        // The components of type T (enabled, on an active object) of the nearest object, from this one
        // up its parents, that has any.
        private static List<T> NearestHandlers<T>(GameObject go) where T : class
        {
            var found = new List<T>();
            for (Transform t = go != null ? go.transform : null; t != null && found.Count == 0; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is T h && !(c is Behaviour b && !b.enabled)) found.Add(h);
            }
            return found;
        }

        // Topmost: the highest renderer sorting order on the collider's object, then the nearest to the camera (smallest z).
        private static GameObject ObjectUnderPointer(Vector2 position)
        {
            GameObject best = null;
            int bestOrder = 0;
            float bestZ = 0f;
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy) continue;
                Bounds bounds = collider.bounds;
                if (!bounds.Contains(new Vector3(position.x, position.y, bounds.center.z))) continue;

                Renderer renderer = collider.GetComponent<Renderer>();
                int order = renderer != null ? renderer.sortingOrder : 0;
                float z = collider.transform.position.z;
                if (best == null || order > bestOrder || (order == bestOrder && z < bestZ))
                {
                    best = collider.gameObject;
                    bestOrder = order;
                    bestZ = z;
                }
            }
            return best;
        }
    }
}
