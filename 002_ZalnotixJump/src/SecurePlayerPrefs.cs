// SecurePlayerPrefs: PlayerPrefs whose values are stored as FixKeyEncryptor text.
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Keys stay readable, values do not. A value that does not decrypt reads as missing, so the
/// caller's default is returned.
/// </summary>
public static class SecurePlayerPrefs
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    public static string GetString(string key, string defaultValue)
    {
        return Read(key) ?? defaultValue;
    }

    public static void SetString(string key, string value)
    {
        // Each typed setter ends here, so every stored value is encrypted text, while the key
        // stays as given and can still be checked or deleted directly.
        PlayerPrefs.SetString(key, value.Encrypt());
    }

    public static ProtectedInt GetInt(string key)
    {
        // GetInt returns a plain int or the default; it reaches the caller as a ProtectedInt
        // through that type's conversion from int.
        return GetInt(key, 0);
    }

    public static ProtectedInt GetInt(string key, int defaultValue)
    {
        int value;
        // Read gives null for a missing or undecryptable key, and TryParse fails on null, so both
        // cases return the default. Invariant culture matches SetInt's formatting: stored "42"
        // reads as 42, while text written under the same key by SetString fails to parse and gives
        // the default.
        return int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static ProtectedFloat GetFloat(string key, float defaultValue)
    {
        float value;
        return float.TryParse(Read(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        // The "R" round-trip format makes the parsed float equal the value written, and invariant
        // culture keeps the same decimal separator on every device locale.
        SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    private static string Read(string key)
    {
        // The null default lets an absent key be told apart from any stored text.
        string stored = PlayerPrefs.GetString(key, null);
        if (stored == null)
            return null;

        try
        {
            // Only these two exception types from Decrypt are turned into "missing"; any other
            // exception reaches the caller.
            return stored.Decrypt();
        }
        catch (FormatException)
        {
            return null;
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
            return null;
        }
    }
}
