using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Fires _callback repeatedly: the first beat comes after _startOffset + _interval seconds, then
/// one every _interval. With 0.5 and 0.5, beats land at 1.0, 1.5, 2.0…
/// </summary>
public class BeatPlayer : MonoBehaviour
{
    [SerializeField]
    float _interval;
    [SerializeField]
    float _startOffset = 0f;
    [SerializeField]
    EventTrigger.TriggerEvent _callback;

    /// <summary>
    /// Called when the beat player is required to be enabled.
    /// </summary>
    public void Begin()
    {
        TweenUtilities.RunAfterDelay(() =>
        {
            BeginCountdown();
        }, _startOffset);
    }

    /// <summary>
    /// Begins the beat countdown.
    /// </summary>
    void BeginCountdown()
    {
        TweenUtilities.RunAfterDelay(() =>
        {
            _callback?.Invoke(null);

            // Schedules the next beat after invoking the callback.
            BeginCountdown();

        }, _interval);
    }
}
