using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ModeTests : Game, IDisposable
{
    // The engine's statics outlive a test: the next one starts on Earth in endless mode again.
    void IDisposable.Dispose()
    {
        if (Froggy.CurrentTheme.Id != ThemeIds.Earth)
            Froggy.ChangeTheme(ThemeIds.Earth);
        Froggy.CurrentTheme.CurrentMode = ChallangeModes.Endless;
        Gamelogic.CurrentMap = 0;
        Dispose();
    }

    static bool InMenu()
    {
        return Application.loadedLevelName == "ingame" && MenuManager.GetMenu<MainMenu>(Screens.MainMenu) != null;
    }

    [Fact]
    public void TimeTrialOpensByItsMissionAndChoosingItReloadsTheGameOnItsTheme()
    {
        Host("tap WelcomePopup.btn_Ok");
        WaitsForNetwork = true;
        Assert.True(RunUntil(() => MissionSystem.MissionsById.Count > 0)); // once a run, from the server or else Resources
        WaitsForNetwork = false;
        MissionSystem.Load(null, true); // a new player's missions: the engine outlives a test
        Froggy.ChangeTheme(ThemeIds.Megapolis); // the player is on another theme
        Assert.True(RunUntil(() => Application.loadedLevelName == "Splash") && RunUntil(InMenu));

        string seen = Host("tap MainMenu.btn_ThemeSelect", "tap ThemeModeGui[1].btn_Select", "look");
        Assert.Contains("lbl_ThemeName: EARTH", seen);
        Assert.Contains("lbl_ModeName: Time trial", seen);
        Assert.Contains("lbl_M1Progress: 0 / 1", seen); // locked: the tap did nothing
        Assert.Equal(ThemeIds.Megapolis, Froggy.CurrentTheme.Id);

        Host("tap ThemeSectionGui.btn_Back");
        MissionSystem.IncrementProgress(MissionTypes.PlayOnTheme, ThemeIds.Earth, 1); // as a round on Earth ends
        seen = Host("tap MainMenu.btn_ThemeSelect", "look");
        Assert.Contains("lbl_M1Progress: 1 / 3", seen); // the skill challenge is still locked
        Host("tap ThemeModeGui[1].btn_Select");
        Assert.True(RunUntil(() => Application.loadedLevelName == "Splash") && RunUntil(InMenu));
        Assert.Equal(ThemeIds.Earth, Froggy.CurrentTheme.Id);

        seen = Host("tap MainMenu.btn_Start", "wait 1", "look");
        Assert.Equal(ChallangeModes.Challange1, Gamelogic.Instance.track);
        Assert.Matches(new Regex("lbl_Sec: 5[0-9]"), seen); // the countdown of the time trial

        seen = Host("left", "wait 12", "tap EndgameScreen.btn_Next", "wait 2", "tap MainMenu.btn_ThemeSelect", "tap ThemeModeGui[0].btn_Select",
                    "none", "tap MainMenu.btn_Start", "wait 1", "look");
        Assert.DoesNotContain("lbl_Sec", seen); // the time trial's clock went with it
    }

    [Fact]
    public void StarMapMapCostsATicketAndItsGoalsShowOnTheCareerPanelAndTheResults()
    {
        bool tutorial = !TutorialManager.Instance.IsStarMapCompleted; // the engine's tutorial state outlives a test
        int tickets = Froggy.ChallangeTickets;
        Host("tap WelcomePopup.btn_Ok", "tap MainMenu.btn_Starmap", "wait 1");
        if (tutorial) // the map tutorial: the button again, the first planet, then five tickets
            Host("tap MainMenu.btn_Starmap", "wait 1", "tap Planet[0].btn_Bgr", "wait 1", "tap TutorialPopup.btn_Ok", "wait 1");
        else
        {
            Froggy.ChallangeTickets += 5; // as the map tutorial does
            Host("tap Planet[0].btn_Bgr", "wait 1");
        }
        string seen = Host("look");
        Assert.Contains("tickets " + (tickets + 5), seen);
        Assert.Contains("lbl_Lvl: Level 1", seen);
        Assert.Contains("lbl_Desc1: Reach the top", seen);
        Assert.Contains("lbl_Desc2: Collect 4 coins", seen);

        Assert.Contains("tickets " + (tickets + 4), Host("tap Career.btn_Start", "look"));
        Assert.Equal(ChallangeModes.Career, Gamelogic.Instance.track);
        Host("left"); // steered off the platforms the map is lost
        Assert.True(RunUntil(() => Gamelogic.Instance.GameState == eGameState.End, 60f));
        seen = Host("wait 3", "look");
        Assert.Contains("lbl_Desc2: Coins ", seen); // the career part of the results
        Assert.Contains("lbl_Desc3: Finish within 41 seconds", seen);
        Assert.DoesNotContain("lbl_DistScore", seen); // the distance and ticket rows are hidden, their labels with them
        Assert.DoesNotContain("lbl_TicketScore", seen);

        seen = Host("tap EndgameScreen.btn_BackToMap", "wait 1", "look");
        Assert.Contains("screen StarMapGui", seen);
        Assert.Contains("lbl_No: 1", seen);
    }
}
