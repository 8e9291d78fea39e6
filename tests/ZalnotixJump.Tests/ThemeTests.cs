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
        if (Froggy.Friends.FBAdapter.State != FacebookAdapter.eState.disconnected)
            Froggy.Friends.LogoutFromFacebook();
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
        AsPlayer("8801;Gina Frog;8802", () => Host("tap OptionsGui.btn_GC"));
        WaitsForNetwork = true;
        Assert.True(RunUntil(() => Froggy.Friends.GCAdapter.State == GameCenterAdapter.eState.connected));
        Assert.Equal("Gina Frog", Froggy.Friends.GCAdapter.Me.DisplayName);

        // Facebook, signed in next under its own id with a higher best, keeps that best when the round beats only Game Center's.
        bool stored = false;
        new DBAdapter().SetScore(8803, "", ThemeIds.Earth, ChallangeModes.Endless, 99999, ok => stored = ok);
        Assert.True(RunUntil(() => stored));
        AsPlayer("8803;Gina Frog", () => Host("tap OptionsGui.btn_Login"));
        Assert.True(RunUntil(() => Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.connected));

        UnityEngine.Random.seed = 7;
        string seen = Host("tap OptionsGui.btn_Close", "tap MainMenu.btn_Start", "wait 1.5", "left", "wait 12", "look");
        Assert.Contains("state End", seen);
        IScore[] scores = null;
        Social.LoadScores(GameCenterAdapter.GetLeaderboardID(ThemeIds.Earth, ChallangeModes.Endless), s => scores = s);
        Assert.True(RunUntil(() => scores != null));
        Assert.Contains(scores, s => s.userID == "8801" && s.value == (int)Gamelogic.Instance.FroggyMaxHeight);
        Assert.Equal(99999, Froggy.Friends.FBAdapter.Me[ThemeIds.Earth][ChallangeModes.Endless]);
        Assert.True(RunUntil(() => !WWWClient.Instance.RegisteredForUpdate)); // the session's server calls have answered
    }

    // Game Center's player may be signed in before the game asks: logging in from the options still connects as that player.
    [Fact]
    public void GameCenterLoginWithThePlayerAlreadySignedInConnects()
    {
        Host("tap WelcomePopup.btn_Ok", "tap MainMenu.btn_Options");
        WaitsForNetwork = true;
        AsPlayer("8811;Gina Frog", () => Social.localUser.Authenticate(null));
        Assert.True(RunUntil(() => Social.localUser.authenticated));

        Host("tap OptionsGui.btn_GC");
        Assert.True(RunUntil(() => Froggy.Friends.GCAdapter.State == GameCenterAdapter.eState.connected));
        Assert.Equal("Gina Frog", Froggy.Friends.GCAdapter.Me.DisplayName);
    }
}
