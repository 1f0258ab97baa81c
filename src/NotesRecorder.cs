/*
 * Lets a person author a karaoke file by typing keys along with the audio. BeginRecording waits
 * two seconds, then plays the clip and starts the clock. Each typed character adds a leader note
 * at the current time, opening a new sequence if none is open. Pressing Escape marks the pause and
 * releasing it closes the sequence. A later Escape release with no sequence open stops the audio
 * and writes every sequence, one ToString line each, under Resources in the format ReadKaraokeFile
 * reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class NotesRecorder : MonoBehaviour
{
    [SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private KaraokeCanvas _kCanvas;
    [SerializeField]
    private string _outputFile;

    private bool _isRecording, _isRecordingLeader;
    private float _elapsedTime;
    private List<KaraokeReader.KaraokeSequence> _allSequences = new List<KaraokeReader.KaraokeSequence>();
    private KaraokeReader.KaraokeSequence _currentSequenceData;

    private string _recordedNotes;
    private List<float> _noteTimes;
    /// <summary>
    /// -1 means no Escape press has been seen for the open sequence, so a release on its own cannot
    /// close it.
    /// </summary>
    private float _intervalStartTime = -1f;

    private bool _wasHeldDown, _isIdling;

    void Start()
    {
    }

    private void EndRecording()
    {
        _isRecording = false;
        _isRecordingLeader = false;
        // Convert data
        var s = string.Empty;
        foreach (var data in _allSequences)
        {
            // Lines are saved in the reader's format.
            s += data.ToString();
            s += "\n";
        }
        _audioSource.Stop();
        // Writes to the Resources folder under Application.dataPath, replacing any existing file
        // with that name.
        File.WriteAllText(Application.dataPath + Path.DirectorySeparatorChar + "Resources" + Path.DirectorySeparatorChar + _outputFile, s);
    }

    void Update()
    {
        if (_isRecording)
        {
            _elapsedTime += Time.deltaTime;

            if (Input.GetKeyDown(KeyCode.Escape) && _isRecordingLeader)
            {
                print("[R] Beginning interval");
                _intervalStartTime = _elapsedTime;
            }
            else if (Input.GetKeyUp(KeyCode.Escape) && _isRecordingLeader
                && _intervalStartTime >= 0f)
            {
                print("[R] Ending interval and recording");
                _isRecordingLeader = false;
                // The fresh sequence still has the default 2 s gap, so its player times are its
                // leader times plus 2.
                _currentSequenceData.LeaderNoteTimes = _noteTimes.ToArray();
                _currentSequenceData.Notes = _recordedNotes;
                _allSequences.Add(_currentSequenceData);

                print("[R] " + _currentSequenceData.ToString());
                _currentSequenceData = null;
            }
            else if (Input.GetKeyUp(KeyCode.Escape) && !_isRecordingLeader)
            {
                EndRecording();
            }

            if (Input.anyKeyDown && Input.inputString.Length > 0)
            {
                // Check if leader sequence
                if (!_isRecordingLeader)
                {
                    // Only if new one, start recording
                    print("[R] Recording new sequence");
                    _currentSequenceData = new KaraokeReader.KaraokeSequence();
                    // Starting half a second before the first key press makes the first note's
                    // duration from RecalculateNoteDurations at least 0.5 s.
                    _currentSequenceData.StartTime = _elapsedTime - 0.5f;
                    _recordedNotes = string.Empty;
                    _intervalStartTime = -1f;
                    _noteTimes = new List<float>();
                }

                _isRecordingLeader = true;
                _noteTimes.Add(_elapsedTime);
                // Only the first character typed this frame is kept, upper-cased.
                var note = Input.inputString[0].ToString().ToUpper();
                _recordedNotes += note;

                // Log to unity console for immediate testing reference
                Debug.Log("[R] " + note + " pressed");
            }

            _kCanvas.UpdateElapsedTime(_elapsedTime);
        }
    }

    public void BeginRecording()
    {
        TweenUtilities.RunAfterDelay(() =>
        {
            BeginActualRecord();
        }, 2f);
    }

    private void BeginActualRecord()
    {
        _allSequences = new List<KaraokeReader.KaraokeSequence>();
        _audioSource.Play();
        _elapsedTime = 0f;
        _isRecording = true;
    }
}
