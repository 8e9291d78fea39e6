// Stand-in for the Prime31 Facebook plugin's Android session calls: the session is this machine's player from ZALNOTIX_PLAYER.
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public enum FacebookSessionLoginBehavior
{
    SSO_ONLY
}

public static class FacebookAndroid
{
    // The signed-in player, null while no session is open.
    internal static SignInSetting session;

    public static void init(bool printDebug)
    {
    }

    public static void setSessionLoginBehavior(FacebookSessionLoginBehavior loginBehavior)
    {
    }

    public static bool isSessionValid()
    {
        return session != null;
    }

    public static void login()
    {
        SignInSetting setting = SignInSetting.Read();
        PluginDispatcher.Post(() => {
            session = setting;
            if (setting != null)
                FacebookManager.RaiseSessionOpened();
            else
                FacebookManager.RaiseLoginFailed(new P31Error("No player is set in " + SignInSetting.Variable));
        });
    }

    public static void logout()
    {
        session = null;
    }

    public static void showDialog(string dialogType, Dictionary<string, string> options)
    {
        Debug.Log("Facebook dialog not shown: " + dialogType);
    }
}
