/*
 * Song battle mode names: "karaoke" and "dotty", in lowercase.
 */
using UnityEngine;

public class SongBattleModes
{
    public const string Karaoke = "karaoke";
    public const string Dotty = "dotty";
}
