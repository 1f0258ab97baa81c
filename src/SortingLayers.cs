using UnityEngine;

public class SortingLayers
{
    /// <summary>
    /// Sorting layer names; UI is given to the shockwave renderers in IngameSpeechListener.
    /// </summary>
    public const string Background = "Background";
    public const string Default = "Default";
    public const string UI = "UI";
    public const string OverUI = "OverUI";
}
