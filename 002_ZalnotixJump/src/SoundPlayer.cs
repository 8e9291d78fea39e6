/*
 * Plays short sound effects by name, using clips held in loadable sound-pack asset bundles. One
 * persistent instance does the work behind static calls. A request first checks the registered
 * custom sound providers, then a name-to-clip cache, then the loaded packs. When the clip is not
 * ready, a PlayList entry is queued, and the loader callbacks BundleLoaded and ResourceLoaded
 * later load and play it. Playback takes an idle AudioSource on this object or adds a new one, so
 * the number of sources grows to the peak of simultaneous sounds. Delayed sounds wait in
 * SleepingEvents, and the per-frame Update counts them down.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent(typeof(AudioSource))]
public sealed class SoundPlayer : MonoBehaviour, IBundleContract, IUpdateable
{
    public const string SoundPackNameFormat = "Sounds{0}";

    /// <summary>
    /// Set in Awake by the one surviving instance. The static paths use it to reach instance
    /// methods and to act as the load callback target.
    /// </summary>
    private static SoundPlayer Instance;
    
	/// <summary>
	/// Names of the sound packs to search, in load order. Index 0 is kept for the shared pack, and
	/// later entries take priority because lookups walk the list from the end.
	/// </summary>
	private static List<string>        SoundSources   = new List<string>();
	private static List<AudioSource>   Sources        = new List<AudioSource>();
	/// <summary>
	/// Requests waiting for a clip. LoadStarted false means the owning bundle was not loaded yet.
	/// LoadStarted true means a resource load was requested and ResourceLoaded will play the entry.
	/// </summary>
	private static List<PlayListEntry> PlayList       = new List<PlayListEntry>();
	/// <summary>
	/// Loaded clips by name. It is filled only while AutoUnloadClips is false, and entries whose
	/// clip was destroyed are dropped on lookup.
	/// </summary>
	private static Dictionary<string, AudioClip> Cache = new Dictionary<string,AudioClip>();
	private static List<PlayListEntry> SleepingEvents = new List<PlayListEntry>();
    /// <summary>
    /// Names that came due during one Update. They are removed from SleepingEvents after the loop,
    /// so no entry shifts under the running index.
    /// </summary>
    public List<string> playedNames = new List<string>();

	public static event Action<AudioClip,AudioSource> OnBeforePlayEvent;
	public static event Action<AudioClip,AudioSource> OnAfterPlayEvent;

	public static event Action<float> OnVolumeChanged;

    bool IUpdateable.RegisteredForUpdate { get; set; }

    /// <summary>
    /// Counts every sleeping entry down by dTime and plays it once it reaches zero. Example: an
    /// entry of 0.35 s with frames of 0.1 s reads 0.25, 0.15, 0.05, then -0.05, and plays on the
    /// fourth frame. Removal goes by name, so every sleeping entry that shares a played name leaves
    /// the list in that same frame.
    /// </summary>
    void IUpdateable.Update(float currentTime, float dTime)
    {
        for (int i = 0; i < SleepingEvents.Count; i++)
            {
            // PlayListEntry is a struct, so the list slot is replaced with a new value that
            // carries the reduced time. Only Name and SleepTime are kept.
            SleepingEvents[i] = new PlayListEntry() {Name = SleepingEvents[i].Name, SleepTime = SleepingEvents[i].SleepTime - dTime};
            
            if (SleepingEvents[i].SleepTime <= 0f)
                {
                Play(SleepingEvents[i].Name);
                playedNames.Add(SleepingEvents[i].Name);
                }
            }

        if (playedNames.Count > 0)
            {
            for (int i = 0; i < playedNames.Count; i++)
                {
                SleepingEvents.RemoveAll(ev => playedNames.FindIndex(n => n == ev.Name) != -1);
                }

            playedNames.Clear();
            }
    }
    
	/// <summary>
	/// Stored in PlayerPrefs under SoundVolume, default 1. Setting clamps the value to 0..1, e.g.
	/// 1.5 becomes 1 and -0.2 becomes 0. It then pushes the value to every source and raises
	/// OnVolumeChanged.
	/// </summary>
	public static float Volume
	{
		get
		{
			return (PlayerPrefs.GetFloat("SoundVolume", 1.0f));
		}
		set
		{
			PlayerPrefs.SetFloat("SoundVolume", Math.Min(1.0f, Math.Max(0, value)));
			SetVolume();
		}
    }

    /// <summary>
    /// When true, clips are not cached, and a source's previous clip is unloaded as the source is
    /// reused.
    /// </summary>
    public static bool AutoUnloadClips { get; set; }

    /// <summary>
    /// Keeps one SoundPlayer across scenes. FindObjectsOfType counts this object too, so a count
    /// above one means another already exists, and this one is destroyed.
    /// </summary>
    private void Awake()
	{
	    var soundPlayerscount = FindObjectsOfType(typeof(SoundPlayer)).Length;

        if (soundPlayerscount > 1)
	    {
	        Destroy(gameObject);
            return;
	    }
	    
        DontDestroyOnLoad(gameObject);
        SoundPlayer.Instance = this;

		// The shared pack sits at index 0, so FindContainerBundle, which searches from the end,
		// falls back to it only when no later pack holds the sound.
		if (SoundSources.Count == 0 || SoundSources[0] != Extensions.SoundPackName("Shared"))
		{
            SoundSources.Insert(0, Extensions.SoundPackName("Shared"));
		}
		
		LoadSoundPack(Froggy.CurrentSoundPackName);
		// Requests every listed pack whose bundle is not cached yet, including any pack added
		// before this instance existed.
		StartLoadUnloadedSources();
		// RequireComponent guarantees at least one AudioSource here; more are added on demand.
		Sources.AddRange(gameObject.GetComponents<AudioSource>());

        UpdateManager.Register(this);
    }

	/// <summary>
	/// Starts loading frequently used clips so later calls find them in the cache.
	/// </summary>
	void Start()
	{
		PreCacheSound("jump_big");
        PreCacheSound("Falling_01");
        PreCacheSound("froggy_11");
        PreCacheSound("froggy_15");
        PreCacheSound("froggy_16");
        PreCacheSound("buy");
        PreCacheSound("popup");
        PreCacheSound("results_01");
        PreCacheSound("results_02");
        PreCacheSound("tap");
	}

    #region CustomSounds

    /// <summary>
    /// Registered providers in order; null when there are none. The first provider that reports a
    /// sound supplies both its clip and its pitch.
    /// </summary>
    private static ICustomSoundPlayerContract[] customSoundProviders;

    /// <summary>
    /// Grows the array by one and appends, so providers are asked in registration order.
    /// </summary>
    public static void AddCustomSoundProvider(ICustomSoundPlayerContract provider)
    {
        if (customSoundProviders == null)
            {
            customSoundProviders = new ICustomSoundPlayerContract[1];
            }
        else
            {
            Array.Resize(ref customSoundProviders, customSoundProviders.Length + 1);
            }

        customSoundProviders[customSoundProviders.Length - 1] = provider;
    }

    /// <summary>
    /// Moves the last provider into the removed slot and shrinks the array by one, which changes
    /// the order. Removing the only provider sets the array back to null.
    /// </summary>
    public static void RemoveCustomSoundProvider(ICustomSoundPlayerContract provider)
    {
        int index = Array.FindIndex(customSoundProviders, p => p == provider);
        if (index != -1)
            {
            if (customSoundProviders.Length == 1)
                {
                customSoundProviders = null;
                }
            else
                {
                customSoundProviders[index] = customSoundProviders[customSoundProviders.Length - 1];
                Array.Resize(ref customSoundProviders, customSoundProviders.Length - 1);
                }
            }
    }

    private static bool HasCustomSoundProvider()
    {
        return customSoundProviders != null && customSoundProviders.Length > 0;
    }

    /// <summary>
    /// Lets every provider redraw its choice; Play calls this once per request.
    /// </summary>
    private static void RandomizeCustomSounds()
    {
        if (customSoundProviders != null)
            {
            for (int i = 0; i < customSoundProviders.Length; i++)
                {
                customSoundProviders[i].Randomize();
                }
        }
        }

    private static bool HasCustomSound(string name)
    {
        if (customSoundProviders == null)
            {
            return false;
            }

        for (int i = 0; i < customSoundProviders.Length; i++)
            {
            if (customSoundProviders[i].HasCustomSound(name))
                {
                return true;
                }
            }

        return false;
    }

    private static AudioClip GetCustomClip(string name)
    {
        if (customSoundProviders == null)
            {
            return null;
            }

        for (int i = 0; i < customSoundProviders.Length; i++)
            {
            if (customSoundProviders[i].HasCustomSound(name))
            {
                return customSoundProviders[i].GetCustomClip(name);
            }
        }

        return null;
    }

    /// <summary>
    /// A pitch of 1 is normal speed and is the fallback when no provider has the sound.
    /// </summary>
    private static float GetCustomPitch(string name)
    {
        if (customSoundProviders == null)
            {
            return 1f;
        }

        for (int i = 0; i < customSoundProviders.Length; i++)
            {
            if (customSoundProviders[i].HasCustomSound(name))
                {
                return customSoundProviders[i].GetCustomPitch(name);
            }
        }

        return 1f;
    }

    #endregion

    /// <summary>
    /// Sources are tried in order: custom providers, then the cache, then a loaded pack. If no
    /// loaded pack has the name, the entry is queued unstarted and pack loads are requested so
    /// BundleLoaded can pick it up. Otherwise the clip load starts now and ResourceLoaded plays it.
    /// When no instance exists yet, one is created and this call plays nothing.
    /// </summary>
    public static void Play(string resourceName, bool loop)
	    {
		if (!CheckInstance())
		{
			return;
		}

        RandomizeCustomSounds();

        if (HasCustomSound(resourceName))
            {
            float pitch = GetCustomPitch(resourceName);
            AudioClip clip = GetCustomClip(resourceName);
            Play(clip, loop, pitch);
            return;
            }
            
        AudioClip cachedclip = FindInCache(resourceName);
		if (cachedclip)
		{
            float pitch = GetCustomPitch(resourceName);
            Play(cachedclip, loop, pitch);
			return;
		}
		AssetBundle owner = FindContainerBundle(resourceName);
		if (owner == null)
	    {
			PlayList.Add
			(new PlayListEntry
				{
					Name = resourceName,
					Loop = loop,
				}
			);
			StartLoadUnloadedSources();
			return;
    }
		PlayList.Add
		(
			new PlayListEntry
			{
				Name = resourceName,
				LoadStarted = true,
				Loop = loop,
			}
		);
		ObjectStore.ResourceLoader.StartGetResource(owner, resourceName, typeof(AudioClip), Instance);
    }

	/// <summary>
	/// Starts a clip load without a PlayList entry, so ResourceLoaded only caches the clip. If the
	/// pack holding it is not loaded, only pack loads are requested, and nothing keeps this name
	/// for later.
	/// </summary>
	public static void PreCacheSound(string resourceName)
	{
		AudioClip cachedclip = FindInCache(resourceName);
		if (!cachedclip)
		{
			AssetBundle owner = FindContainerBundle(resourceName);
			if (owner == null)
		    {
				StartLoadUnloadedSources();
				return;
		    }
			ObjectStore.ResourceLoader.StartGetResource(owner, resourceName, typeof(AudioClip), Instance);
    }
	}

	/// <summary>
	/// Plays one name picked at random, without looping. The integer Random.Range excludes the
	/// upper bound, so three names give index 0, 1 or 2. At least one name is needed.
	/// </summary>
	public static void Play(params string[] soundNames)
	    {
		Play(soundNames[UnityEngine.Random.Range(0, soundNames.Length)], false);
    }

    /// <summary>
    /// fun is the only delayed category. It queues froggy_20 or froggy_21, since Random.Range(0, 2)
    /// yields 0 or 1, to play 0.35 s later through Update.
    /// </summary>
    public static void Play(eSoundCategory cat)
    {
        switch (cat)
            {
            case eSoundCategory.joy:
                Play("froggy_05");
                break;

            case eSoundCategory.fun:
                SleepingEvents.Add(new PlayListEntry()
                    {
                    SleepTime = 0.35f,
                    Name      = string.Format("froggy_{0}", (20 + UnityEngine.Random.Range(0, 2)).ToString())
                    });
                break;

            case eSoundCategory.hit:
                Play("froggy_11", "froggy_15", "froggy_16");
                break;

            case eSoundCategory.hit2:
                Play("froggy_17", "froggy_22", "froggy_23", "froggy_25");
                break;
            }
    }

    public enum eSoundCategory
    {
        joy,
        fun,
        hit,
        hit2
    }

    public enum eGUISound
    {
        buy,
        popup,
        results,
        slide,
        tap,
        winCoins,
        winGems,
        winTickets,
        coin = 0x84, // not sounds: GUI font glyph codes, used as (char)
        gemUI = 0x85,
    }

    /// <summary>
    /// Maps GUI events to clip names. coin and gemUI have no case and play nothing.
    /// </summary>
    public static void Play(eGUISound type)
        {
        switch (type)
            {
            case eGUISound.buy:
                Play("buy");
                break;

            case eGUISound.popup:
                Play("popup");
                break;

            case eGUISound.slide:
                Play("results_01");
                break;

            case eGUISound.results:
                Play("results_02");
                break;

            case eGUISound.tap:
                Play("tap");
                break;

            case eGUISound.winCoins:
                Play("slot_win_coins");
                break;

            case eGUISound.winGems:
                Play("slot_win_gems");
                break;

            case eGUISound.winTickets:
                Play("Stars_01");
                break;
            }
        }

	/// <summary>
	/// Uses the same lookup as Play(string, bool) but skips custom providers and never loops. The
	/// random pick happens before the instance check.
	/// </summary>
	public static void PlayResource(params string[] soundNames)
	{
		string name = soundNames[UnityEngine.Random.Range(0, soundNames.Length)];

		if (!CheckInstance())
		{
			return;
		}
        AudioClip cachedclip = FindInCache(name);
		if (cachedclip)
		{
            float pitch = GetCustomPitch(name);
            Play(cachedclip, false, pitch);
			return;
		}
		AssetBundle owner = FindContainerBundle(name);
		if (owner == null)
	    {
			PlayList.Add(new PlayListEntry {Name = name});
			StartLoadUnloadedSources();
			return;
    }
		PlayList.Add(new PlayListEntry {Name = name, LoadStarted = true});
		ObjectStore.ResourceLoader.StartGetResource(owner, name, typeof(AudioClip), Instance);
    }

	/// <summary>
	/// A pack already listed is ignored. Without an instance, CheckInstance creates one, and its
	/// Awake requests all unloaded packs, this one included, because the name was added first.
	/// </summary>
	public static void LoadSoundPack(string packName)
	{
		if (SoundSources.Contains(packName))
		{
			return;
		}
		SoundSources.Add(packName);

		if (CheckInstance())
		{
			ObjectStore.BundleLoader.StartGetBundle(packName, Instance);
		}
	}

	/// <summary>
	/// Removes the pack from the search list and unloads its bundle; clips already in Cache stay
	/// there.
	/// </summary>
	public static void UnloadSoundPack(string packName)
	{
		if (!SoundSources.Contains(packName))
		{
			return;
		}

		SoundSources.Remove(packName);

		ObjectStore.BundleLoader.Unload(packName);
	}

    /// <summary>
    /// Matches sources by clip name. With onlyPlaying, idle sources that hold the clip are skipped.
    /// Returns null when none match.
    /// </summary>
    public static AudioSource GetFirstAudioSource(string clipName, bool onlyPlaying = true)
    {
        for (int i = 0; i < Sources.Count; i++)
        {
            var audioSource = Sources[i];
            if (audioSource && audioSource.clip && audioSource.clip.name == clipName)
            {
                if (onlyPlaying && !audioSource.isPlaying)
                {
                    continue;
                }

                return audioSource;
            }
        }

        return null;
    }

    /// <summary>
    /// Stops every playing source with that clip name, clearing loop first. Only when nothing was
    /// playing are pending PlayList requests for the name dropped. The list is walked backwards so
    /// RemoveAt skips no entries. Sleeping entries are untouched.
    /// </summary>
    public static void Stop(string clipName)
    {
        bool stopped = false;

        for (int i = 0; i < Sources.Count; i++)
        {
            var audioSource = Sources[i];
            if (audioSource && audioSource.clip && audioSource.clip.name == clipName)
            {
                if (!audioSource.isPlaying)
                {
                    continue;
                }

                audioSource.loop = false;
                audioSource.Stop();
                stopped = true;
            }
        }

        if (!stopped)
        {
            for (int i = PlayList.Count - 1; i >= 0; i--)
            {
                if (PlayList[i].Name == clipName)
                {
                    PlayList.RemoveAt(i);
                }
            }
        }
    }

	/// <summary>
	/// A destroyed clip compares false through UnityEngine.Object's bool conversion. Its entry is
	/// removed, and the returned reference also tests false, so callers treat it as missing.
	/// </summary>
	private static AudioClip FindInCache(string name)
    {
		AudioClip result = null;
		if (Cache != null && Cache.TryGetValue(name, out result) && !result)
	    {
			Cache.Remove(name);
    }
		return result;
	}

	/// <summary>
	/// Searches the newest pack first, so a later pack overrides a sound of the same name in an
	/// earlier one.
	/// </summary>
	private static AssetBundle FindContainerBundle(string resource)
	{
		for (int i = SoundSources.Count - 1; i >= 0; i--)
		{
			AssetBundle bundle = ObjectStore.BundleLoader.GetCachedBundle(SoundSources[i]);
			if (bundle != null && bundle.Contains(resource))
	{
				return bundle;
	}
		}
		return null;
	}

	/// <summary>
	/// Reuses any idle source. When all are playing, a new AudioSource is added at the current
	/// volume and kept for later reuse.
	/// </summary>
	private AudioSource FindOrAddFreeAudioSource()
	{
		AudioSource result = Sources.Find((AudioSource s) => !s.isPlaying);
        
		if (result == null)
	{
			Sources.Add(result = gameObject.AddComponent<AudioSource>());
			result.volume = Volume;
	}

		return result;
	}
	
	/// <summary>
	/// Returns true when an instance exists. Otherwise it creates a SoundPlayer object, whose Awake
	/// runs during AddComponent, and returns false so the caller drops this request.
	/// </summary>
	public static bool CheckInstance()
	{
		if (SoundPlayer.Instance == null)
		{
			GameObject go = new GameObject("SoundPlayer");
			go.AddComponent<SoundPlayer>();
			return false;
		}
		return true;
    }

	private static void SetVolume()
	    {
		foreach (AudioSource s in SoundPlayer.Sources)
		{
			s.volume = SoundPlayer.Volume;
		}
		
		if (OnVolumeChanged != null)
        {
			OnVolumeChanged(Volume);
		}
    }

	private static void Play(AudioClip clip, bool loop)
	{
		Play(clip, loop, 1.0f);
	}

    /// <summary>
    /// A null or destroyed clip is ignored. At volume 0 the clip is assigned to the source but not
    /// played, and neither event is raised.
    /// </summary>
    private static void Play(AudioClip clip, bool loop, float pitch)
	    {
        if (!clip)
        {
            return;
        }
	
        AudioSource freeSource = Instance.FindOrAddFreeAudioSource();

        if (freeSource.clip != null && AutoUnloadClips && freeSource.clip != clip && GetFirstAudioSource(freeSource.clip.name) == null)
        {
            // With auto unload, the clip last held by the reused source is freed before being
            // replaced, unless it is the clip to play or still plays on another source.
            Resources.UnloadAsset(freeSource.clip);
        }

        string clipName = clip.name;
        if (!AutoUnloadClips && !FindInCache(clipName))
		{
            Cache.Add(clipName, clip);
        }

        freeSource.clip = clip;
		
		if (Volume > 0)
		{
			freeSource.volume = Volume;
            freeSource.pitch  = pitch;
			freeSource.loop   = loop;

			if (OnBeforePlayEvent != null)
			{
				OnBeforePlayEvent(clip, freeSource);
			}

        freeSource.Play();

			if (OnAfterPlayEvent != null)
			{
				OnAfterPlayEvent(clip, freeSource);
			}
        }
    }

	/// <summary>
	/// Asks the bundle loader for each listed pack that is not cached yet, with this instance as
	/// the receiver of BundleLoaded.
	/// </summary>
	private static void StartLoadUnloadedSources()
	    {
		for (int i = SoundSources.Count - 1; i >= 0; i--)
		{
			AssetBundle bundle = ObjectStore.BundleLoader.GetCachedBundle(SoundSources[i]);
			if (bundle == null)
			{
				ObjectStore.BundleLoader.StartGetBundle(SoundSources[i], Instance);
			}
		}
    }


	/// <summary>
	/// Called by the bundle loader. For each queued request that is not started and whose name this
	/// bundle contains, it marks the request started and asks for the clip, which then arrives
	/// through ResourceLoaded. A null bundle is ignored.
	/// </summary>
	public void BundleLoaded(string bundleName, AssetBundle bundle, float loadTime)
	    {
		if (bundle == null)
		{
			return;
		}
		try
		{
			for (int i = 0; i < PlayList.Count; i++)
			{
				if (!PlayList[i].LoadStarted && bundle.Contains(PlayList[i].Name))
				{
					// List indexing returns a copy of the struct, so the entry is replaced whole
					// with LoadStarted set.
					PlayList[i] = new PlayListEntry
					{
						Name = PlayList[i].Name,
						Loop = PlayList[i].Loop,
						LoadStarted = true
					};
					ObjectStore.ResourceLoader.StartGetResource(bundle, PlayList[i].Name, typeof(AudioClip), Instance);
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Exception in BundleLoaded: reimport tracklist may help");
			throw ex;
		}
    }

	/// <summary>
	/// Called by the resource loader. Takes the first started request with this name, removes it,
	/// and plays it with its loop flag and the provider pitch or 1. Example: a load of 0.3 s plays,
	/// while a load of 0.7 s does not.
	/// </summary>
	public void ResourceLoaded(string resourceName, Object resource, float loadTime)
	    {
		int index = PlayList.FindIndex((PlayListEntry waiting) => waiting.Name == resourceName && waiting.LoadStarted);
		if (index != -1)
	    {
			PlayListEntry entry = PlayList[index];
			PlayList.RemoveAt(index);
			// A clip that took half a second or longer to load is not played, since it would
			// sound too late.
			if (loadTime < 0.5f)
		{
				Play(resource as AudioClip, entry.Loop, GetCustomPitch(resourceName));
    }
	}
		// Play caches what it plays; a pre-cached clip, or one that came too late to play, is
		// cached here.
		AudioClip clip = resource as AudioClip;
		if (clip && !AutoUnloadClips && !FindInCache(resourceName))
		{
			Cache.Add(resourceName, clip);
		}
	}

	/// <summary>
	/// A pending or delayed sound request. Equality compares Name, Loop and LoadStarted and ignores
	/// SleepTime. The hash uses Name alone, which stays consistent because equal entries share a
	/// name.
	/// </summary>
	private struct PlayListEntry : IEqualityComparer<PlayListEntry>
	{
		public string Name;
		public bool   LoadStarted;
		public bool   Loop;
		public float  SleepTime;

		public override bool Equals(object obj)
	    {
			if (obj == null)
	    {
				return false;
	    }

			if (this.GetType() != obj.GetType())
			    {
				return false;
			}

			return Equals((PlayListEntry) obj);
		}

		public override int GetHashCode()
	    {
			return GetHashCode(this);
    }

		public bool Equals(PlayListEntry entry)
	    {
			return Loop == entry.Loop && LoadStarted == entry.LoadStarted && Name == entry.Name;
		}

		public bool Equals(PlayListEntry x, PlayListEntry y)
		{
			return x.Equals(y);
		}

		public int GetHashCode(PlayListEntry entry)
		{
			return entry.Name.GetHashCode();
}
}

}
