/*
 * Supplies recorded replacements for groups of the frog voice sounds to SoundPlayer. init reads a
 * saved pitch for each recording from PlayerPrefs, where -1 means none was saved, and queues each
 * saved file. loadNext starts one WWW download at a time; Update polls it, copies the result into
 * a new clip named after the replaced sound, then starts the next. SoundPlayer calls Randomize
 * before each request, so about half of the requests use a recording when one exists.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class VMCustomSoundProvider : MonoBehaviour, IUpdateable, ICustomSoundPlayerContract
    {
    /// <summary>
    /// Loaded recordings keyed by the group names froggy_03, froggy_19 and froggy_07. pitchs and
    /// paths hold the same keys and are filled when a load is queued.
    /// </summary>
    private Dictionary<string, AudioClip> clips;
    private Dictionary<string, float> pitchs;
    private Dictionary<string, string> paths;

    private static VMCustomSoundProvider instance;

    /// <summary>
    /// Queue of clip names waiting to load, taken from the front. www and currentlyLoading describe
    /// the one load in progress.
    /// </summary>
    private List<string> toLoad;
    private WWW www;
    private string currentlyLoading;

    /// <summary>
    /// Not used.
    /// </summary>
    private static Dictionary<string, int> are;

    /// <summary>
    /// Works only while a load is pending. Once www is null it unregisters, and loadNext registers
    /// it again for the next file.
    /// </summary>
    void IUpdateable.Update(float currentTime, float dTime)
        {
        if (www != null)
            {
            if (www.isDone && !string.IsNullOrEmpty(www.error))
                {
                // A recording that failed to load is skipped, so the stock sound stays and the
                // next file loads.
                www = null;
                loadNext();
                }
            else if (www.isDone)
                {
                // Copies the samples of every channel into a new clip named after the sound it
                // replaces.
                AudioClip clip = AudioClip.Create(currentlyLoading, www.audioClip.samples, www.audioClip.channels, www.audioClip.frequency, false, false);
                float[] data = new float[www.audioClip.samples * www.audioClip.channels];
                www.audioClip.GetData(data, 0);
                clip.SetData(data, 0);
                if (!clips.ContainsKey(currentlyLoading))
                    {
                    clips.Add(currentlyLoading, clip);
                    }
                else
                    {
                    clips[currentlyLoading] = clip;
                    }
                www = null;
                loadNext();
                }
            }
        else
            {
            UpdateManager.Unregister(this);
            }
        }

    /// <summary>
    /// Creates the single provider object and loads the saved recordings; later calls do nothing.
    /// </summary>
    public static void Init()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("CustomSoundProvider");
            instance = go.AddComponent<VMCustomSoundProvider>();
            instance.init();
        }
    }

    public static void Reinit()
    {
        if (instance != null)
        {
            instance.init();
    }
    }

    /// <summary>
    /// Each call makes fresh dictionaries, so each of the three names is added once per call. It
    /// then registers with SoundPlayer.
    /// </summary>
    private void init()
    {
        clips = new Dictionary<string, AudioClip>();
        pitchs = new Dictionary<string, float>();
        paths = new Dictionary<string, string>();
        toLoad = new List<string>();
        
        float pitch;
        if ((pitch = PlayerPrefs.GetFloat(VoiceMaker.pitchNames[0], -1f)) != -1f)
        {
            loadClip("froggy_03", pitch, VoiceMaker.wavNames[0]);
        }
        if ((pitch = PlayerPrefs.GetFloat(VoiceMaker.pitchNames[1], -1f)) != -1f)
    {
            loadClip("froggy_19", pitch, VoiceMaker.wavNames[1]);
        }
        if ((pitch = PlayerPrefs.GetFloat(VoiceMaker.pitchNames[2], -1f)) != -1f)
    {
            loadClip("froggy_07", pitch, VoiceMaker.wavNames[2]);
        }

        SoundPlayer.AddCustomSoundProvider(this);
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
}

    private void loadClip(string clipName, float pitch, string wavName)
    {
        string path = VoiceMaker.getLoadPath(wavName);
        toLoad.Add(clipName);
        pitchs.Add(clipName, pitch);
        paths.Add(clipName, path);
        loadNext();
    }

    /// <summary>
    /// Does nothing while a download runs; Update calls it again when that download finishes.
    /// </summary>
    private void loadNext()
    {
        if (www == null)
{
            if (toLoad.Count > 0)
    {
                currentlyLoading = toLoad[0];
                toLoad.RemoveAt(0);
                www = new WWW(paths[currentlyLoading]);
                if (!RegisteredForUpdate)
                    {
                    UpdateManager.Register(this);
                }
            }
        }
    }
    private IEnumerator loading(string url, string clipName)
    {
        WWW www = new WWW(url);

        while (!www.isDone)
            {
            yield return 0;
        }
    }
    private bool useCustomSounds = true;
    /// <summary>
    /// A coin flip: Random.Range(0, 2) gives 0 or 1, and custom sounds are used when it gives 1.
    /// </summary>
    public void Randomize()
    {
        useCustomSounds = UnityEngine.Random.Range(0, 2) == 1;
    }

    /// <summary>
    /// Maps each stock name of a group to its group key, e.g. froggy_15 becomes froggy_07. Other
    /// names come back unchanged, and since only the three group keys are ever loaded, they find no
    /// recording.
    /// </summary>
    private string findAlternative(string name)
    {
        switch (name)
        {
            case "froggy_03":
            case "froggy_04":
            case "froggy_05":
            case "froggy_06": return "froggy_03";

            case "froggy_19":
            case "froggy_20":
            case "froggy_21": return "froggy_19";

            case "froggy_07":
            case "froggy_10":
            case "froggy_11":
            case "froggy_15":
            case "froggy_16": return "froggy_07";

            default: return name;
        }
    }

    /// <summary>
    /// False while the coin flip is off or while the group's recording has not finished loading.
    /// </summary>
    public bool HasCustomSound(string name)
    {
        return useCustomSounds ? clips.ContainsKey(findAlternative(name)) : false;
    }

    /// <summary>
    /// Callers must check HasCustomSound first, because the dictionary indexer throws for a missing
    /// key.
    /// </summary>
    public AudioClip GetCustomClip(string name)
    {
        return clips[findAlternative(name)];
    }

    public float GetCustomPitch(string name)
    {
        return pitchs[findAlternative(name)];
    }

    public bool RegisteredForUpdate { get; set; }
}
