/*
 * Shared constants: marker strings, save key strings, and two dictionaries built on the same six
 * key characters. A character that is found in one dictionary is therefore found in the other.
 */
using System.Collections.Generic;
using UnityEngine;

public class Constants
{
    public const string Silence = " ";
    public const string WrongSound = "`";

    public const string Save_BeatMapToLoad = "BeatMapToLoad";
    public const string Save_PreBeatsToLoad = "PreBeatsToLoad";
    public const string Save_CameFromMenu = "FromMenu";
    public const string Save_ProtoModeToPlay = "ProtoModeToPlay";

    /// <summary>
    /// Maps each input key character to an id from 0 to 5, in A, S, D, Z, X, C order.
    /// </summary>
    public static Dictionary<char, int> KeyIdMap = new Dictionary<char, int>()
    {
        {'A', 0},
        {'S', 1},
        {'D', 2},
        {'Z', 3},
        {'X', 4},
        {'C', 5}
    };

    /// <summary>
    /// Each note colour is built from hue, saturation and value through Color.HSVToRGB.
    /// </summary>
    public static Dictionary<char, Color> KeyNoteColour = new Dictionary<char, Color>
    {
        { 'A', Color.HSVToRGB(0.31666666f, 0.98f, 1f) },
        { 'S', Color.HSVToRGB(0.011111111f, 1, 0.78f) },
        { 'D', Color.HSVToRGB(0.600f, 0.93f, 0.95f) },
        { 'Z', Color.HSVToRGB(0.083333336f, 0.98f, 0.98f) },
        { 'X', Color.HSVToRGB(0.82222223f, 1, 0.95f) },
        { 'C', Color.HSVToRGB(0.15555556f, 1f, 0.98f) }
    };
}
