/*
 * Declares custom sound lookup by name: a presence check, the audio clip, its pitch, and
 * Randomize.
 */
using UnityEngine;

/// <summary>
/// ICustomSoundPlayerContract
/// </summary>
public interface ICustomSoundPlayerContract
{
    void Randomize();

    bool HasCustomSound(string name);

    AudioClip GetCustomClip(string name);

    float GetCustomPitch(string name);
}
