using UnityEngine;
using Xunit;

public class CoreTests : Game
{
    sealed class Counter : IUpdateable
    {
        public int Updates;
        public bool RegisteredForUpdate { get; set; }
        public void Update(float currentTime, float dTime) { Updates++; }
    }

    [Fact]
    public void SecurePrefsReadBackEqualAndAreNotPlain()
    {
        SecurePlayerPrefs.SetInt("Coins", 4321);
        SecurePlayerPrefs.SetString("Word", "FROGGY");
        Assert.Equal(4321, (int)SecurePlayerPrefs.GetInt("Coins", 0));
        Assert.Equal("FROGGY", SecurePlayerPrefs.GetString("Word"));
        Assert.DoesNotContain("4321", PlayerPrefs.GetString("Coins", ""));
        Assert.DoesNotContain("FROGGY", PlayerPrefs.GetString("Word", ""));
    }

    [Fact]
    public void RegisteredUpdateableRunsEachFrameUntilUnregistered()
    {
        var counter = new Counter();
        UpdateManager.Register(counter);
        EngineHost.RunFor(0.5f, 0.1f);
        Assert.True(counter.RegisteredForUpdate);
        Assert.Equal(5, counter.Updates);

        UpdateManager.Unregister(counter);
        EngineHost.RunFor(0.5f, 0.1f);
        Assert.Equal(5, counter.Updates);
    }

    [Fact]
    public void DelayedCoroutineRunsOnlyAfterItsDelay()
    {
        bool ran = false;
        UpdateManager.StartNewCoroutine(() => ran = true, 1f);
        EngineHost.RunFor(0.9f, 0.1f);
        Assert.False(ran);
        EngineHost.RunFor(0.3f, 0.1f);
        Assert.True(ran);
    }

    [Fact]
    public void MusicPacksPlayTheAskedTrackOnceEachAndDropAnUnloadedPack()
    {
        // The scene's music player with the audio source its script requires (the engine stand-in adds none itself).
        var player = new GameObject("MusicPlayer");
        var source = player.AddComponent<AudioSource>();
        player.AddComponent<MusicPlayer>();
        MusicPlayer.Volume = 1f;
        System.Func<string, bool> plays = name => RunUntil(() => source.clip != null && source.clip.name == name, 1f);

        MusicPlayer.LoadMusicPack("MusicsDefault");
        MusicPlayer.LoadMusicPack("MusicsWormhole");
        Assert.True(RunUntil(() => source.clip != null, 1f));
        MusicPlayer.LoadMusicPack("MusicsWormhole"); // asked again: its track stays listed once
        EngineHost.RunFor(0.1f);
        MusicPlayer.Play("wormhole_theme");
        Assert.True(plays("wormhole_theme"));
        MusicPlayer.PlayNext(); // back to the first track, whose pack was unloaded for the wormhole track
        Assert.True(plays("menu_theme"));

        MusicPlayer.UnloadMusicPack("MusicsDefault");
        Assert.True(plays("wormhole_theme"));

        // A slow clip load turns preloading on: the next track's pack is loaded while this one plays.
        MusicPlayer.LoadMusicPack("MusicsDefault");
        EngineHost.RunFor(0.1f);
        MusicPlayer.Play("ingame_theme");
        EngineHost.Step(2f);
        EngineHost.RunFor(0.1f);
        Assert.Equal("ingame_theme", source.clip.name);
        Assert.NotNull(ObjectStore.BundleLoader.GetCachedBundle("MusicsWormhole"));
    }

    [Fact]
    public void PreCachedSoundPlaysAtOnceAndMusicStoppedInItsDelayStaysStopped()
    {
        Host();
        SoundPlayer.CheckInstance(); // the game makes its sound player once a process: anew after an earlier test
        SoundPlayer.PreCacheSound("heart"); // as the results screen does
        EngineHost.RunFor(0.1f);
        SoundPlayer.Play("heart");
        Assert.NotNull(SoundPlayer.GetFirstAudioSource("heart"));

        MusicPlayer.Volume = 1f; // an earlier test may have switched the music off
        var music = StreamedMusicPlayer.Instance;
        music.Play(StreamedMusicPlayer.eMusicType.ingame, 1f, 0.5f);
        music.Stop(0f, true);
        EngineHost.RunFor(2f);
        Assert.False(music.Source.isPlaying);
    }
}
