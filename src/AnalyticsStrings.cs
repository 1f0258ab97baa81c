/*
 * Event name strings for analytics calls: each constant's value equals its own field name.
 * ClickQuit is sent through SSAnalytics.AddCustomEvent when the platformer pause menu's exit is
 * chosen. The other names cover the intro, tutorials, challenge and karaoke repeats, platform
 * activation, the end of the demo and link clicks.
 */
using UnityEngine;

public class AnalyticsStrings
{
    public const string SceneLoad = "SceneLoad";

    public const string IntroVideoPlayed = "IntroVideoPlayed";
    public const string IntroBeginInteraction = "IntroBeginInteraction";
    public const string CricketTutorialActivated = "CricketTutorialActivated";
    public const string StartDemoBattleFirstTime = "StartDemoBattleFirstTime";
    public const string BeginKaraokeTutorial = "BeginKaraokeTutorial";
    public const string BeginDottyTutorial = "BeginDottyTutorial";

    public const string SongBattleEnd = "SongBattleEnd";

    public const string TryChallengeMode = "TryChallengeMode";
    public const string RepeatChallengeMode = "RepeatChallengeMode";
    public const string RepeatChallengeTutorial = "RepeatChallengeTutorial";


    public const string RepeatKaraokeMode = "RepeatKaraokeMode";
    public const string RepeatKaraokeTutorial = "RepeatKaraokeTutorial";

    public const string FirstPlatformActivated = "FirstPlatformActivated";

    public const string ContinueEndOfDemo = "ContinueEndOfDemo";

    public const string ClickTwitter = "ClickTwitter";
    public const string ClickFacebook = "ClickFacebook";
    public const string ClickWebsite = "ClickWebsite";
    public const string ClickPatreon = "ClickPatreon";

    public const string ClickQuit = "ClickQuit";
}
