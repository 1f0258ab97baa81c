/*
 * Modal message box. The static Show opens the MessageBoxCanvas through CanvasManager, sets the
 * title and message, and turns each MessageBoxOption into an ArrowMenu option that runs the
 * option's delegate. A delegate that returns true closes the box: OnClose runs first, then
 * CanvasManager is asked to close it. The box's own Close destroys its GameObject. The background
 * is sized from the menu after the options are set.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class MessageBox : CanvasBase
{
    /// <summary>
    /// Return true to close the box after the option runs; false keeps it open.
    /// </summary>
    public delegate bool MessageBoxOptionSelected(MessageBox messageBox);

    public class MessageBoxOption
    {
        public string Name;
        public MessageBoxOptionSelected OnSelectedCallback;

        public MessageBoxOption(string name, MessageBoxOptionSelected callback)
        {
            Name = name;
            OnSelectedCallback = callback;
        }
    }

    [SerializeField]
    private ArrowMenu _menu;
    [SerializeField]
    private RectTransform _backgroundBox;
    [SerializeField]
    private TextMeshProUGUI _titleText;
    [SerializeField]
    private TextMeshProUGUI _messageText;

    private string _title;
    public Action OnClose;
    private string _message;

    /// <summary>
    /// Setting Title or Message writes straight into the text component, so the serialized text
    /// fields must be assigned.
    /// </summary>
    public string Title
    {
        get
        {
            return _title;
        }
        set
        {
            _title = value;
            _titleText.text = _title;
        }
    }

    public string Message
    {
        get
        {
            return _message;
        }
        set
        {
            _message = value;
            _messageText.text = _message;
        }
    }

    public static MessageBox Show(string title, string message, params MessageBoxOption[] options)
    {
        MessageBox mBox = CanvasManager.Instance.Open<MessageBox>(CanvasNames.MessageBoxCanvas).GetComponent<MessageBox>();

        mBox.Title = title;
        mBox.Message = message;

        print("[MBox] Showing: " + title);

        // Create menu items
        ArrowMenu.ArrowMenuOption[] arrMenuOptions = new ArrowMenu.ArrowMenuOption[options.Length];

        int i = 0;
        // foreach gives each lambda its own option, so each menu item calls its own delegate.
        foreach(MessageBoxOption option in options)
        {
            arrMenuOptions[i] = new ArrowMenu.ArrowMenuOption();

            arrMenuOptions[i].Name = option.Name;
            EventTrigger.TriggerEvent callback = new EventTrigger.TriggerEvent();
            callback.AddListener((arg) =>
            {
                // An option with a null delegate does nothing and leaves the box open.
                if(option.OnSelectedCallback != null)
                {
                    if(option.OnSelectedCallback(mBox) == true)
                    {
                        mBox.CloseButtonClick(arg);
                    }
                }
            });
            arrMenuOptions[i].Callback = callback;

            ++i;
        }

        mBox.SetOptions(arrMenuOptions);

        // Width is the menu width plus 10%. Height runs from the box top (anchored y plus rect
        // top) down to the menu's lowest point, plus 15%. For example, 150 + 50 - (-100) = 300,
        // times 1.15 gives 345. Both are measured after SetOptions.
        float boxWidth = mBox._menu.GetWidth() * 1.1f;
        float boxHeight = (mBox._backgroundBox.anchoredPosition.y + mBox._backgroundBox.rect.yMax - mBox._menu.GetMinY()) * 1.15f;
        mBox._backgroundBox.sizeDelta = new Vector2(boxWidth, boxHeight);

        return mBox;
    }

    /// <summary>
    /// OnClose runs before the canvas is closed.
    /// </summary>
    private void CloseButtonClick(BaseEventData arg0)
    {
        if(OnClose != null)
        {
            OnClose();
        }
        CanvasManager.Instance.Close(this);
    }

    // Use this for initialization
    void Start ()
    {
    }

    public void SetOptions(ArrowMenu.ArrowMenuOption[] options)
    {
        _menu.Options = options;
        _menu.RefreshItems();
    }

    public override void Hide()
    {
        
    }

    public override void Show()
    {
        
    }

    public override void Close()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Modal: it blocks other input while open.
    /// </summary>
    public override bool IsOtherInputAllowed()
    {
        return false;
    }
}
