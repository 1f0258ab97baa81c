using UnityEngine;

/// <summary>
/// A note pattern played on a beat, which the player must sing back. Note i of a loop falls
/// _beatInterval * i seconds after the loop began, the first loop beginning at Start. A note
/// becomes current when its window opens, _hitWindow seconds before its time, and may be sung
/// until _hitWindow seconds after it. With a 1 s beat and a 0.25 s window, note 1 is current from
/// 0.75 s and playable until 1.25 s; nothing is playable from 1.25 s to 1.75 s.
/// In manual mode (ManualPattern and Refresh) there is no beat: every note may be sung, and the
/// current one moves only by IncrementNoteId and ResetNoteId.
/// </summary>
public class PatternPlayer : MonoBehaviour {
	[SerializeField] private string _pattern;
	[SerializeField] private float _beatInterval = 1f;
	[SerializeField] private float _hitWindow = 0.25f;

	private float _startTime;
	// Seconds since Start as of the last Update, so every read in a frame agrees.
	private float _time;
	// Notes stepped through since Start, counting across loops.
	private int _step;
	private int _currentNoteId;

	public delegate void NoteChangedDelegate(int newNoteId, string note, bool isNewLoop);
	public NoteChangedDelegate OnNoteChanged;

	public string ManualPattern { get; set; }

	public bool IsManualMode { get; private set; }

	public string Pattern
	{
		get { return IsManualMode ? ManualPattern : _pattern; }
	}

	public int NoteCount
	{
		get { return Pattern.Length; }
	}

	public int CurrentNoteId
	{
		get { return _currentNoteId; }
	}

	/// <summary>
	/// The notes that may be sung now, newest last: the current one, led by the previous one while
	/// that note's late window is still open (only when windows overlap, i.e. _hitWindow is more
	/// than half the beat).
	/// </summary>
	public string CurrentNote
	{
		get
		{
			string note = Pattern[_currentNoteId].ToString();
			if (!IsManualMode && IsPreviousNoteOpen())
			{
				note = Pattern[(_currentNoteId + NoteCount - 1) % NoteCount] + note;
			}

			return note;
		}
	}

	/// <summary>
	/// True inside the current note's window; always in manual mode.
	/// </summary>
	public bool CanPlay
	{
		get { return IsManualMode || _time <= _step * _beatInterval + _hitWindow; }
	}

	private void Start()
	{
		_startTime = Time.time;
	}

	/// <summary>
	/// Takes ManualPattern, if set, as the pattern and turns manual mode on, from the first note.
	/// </summary>
	public void Refresh()
	{
		IsManualMode = !string.IsNullOrEmpty(ManualPattern);
		_currentNoteId = 0;
	}

	public void IncrementNoteId()
	{
		int noteId = (_currentNoteId + 1) % NoteCount;
		SetNoteId(noteId, noteId == 0);
	}

	public void ResetNoteId()
	{
		if (_currentNoteId != 0)
		{
			SetNoteId(0, true);
		}
	}

	public bool CanPlayNote(string key)
	{
		return CurrentNote.Contains(key);
	}

	/// <summary>
	/// True when what was sung so far is the beginning of the pattern.
	/// </summary>
	public bool IsValidSequence(string sung)
	{
		return Pattern.StartsWith(sung, System.StringComparison.Ordinal);
	}

	/// <summary>
	/// The id of the note in CurrentNote that the key matches, oldest first, passing over the note
	/// already hit; the last hit id when none matches.
	/// </summary>
	public int GetPlayedNoteId(char key, int lastHitNoteId)
	{
		string currentNote = CurrentNote;
		for (int i = 0; i < currentNote.Length; ++i)
		{
			int noteId = (_currentNoteId - (currentNote.Length - 1 - i) + NoteCount) % NoteCount;
			if (currentNote[i] == key && noteId != lastHitNoteId)
			{
				return noteId;
			}
		}

		return lastHitNoteId;
	}

	private bool IsPreviousNoteOpen()
	{
		return _step > 0 && _time <= (_step - 1) * _beatInterval + _hitWindow;
	}

	private void SetNoteId(int noteId, bool isNewLoop)
	{
		_currentNoteId = noteId;

		if (OnNoteChanged != null)
		{
			OnNoteChanged(noteId, Pattern[noteId].ToString(), isNewLoop);
		}
	}

	private void Update()
	{
		if (IsManualMode)
		{
			return;
		}

		_time = Time.time - _startTime;

		// A note's step begins when its window opens. A long frame may skip notes; only the newest
		// is announced, as a new loop when any loop boundary was crossed.
		int step = Mathf.FloorToInt((_time + _hitWindow) / _beatInterval);
		if (step != _step)
		{
			bool isNewLoop = step / NoteCount != _step / NoteCount;
			_step = step;
			SetNoteId(step % NoteCount, isNewLoop);
		}
	}
}
