/*
 * Counts each time the player enters this trigger. On each entry it updates a tutorial speech
 * bubble and logs an analytics event that carries the count. OnTriggerEnter2D increments
 * _triggerCount before it calls OnFailedJump, so the first entry sees 1.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CricketSpeechTrigger : MonoBehaviour
{
    [SerializeField]
    private Canvas _canvas;
    [SerializeField]
    private TextMeshProUGUI _speechText;

    private int _triggerCount;

    private void Start()
    {
    }

    private void OnFailedJump()
    {
        // Only the first entry enables the canvas, and the later texts rely on it already being
        // shown. From the fourth entry on no branch matches, so the third line stays up.
        if (_triggerCount == 1)
        {
            _canvas.enabled = true;
            _speechText.text = "Sing the rhythm to the forest, and it will help you move forward!";
        }
        else if (_triggerCount == 2)
        {
            _speechText.text = "You still don't get it? Sing the rhythm that the platform indicates, according to the beat!";
        }
        else if (_triggerCount == 3)
        {
            _speechText.text = "It goes A - D - S! In time with the beat! Come on!";
        }

        string eventName = AnalyticsStrings.CricketTutorialActivated;

        Dictionary<string, object> eventData = new Dictionary<string, object>
        {
            {"triggerCount", _triggerCount}
        };

        SSAnalytics.AddCustomEvent(eventName, eventData);
    }

    void OnTriggerEnter2D (Collider2D col) {
        if(col.gameObject.GetComponent<PlatformerPlayer>())
        {
            _triggerCount++;
            OnFailedJump();
        }
    }
}
