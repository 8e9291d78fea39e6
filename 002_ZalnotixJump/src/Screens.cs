/*
 * Bit flags for UI screens, so values can be combined with |, and Empty (0) means none.
 */
using System;

/// <summary>
/// Screens
/// </summary>
[System.FlagsAttribute]
public enum Screens
{
    Empty = 0x0
    , MainMenu = 0x1
    , IngameHUD = 0x2
    , EndgameScreen = 0x4
    , PauseScreen = 0x8
    , StarMap = 0x10
    , Max = StarMap+1
}
