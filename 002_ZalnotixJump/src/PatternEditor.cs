// PatternEditor: the pattern tool's platform prefab per controller type, kept on the scene's "Patterns" object.
using System;
using UnityEngine;

public class PatternEditor : MonoBehaviour
{
    /// <summary>
    /// The live editor; Pattern.AddPlatform copies platforms from it.
    /// </summary>
    public static PatternEditor PlatformTypes { get; private set; }

    public PlatformBase[] Platforms;

    void Awake()
    {
        PlatformTypes = this;
    }

    public PlatformBase GetPlatform(PlatformControllers type)
    {
        return Array.Find(Platforms, p => p.ControllerType == type);
    }
}
