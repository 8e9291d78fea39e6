using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Weekly tournament and mission, friends and options, played through the host against the server stand-in.
// The server keeps its users for the whole run, so each test uses its own ids.
public class SocialTests : Game
{
    public SocialTests() { WaitsForNetwork = true; }

    // A friend known to the server, as that friend's own game registers it.
    static void Register(long fbid, string name)
    {
        bool done = false;
        new DBAdapter().CheckUser(fbid, "", name, "Frog", (user, ok) => done = ok);
        Assert.True(Until(() => done));
    }

    static void SendPoints(long fbid, int points)
    {
        bool done = false;
        WeeklyTournamentCommunications.SendPoints(fbid, "", GameServer.Server.Week, points, ok => done = ok);
        Assert.True(Until(() => done));
    }

    // Frames with time for the loopback server to answer: the game's own login gives up after 8 seconds of frames.
    static bool Until(Func<bool> done)
    {
        for (int i = 0; i < 450 && !done(); i++)
        {
            EngineHost.Step(1f / 30f);
            System.Threading.Thread.Sleep(30);
        }
        return done();
    }

    static bool Connected()
    {
        return Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.connected;
    }

    // Session state lives as long as the process: every test leaves Facebook logged out.
    static void LogOut()
    {
        if (Froggy.Friends.FBAdapter.State != FacebookAdapter.eState.disconnected)
            Froggy.Friends.LogoutFromFacebook();
    }

    static bool Sees(string text)
    {
        return Until(() => Host("look").Contains(text));
    }

    [Fact]
    public void TournamentPanelShowsFriendsPointsAndNoNetworkOffline()
    {
        Host();
        LogOut();
        Register(7102, "Bob");
        SendPoints(7102, 700);
        try
        {
            AsPlayer("7101;Ada Frog;7102", () => Host("tap MainMenu.btn_Torunament", "wait 1", "tap WeeklyTournamentGui.btn_FB"));
            Assert.True(Sees("lbl_Name1st: Bob"));
            Assert.Contains("lbl_Score1st: 700", Host("look"));

            EngineHost.Reachability = NetworkReachability.NotReachable;
            Host("tap MainMenu.btn_CloseRight", "wait 1", "tap MainMenu.btn_Torunament", "wait 1");
            Assert.True(Sees("lbl_BigMsg: " + "NONETWORK".Localize()));
        }
        finally { EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork; LogOut(); }
    }

    // Issue 7: the tournament's points go to the server and come back ranked with the friend's own.
    [Fact]
    public void TournamentSendsPointsAndReadsFriendsStanding()
    {
        Host();
        LogOut();
        Register(7202, "Cid");
        SendPoints(7202, 500);
        try
        {
            TutorialManager.Instance.CompleteWeekly();
            AsPlayer("7201;Ada Frog;7202", () => Froggy.Friends.LoginToFacebook());
            Assert.True(Until(() => Connected() && WeeklyTournament.Instance.Evaluated != null));

            // A best that does not reach the server goes with the next round that scores it.
            Assert.True(Until(() => !WWWClient.Instance.RegisteredForUpdate)); // the login's server calls have answered
            Server.Stop();
            try
            {
                WeeklyTournament.Instance.SetScore(900);
                Assert.True(Until(() => !WWWClient.Instance.RegisteredForUpdate));
            }
            finally { Server.Start(Server.Port); }
            WeeklyTournament.Instance.SetScore(900);
            WeeklyTournamentFriendsStatus standing = null;
            Action<WeeklyTournamentFriendsStatus> got = s => { if (s != null && s.count == 2) standing = s; };
            WeeklyTournament.Instance.OnCurrentWeeklyTournamentResultsArrived += got;
            int frame = 0;
            Assert.True(Until(() => { if (frame++ % 30 == 0) WeeklyTournament.Instance.GetCurrentTournamentResults(); return standing != null; }));
            WeeklyTournament.Instance.OnCurrentWeeklyTournamentResultsArrived -= got;

            Assert.Equal(0, standing.pos);
            Assert.Equal(new long[] { 7201, 7202 }, standing.list.Select(e => e.fbid));
            Assert.Equal(new[] { 900, 500 }, standing.list.Select(e => e.points));
        }
        finally { LogOut(); }
    }

    // Issue 7: with the server down the weekly mission is the one the game picks offline.
    [Fact]
    public void WeeklyMissionFallsBackOfflineWithTheServerDown()
    {
        Server.Stop();
        try
        {
            Host();
            LogOut();
            TutorialManager.Instance.CompleteWeekly();
            Host("tap MainMenu.btn_Missions", "wait 1");

            var offline = MissionSystem.WeeklyMissions[GameServer.Server.Week % MissionSystem.WeeklyMissions.Count];
            Assert.True(Sees("lbl_MissionDesc: " + offline.GetDescription()));
            Assert.False(WeeklyMissionClient.Instance.isOnline);
            Assert.Equal(offline.Id, WeeklyMissionClient.Instance.GetActiveMissionID());
        }
        finally { Server.Start(Server.Port); }
    }

