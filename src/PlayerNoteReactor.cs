/*
 * Checks notes played by a PlatformerPlayer against a PatternPlayer's beat and pattern. Notes that
 * pass notify OnNoteAccepted and the NoteInputListener components on the same object, but only if
 * the player's collider overlaps the reactor zone. In whole-pattern mode each key joins
 * _playerPattern and must keep it a valid sequence; ProcessInput runs only once pLength keys are
 * accepted, and earlier keys raise only accepted events. An off-beat, wrong or out-of-order note
 * clears progress. OnNoteChanged clears it too when the pattern moves past the expected next note.
 * Without a PatternPlayer, every note in the zone triggers the listeners.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PlayerNoteReactor : MonoBehaviour {
	[SerializeField] private Collider2D _reactorZone;

	[SerializeField] private PatternPlayer _patternPlayer;
	[SerializeField] private bool _mustPlayWholePattern;
	/// <summary>
	/// This is the number of keys a whole pattern needs, clamped to 1..NoteCount, so 0 becomes 1. A
	/// negative value means the full pattern.
	/// </summary>
	[SerializeField] private int _patternLength = 0;
	private string _playerPattern = string.Empty;
	/// <summary>
	/// A value of -1 means no note of the current attempt has been hit yet.
	/// </summary>
	private int _lastHitNoteId = -1;
	
	private List<NoteInputListener> _noteListeners;

	public delegate void NoteAcceptedDelegate(string key, int noteId, PlatformerPlayer originator);
	public NoteAcceptedDelegate OnNoteAccepted;

	// Use this for initialization
	private void Start ()
	{
		_noteListeners = new List<NoteInputListener>();
		foreach (NoteInputListener noteInputListener in GetComponents<NoteInputListener>())
		{
			_noteListeners.Add(noteInputListener);
		}

		PlatformNoteListener.Instance.OnNotePlayed += NotePlayed;

		if (_patternPlayer != null)
		{
			_patternPlayer.OnNoteChanged += OnNoteChanged;
		}
	}

	public void OnNoteChanged(int newNoteId, string note, bool isNewLoop)
	{
		// Progress is dropped when the new note is not the one after the last hit, wrapping by
		// modulo; for example, last hit 3 of 4 expects 0. It is kept if the current note still
		// contains the expected character.
		if (_mustPlayWholePattern && _lastHitNoteId != -1 && newNoteId != (_lastHitNoteId + 1) % _patternPlayer.NoteCount)
		{
			char nextNote = _patternPlayer.Pattern[(_lastHitNoteId + 1) % _patternPlayer.NoteCount];
			if (!_patternPlayer.CurrentNote.Contains(nextNote.ToString()))
			{
				print("[PNR] Note changed " + name);
				_playerPattern = string.Empty;
				_lastHitNoteId = -1;
			}
		}
	}

	public void NotePlayed(String key, PlatformerPlayer notePlayer, bool isPlayableNote)
	{
		if (_patternPlayer)
		{
			int pLength = Mathf.Clamp(_patternLength, 1, _patternPlayer.NoteCount);
			if (_patternLength < 0)
			{
				pLength = _patternPlayer.NoteCount;
			}

			// The key is appended before the beat check, so it is part of the sequence validated
			// below.
			if (_mustPlayWholePattern && _playerPattern.Length < pLength)
			{
				_playerPattern += key;
			}
			
			if (!_patternPlayer.CanPlay)
			{
				_playerPattern = string.Empty;
				_lastHitNoteId = -1;

				if (_patternPlayer.IsManualMode)
				{
					_patternPlayer.ResetNoteId();					
				}

				print("[PNR] Not played on beat " + name);
				return;
			}

			if (!_mustPlayWholePattern && !_patternPlayer.CanPlayNote(key))
			{
				print("[PNR] Wrong note " + name);
				return;
			}
			
			if (_mustPlayWholePattern && !_patternPlayer.IsValidSequence(_playerPattern))
			{
				print("[PNR] Pattern does not match - " + _patternPlayer.Pattern + " vs " + _playerPattern + " - " + name);

				_playerPattern = string.Empty;
				_lastHitNoteId = -1;
				
				if (_patternPlayer.IsManualMode)
				{
					_patternPlayer.ResetNoteId();					
				}
				
				return;
			}

			if (_mustPlayWholePattern)
			{
				// This rejects a key not playable now, a second hit on the same note id, or a
				// one-key sequence whose first key differs from the pattern's first character.
				if (!_patternPlayer.CanPlayNote(key) || _lastHitNoteId == _patternPlayer.CurrentNoteId ||
				    (_playerPattern.Length == 1 && _playerPattern[0] != _patternPlayer.Pattern[0]))
				{
					print("[PNR] Wrong note in the sequence " + name);
					_playerPattern = string.Empty;
					_lastHitNoteId = -1;

					if (_patternPlayer.IsManualMode)
					{
						_patternPlayer.ResetNoteId();					
					}
					
					return;
				}
			}
			
			// In manual mode the pattern advances only when the player hits. Otherwise the hit id
			// comes from the PatternPlayer's lookup of the key relative to the previous hit.
			if (_patternPlayer.IsManualMode)
			{
				_lastHitNoteId = _patternPlayer.CurrentNoteId;
				_patternPlayer.IncrementNoteId();
			}
			else
			{
				_lastHitNoteId = _patternPlayer.GetPlayedNoteId(key[0], _lastHitNoteId);
			}
			
			// Until the sequence reaches pLength, accepted notes raise events but not
			// ProcessInput, and progress is kept.
			if (_playerPattern.Length < pLength && _mustPlayWholePattern)
			{
				if (IsInZone(notePlayer.gameObject))
				{
					RunNoteAccepted(key, _lastHitNoteId, notePlayer);
				}

				return;
			}
		}
		

		print("[PNR] Can activate listeners " + name);
		if (IsInZone(notePlayer.gameObject))
		{
			RunNoteAccepted(key, _lastHitNoteId, notePlayer);

			foreach (NoteInputListener noteInputListener in _noteListeners)
			{
				if (noteInputListener != null)
				{
					noteInputListener.ProcessInput(key, notePlayer);
				}
			}
		}

		// This point is reached after a completed pattern, a single accepted note, or with no
		// PatternPlayer; progress restarts for the next attempt.
		_playerPattern = string.Empty;
		_lastHitNoteId = -1;
	}

	private bool IsInZone(GameObject notePlayer)
	{
		if (notePlayer.GetComponent<Collider2D>())
		{
			Collider2D noteCollider = notePlayer.GetComponent<Collider2D>();

			// A null reactor zone accepts any note player that has a 2D collider; a note player
			// without a collider is never in the zone.
			if (_reactorZone == null || VectorTools.Intersects2D(_reactorZone.bounds, noteCollider.bounds))
			{
				return true;
			}
		}

		return false;
	}

	private void RunNoteAccepted(String key, int noteId, PlatformerPlayer originator)
	{
		if (OnNoteAccepted != null)
		{
			OnNoteAccepted(key, noteId, originator);
		}
		
		foreach (NoteInputListener noteInputListener in _noteListeners)
		{
			noteInputListener.OnNoteAccepted(key, noteId, originator);
		}
	}
}
