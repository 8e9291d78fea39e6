/*
 * Plain data for one platform, filled by Pattern.LoadFromXml with positions already multiplied by
 * PATTERN_SIZE and written back by SaveToXml.
 */
using UnityEngine;

public class PlatformData
{
    public PlatformControllers type;

    public int posx;
    public int posy;
    public bool moveable;
    public bool checkpoint;
    public float minSpeed;
    public float maxSpeed;
    public int startDir;
    public bool hasCoin;
    public bool hasItemSlot;
    public IngameItemTypes itemType;
    public float blinkTime;

    /// <summary>
    /// Set by Pattern.AddPlatform to the scene clone.
    /// </summary>
    public PlatformBase linkedPlatform;

    public PlatformData() { }
}
