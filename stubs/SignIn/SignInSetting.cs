// Stand-in for the platform accounts behind Facebook, Game Center and Google Play Games: this machine's player from ZALNOTIX_PLAYER.
using System;
using UnityEngine;

// ZALNOTIX_PLAYER = "<id>;<first name> <last name>;<friend id>,<friend id>,..." (ids are numbers).
public class SignInSetting
{
    public const string Variable = "ZALNOTIX_PLAYER";

    public string Id { get; private set; }
    public string FirstName { get; private set; }
    public string LastName { get; private set; }
    public string[] FriendIds { get; private set; }

    public string Name { get { return (FirstName + " " + LastName).Trim(); } }

    // Null when the variable is unset or its id is not a number.
    public static SignInSetting Read()
    {
        string value = Environment.GetEnvironmentVariable(Variable);
        if (string.IsNullOrEmpty(value))
            return null;

        string[] parts = value.Split(';');
        long id;
        if (!long.TryParse(parts[0].Trim(), out id))
            return null;

        string name = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        int space = name.IndexOf(' ');
        string friends = parts.Length > 2 ? parts[2] : string.Empty;

        return new SignInSetting {
            Id = id.ToString(),
            FirstName = space < 0 ? name : name.Substring(0, space),
            LastName = space < 0 ? string.Empty : name.Substring(space + 1).Trim(),
            FriendIds = friends.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
        };
    }

    // Profile pictures are not fetched: every one is a blank texture of the avatar size.
    public static Texture2D BlankImage()
    {
        return new Texture2D(120, 120);
    }
}
