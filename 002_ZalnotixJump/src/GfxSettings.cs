// GfxSettings: device class and texture qualities used to pick assets and speeds.
using UnityEngine;
using ZalnotixJump;

public static class GfxSettings
{
    /// <summary>
    /// Screens squarer than 10:7 count as tablets.
    /// </summary>
    public static DeviceType Device
    {
        get { return Mathf.Min(Screen.width, Screen.height) / (float)Mathf.Max(Screen.width, Screen.height) >= 0.7f ? DeviceType.Tablet : DeviceType.Phone; }
    }

    /// <summary>
    /// Not an iOS device, so 0: the game's own screens are used instead of iOS 7 features.
    /// </summary>
    public static float IOSVersion
    {
        get { return 0f; }
    }

    /// <summary>
    /// The player's texture quality setting (FJAtlas.Quality).
    /// </summary>
    public static TextureQuality TextureQualityRGB
    {
        get { return FJAtlas.Quality; }
    }

    public static TextureQuality TextureQualityAlpha
    {
        get { return FJAtlas.Quality; }
    }
}
