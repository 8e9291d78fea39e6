// VoiceMaker: names and paths of the player's recorded voices (read by VMCustomSoundProvider).
using System.IO;
using UnityEngine;

public static class VoiceMaker
{
    /// <summary>
    /// Recorded WAV file names, one per replaced voice group (joy, fun, hit).
    /// </summary>
    public static readonly string[] wavNames = { "voice_joy.wav", "voice_fun.wav", "voice_hit.wav" };

    /// <summary>
    /// PlayerPrefs keys holding each recording's pitch; a missing key means no recording.
    /// </summary>
    public static readonly string[] pitchNames = { "voice_joy_pitch", "voice_fun_pitch", "voice_hit_pitch" };

    /// <summary>
    /// A file URL for WWW under the persistent data folder.
    /// </summary>
    public static string getLoadPath(string wavName)
    {
        return "file://" + Path.Combine(Application.persistentDataPath, wavName);
    }
}