    // Issue 19: a jump on a moving platform moves this week's mission, which goes to the server after the round and shows on its panel.
    [Fact]
    public void WeeklyMissionMovesInARoundAndItsProgressGoesToTheServer()
    {
        MissionSystem.ActiveWeeklyMission = null; // a test that loads the missions again leaves the old one here
        Host();
        LogOut();
        Assert.True(Until(() => MissionSystem.WeeklyMissions.Count > 0));
        WeeklyMission jumps = MissionSystem.WeeklyMissions.Single(m => m.Type == MissionTypes.JumpOnMovingPlatform);
        int[] weekly = Server.WeeklyMissionIds;
        Server.WeeklyMissionIds = new[] { jumps.Id };
        try
        {
            TutorialManager.Instance.CompleteWeekly();
            AsPlayer("7601;Ada Frog", () => Froggy.Friends.LoginToFacebook());
            Assert.True(Until(() => Connected() && MissionSystem.ActiveWeeklyMission == jumps));
            Host("tap MainMenu.btn_Start");
            Assert.True(Until(() => Froggy.Velocity.y < 0));
            var p = PlatformPool.Pop(Gamelogic.Instance.Platforms.First(b => b.ControllerType == PlatformControllers.Normal));
            p.Trans.parent = null;
            p.Trans.position = Froggy.Position;
            p.IsMoveable = true;
            p.SetupMoveParams();
            Froggy.Position = p.Trans.position + Vector3.down * 10; // falling onto it
            Froggy.Velocity = Vector3.down * 300;
            Assert.True(Until(() => Froggy.Velocity.y > 0));
            Assert.Equal(1, (int)jumps.Progress);

            Froggy.Position = Froggy.Position + Vector3.down * 3000;
            Assert.True(Until(() => Gamelogic.Instance.GameState == eGameState.End));
            Host("wait 4", "tap EndgameScreen.btn_Next", "wait 2", "tap MainMenu.btn_Missions", "wait 1");
            Assert.True(Sees("lbl_SelfScore: 1"));
        }
        finally { Server.WeeklyMissionIds = weekly; LogOut(); }
    }

    // Issue 19: last week's rewards are paid once: each panel's claim button goes with last week's results.
    [Fact]
    public void LastWeeksMissionAndTournamentRewardsAreClaimedOnce()
    {
        Host();
        LogOut();
        bool sent = false, reported = false;
        WeeklyTournamentCommunications.SendPoints(7701, "", GameServer.Server.Week - 1, 900, ok => sent = ok);
        WeeklyMissionCommunication.SendProgress(7701, "", GameServer.Server.Week - 1, 100000, ok => reported = ok);
        Assert.True(Until(() => sent && reported));
        TutorialManager.Instance.CompleteWeekly();
        try
        {
            AsPlayer("7701;Ada Frog", () => Froggy.Friends.LoginToFacebook());
            Assert.True(Until(() => Connected() && WeeklyMissionClient.Instance.Evaluated == false && WeeklyTournament.Instance.Evaluated == false));
            int gems = Froggy.Gems, coins = Froggy.Coins;
            Host("tap MainMenu.btn_Missions", "wait 1");
            Assert.True(Sees("[btn_ClaimReward]: Claim reward " + WeeklyMissionClient.Instance.GetActReward() + (char)WeeklyMissionClient.Instance.GetActRewardType()));
            Host("tap WeeklyMissionGui.btn_ClaimReward");
            Assert.True(Until(() => Froggy.Gems > gems));
            Assert.Equal(gems + WeeklyMissionClient.Instance.GetActReward(), (int)Froggy.Gems);
            string seen = Host("wait 1", "look");
            Assert.DoesNotContain("[btn_ClaimReward]", seen);
            Assert.DoesNotContain("lbl_ResultsReward", seen); // last week's results go with it

            Host("tap MainMenu.btn_CloseRight", "wait 1", "tap MainMenu.btn_Torunament", "wait 1");
            Assert.True(Sees("[btn_ClaimReward]"));
            Host("tap WeeklyTournamentGui.btn_ClaimReward");
            Assert.True(Until(() => Froggy.Coins > coins));
            Assert.Equal(coins + 2000, (int)Froggy.Coins); // first of one
            Assert.DoesNotContain("[btn_ClaimReward]", Host("wait 1", "look"));
        }
        finally { LogOut(); }
    }

