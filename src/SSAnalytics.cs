using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Sends the game's custom events to Unity Analytics.
/// </summary>
public static class SSAnalytics
{
    public static void AddCustomEvent(string name, Dictionary<string, object> data = null)
    {
        Analytics.CustomEvent(name, data);
    }

    public static void AddSceneLoadEvent(string sceneName)
    {
        AddCustomEvent(AnalyticsStrings.SceneLoad, new Dictionary<string, object>
        {
            {"sceneName", sceneName}
        });
    }
}
