using System;
using System.Xml;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

// Choosing another theme in the theme screen, and Game Center from the options, played through the host.
public class ThemeTests : Game, IDisposable
{
    // The engine's statics outlive a test: the next one starts on Earth, signed in nowhere.
    void IDisposable.Dispose()
    {
        if (Froggy.CurrentTheme.Id != ThemeIds.Earth)
            Froggy.ChangeTheme(ThemeIds.Earth);
        // The game has no Game Center logout: the session is dropped as a fresh start has none.
        GameCenterAdapter gc = Froggy.Friends.GCAdapter;
        typeof(GameCenterAdapter).GetProperty("Me").SetValue(gc, null);
        typeof(GameCenterAdapter).GetProperty("State").SetValue(gc, GameCenterAdapter.eState.disconnected);
        gc.Friends = null;
        Froggy.Friends.Friends = null;
        Social.localUser = new LocalPlayer();
        WaitsForNetwork = false;
        Dispose();
    }

    static bool InMenu()
    {
        return Application.loadedLevelName == "ingame" && MenuManager.GetMenu<MainMenu>(Screens.MainMenu) != null;
    }

    [Fact]
    public void ChoosingMegapolisReloadsThroughTheSplashIntoARoundOnMegapolis()
    {
        string seen = Host("tap WelcomePopup.btn_Ok", "tap MainMenu.btn_ThemeSelect", "look");
        Assert.Contains("lbl_Lvl: JURASSIC", seen);
        seen = Host("tap poUpListItem[1].btn_Input", "look");
        Assert.Contains("lbl_ThemeName: MEGAPOLIS", seen);

        Host("tap ThemeModeGui[0].btn_Select");
        Assert.True(RunUntil(() => Application.loadedLevelName == "Splash") && RunUntil(InMenu));
        Assert.Equal(ThemeIds.Megapolis, Froggy.CurrentTheme.Id);
        Froggy.AutoEnableRagdoll(); // the ragdoll is the reloaded character's

        UnityEngine.Random.seed = 7;
        seen = Host("tap MainMenu.btn_Start", "wait 1.5", "look");
        Assert.Contains("state Ingame", seen);
        Assert.True(Gamelogic.Instance.FroggyMaxHeight > 1000);
    }

    // A theme whose document maps only some platform types loads those types' particles and none for the rest.
    [Fact]
    public void ThemeMappingFewerPlatformTypesLoadsOnlyTheirParticles()
    {
        Host();
        var doc = new XmlDocument();
        doc.LoadXml("<T I=\"1\" N=\"Earth\"><OM><M N=\"0\" O=\"600\" J=\"Particles/PlatformJump\"/></OM></T>");
        var theme = new Theme();
        theme.LoadFromXml(doc.DocumentElement);
        theme.LoadResources();
        Assert.NotNull(theme.JumpParticlesMapping[0]);
        Assert.Null(theme.JumpParticlesMapping[1]);
    }

    [Fact]
    public void GameCenterLoginFromTheOptionsReportsTheRoundsScoreToItsLeaderboard()
    {
        Host("tap WelcomePopup.btn_Ok", "tap MainMenu.btn_Options");
        string old = Environment.GetEnvironmentVariable(SignInSetting.Variable);
        Environment.SetEnvironmentVariable(SignInSetting.Variable, "8801;Gina Frog;8802");
        try { Host("tap OptionsGui.btn_GC"); }
        finally { Environment.SetEnvironmentVariable(SignInSetting.Variable, old); }
        WaitsForNetwork = true;
        Assert.True(RunUntil(() => Froggy.Friends.GCAdapter.State == GameCenterAdapter.eState.connected));
        Assert.Equal("Gina Frog", Froggy.Friends.GCAdapter.Me.DisplayName);

        UnityEngine.Random.seed = 7;
        string seen = Host("tap OptionsGui.btn_Close", "tap MainMenu.btn_Start", "wait 1.5", "left", "wait 12", "look");
        Assert.Contains("state End", seen);
        IScore[] scores = null;
        Social.LoadScores(GameCenterAdapter.GetLeaderboardID(ThemeIds.Earth, ChallangeModes.Endless), s => scores = s);
        Assert.True(RunUntil(() => scores != null));
        Assert.Contains(scores, s => s.userID == "8801" && s.value == (int)Gamelogic.Instance.FroggyMaxHeight);
        Assert.True(RunUntil(() => !WWWClient.Instance.RegisteredForUpdate)); // the session's server calls have answered
    }
}
