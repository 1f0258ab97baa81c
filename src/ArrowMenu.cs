/*
 * Builds a keyboard-driven menu on a canvas. At Start it instantiates one item prefab per option,
 * stacked as a list or laid out in centred grid rows, plus an indicator that marks the current
 * selection. Update reads the arrow keys to move the selection index, moves the indicator and
 * plays a scroll sound. Submit, Return or Space plays a select sound and fires the item's Button
 * or the option's callback. Call RefreshItems after replacing Options to show the new set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ArrowMenu : CanvasBase
{
    /// <summary>
    /// Serializable so names and callbacks can be set in the Inspector; Callback is always invoked
    /// with a null event argument.
    /// </summary>
    [System.Serializable]
    public class ArrowMenuOption
    {
        public string Name;
        public EventTrigger.TriggerEvent Callback;
    }

    public enum MenuType
    {
        List,
        Grid
    }

    [SerializeField]
    private ArrowMenuOption[] _options;

    [SerializeField]
    private GameObject _menuItemPrefab;

    [SerializeField]
    private GameObject _menuIndicatorPrefab;

    [SerializeField]
    private RectTransform _spawnPosition;

    [SerializeField]
    private MenuType _menuType;

    private Canvas _canvas;
    /// <summary>
    /// Its referenceResolution drives grid centring and the gap left of the list indicator, so the
    /// canvas needs a CanvasScaler.
    /// </summary>
    private CanvasScaler _scaler;

    private CanvasGroup _canvasGroup;
    private Vector2 _offset;

    // The on-screen position of each item in this menu (exclusively for the purposes of positioning the indicator).
    private Vector2[] _translatedMenuItemAnchorPos;
    
    /// <summary>
    /// Rect transforms of spawned items, indexed like _options; null before Start and after
    /// ClearMenuItems until the next spawn.
    /// </summary>
    private RectTransform[] _menuItems;
    private RectTransform _indicator;
    private Rect _indicatorOriginalRect;

    public RectTransform[] MenuItems { get { return _menuItems; } }
    public RectTransform Indicator { get { return _indicator; } }


    // UI Grid Style Menu
    [Header("Grid Menu")]
    [SerializeField]
    private int _rows = -1;
    /// <summary>
    /// Items per grid row. Grid layout divides by it and up/down steps by it, so it must be
    /// positive in Grid mode.
    /// </summary>
    [SerializeField]
    private int _cols = -1;
    [SerializeField]
    private float _xMargin = 0.01f;
    [SerializeField]
    private float _ySeparation = 0.01f;
    /// <summary>
    /// Horizontal and vertical gaps between grid items, in canvas units.
    /// </summary>
    [SerializeField]
    private float _xDistance = 100.0f;
    [SerializeField]
    private float _yDistance = 50.0f;


    // Cool effects and shit

    [SerializeField]
    private bool _bounceOnClick = true;

    /// <summary>
    /// Passed to DOTween SetUpdate, so when true the indicator tween ignores time scale and still
    /// moves while the game is paused.
    /// </summary>
    [SerializeField]
    private bool _worksWhenPaused = true;

    /// <summary>
    /// When false, the indicator jumps to each selection instead of tweening.
    /// </summary>
    [SerializeField]
    private bool _tweenIndicator = true;

    private float _buttonClickBounceTime = 0.5f;

    public ArrowMenuOption[] Options { get => _options; set => _options = value; }



    /// <summary>
    /// Selected index into both _options and _menuItems.
    /// </summary>
    private int _currentMenuItem;

    /// <summary>
    /// Caches canvas components. A missing CanvasGroup only disables the interactable check in
    /// Update, while _scaler is read unconditionally during layout.
    /// </summary>
    void Awake()
    {
        _canvas = GetComponent<Canvas>();
        _scaler = GetComponent<CanvasScaler>();
        _canvasGroup = GetComponent<CanvasGroup>();


    }

    // Use this for initialization
    void Start()
    {
        // MenuItems stays null until this runs, so SetSelectedItem and SetInteractable must not be
        // called earlier.
        SpawnMenuItems();
    }

    // Finalizes all new options, deleting old ones and spawning all new ones in their place.
    public void RefreshItems()
    {
        ClearMenuItems();
        SpawnMenuItems();
    }

    // Selects the menu item at the specified index.
    public void SetSelectedItem(int itemIndex, bool immediate=false)
    {
        // Out-of-range indices are ignored and the selection stays unchanged.
        if (itemIndex < 0 || itemIndex >= _menuItems.Length) return;

        _currentMenuItem = itemIndex;
        UpdateIndicator(immediate);
    }

    /// <summary>
    /// Returns the span from the leftmost to the rightmost item edge in anchored coordinates. For
    /// example, items at x = -100 and 100 with rects -40..40 give 140 - (-140) = 280.
    /// </summary>
    public float GetWidth()
    {
        float minPoint = Mathf.Infinity;
        float maxPoint = Mathf.NegativeInfinity;
        foreach (var menuItem in _menuItems)
        {
            float minX = menuItem.anchoredPosition.x + (menuItem.rect.min.x);
            float maxX = menuItem.anchoredPosition.x + (menuItem.rect.max.x);

            if (minX < minPoint)
            {
                minPoint = minX;
            }

            if (maxX > maxPoint)
            {
                maxPoint = maxX;
            }
        }

        return maxPoint - minPoint;
    }

    /// <summary>
    /// Lowest item bottom edge in anchored coordinates, also printed to the console; Infinity when
    /// there are no items.
    /// </summary>
    public float GetMinY()
    {
        float minYPoint = Mathf.Infinity;
        foreach (var menuItem in _menuItems)
        {
            float minY = menuItem.anchoredPosition.y + (menuItem.rect.min.y);

            if (minY < minYPoint)
            {
                minYPoint = minY;
            }
        }
        print("MINY: " + minYPoint);
        return minYPoint;
    }

    // Spawns all menu items based on the menu options.
    private void SpawnMenuItems()
    {
        // Destroys any previous items and indicator first, so respawning never stacks duplicates.
        ClearMenuItems();
        _menuItems = new RectTransform[_options.Length];

        _translatedMenuItemAnchorPos = new Vector2[_options.Length];

        Vector2 position = _spawnPosition.anchoredPosition;

        // Created before the items, so the items are later siblings and draw on top of it.
        GameObject indicator = Instantiate(_menuIndicatorPrefab, Vector3.zero, Quaternion.identity, transform);
        _indicator = indicator.GetComponent<RectTransform>();
        _indicatorOriginalRect = _indicator.rect;

        for (int i = 0; i < _options.Length; ++i)
        {
            GameObject item = Instantiate(_menuItemPrefab, Vector3.zero, Quaternion.identity, transform);
            RectTransform itemRect = item.GetComponent<RectTransform>();


            // Setup click callback
            TextMeshProUGUI tmp = item.GetComponentInChildren<TextMeshProUGUI>();
            Button btn = item.GetComponentInChildren<Button>();
            if (btn)
            {
                // A per-iteration copy, because the loop variable is shared and every lambda would
                // otherwise see its final value.
                int localIndex = i;
                btn.onClick.AddListener(() =>
                {
                    _options[localIndex].Callback.Invoke(null);
                });
            }


            // Setup text
            if (tmp)
            {
                tmp.text = _options[i].Name;
            }


            if (_menuType == MenuType.Grid)
            {
                // Row-major placement: with _cols = 3, item 4 goes to row 1, column 1.
                int currentRow = i / _cols;
                int currentCol = i % _cols;

                Vector2 anchoredPos = new Vector2(0.0f, 0.0f);

                int itemsThisRow = _cols;
                // The last row may be partial and is then centred on its own width. For example, 7
                // options in 3 columns leave 7 - 6 = 1 item in row 2.
                int itemsLeft = _options.Length - (currentRow * _cols);
                if (itemsLeft - _cols < 0)
                {
                    itemsThisRow = itemsLeft;
                }

                float totalRowWidth = (itemsThisRow * itemRect.rect.width) + ((itemsThisRow - 1) * _xDistance);

                // X is the item's centre within its row, shifted so the row is centred in the
                // reference width, then re-based on zero. With width 100, _xDistance 100, 3 items
                // and reference 1920, the row is 500 wide: column 0 gets 0 + 50 + 710 - 960 = -200
                // and column 2 gets 400 + 50 + 710 - 960 = 200.
                float anchoredPosX = currentCol * itemRect.rect.width + (currentCol * _xDistance);
                anchoredPosX += itemRect.rect.width / 2.0f;
                anchoredPosX += (_scaler.referenceResolution.x - totalRowWidth) / 2.0f;
                anchoredPosX -= _scaler.referenceResolution.x / 2.0f;
                anchoredPos.x = anchoredPosX;


                // Rows step downward from the spawn y by item height plus _yDistance; the spawn x
                // is not used in grid mode.
                anchoredPos.y = _spawnPosition.anchoredPosition.y - ((currentRow) * itemRect.rect.height) - (currentRow * _yDistance);
                
                itemRect.anchoredPosition = anchoredPos;
            }
            else
            {
                // List items keep the spawn x and stack downward by each item's sizeDelta height.
                itemRect.anchoredPosition = position;
                position.y -= itemRect.sizeDelta.y;
            }

            tmp.UpdateVertexData();
            _menuItems[i] = itemRect;

            // Cached here so that grid mode reads these values on each selection instead of
            // recomputing them.
            _translatedMenuItemAnchorPos[i] = VectorTools.SwitchToRectTransform(_menuItems[i], _indicator);
        }

        // Reads item 0 directly, so at least one option is required, then snaps the indicator to
        // it without a tween.
        _indicator.anchoredPosition = new Vector2(_menuItems[0].rect.min.x, _menuItems[0].anchoredPosition.y);
        SetSelectedItem(0, true);
    }

    // Destroys all menu items in this menu.
    private void ClearMenuItems()
    {
        if (_menuItems != null && _menuItems.Length > 0)
        {
            foreach (var item in _menuItems)
            {
                Destroy(item.gameObject);
            }

            // Nulled so a second clear does not try to destroy the same objects again.
            _menuItems = null;
        }

        if (_indicator != null)
        {
            Destroy(_indicator.gameObject);
        }
    }

    private void PlayNavigationSound()
    {
        // Picks a MenuScroll sub-item by selection index modulo the sub-item count. With 3
        // sub-items, item 4 plays sub-item 1, so each position always gets the same variant.
        int sfxIndex = _currentMenuItem % AudioController.GetAudioItem("MenuScroll").subItems.Length;
        AudioSubItem sfx = AudioController.GetAudioItem("MenuScroll").subItems[sfxIndex];
        AudioController.Instance.PlayAudioSubItem(sfx, sfx.Volume, transform.position);
    }

    // Update is called once per frame
    void Update()
    {
        // Ignores all input while the CanvasGroup is non-interactable; without a CanvasGroup the
        // menu always responds.
        if (_canvasGroup && !_canvasGroup.interactable) return;

        bool selectionMoved = false;

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            if (_menuType == MenuType.List)
            {
                // List mode wraps from the last item back to the first.
                _currentMenuItem = (_currentMenuItem + 1) % _options.Length;
            }
            else if (_menuType == MenuType.Grid)
            {
                // Grid mode moves one row down and clamps instead of wrapping. With 7 options and
                // 3 columns, index 5 goes to 6.
                _currentMenuItem = Mathf.Clamp(_currentMenuItem + _cols, 0, _options.Length - 1);
            }

            selectionMoved = true;
            UpdateIndicator();
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            if (_menuType == MenuType.List)
            {
                _currentMenuItem--;
                if (_currentMenuItem < 0)
                {
                    _currentMenuItem = _options.Length - 1;
                }
            }
            else if(_menuType == MenuType.Grid)
            {
                // From the top row this clamps to item 0.
                _currentMenuItem = Mathf.Clamp(_currentMenuItem - _cols, 0, _options.Length - 1);
            }
            selectionMoved = true;
            UpdateIndicator();
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            // Left and right step in index order and wrap in both menu types, so in a grid they
            // cross from one row's end to the next row.
            _currentMenuItem--;
            if (_currentMenuItem < 0)
            {
                _currentMenuItem = _options.Length - 1;
            }
            selectionMoved = true;
            UpdateIndicator();
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            _currentMenuItem = (_currentMenuItem + 1) % _options.Length;
            selectionMoved = true;
            UpdateIndicator();
        }

        else if (Input.GetButtonDown("Submit") || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
        {
            // The select sound plays even when the Button turns out to be non-interactable.
            AudioController.Play("MenuSelect");
            // Checks only the item root. A Button found on a child at spawn is bypassed here, and
            // the option callback runs directly without its interactable check.
            if (_menuItems[_currentMenuItem].GetComponent<Button>())
            {
                Button btn = _menuItems[_currentMenuItem].GetComponent<Button>();
                if (btn.interactable) btn.onClick.Invoke();
            }
            else
            {
                _options[_currentMenuItem].Callback.Invoke(null);
            }
        }

        // Plays after the index changes, so the variant matches the new selection.
        if (selectionMoved) PlayNavigationSound();
    }

    /// <summary>
    /// Affects only Buttons on item roots; because Update checks btn.interactable, this also blocks
    /// keyboard submit for those items.
    /// </summary>
    public void SetInteractable(bool interactable)
    {
        foreach(var item in _menuItems)
        {
            if (item.GetComponent<Button>())
            {
                item.GetComponent<Button>().interactable = interactable;
            }
        }

    }

    // Moves the indicator on the UI to the current menu item.
    private void UpdateIndicator(bool immediate=false)
    {
        if (_indicator)
        {
            // Kills any running indicator tween, so quick key presses never leave two tweens
            // moving it at once.
            DOTween.Kill(_indicator);

            Vector2 anchoredPos = Vector2.zero;
            if (_menuType == MenuType.List)
            {
                // List mode places the indicator left of the item: anchored x minus half the width
                // minus 4% of the reference width. For example, x = 0, width 300 and reference
                // 1920 give 0 - 150 - 76.8 = -226.8.
                anchoredPos.x = _menuItems[_currentMenuItem].anchoredPosition.x - 0.5f * _menuItems[_currentMenuItem].rect.width - 0.04f * _scaler.referenceResolution.x;
                anchoredPos.y = _menuItems[_currentMenuItem].anchoredPosition.y;
            }
            else
            {
                anchoredPos = _translatedMenuItemAnchorPos[_currentMenuItem];
            }
            if (immediate || !_tweenIndicator)
            {
                _indicator.anchoredPosition = anchoredPos;
            }
            else
            {
                // A 0.2-second tween to the target position.
                _indicator.DOAnchorPos(anchoredPos, 0.2f).SetUpdate(_worksWhenPaused);
            }
        }

    }

    public override void Hide()
    {
    }

    public override void Show()
    {
    }

    public override void Close()
    {
    }

    /// <summary>
    /// This menu never blocks other input.
    /// </summary>
    public override bool IsOtherInputAllowed()
    {
        return true;
    }
}
