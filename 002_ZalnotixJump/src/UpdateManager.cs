// UpdateManager: the per-frame hub that drives IUpdateable/ILateUpdateable objects and one-off coroutines from one engine object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Its engine object is made on first use and kept across scene loads, so callers only register.
/// Objects (un)registered during a frame take effect from the next one; an unregistered object is
/// never called again, even later in the same frame.
/// </summary>
public static class UpdateManager
{
    private const float SoundFadeTime = 0.5f;

    private static readonly List<IUpdateable> Updateables = new List<IUpdateable>();
    private static readonly List<ILateUpdateable> LateUpdateables = new List<ILateUpdateable>();
    private static readonly List<string> Errors = new List<string>();
    private static Driver driver;

    private static Driver EnsureDriver()
    {
        if (!driver)
        {
            GameObject go = new GameObject("UpdateManager");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<Driver>();
        }
        return driver;
    }

    public static void Register(IUpdateable obj)
    {
        if (obj.RegisteredForUpdate)
            return;

        EnsureDriver();
        obj.RegisteredForUpdate = true;
        Updateables.Add(obj);
    }

    public static void Unregister(IUpdateable obj)
    {
        if (!obj.RegisteredForUpdate)
            return;

        obj.RegisteredForUpdate = false;
        Updateables.Remove(obj);
    }

    public static void RegisterForLateUpdate(ILateUpdateable obj)
    {
        if (obj.RegisteredForLateUpdate)
            return;

        EnsureDriver();
        obj.RegisteredForLateUpdate = true;
        LateUpdateables.Add(obj);
    }

    public static void UnregisterFromLateUpdate(ILateUpdateable obj)
    {
        if (!obj.RegisteredForLateUpdate)
            return;

        obj.RegisteredForLateUpdate = false;
        LateUpdateables.Remove(obj);
    }

    public static void StartNewCoroutine(IEnumerator routine)
    {
        EnsureDriver().StartCoroutine(routine);
    }

    /// <summary>
    /// Runs the action on the next frame.
    /// </summary>
    public static void StartNewCoroutine(Action action)
    {
        StartNewCoroutine(action, 0f);
    }

    /// <summary>
    /// A delay of zero or less means the next frame; otherwise the action runs once that many
    /// seconds of game time have passed.
    /// </summary>
    public static void StartNewCoroutine(Action action, float delay)
    {
        EnsureDriver().StartCoroutine(RunDelayed(action, delay));
    }

    /// <summary>
    /// Mutes every sound through the listener; updates keep running (the splash is driven by them
    /// while muted).
    /// </summary>
    public static void Mute(bool mute)
    {
        AudioListener.volume = mute ? 0f : 1f;
    }

    /// <summary>
    /// Fades every sound out, runs the action (e.g. leaving the app for a URL), then restores the
    /// volume.
    /// </summary>
    public static void FadeOutSounds(Action onFaded)
    {
        EnsureDriver().StartCoroutine(FadeOut(onFaded));
    }

    /// <summary>
    /// Seconds before the screen may dim; SleepTimeout.NeverSleep (-1) keeps it on.
    /// </summary>
    public static void SetScreenSleepTimeout(int seconds)
    {
        Screen.sleepTimeout = seconds;
    }

    /// <summary>
    /// Hands the errors caught from updateables so far to the player's mail client and forgets
    /// them.
    /// </summary>
    public static void SendErrorReport()
    {
        var body = new StringBuilder();
        foreach (string error in Errors)
            body.AppendLine(error);
        Errors.Clear();

        Application.OpenURL("mailto:support@studio.example?subject=" + Uri.EscapeDataString("Error report") +
            "&body=" + Uri.EscapeDataString(body.ToString()));
    }

    private static IEnumerator RunDelayed(Action action, float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        else
            yield return null;

        action();
    }

    private static IEnumerator FadeOut(Action onFaded)
    {
        float startVolume = AudioListener.volume;
        for (float t = 0f; t < SoundFadeTime; t += Time.deltaTime)
        {
            AudioListener.volume = startVolume * (1f - t / SoundFadeTime);
            yield return null;
        }

        AudioListener.volume = 0f;
        onFaded();
        AudioListener.volume = startVolume;
    }

    private static void Report(Exception e)
    {
        Debug.LogException(e);
        Errors.Add(e.ToString());
    }

    private sealed class Driver : MonoBehaviour
    {
        private void Update()
        {
            float time = Time.time;
            float dTime = Time.deltaTime;
            foreach (IUpdateable obj in Updateables.ToArray())
            {
                if (!obj.RegisteredForUpdate)
                    continue;

                try
                {
                    obj.Update(time, dTime);
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        private void LateUpdate()
        {
            float time = Time.time;
            float dTime = Time.deltaTime;
            foreach (ILateUpdateable obj in LateUpdateables.ToArray())
            {
                if (!obj.RegisteredForLateUpdate)
                    continue;

                try
                {
                    obj.OnLateUpdate(time, dTime);
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }
    }
}
