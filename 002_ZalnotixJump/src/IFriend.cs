/*
 * Declares a friend's display name, avatar texture, show count, map progress and scores per theme
 * and challenge mode, plus starting the avatar download.
 */
using System;
using UnityEngine;

/// <summary>
/// IFriend
/// </summary>
public interface IFriend
{
    event Action<IFriend, Texture2D> AvatarArrived;

    String DisplayName
    { get; set; }

    Texture2D Avatar
    { get; set; }

    byte ShowCount
    { get; set; }

    int MapProgress
    { get; }

    void StartDownloadAvatar();

    int GetScore(ThemeIds theme, ChallangeModes mode);
}
