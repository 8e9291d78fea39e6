// FeatureDebug: a debug switch toggled from the test scene.
using UnityEngine;

public static class FeatureDebug
{
    private static bool enabled;

    public static void Toggle()
    {
        enabled = !enabled;
        Debug.Log("FeatureDebug " + (enabled ? "on" : "off"));
    }
}