    // Issue 6: the Facebook adapter signs in as the setting's player, and fails without one.
    [Fact]
    public void FacebookAdapterLogsInWithTheSettingsPlayerOnly()
    {
        var friends = new FriendsService();
        try
        {
            AsPlayer(null, () => friends.LoginToFacebook());
            Assert.True(Until(() => friends.FBAdapter.State == FacebookAdapter.eState.disconnected));
            Assert.Null(friends.FBAdapter.Me);

            // Tried again just before the failed try's 8 seconds are up: its watchdog does not log out the new one.
            for (int frame = 0; frame < 237; frame++)
                EngineHost.Step(1f / 30f);
            bool dropped = false;
            friends.FBAdapter.onStateChanged += state => dropped |= state == FacebookAdapter.eState.disconnected;
            AsPlayer("7401;Ada Frog;", () => friends.LoginToFacebook());
            Assert.True(Until(() => friends.FBAdapter.State == FacebookAdapter.eState.connected));
            Assert.False(dropped);
            Assert.Equal(7401, friends.FBAdapter.Me.FbId);
            Assert.Equal("Ada", friends.FBAdapter.Me.FirstName);
        }
        finally { friends.LogoutFromFacebook(); }
    }

    // A friend's best score on this theme is the marker climbed towards; logging in from the options.
    [Fact]
    public void FriendsRecordShowsWhileClimbing()
    {
        Host();
        LogOut();
        Register(7502, "Dora");
        bool done = false;
        new DBAdapter().SetScore(7502, "", Froggy.CurrentTheme.Id, ChallangeModes.Endless, 5000, ok => done = ok);
        Assert.True(Until(() => done));
        try
        {
            AsPlayer("7501;Ada Frog;7502", () => Host("tap MainMenu.btn_Options", "wait 1", "tap OptionsGui.btn_Login"));
            Assert.True(Until(() => Connected() && Froggy.Friends.Friends != null && Froggy.Friends.Friends.Count == 1));
            Assert.Contains("[pLiOption(Clone)]: " + "LOGOUT".Localize(), Host("look"));

            string seen = Host("tap OptionsGui.btn_Close", "wait 1", "tap MainMenu.btn_Start", "wait 1", "look");
            Assert.Contains("state Ingame", seen);
            Assert.Contains("lbl_Name: DORA", seen);
            Assert.Contains("lbl_Score: 5000", seen);
        }
        finally { LogOut(); }
    }

    [Fact]
    public void OptionsSwitchSoundOpenLinksAndSubScreens()
    {
        Host("tap MainMenu.btn_Options", "wait 1", "tap OptionsGui.btn_SSwitch", "tap OptionsGui.btn_MSwitch");
        Assert.Equal(0f, SoundPlayer.Volume);
        Assert.Equal(0f, MusicPlayer.Volume);

        Host("tap OptionsGui.btn_Rate", "wait 2");
        Assert.StartsWith("market://", EngineHost.LastOpenedUrl);
        Host("tap OptionsGui.btn_Feedback", "wait 2");
        Assert.StartsWith("http://", EngineHost.LastOpenedUrl);

        Assert.Contains("lbl_Info: " + "ABOUT_DESC".Localize(), Host("tap OptionsGui.btn_About", "wait 1", "look"));
        Assert.Contains("lbl_Title: " + "CREDITS_programmers".Localize(), Host("tap AboutGui.btn_Close", "tap OptionsGui.btn_Credits", "wait 1", "look"));
        Assert.Contains("lbl_HTP_Jump", Host("tap CreditsGUI.btn_Close", "tap OptionsGui.btn_HTP", "wait 1", "look"));
        string seen = Host("key Escape", "wait 1", "look");
        Assert.Contains("[pLiOption(Clone)]: " + "LANGUAGE".Localize(), seen);
        Assert.DoesNotContain("[pLiOption(Clone)]: " + "VOICEMAKER".Localize(), seen); // nothing records voices: no row for them

        Host("tap OptionsGui.btn_Languages", "wait 1");
        try
        {
            var german = UnityEngine.Object.FindObjectsOfType(typeof(LiOption)).Cast<LiOption>()
                .Select(o => o.GetComponent<UIButton>()).First(b => b.Text == "DEUTSCH");
            UIManager.instance.Tap(german);
            Assert.Equal(Localizer.Locals.German, Localizer.Current);
            Assert.Contains("[pLiOption(Clone)]: " + "LANGUAGE".Localize(), Host("tap LanguagesGUI.btn_Close", "wait 1", "look"));
        }
        finally { Localizer.Current = Localizer.Locals.English; }
    }
}
