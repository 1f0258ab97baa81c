/*
 * Counts consecutive hit notes and turns the streak into a grade: 5 hits give Average, 10 give
 * Good and 14 give Excellent, while below 5 the grade stays as it was. Each hit or miss calls the
 * matching callback with the grade before and after. A miss or Reset drops the streak to 0 and the
 * grade to Bad.
 */
using UnityEngine;

public class KaraokeComboCounter : MonoBehaviour
{
    public enum Grade
    {
        Bad, Average, Good, Excellent
    }

    private const int AVERAGE_COUNT   =  5;
    private const int GOOD_COUNT      = 10;
    private const int EXCELLENT_COUNT = 14;

    /// <summary>
    /// Starts at Average until the first Reset or miss.
    /// </summary>
    private Grade _currentGrade = Grade.Average;

    private int _comboNoteCount;
    public delegate void NoteEventDelegate(int noteId, int absoluteNoteId, Grade oldGrade, Grade newGrade, DisplayBase.Closeness closeness, Vector3 notePosition);
    public NoteEventDelegate OnMissedNote;
    public NoteEventDelegate OnHitNote;
    public System.Action OnReset;
    public void Reset()
    {
        _comboNoteCount = 0;
        _currentGrade = Grade.Bad;
        if (OnReset != null)
        {
            OnReset();
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Example: the 10th straight hit moves the grade from Average to Good; after a miss, hits 1 to
    /// 4 keep it at Bad.
    /// </summary>
    public void IncreaseComboCount(int noteId, int absoluteNoteId, DisplayBase.Closeness closeness, Vector3 notePosition)
    {
        ++_comboNoteCount;

        Grade oldGrade = _currentGrade;
        if (_comboNoteCount >= EXCELLENT_COUNT)
        {
            _currentGrade = Grade.Excellent;
        }
        else if (_comboNoteCount >= GOOD_COUNT)
        {
            _currentGrade = Grade.Good;
        }
        else if (_comboNoteCount >= AVERAGE_COUNT)
        {
            _currentGrade = Grade.Average;
        }

        if (OnHitNote != null)
            OnHitNote(noteId, absoluteNoteId, oldGrade, _currentGrade, closeness, notePosition);
    }

    public void FailNote(int noteId, int absoluteNoteId, Vector3 notePosition)
    {
        Grade oldGrade = _currentGrade;
        _currentGrade = Grade.Bad;
        _comboNoteCount = 0;

        if (OnMissedNote != null)
            OnMissedNote(noteId, absoluteNoteId, oldGrade, _currentGrade, DisplayBase.Closeness.Good, notePosition);
    }
}
