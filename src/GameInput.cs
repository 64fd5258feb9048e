/*
 * Holds the input names the game reads for each action as static strings. LoadNvidiaShield points
 * both member-switch bindings at controller-specific names, and LoadDefault puts both back on
 * "tab".
 */
using UnityEngine;

public class GameInput
{
    public static string Attack = "Fire1";
    public static string MainSkill = "Fire2";
    public static string GroupSkill = "Fire3";
    public static string Dodge = "Jump";
    public static string Pause = "Escape";
    public static string ChangeMember1 = "tab";
    public static string ChangeMember2 = "tab";

    public static void LoadNvidiaShield()
    {
        ChangeMember1 = "NV_Shield_leftTop";
        ChangeMember2 = "NV_Shield_rightTop";
    }

    public static void LoadDefault()
    {
        ChangeMember1 = "tab";
        ChangeMember2 = "tab";
    }
}
