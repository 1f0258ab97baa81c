/*
 * Scene names; DemoMenu is loaded when the song battle pause menu exits.
 */
using UnityEngine;

public class Scenes
{
    public const string SongBattle = "p_battlesequence";
    public const string DemoMenu = "p_demo_menu";
    public const string DemoNest = "p_platform_demo_nest";
    public const string DemoMainScene = "p_platform_demo";
}
