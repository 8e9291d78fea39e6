// Stand-in for the Prime31 Flurry analytics plugin: sessions and events go to the log.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class FlurryAndroid
{
    public static void onStartSession(string apiKey, bool option1, bool option2)
    {
        Debug.Log("Flurry session started");
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters)
    {
        StringBuilder line = new StringBuilder("Flurry event: " + eventName);
        if (parameters != null)
            foreach (KeyValuePair<string, string> parameter in parameters)
                line.Append(' ').Append(parameter.Key).Append('=').Append(parameter.Value);
        Debug.Log(line.ToString());
    }
}
