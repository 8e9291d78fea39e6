// Stand-in for the Game Center local user behind Social.localUser: signs in and lists friends from ZALNOTIX_PLAYER.
using System;
using Prime31;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LocalPlayer : ILocalUser
{
    SignInSetting player;
    IUserProfile[] friendList = new IUserProfile[0];
    Texture2D picture;

    // Before sign-in the id is "0", as the platform reports it.
    public string id { get { return player != null ? player.Id : "0"; } }
    public string userName { get { return player != null ? player.Name : string.Empty; } }
    public bool authenticated { get { return player != null; } }
    public IUserProfile[] friends { get { return friendList; } }
    public Texture2D image { get { return picture ?? (picture = SignInSetting.BlankImage()); } }

    public void Authenticate(Action<bool> callback)
    {
        SignInSetting setting = SignInSetting.Read();
        PluginDispatcher.Post(() => {
            player = setting;
            if (callback != null)
                callback(setting != null);
        });
    }

    public void LoadFriends(Action<bool> callback)
    {
        SignInSetting setting = player;
        PluginDispatcher.Post(() => {
            if (setting != null)
                friendList = Array.ConvertAll(setting.FriendIds, f => (IUserProfile)new SignInFriend(f));
            if (callback != null)
                callback(setting != null);
        });
    }
}

// A friend's profile: only the id is known, so it is also the name.
public class SignInFriend : IUserProfile
{
    Texture2D picture;

    public SignInFriend(string id)
    {
        this.id = id;
    }

    public string id { get; private set; }
    public string userName { get { return id; } }
    public Texture2D image { get { return picture ?? (picture = SignInSetting.BlankImage()); } }
}
