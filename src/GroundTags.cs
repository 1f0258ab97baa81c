/*
 * Ground surface tag names, compared as plain strings.
 */
using UnityEngine;

public class GroundTags
{
    public const string Dirt = "Dirt";
    public const string Log = "Log";
    public const string Wood = "Wood";
    public const string Air = "Air";
}
