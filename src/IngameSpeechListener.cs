/*
 * Shows an in-world prompt with a message and one UI note for each character of the serialized
 * note string. Awake hands that same string to a sibling PatternPlayer as its manual pattern.
 * Start then spawns the note objects from the string, so pattern positions and note objects line
 * up. Accepted notes spawn pooled effects at the matching note. Any received input runs Activate,
 * which only fires the serialized callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IngameSpeechListener : NoteInputListener
{
    [SerializeField]
    private TextMeshProUGUI _messageBox;
    [SerializeField]
    private RectTransform _noteHolder;
    [SerializeField]
    private GameObject _notePrefab;
    [SerializeField]
    private string _message;
    [SerializeField]
    private string _notes;
    [SerializeField]
    private EventTrigger.TriggerEvent _activatedCallback;

    private RectTransform[] _noteObjects;

    private PatternPlayer _patternPlayer;

    private void Awake()
    {
        _patternPlayer = GetComponent<PatternPlayer>();
        _patternPlayer.ManualPattern = _notes;
        _patternPlayer.Refresh();
    }

    // Use this for initialization
    void Start ()
    {
        _messageBox.text = _message;
        SpawnNotes();
	}

    private void SpawnNotes()
    {
        // One RectTransform per character. A noteId from OnNoteAccepted indexes this array, so it
        // must be below _notes.Length.
        _noteObjects = new RectTransform[_notes.Length];
        for (int i = 0; i < _notes.Length; ++i)
        {
            // Prefab already has proper layer, no need for us to set.
            GameObject noteObject = Instantiate(_notePrefab, Vector3.zero, Quaternion.identity, _noteHolder);
            noteObject.GetComponentInChildren<TextMeshProUGUI>().text = _notes[i].ToString();
            _noteObjects[i] = noteObject.GetComponent<RectTransform>();
        }
    }

    public override void Activate()
    {
        // Indicate to player the activation is done.

        _activatedCallback.Invoke(null);
    }

    public override void ReceivedInput(string key, PlatformerPlayer originator)
    {
        Activate();
    }

    public override void OnNoteAccepted(string key, int noteId, PlatformerPlayer originator)
    {
        // Effects stop once the activation count reaches the cap. A negative cap never stops them.
        if (_activationCount >= _maxActivationCount && _maxActivationCount >= 0)
        {
            return;
        }

        print("Key: " + key);

        // Spawn ripple effect
        GameObject shockwaveObject = EffectPool.Instance.Spawn(EffectPool.EffectType.RoundShockwave, _noteObjects[noteId].position, Quaternion.identity, 1f);
        shockwaveObject.transform.localScale *= 0.5f;
        // The UI sorting layer lets the particle renderer draw among the canvas notes.
        shockwaveObject.GetComponent<ParticleSystemRenderer>().sortingLayerName = SortingLayers.UI;
        shockwaveObject.GetComponent<ParticleSystem>().Play();

        // Spawn star thingy
        GameObject effectObject = EffectPool.Instance.Spawn(EffectPool.EffectType.NoteExcellentEffect, _noteObjects[noteId].position, Quaternion.identity, 1f);
        effectObject.transform.localScale *= 0.3f;
    }


}
