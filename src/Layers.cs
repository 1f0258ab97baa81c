using UnityEngine;

/// <summary>
/// Must match a physics layer name in the project settings.
/// </summary>
public class Layers
{
    public const string Ground = "Ground";
}
