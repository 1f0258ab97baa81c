/*
 * Canvas names passed to CanvasManager.Instance.Open to find a canvas. KaraokeScoreCanvas differs
 * from the rest because its value is "KScoreCanvas", not its field name.
 */
using UnityEngine;

public class CanvasNames
{
    public const string DialogCanvas = "DialogCanvas";
    public const string KaraokeReactionCanvas = "KaraokeReactionCanvas";
    public const string PlatformerCanvas = "PlatformerCanvas";
    public const string MessageBoxCanvas = "MessageBoxCanvas";
    public const string EndDemoCanvas = "EndDemoCanvas";
    public const string KaraokeScoreCanvas = "KScoreCanvas";
    public const string SongBattlePauseMenuCanvas = "SongBattlePauseMenuCanvas";
    public const string PlatformerPauseMenuCanvas = "PlatformerPauseMenuCanvas";
}
