// Stand-in for the Prime31 Facebook plugin's event objects: the session events the game listens to.
using System;
using Prime31;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
    public static event Action sessionOpenedEvent;
    public static event Action<P31Error> loginFailedEvent;

    internal static void RaiseSessionOpened()
    {
        if (sessionOpenedEvent != null)
            sessionOpenedEvent();
    }

    internal static void RaiseLoginFailed(P31Error error)
    {
        if (loginFailedEvent != null)
            loginFailedEvent(error);
    }
}

public class FacebookEventListener : MonoBehaviour
{
}
