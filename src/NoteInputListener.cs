/*
 * Base for objects that notes activate. ProcessInput checks a played key against ActivationKey,
 * counts a match as an activation and hands it to the subclass's ReceivedInput.
 */
using UnityEngine;

public abstract class NoteInputListener : Activateable
{
    public enum NoteInputActivationType
    {
        AnyOf,
        Simultaneous,
        Sequential
    }

    [SerializeField]
    protected NoteInputActivationType _activationType;
    [SerializeField]
    protected string _activationKey;
    [SerializeField]
    protected AudioClip _activationSound;

    public string ActivationKey { get => _activationKey; }

    public void ProcessInput(string key, PlatformerPlayer originator)
    {
        // && binds tighter than ||, so input is refused when activation is blocked or when a
        // non-negative maximum has been reached; a negative maximum means no limit.
        if (_cannotActivateYet || _activationCount >= _maxActivationCount && _maxActivationCount >= 0)
        {
            return;
        }

        bool valid = false;

        if (_activationType == NoteInputActivationType.AnyOf)
        {
            // Contains is a substring test, so key "A" matches an activation key "ADS". Only AnyOf
            // also treats "*" as matching every key; Simultaneous and Sequential share the plain
            // check here.
            if (ActivationKey.Contains("*") || ActivationKey.Contains(key))
            {
                valid = true;
            }
        }
        else
        {
            if (ActivationKey.Contains(key))
            {
                valid = true;
            }
        }

        if(valid)
        {
            _activationCount++;
            ReceivedInput(key, originator);
        }
    }
    public abstract void ReceivedInput(string key, PlatformerPlayer originator);
    public abstract void OnNoteAccepted(string key, int noteId, PlatformerPlayer originator);
}
