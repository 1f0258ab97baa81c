/*
 * Reads karaoke timing files into sequences of leader and player notes, and answers timing
 * questions about them during play. ReadKaraokeFile turns each non-comment line of a Resources
 * text asset into a KaraokeSequence. That sequence's LeaderNoteTimes setter derives the note
 * durations and the player's matching note times. KaraokeData holds the sequences in file order, a
 * parallel array of leader-played flags and the current sequence index. Each sequence keeps
 * per-note played, hit and missed flags in bit arrays that are rebuilt whenever Notes is assigned.
 * Most timing windows use half of MaximumNoteDuration as their tolerance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class KaraokeReader
{
    /// <summary>
    /// Tolerance in seconds shared with the scorer; the note windows use half of it, 0.16 s with
    /// this value.
    /// </summary>
    public static float MaximumNoteDuration = 0.32f;

    /// <summary>
    /// One line of a karaoke file. The leader notes fall at LeaderNoteTimes, and each player note
    /// falls TimeBetweeenCorrespondingNote seconds after the leader note of the same index.
    /// </summary>
    public class KaraokeSequence
    {
        public int Id;
        public float StartTime;
        public float[] NoteDurations;
        /// <summary>
        /// Gap added to every leader time to get the player time. Changing it after LeaderNoteTimes
        /// is set leaves PlayerNoteTimes stale until CalculatePlayerNoteTimes runs again.
        /// </summary>
        public float TimeBetweeenCorrespondingNote = 2f;
        private float[] _leaderNoteTimes;
        private float[] _playerNoteTimes;
        private string _notes;
        private string[] _lyrics;

        public bool HasBegun;
        /// <summary>
        /// One bit per character of Notes, reallocated with all bits false each time Notes is set;
        /// an index at or past that length throws.
        /// </summary>
        public BitArray NotesPlayed, NoteHit, NoteMissed;
        public int SyllableCount;

        /// <summary>
        /// Pause between the last leader note and the first player note; leader times [2, 3] with a
        /// gap of 2 put the first player note at 4, so the interval is 1.
        /// </summary>
        public float PostLeaderInterval
        {
            get
            {
                return PlayerNoteTimes[0] - LeaderNoteTimes[LeaderNoteTimes.Length - 1];
            }
        }

        public float[] LeaderNoteTimes
        {
            get
            {
                return _leaderNoteTimes;
            }
            // Assigning the times recomputes durations from the current StartTime and player times
            // from the current gap, so both must already hold their final values.
            set
            {
                _leaderNoteTimes = value;
                RecalculateNoteDurations();
                CalculatePlayerNoteTimes();
            }
        }

        public float[] PlayerNoteTimes
        {
            get
            {
                return _playerNoteTimes;
            }
        }

        public string Notes
        {
            get
            {
                return _notes;
            }
            // Setting the notes also clears every played, hit and missed flag, since fresh bit
            // arrays are made.
            set
            {
                _notes = value;
                NotesPlayed = new BitArray(_notes.Length);
                NoteHit = new BitArray(_notes.Length);
                NoteMissed = new BitArray(_notes.Length);
            }
        }
        public string[] Lyrics
        {
            get
            {
                return _lyrics;
            }
            set
            {
                _lyrics = value;
            }
        }

        /// <summary>
        /// Once lyrics are loaded, this is the syllable count rather than the number of characters
        /// in Notes.
        /// </summary>
        public int NoteCount
        {
            get
            {
                return _lyrics != null ? SyllableCount : Notes.Length;
            }
        }

        /// <summary>
        /// Produces exactly the four fields ReadKaraokeFile splits on commas, e.g.
        /// "1.000,2.000|3.000,2.000,AB".
        /// </summary>
        public override string ToString()
        {
            // Written and read with the invariant culture, so the times keep a dot whatever the
            // system's culture.
            return StartTime.ToString("0.000", CultureInfo.InvariantCulture) + "," +
                string.Join("|", LeaderNoteTimes.Select(f => f.ToString("0.000", CultureInfo.InvariantCulture)).ToArray()) + "," + 
                TimeBetweeenCorrespondingNote.ToString("0.000", CultureInfo.InvariantCulture) + "," +
                Notes;
        }

        /// <summary>
        /// Each note gets half the gap to each neighbour, except the full gap from StartTime before
        /// the first note and nothing after the last. With StartTime 1 and times [2, 3, 5] the
        /// durations are 1 + 0.5 = 1.5, 0.5 + 1 = 1.5 and 1 + 0 = 1.
        /// </summary>
        public void RecalculateNoteDurations()
        {
            NoteDurations = new float[_leaderNoteTimes.Length];
            for (var i = 0; i < _leaderNoteTimes.Length; i++)
            {
                var dLeft = (_leaderNoteTimes[i] - (i == 0 ? StartTime : _leaderNoteTimes[i - 1])) / (i == 0 ? 1f : 2f);
                var dRight = ((i == _leaderNoteTimes.Length - 1 ? _leaderNoteTimes[i] : _leaderNoteTimes[i + 1]) - _leaderNoteTimes[i]) / (i == _leaderNoteTimes.Length - 1 ? 1f : 2f);
                NoteDurations[i] = dLeft + dRight;
            }
        }

        /// <summary>
        /// Shifts each leader time by the gap: leader times [2, 3] with gap 2 give player times [4,
        /// 5].
        /// </summary>
        public void CalculatePlayerNoteTimes()
        {
            _playerNoteTimes = new float[_leaderNoteTimes.Length];

            for (var i = 0; i < _leaderNoteTimes.Length; i++)
            {
                _playerNoteTimes[i] = _leaderNoteTimes[i] + TimeBetweeenCorrespondingNote;
            }
        }

        public bool HasExceededStartTime(float elapsedTime)
        {
            return elapsedTime >= StartTime;
        }

        /// <summary>
        /// Allows half the maximum note duration after the last player note, so an end time of 5
        /// keeps the sequence open until 5.16.
        /// </summary>
        public bool IsBeforeEndTime(float elapsedTime)
        {
            return elapsedTime <= GetEndTime() + KaraokeReader.MaximumNoteDuration * 0.5f;
        }

        public bool IsTimeWithinSequence(float elapsedTime)
        {
            return HasExceededStartTime(elapsedTime) && IsBeforeEndTime(elapsedTime);
        }

        /// <summary>
        /// Measured from StartTime to the last leader note only; the player part is not included.
        /// </summary>
        public float GetTotalNoteDuration()
        {
            return _leaderNoteTimes[_leaderNoteTimes.Length - 1] - StartTime;
        }

        /// <summary>
        /// Returns the first note, in order, whose player time plus 0.16 s has not yet passed and
        /// which is neither hit nor missed, or -1 if none remains. With player times [4, 5], note 0
        /// hit and elapsed 4.1, it returns 1.
        /// </summary>
        public int GetNextPlayableNoteId(float elapsedTime)
        {
            for (var i = 0; i < NoteCount; i++)
            {
                if (elapsedTime <= PlayerNoteTimes[i] + 0.5f * KaraokeReader.MaximumNoteDuration && !HasHitNote(i)
                    && !NoteMissed[i])
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns an empty string outside the sequence and "-" in the pause before the player
        /// part. Otherwise it returns the note character whose window [time - 0.16, time] holds the
        /// moment, testing the leader window before the player window for each index. With
        /// StartTime 1, leader [2, 3] and player [4, 5]: 2.9 gives leader note 1, 3.5 gives "-",
        /// 3.9 gives player note 0, and 2.5 matches nothing.
        /// </summary>
        public string GetCurrentNote(float elapsedTime, out int noteIndex, out bool isPlayerNote)
        {
            noteIndex = -1;
            isPlayerNote = false;
            if (!IsTimeWithinSequence(elapsedTime))
            {
                return string.Empty;
            }

            if (IsInInterval(elapsedTime))
            {
                return "-";
            }

            if (IsInPlayerTime(elapsedTime) || IsInInterval(elapsedTime))
            {
                isPlayerNote = true;
            }

            for (int i = 0; i < NoteCount; i++)
            {
                if (elapsedTime <= LeaderNoteTimes[i] &&
                    elapsedTime >= LeaderNoteTimes[i] - KaraokeReader.MaximumNoteDuration * 0.5f)
                {
                    noteIndex = i;
                    isPlayerNote = false;
                    return Notes[i].ToString();
                }
                else if (elapsedTime <= PlayerNoteTimes[i] &&
                    elapsedTime >= PlayerNoteTimes[i] - 0.5 * KaraokeReader.MaximumNoteDuration)
                {
                    noteIndex = i;
                    isPlayerNote = true;
                    return Notes[i].ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Keeps only the index from GetCurrentNote, which stays -1 whenever no note window
        /// matches.
        /// </summary>
        public int GetCurrentNoteId(float elapsedTime)
        {
            var noteIndex = -1;
            bool isPlayerNote;
            GetCurrentNote(elapsedTime, out noteIndex, out isPlayerNote);
            return noteIndex;
        }

        public bool HasPlayedNote(int noteIndex)
        {
            return NotesPlayed.Get(noteIndex);
        }

        public void SetPlayedNote(int noteIndex, bool hasPlayed)
        {
            NotesPlayed.Set(noteIndex, hasPlayed);
        }

        /// <summary>
        /// Clears NoteCount flags, which is the syllable count when lyrics are set.
        /// </summary>
        public void ResetPlayedNotes()
        {
            for (var i = 0; i < NoteCount; i++)
            {
                NotesPlayed.Set(i, false);
            }
        }

        public bool HasHitNote(int noteIndex)
        {
            return NoteHit.Get(noteIndex);
        }

        public void SetHitNote(int noteIndex, bool hasPlayed)
        {
            NoteHit.Set(noteIndex, hasPlayed);
        }

        public void ResetHitNotes()
        {
            for (var i = 0; i < NoteCount; i++)
            {
                NoteHit.Set(i, false);
            }
        }

        public void ResetMissedNotes()
        {
            for (var i = 0; i < NoteCount; i++)
            {
                NoteMissed.Set(i, false);
            }
        }

        public float GetEndTime()
        {
            return PlayerNoteTimes[PlayerNoteTimes.Length - 1];
        }

        public float GetPlayerStartTime()
        {
            return PlayerNoteTimes[0];
        }

        public float GetIntervalStartTime()
        {
            return LeaderNoteTimes[LeaderNoteTimes.Length - 1];
        }

        /// <summary>
        /// Words mark syllables with ';', so joining with spaces and dropping the separators gives
        /// readable text: ["hel;lo", "world"] becomes "hello world".
        /// </summary>
        public string GetSentence()
        {
            if (_lyrics == null || _lyrics.Length <= 0)
            {
                return string.Empty;
            }

            return string.Join(" ", _lyrics).Replace(";", string.Empty);
        }

        /// <summary>
        /// Splits every word on ';' in order, so ["hel;lo", "world"] yields ["hel", "lo", "world"].
        /// Its length becomes SyllableCount, and the result is null when there are no lyrics.
        /// </summary>
        public string[] GetLyricSyllables()
        {
            if (_lyrics == null || _lyrics.Length <= 0)
            {
                return null;
            }

            var syllables = new List<string>();
            foreach (var word in _lyrics)
            {
                syllables.AddRange(word.Split(';'));
            }

            return syllables.ToArray();
        }

        public float GetNoteStartTime(int noteIndex, bool isPlayer)
        {
            var noteTimes = isPlayer ? PlayerNoteTimes : LeaderNoteTimes;
            return noteTimes[noteIndex];
        }

        public float GetTimeToSequence(float elapsedTime)
        {
            return Mathf.Max(0f, StartTime - elapsedTime);
        }

        public bool IsInLeaderTime(float elapsedTime)
        {
            var sequenceTime = elapsedTime - StartTime;
            return sequenceTime <= GetTotalNoteDuration() && sequenceTime >= 0f;
        }

        /// <summary>
        /// Opens 0.16 s before the first player note, when that note's window in GetCurrentNote
        /// opens, and closes at the last player note.
        /// </summary>
        public bool IsInPlayerTime(float elapsedTime)
        {
            return elapsedTime > GetPlayerStartTime() - 0.5f * KaraokeReader.MaximumNoteDuration
                && elapsedTime <= GetEndTime();
        }

        /// <summary>
        /// Runs from the last leader note until the first player note's window opens; with a last
        /// leader note at 3 and a first player note at 4, it covers 3 to 3.84.
        /// </summary>
        public bool IsInInterval(float elapsedTime)
        {
            return elapsedTime >= GetIntervalStartTime() &&
                elapsedTime <= PlayerNoteTimes[0] - 0.5f * KaraokeReader.MaximumNoteDuration;
        }

        /// <summary>
        /// Clears the played, hit and missed flags but not HasBegun, which KaraokeData.Reset clears
        /// separately.
        /// </summary>
        public void Reset()
        {
            ResetPlayedNotes();
            ResetHitNotes();
            ResetMissedNotes();
        }
    }

    public class KaraokeData
    {
        public KaraokeSequence[] Sequences;
        public bool[] LeaderSequencePlayed;

        public KaraokeData()
        {
            CurrentSequenceId = 0;
        }

        public int CurrentSequenceId
        {
            get;
            set;
        }

        public string Filename
        {
            get;
            set;
        }

        /// <summary>
        /// Null once the index has moved past the last sequence.
        /// </summary>
        public KaraokeSequence GetCurrentSequence()
        {
            if (CurrentSequenceId >= Sequences.Length)
            {
                return null;
            }

            return Sequences[CurrentSequenceId];
        }

        public void SetCurrentSequenceId(int newSequenceId)
        {
            CurrentSequenceId = newSequenceId;
        }

        /// <summary>
        /// False for the last sequence or an out-of-range index. Otherwise it is true when this
        /// sequence's last player note comes after the next sequence's StartTime.
        /// </summary>
        public bool OverlapsNextSequence(int sequenceId)
        {
            if (sequenceId < 0 || sequenceId >= Sequences.Length - 1)
            {
                return false;
            }

            return Sequences[sequenceId].GetEndTime() > Sequences[sequenceId + 1].StartTime;
        }

        /// <summary>
        /// For example, an end time of 10 and a next start of 9.5 give 0.5.
        /// </summary>
        public float GetOverlapDuration(int sequenceId)
        {
            if (!OverlapsNextSequence(sequenceId))
            {
                return 0f;
            }

            return Sequences[sequenceId].GetEndTime() - Sequences[sequenceId + 1].StartTime;
        }

        public float GetFirstStartTime()
        {
            if (Sequences.Length <= 0)
            {
                return -1f;
            }

            return Sequences[0].StartTime;
        }

        public int GetTotalNoteCount()
        {
            var count = 0;
            foreach (var sequence in Sequences)
            {
                count += sequence.NoteCount;
            }

            return count;
        }

        /// <summary>
        /// Adds the NoteCount of every sequence before the given one, matched by reference, to the
        /// local index. With counts 4 and 3, note 2 of the second sequence becomes 6. A sequence
        /// not in the array gets the total of all counts added.
        /// </summary>
        public int GetAbsoluteNoteId(KaraokeSequence sequence, int sequenceNoteId)
        {
            var sequenceCounter = 0;
            var noteCounter = 0;
            foreach (var s in Sequences)
            {
                if (s == sequence)
                {
                    break;
                }

                noteCounter += s.NoteCount;
                sequenceCounter++;
            }

            // At the current sequence
            return noteCounter + sequenceNoteId;
        }

        public float GetLastNoteTime()
        {
            if (Sequences.Length > 0)
            {
                var sequence = Sequences.Last();
                return sequence.PlayerNoteTimes.Last();
            }

            return 0f;
        }

        /// <summary>
        /// Returns play to the start by clearing every sequence's flags and HasBegun, every leader
        /// flag and the current index.
        /// </summary>
        public void Reset()
        {
            var sequenceCounter = 0;
            foreach (var sequence in Sequences)
            {
                sequence.HasBegun = false;
                sequence.Reset();
                LeaderSequencePlayed[sequenceCounter] = false;
                sequenceCounter++;
            }
            CurrentSequenceId = 0;
        }

        /// <summary>
        /// Marks leader parts before sequenceId as played and the rest as unplayed;
        /// CurrentSequenceId is not changed here.
        /// </summary>
        public void SetToSequenceId(int sequenceId)
        {
            for (var i = 0; i < Sequences.Length; i++)
            {
                if (i < sequenceId)
                {
                    LeaderSequencePlayed[i] = true;
                }
                else
                {
                    LeaderSequencePlayed[i] = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the asset is missing. Lines starting with '#' are skipped, and every other
    /// line becomes one sequence with Id equal to its position. A line needs four comma fields:
    /// start time, '|'-separated leader times, gap, and notes or lyrics. Numbers parse with the
    /// invariant culture, and a field that fails to parse leaves 0 because TryParse's result is not
    /// checked.
    /// </summary>
    public static KaraokeData ReadKaraokeFile(string filename, bool isLyrics = false)
    {
        var file = Resources.Load<TextAsset>(filename);
        if (!file)
        {
            return null;
        }

        var data = new KaraokeData();

        // Get each newline
        var txtContent = file.text.Trim();
        // Splitting on '\n' alone leaves a trailing '\r' on lines from CRLF files; the Trim on the
        // last field removes it.
        var lines = txtContent.Split('\n');

        // Exclude comment lines here
        var linesList = new List<string>();
        for (var i = 0; i < lines.Length; i++)
        {
            if (!lines[i].StartsWith("#"))
            {
                linesList.Add(lines[i]);
            }
        }
        lines = linesList.ToArray();

        data.Filename = filename;
        data.Sequences = new KaraokeSequence[lines.Length];
        data.LeaderSequencePlayed = new bool[lines.Length];

        for (var seqId = 0; seqId < lines.Length; seqId++)
        {
            var line = lines[seqId];
            var comps = line.Split(',');
            var sequence = new KaraokeSequence();
            sequence.Id = seqId;

            // StartTime and the gap are parsed before the times are assigned, because the
            // LeaderNoteTimes setter derives durations and player times from them.
            var success = float.TryParse(comps[0], NumberStyles.Float, CultureInfo.InvariantCulture, out sequence.StartTime);

            var times = comps[1];
            success = float.TryParse(comps[2], NumberStyles.Float, CultureInfo.InvariantCulture, out sequence.TimeBetweeenCorrespondingNote);

            var noteTimes = times.Split('|');
            var convertedNoteTimes = new float[noteTimes.Length];
            for (var i = 0; i < noteTimes.Length; i++)
            {
                success = float.TryParse(noteTimes[i], NumberStyles.Float, CultureInfo.InvariantCulture, out convertedNoteTimes[i]);
            }

            sequence.LeaderNoteTimes = convertedNoteTimes;
            // Notes keeps the whole last field even in lyrics mode, so the flag arrays are sized
            // by its character count.
            sequence.Notes = comps[3].Trim();

            if (isLyrics)
            {
                // Commas would split the line, so lyrics store them as '>' and they are restored
                // here; '|' separates words and ';' separates syllables.
                sequence.Lyrics = comps[3].Replace('>', ',').Trim().Split('|');
                sequence.SyllableCount = sequence.GetLyricSyllables().Length;
            }

            data.Sequences[seqId] = sequence;
            data.LeaderSequencePlayed[seqId] = false;
        }

        return data;
    }
}
