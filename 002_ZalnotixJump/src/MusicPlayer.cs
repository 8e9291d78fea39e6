/*
 * Plays background music from asset bundles, through static calls that all go to one persistent
 * instance, which CheckInstance creates when it is missing. Packs requested before that instance
 * exists are queued and requested from Awake or Start. A loaded pack's track list fills PlayList,
 * and the selector filters it into CurrentPlayList. Play and PreloadNext mark an entry's LoadType
 * and then fetch the bundle or clip through ObjectStore loaders, whose BundleLoaded and
 * ResourceLoaded callbacks carry the work on. Volume and play mode persist in PlayerPrefs, and the
 * update hook advances to the next track once the source goes silent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent( typeof( AudioSource ) )]
public sealed class MusicPlayer : MonoBehaviour, IBundleContract, IUpdateable
{
	#region Public Members
	public const string MusicPackNameFormat = "Musics{0}";
	/// <summary>
	/// Seconds. A clip load that reports at least this long turns NeedPreloading on, and nothing
	/// shown sets it back to false.
	/// </summary>
	public const float LoadTimeThresholdLimit = 2.0f;
   
	/// <summary>
	/// Set in Awake by the surviving component; null until one exists.
	/// </summary>
	private static MusicPlayer Instance;
	
	private static PlayListEntry CurrentTrack;

	/// <summary>
	/// Only RefinePlayList applies it, so a new selector takes effect after the next RefinePlayList
	/// call; the default keeps every entry.
	/// </summary>
	public static Predicate<PlayListEntry> PlayListSelector = ent => true;
		
	/// <summary>
	/// Packs requested while no instance existed; the survivor requests them, then drops the list.
	/// </summary>
	private static List<string> PostLoadBundles;
	
	/// <summary>
	/// -1 means not read yet; the first get loads the stored value, defaulting to 1.0.
	/// </summary>
	private static float volume = -1;
	public static float Volume
	{
		get
		{
			if(volume == -1)
			{
				volume = PlayerPrefs.GetFloat("MusicVolume",1.0f);
			}
			return volume;
		}
		set
		{
			// Read through the getter so the stored value is loaded before it is overwritten.
			float prev = Volume;
			// Clamped into [0,1]: 1.5 stores 1 and -0.2 stores 0; the cache and PlayerPrefs are
			// updated together.
			PlayerPrefs.SetFloat("MusicVolume",volume = Math.Min(1,Math.Max(0,value)));
			if (Instance != null) {
            Instance.Source.volume = Volume;
         }
			// Raising the volume from 0 starts a track, because Update and Play(AudioClip) do not
			// start playback at zero volume.
			if (prev == 0 && value > 0) {
            PlayNext();
         }
			SetStreamedPlayerVolume();
		}
	}
	
	public static PlayModeTypes PlayMode
	{
		// Stored as an int and cast through byte; defaults to Sequencial.
		get { return (PlayModeTypes)(byte)PlayerPrefs.GetInt( "MusicPlayMode", (int)PlayModeTypes.Sequencial ); }
		set { PlayerPrefs.SetInt( "MusicPlayMode", (int)value ); }
	}
	
	/// <summary>
	/// The tracks that passed PlayListSelector; every track pick and lookup uses this list.
	/// </summary>
	private static List<PlayListEntry> CurrentPlayList = new List<PlayListEntry>();
	
	/// <summary>
	/// Every track from every loaded pack, keyed by name and pack.
	/// </summary>
	private static List<PlayListEntry> PlayList = new List<PlayListEntry>();
	#endregion
	
	#region Private Members

	private AudioSource Source;
	
	/// <summary>
	/// Set while a bundle fetch started by Play or PreloadNext is pending and cleared in
	/// BundleLoaded; Update waits while it is set.
	/// </summary>
	private bool BundleIsLoading;

	private static bool NeedPreloading = false;

	private bool paused;
	#endregion
	
	#region Private Methods
	
	private void Awake()
	{
		// A second player destroys itself, so only the first survives scene loads.
		if( FindObjectsOfType( typeof(MusicPlayer) ).Length > 1 )
		{
			Destroy( gameObject );
		}
		else
		{
			DontDestroyOnLoad( gameObject );
			Instance = this;
			// The AudioSource that RequireComponent guarantees.
			Source = audio;
			if( PostLoadBundles != null )
			{
				for( int i = 0; i < PostLoadBundles.Count; ++i )
				{
					ObjectStore.BundleLoader.StartGetBundle( PostLoadBundles[ i ], this );
				}
				PostLoadBundles.Clear();
				PostLoadBundles = null;
			}
		}
	}
   
	private void Start()
	{
      // Drains any packs queued after Awake ran.
      if( PostLoadBundles != null )
      {
			for( int i = 0; i < PostLoadBundles.Count; ++i )
			{
				ObjectStore.BundleLoader.StartGetBundle( PostLoadBundles[ i ], this );
			}
			PostLoadBundles.Clear();
			PostLoadBundles = null;
      }
	}
	
	#region IUpdateable implementation
	public bool RegisteredForUpdate {get;set;}
	
	void IUpdateable.Update (float currentTime, float dTime)
	{
      // Advances only when nothing plays, volume is audible, tracks exist, the current track waits
      // on no load, and no bundle is loading.
      if(Source.isPlaying == false && Volume > 0 && CurrentPlayList.Count > 0)
      {
         if(CurrentTrack == null || CurrentTrack.Load == LoadType.None)
         {
            if(!BundleIsLoading && !paused)
            {
               PlayNext();
            }
         }
      }
		
	}
	#endregion

	private void OnDestroy()
	{
		UpdateManager.Unregister(this);
	}
	#endregion
	
	#region Public Methods
   
	/// <summary>
	/// Pushes the volume to the first StreamedMusicPlayer found; if none is found, nothing happens.
	/// </summary>
	public static void SetStreamedPlayerVolume()
	{
		StreamedMusicPlayer smp = null;
		object[] objs = FindObjectsOfType(typeof(StreamedMusicPlayer));
		
		if(objs != null && objs.Length > 0)
		{
			smp = objs[0] as StreamedMusicPlayer;
		}
		
		if(smp)
		{
			smp.SetVolume(Volume);
		}
	}

	public static bool HasMusicPlayer()
	{
		// Unity's object-to-bool conversion, which is false when null or destroyed.
		return Instance;
	}
   
	public static void RefinePlayList()
	{
		if( PlayList == null )
			return;
		// With no PlayList the previous filtered list is kept.
		CurrentPlayList = PlayList.FindAll( PlayListSelector );
	}
    
	public static void PlayNext()
	{
		CheckInstance();
		
		if( CurrentPlayList == null || CurrentPlayList.Count == 0 )
			return;

		// When preloading is on, a clip that has already arrived is preferred; its mark is cleared
		// before Play marks it Play.
		PlayListEntry track = NeedPreloading ? FindByLoadType(LoadType.Preloaded) : null;
		
		if(track == null)
			track = GetNextTrack();
		else
			track.Load = LoadType.None;
		
		if( track != null )
			Play( track.Name);
	}
	
	public static void Play( params string[] soundNames )
	{
		// Picks one of the given names at random; a single name is always chosen.
		string resourceName = soundNames[ Random.Range( 0, soundNames.Length ) ];
		
		PlayListEntry prev = CurrentTrack;
		if( prev != null )
			prev.Load = LoadType.None;

		// Matched by name only, so the first entry with that name in any pack wins; a name that is
		// not in the filtered list ends the call below.
		CurrentTrack = CurrentPlayList.Find( entry => entry.Name == resourceName );
		
		// If this call had to create the instance, it ends here without loading, though
		// CurrentTrack is already set.
		if( CheckInstance() == false )
		{
			return;
		}
		
		if( CurrentTrack == null )
			return;

		// Switching packs unloads the previous track's bundle.
		if( prev != null && prev.BundleName != CurrentTrack.BundleName )
			ObjectStore.BundleLoader.Unload( prev.BundleName );

		// Marked before any load, so BundleLoaded also knows which track waits for its pack.
		CurrentTrack.Load = LoadType.Play; 
		AssetBundle bundle = ObjectStore.BundleLoader.GetCachedBundle( CurrentTrack.BundleName );
		
		// An uncached bundle is fetched and BundleLoaded requests the clip; a cached one has its
		// clip requested now, which ResourceLoaded plays.
		if( bundle == null )
		{
         Instance.BundleIsLoading = true;
			
			ObjectStore.BundleLoader.StartGetBundle( CurrentTrack.BundleName, Instance );
		}
		else
		{
			ObjectStore.ResourceLoader.StartGetResource( bundle, resourceName, typeof( AudioClip ), Instance );
		}
	}
	
	public static void LoadMusicPack( string packName )
	{
		// Tracks from the pack appear only once BundleLoaded runs.
		if( CheckInstance() )
		{
			ObjectStore.BundleLoader.StartGetBundle( packName, Instance );
		}
		else
		{
			if( PostLoadBundles == null )
			{
				PostLoadBundles = new List<string>();
			}
			PostLoadBundles.Add( packName );
		}
	}
	
	public static void UnloadMusicPack( string packName )
	{
		PlayListEntry entry;
		// Each pass removes one entry of the pack until Find returns null.
		while( ( entry = PlayList.Find( packEntry => packEntry.BundleName == packName ) ) != null )
		{
			PlayList.Remove( entry );
		}
		RefinePlayList();
		// The next track is chosen once the pack's tracks are gone from the list.
		if( CurrentTrack != null && CurrentTrack.BundleName == packName )
		{
			PlayNext();
		}
		// The bundle is unloaded after the next track was chosen.
		ObjectStore.BundleLoader.Unload( packName );
	}
	
	public static void Stop()
	{
		if( Instance != null )
		{
			Resources.UnloadAsset( Instance.Source.clip );
		}
	}
	#endregion
	
	#region private methods
	
	/// <summary>
	/// AddComponent runs Awake at once, which sets Instance; the creating call still returns false.
	/// Background loading priority is raised at that point.
	/// </summary>
	private static bool CheckInstance()
	{
		if( Instance == null )
		{
			GameObject go = new GameObject( "MusicPlayer" );
			go.AddComponent< MusicPlayer >();
			Application.backgroundLoadingPriority = ThreadPriority.High;
			return false;
		}
		
		return true;
	}
	
	private static void Play( AudioClip clip )
	{
		// The previous clip is released before the new one is assigned; at zero volume the clip is
		// set but not started.
		Resources.UnloadAsset( Instance.Source.clip );
		Instance.Source.clip = clip;
		Instance.Source.volume = Volume;
		if(Volume > 0)
			Instance.Source.Play();
		
		if( NeedPreloading )
			PreloadNext();
	}
	
	/// <summary>
	/// Sequencial takes the following index with wrap-around: with 3 tracks and the current one at
	/// index 2, (2+1)%3 picks 0; a track missing from the list gives index -1, so 0. Random redraws
	/// until name or pack differs, unless one track remains. With no current track the pick is
	/// random, or null on an empty list.
	/// </summary>
	private static PlayListEntry GetNextTrack()
	{
		if( CurrentTrack != null )
		{
			switch( PlayMode )
			{
			case PlayModeTypes.Sequencial:
				return CurrentPlayList[ (CurrentPlayList.FindIndex( entry => entry == CurrentTrack ) + 1 ) % CurrentPlayList.Count ];
				
			case PlayModeTypes.Random:
				PlayListEntry nextTrack = CurrentPlayList[ Random.Range( 0, CurrentPlayList.Count ) ];
				
				while( CurrentPlayList.Count > 1 && nextTrack.Name == CurrentTrack.Name && nextTrack.BundleName == CurrentTrack.BundleName )
					nextTrack = CurrentPlayList[ Random.Range( 0, CurrentPlayList.Count ) ];
				
				return nextTrack;
			}
		}
		
		return CurrentPlayList.Count > 0 ? CurrentPlayList[ Random.Range( 0, CurrentPlayList.Count ) ] : null;
	}
	
	private static void PreloadNext()
	{
		CheckInstance();

		if( CurrentPlayList == null || CurrentPlayList.Count == 0 )
			return;
		
		PlayListEntry nextTrack = GetNextTrack();
		if( nextTrack != null )
		{
			// Only one entry stays marked Preload; an older mark is cleared first.
			PlayListEntry prev = FindByLoadType( LoadType.Preload );
			if(prev != null)
				prev.Load = LoadType.None;
			nextTrack.Load = LoadType.Preload;
			
			AssetBundle bundle = ObjectStore.BundleLoader.GetCachedBundle( nextTrack.BundleName );
			
			if( bundle == null )
			{
            Instance.BundleIsLoading = true;
      		ObjectStore.BundleLoader.StartGetBundle( nextTrack.BundleName, Instance );
			}
			else
			{
				ObjectStore.ResourceLoader.StartGetResource( bundle, nextTrack.Name, typeof( AudioClip ), Instance );
			}
		}
	}
	
	private static PlayListEntry FindByLoadType( LoadType type )
	{
		// Returns the first entry in the given state, or null.
		return CurrentPlayList.Find( pl => pl.Load == type );
	}
	#endregion
	
	#region IBundleContract implementation
   public void BundleLoaded ( string bundleName, AssetBundle bundle, float loadTime )
	{
		BundleIsLoading = false;
		
		// The Tracklist text asset lists one name per line; names missing from the bundle, or
		// already listed from an earlier load of it, are skipped.
		string[] trackNames = ( bundle.Load( "Tracklist", typeof(TextAsset) ) as TextAsset ).text.Split( new string[]{ "\r", "\n", Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries );
		for( int i = 0; i < trackNames.Length; ++i )
		{
			// Duplicates are keyed by name and pack together, so the same name in two packs gives
			// two entries.
			if( bundle.Contains( trackNames[ i ] ) && !PlayList.Exists( entry => entry.Name == trackNames[ i ] && entry.BundleName == bundleName ) )
			{
				PlayList.Add( new PlayListEntry(){ Name = trackNames[ i ], BundleName = bundleName } );
			}
		}
		
		RefinePlayList();
		
		// Playback starts automatically when the first pack arrives; a track that waited for this
		// pack is loaded now.
		if( CurrentTrack == null )
		{
			PlayNext();
		}
		else if( CurrentTrack.Load == LoadType.Play && CurrentTrack.BundleName == bundleName )
		{
			ObjectStore.ResourceLoader.StartGetResource( bundle, CurrentTrack.Name, typeof( AudioClip ), this );
		}
	}

	public void ResourceLoaded (string resourceName, UnityEngine.Object resource, float loadTime)
	{
		// Latching OR: a single load of 2.5 s sets it and it stays set.
		NeedPreloading = NeedPreloading||loadTime >= LoadTimeThresholdLimit;
		
		// Only the clip requested by Play is played now; any other load counts only if it is the
		// pending preload.
		if( CurrentTrack.Load == LoadType.Play && CurrentTrack.Name == resourceName )
		{
			Play( resource as AudioClip );
			CurrentTrack.Load = LoadType.None;
		}
		else
		{
			PlayListEntry preload = FindByLoadType( LoadType.Preload );
			if( preload != null && preload.Name == resourceName )
				preload.Load = LoadType.Preloaded;
		}
	}
	#endregion
	
	#region Nested Types

	/// <summary>
	/// A track, identified by Name and BundleName, with the state of its pending load.
	/// </summary>
	public sealed class PlayListEntry
	{
		public string Name;
		public string BundleName;

		public LoadType Load;
	}

	/// <summary>
	/// None is idle, Play waits to be played, Preload has been requested ahead, and Preloaded has
	/// arrived and is ready for PlayNext.
	/// </summary>
	public enum LoadType
	{
		None,
      Play ,
      Preload ,
      Preloaded
	}
	
	#endregion
}
