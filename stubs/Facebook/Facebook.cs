// Stand-in for the Prime31 Facebook Graph calls: /me and /me/friends answered from the session's player, images blank.
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class Facebook
{
    public static Facebook instance { get; } = new Facebook();

    public void getMe(Action<string, FacebookMeResult> completionHandler)
    {
        SignInSetting player = FacebookAndroid.session;
        PluginDispatcher.Post(() => {
            if (player == null)
                completionHandler("No open session", null);
            else
                completionHandler(null, new FacebookMeResult { id = player.Id, first_name = player.FirstName, last_name = player.LastName });
        });
    }

    public void getFriends(Action<string, FacebookFriendsResult> completionHandler)
    {
        SignInSetting player = FacebookAndroid.session;
        PluginDispatcher.Post(() => {
            if (player == null)
            {
                completionHandler("No open session", null);
                return;
            }
            FacebookFriendsResult result = new FacebookFriendsResult();
            foreach (string friendId in player.FriendIds)
                result.data.Add(new FacebookFriend { id = friendId });
            completionHandler(null, result);
        });
    }

    // A coroutine, as the plugin's: answers a blank texture on its next step.
    public IEnumerator fetchImageAtUrl(string url, Action<Texture2D> completionHandler)
    {
        // The url is never read here, unlike the Prime31 plugin, which downloads the image at that
        // url.
        yield return null;
        completionHandler(SignInSetting.BlankImage());
    }
}

public class FacebookMeResult
{
    public string id;
    public string first_name;
    public string last_name;
}

public class FacebookFriendsResult
{
    public List<FacebookFriend> data = new List<FacebookFriend>();
}

public class FacebookFriend
{
    public string id;
}
