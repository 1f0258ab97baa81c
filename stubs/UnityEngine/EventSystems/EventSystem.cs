// Stand-in for the Unity engine's EventSystem with its standalone input module (UnityEngine.EventSystems.EventSystem).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    // Also the input module: each frame it reads the mouse and the Submit button through Input and
    // sends pointer, selection and submit events. The object under the mouse is the topmost active
    // object whose enabled 2D collider's world bounds contain Input.mousePosition (screen = world units).
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        [SerializeField] private GameObject m_FirstSelected;

        private GameObject m_CurrentSelected;
        private bool m_Selecting;
        private PointerEventData m_Pointer;
        private bool m_MouseHeld;

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
            set
            {
                s_Systems.Remove(value);
                if (value != null) s_Systems.Insert(0, value);
            }
        }

        public GameObject firstSelectedGameObject
        {
            get { return m_FirstSelected; }
            set { m_FirstSelected = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting)
            {
                Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
                return;
            }
            // A destroyed selection counts as none.
            if (m_CurrentSelected == null) m_CurrentSelected = null;
            if (selected == m_CurrentSelected) return;

            m_Selecting = true;
            try
            {
                ExecuteEvents.Execute<IDeselectHandler>(m_CurrentSelected, pointer, (h, d) => h.OnDeselect(d));
                m_CurrentSelected = selected;
                ExecuteEvents.Execute<ISelectHandler>(m_CurrentSelected, pointer, (h, d) => h.OnSelect(d));
            }
            finally
            {
                m_Selecting = false;
            }
        }

        private void OnEnable()
        {
            if (!s_Systems.Contains(this)) s_Systems.Add(this);
        }

        private void OnDisable()
        {
            s_Systems.Remove(this);
        }

        private void Start()
        {
            if (m_FirstSelected != null && m_CurrentSelected == null)
                SetSelectedGameObject(m_FirstSelected);
        }

        private void Update()
        {
            if (current != this) return;
            ProcessSubmit();
            ProcessMouse();
        }

        private void ProcessSubmit()
        {
            if (!Input.GetButtonDown("Submit")) return;
            if (m_CurrentSelected == null) return;
            ExecuteEvents.Execute<ISubmitHandler>(m_CurrentSelected, new BaseEventData(this), (h, d) => h.OnSubmit(d));
        }

        private void ProcessMouse()
        {
            Vector3 mouse = Input.mousePosition;
            Vector2 position = new Vector2(mouse.x, mouse.y);

            // (a copy made by Instantiate shares the original's pointer data until it makes its own)
            if (m_Pointer == null || m_Pointer.eventSystem != this)
            {
                m_Pointer = new PointerEventData(this);
                m_Pointer.position = position;
            }
            PointerEventData data = m_Pointer;
            data.button = PointerEventData.InputButton.Left;
            data.delta = position - data.position;
            data.position = position;

            GameObject over = ObjectUnderPointer(position);

            // As Unity's standalone module: press/release, then enter/exit, then drag.
            if (Input.GetMouseButtonDown(0)) ProcessPress(data, over);
            if (Input.GetMouseButtonUp(0)) ProcessRelease(data, over);
            ProcessMove(data, over);
            ProcessDrag(data);
        }

        private void ProcessPress(PointerEventData data, GameObject over)
        {
            m_MouseHeld = true;
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.pressPosition = data.position;

            // Pressing somewhere that is not the selected object deselects it.
            GameObject selectable = ExecuteEvents.GetEventHandler<ISelectHandler>(over);
            if (selectable != m_CurrentSelected) SetSelectedGameObject(null, data);

            GameObject pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(over, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            data.pointerPress = pressed;
            data.rawPointerPress = over;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
        }

        private void ProcessRelease(PointerEventData data, GameObject over)
        {
            m_MouseHeld = false;
            GameObject pressed = data.pointerPress;
            ExecuteEvents.Execute<IPointerUpHandler>(pressed, data, (h, d) => h.OnPointerUp((PointerEventData)d));

            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (pressed != null && pressed == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute<IPointerClickHandler>(pressed, data, (h, d) => h.OnPointerClick((PointerEventData)d));

            if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.Execute<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag((PointerEventData)d));

            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            data.pointerDrag = null;
            data.dragging = false;
        }

        // Exit to the old object and its parents, enter to the new one and its parents, up to their common parent.
        private void ProcessMove(PointerEventData data, GameObject over)
        {
            GameObject old = data.pointerEnter;
            if (old == null) old = null; // destroyed
            if (old == over)
            {
                data.pointerEnter = over;
                return;
            }

            GameObject common = CommonRoot(old, over);
            if (old != null)
            {
                for (Transform t = old.transform; t != null; t = t.parent)
                {
                    if (common != null && t.gameObject == common) break;
                    ExecuteEvents.Execute<IPointerExitHandler>(t.gameObject, data, (h, d) => h.OnPointerExit((PointerEventData)d));
                }
            }

            data.pointerEnter = over;
            if (over != null)
            {
                for (Transform t = over.transform; t != null; t = t.parent)
                {
                    if (common != null && t.gameObject == common) break;
                    ExecuteEvents.Execute<IPointerEnterHandler>(t.gameObject, data, (h, d) => h.OnPointerEnter((PointerEventData)d));
                }
            }
        }

        // Drag starts on the first movement while the button is held over a drag handler.
        private void ProcessDrag(PointerEventData data)
        {
            if (!m_MouseHeld || data.pointerDrag == null) return;
            bool moved = data.delta != Vector2.zero;

            if (!data.dragging && moved)
            {
                ExecuteEvents.Execute<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag((PointerEventData)d));
                data.dragging = true;
            }

            if (data.dragging && moved)
            {
                // Dragging cancels the press: the pressed object gets its pointer up and no click.
                if (data.pointerPress != null && data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp((PointerEventData)d));
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                    data.rawPointerPress = null;
                }
                if (data.pointerDrag != null)
                    ExecuteEvents.Execute<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag((PointerEventData)d));
            }
        }

        private static GameObject CommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null) return null;
            for (Transform ta = a.transform; ta != null; ta = ta.parent)
            {
                for (Transform tb = b.transform; tb != null; tb = tb.parent)
                {
                    if (ta == tb) return ta.gameObject;
                }
            }
            return null;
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
