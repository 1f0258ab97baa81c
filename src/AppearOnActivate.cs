using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows or hides this object when any note input arrives, optionally reverting after _revertTime.
/// </summary>
public class AppearOnActivate : NoteInputListener
{
    [SerializeField]
    private bool _appear; // whether activating shows or hides this object

    [SerializeField]
    private bool _revert;
    [SerializeField]
    private float _revertTime;

    private bool _isActivated;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public override void Activate()
    {
        // Repeat activations are ignored until a revert clears the flag.
        if (_isActivated)
            return;

        if (_revert)
        {
            // The revert is scheduled before the object's state changes, so it undoes the change
            // made on the next lines.
            TweenUtilities.RunAfterDelay(() =>
            {
                gameObject.SetActive(!_appear);
                _isActivated = false;
            }, _revertTime);
        }

        _isActivated = true;
        gameObject.SetActive(_appear);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void ReceivedInput(string key, PlatformerPlayer originator)
    {
        Activate();
    } 

    public override void OnNoteAccepted(string key, int noteId, PlatformerPlayer originator)
    {
        
    }
}
