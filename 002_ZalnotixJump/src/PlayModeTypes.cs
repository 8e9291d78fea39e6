using System;

/// <summary>
/// PlayModeTypes
/// </summary>
public enum PlayModeTypes : byte
{
    /// <summary>
    /// Sequencial is zero, so an unset field selects sequential play.
    /// </summary>
    Sequencial = 0x00
    ,Random
}
