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
}
