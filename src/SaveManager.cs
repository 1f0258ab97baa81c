using UnityEngine;

/// <summary>
/// Saved progress and choices, kept in PlayerPrefs. Flags are stored as ints, 1 for true.
/// </summary>
public static class SaveManager
{
    public static string GetSongBattleMode()
    {
        return PlayerPrefs.GetString(Constants.Save_ProtoModeToPlay, SongBattleModes.Karaoke);
    }

    public static void SetSongBattleMode(string mode)
    {
        PlayerPrefs.SetString(Constants.Save_ProtoModeToPlay, mode);
    }

    public static bool GetKaraokeTutorialDone()
    {
        return GetFlag(PlayerPrefStrings.KaraokeTutorialDone);
    }

    public static void SetKaraokeTutorialDone(bool done)
    {
        SetFlag(PlayerPrefStrings.KaraokeTutorialDone, done);
    }

    public static bool GetDottyTutorialDone()
    {
        return GetFlag(PlayerPrefStrings.DottyTutorialDone);
    }

    public static void SetDottyTutorialDone(bool done)
    {
        SetFlag(PlayerPrefStrings.DottyTutorialDone, done);
    }

    public static bool GetDemoComplete()
    {
        return GetFlag(PlayerPrefStrings.DemoComplete);
    }

    public static void SetDemoComplete(bool complete)
    {
        SetFlag(PlayerPrefStrings.DemoComplete, complete);
    }

    /// <summary>
    /// Records the scene being entered and the return point to use there, as "sceneName:returnId".
    /// </summary>
    public static void TransitToNextScene(string sceneName, int returnId)
    {
        PlayerPrefs.SetString(PlayerPrefStrings.TransitReturnPoint, sceneName + ":" + returnId);
    }

    /// <summary>
    /// The return id saved by the last transit into this scene, or -1 when the last transit went
    /// elsewhere or there was none. Reading it does not clear it.
    /// </summary>
    public static int GetReturnId(string sceneName)
    {
        string transit = PlayerPrefs.GetString(PlayerPrefStrings.TransitReturnPoint, "");
        int separator = transit.LastIndexOf(':');
        if (separator < 0 || transit.Substring(0, separator) != sceneName)
        {
            return -1;
        }
        return int.Parse(transit.Substring(separator + 1));
    }

    private static bool GetFlag(string key)
    {
        return PlayerPrefs.GetInt(key, 0) == 1;
    }

    private static void SetFlag(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
