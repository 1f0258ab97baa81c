/*
 * Keys for saved player preferences such as fade colour, available notes, tutorial completion and
 * demo progress. Each value equals its field name.
 */
using UnityEngine;

public class PlayerPrefStrings
{
    public const string PrevFadeColour = "PrevFadeColour";
    public const string AvailableNotes = "AvailableNotes";
    public const string TransitReturnPoint = "TransitReturnPoint";
    public const string KaraokeTutorialDone = "KaraokeTutorialDone";
    public const string DottyTutorialDone = "DottyTutorialDone";
    public const string DemoComplete = "DemoComplete";
    public const string ProtoPlatformCrossed = "ProtoPlatformCrossed";
}
