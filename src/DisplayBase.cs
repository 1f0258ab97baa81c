/*
 * Declares the abstract contract that each karaoke display canvas implements, so the controller
 * can drive either mode's display through one type. That contract covers starting a game at an
 * elapsed time with a completion callback, advancing time and countdown progress, and filling,
 * updating, clearing and emphasising leader and player notes. It also covers reporting note
 * positions. No behaviour is defined here, and only the auto property FreelyUpdate holds state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class DisplayBase : CanvasBase {

    /**
        Indicates whether display can update on its own
    */
    public bool FreelyUpdate {
        get; set;
    }

    public delegate void BeginCompleteDelegate(DisplayBase display);

    public enum CountdownType {
        Leader,
        Interval
    }

    /// <summary>
    /// The callers in this code pass elapsed time 0 and a null callback, so implementations receive
    /// a null onComplete.
    /// </summary>
    public abstract void BeginGame(KaraokeReader.KaraokeData currentKData, float elapsedTime, BeginCompleteDelegate onComplete);

    public abstract void Reset();

    public abstract void UpdateElapsedTime(float time);

    public abstract void SetToTime(KaraokeController controller, float time);

    public abstract void SetCountdownColour(CountdownType type);

    public abstract void UpdateCountdown(float progress);

    public abstract void PopulateNotes(KaraokeReader.KaraokeSequence karaokeSequence, bool clearLeaderOnly = false);

    public abstract void PopulatePlayerNotes(KaraokeReader.KaraokeSequence karaokeSequence);

    public abstract void UpdateNotes(KaraokeReader.KaraokeData currentKData, KaraokeReader.KaraokeSequence karaokeSequence, float elapsedTime);

    /** Visually emphasise a note from a hit that was registered by a player */
    public abstract void EmphasiseNote(int noteIndex, bool isPlayer);

    /** Emphasise hit closeness in some way */
    public enum Closeness {
        Excellent,
        Great,
        Good
    }

    public abstract void EmphasiseCloseness(Closeness closeness);

    public abstract void EmphasiseFail(bool isMiss);

    public abstract void ClearNotes(KaraokeController karaokeController);

    public abstract void ClearLeaderNotes();

    public abstract void ClearPlayerNotes();

    /// <summary>
    /// Each note is identified twice, by noteId and absoluteNoteId; FailNote and GetNotePosition
    /// take the same pair.
    /// </summary>
    public abstract void HitNote(int noteId, int absoluteNoteId, Closeness closeness);

    public abstract void FailNote(int noteId, int absoluteNoteId);

    public abstract Vector3 GetNotePosition(int noteId, int absoluteNoteId);

    public abstract void PlayLastBar(float elapsedTime);
}
