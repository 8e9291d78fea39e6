// Stand-in for the Upsight (PlayHaven) plugin: no content is ever shown; every content request fails on a later frame.
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public static class Upsight
{
    public static void init(string appToken, string appSecret, string option)
    {
    }

    // The open request gets no answer: the game then keeps to Chartboost.
    public static void requestAppOpen()
    {
        Debug.Log("Upsight app open not requested");
    }

    public static void sendContentRequest(string placementId, bool showsOverlayImmediately, bool shouldAnimate, Dictionary<string, string> customParameters)
    {
        PluginDispatcher.Post(() => UpsightManager.RaiseContentRequestFailed(placementId, "No content"));
    }
}

public static class UpsightManager
{
    public static event Action<Dictionary<string, object>> openRequestSucceededEvent;
    public static event Action<int> badgeCountRequestSucceededEvent;
    public static event Action<string> contentDidDisplayEvent;
    public static event Action<string, string> contentDismissedEvent;
    public static event Action<string, string> contentRequestFailedEvent;

    internal static void RaiseContentRequestFailed(string placementId, string error)
    {
        if (contentRequestFailedEvent != null)
            contentRequestFailedEvent(placementId, error);
    }
}

public class UpsightReward
{
    public string name;
    public int quantity;
}
