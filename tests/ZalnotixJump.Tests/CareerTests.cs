using System.Linq;
using UnityEngine;
using Xunit;

public class CareerTests : Game
{
    [Fact]
    public void MapOneLostThenClimbedToTheTopIsWonGivesItsStarsAndGoesBackToTheMap()
    {
        Host("tap WelcomePopup.btn_Ok", "tap MainMenu.btn_Starmap", "wait 1",
             "tap MainMenu.btn_Starmap", "wait 2", "tap Planet[0].btn_Bgr", "wait 1", "tap TutorialPopup.btn_Ok", "wait 1");
        // Steered off the platforms the character falls: the map ends lost.
        string seen = Host("tap Career.btn_Start", "left", "wait 8", "none", "look");
        Assert.Contains("state End", seen);
        Assert.False(Gamelogic.Instance.CurrentMapGoals.isFirstGoalCompletedNow);

        // Again from the map: the start jump lands on the map's first part, then the character is steered from platform to platform.
        Host("tap EndgameScreen.btn_BackToMap", "wait 2", "tap Planet[0].btn_Bgr", "wait 1");
        seen = Host(("tap Career.btn_Start;wait 1.75;right;wait 0.2;none;wait 0.6;left;wait 0.53;none;wait 0.25;right;wait 0.27;none;" +
                     "wait 0.5;right;wait 0.23;none;wait 0.1;left;wait 0.5;none;wait 0.3;right;wait 0.23;none;wait 3;look").Split(';'));
        Assert.Contains("state End", seen);
        Assert.Contains("lbl_Desc1: Reach the top", seen);
        GoalData goals = Gamelogic.Instance.CurrentMapGoals;
        Assert.True(goals.isFirstGoalCompletedNow && goals.isThirdGoalCompletedNow); // at the top within 41 seconds

        seen = Host("tap EndgameScreen.btn_BackToMap", "wait 2", "look");
        Assert.Contains("screen StarMapGui", seen);
        Planet one = Object.FindObjectsOfType(typeof(Planet)).Cast<Planet>().Single(p => p.lbl_No.Text == "1");
        Assert.Equal(1, one.aPsStars[0].GetState());
        Assert.True(Gamelogic.Instance.GetMapGoals(1).isFirstGoalCompletedEarlier);
        Gamelogic.CurrentMap = 0;
        Froggy.CurrentTheme.CurrentMode = ChallangeModes.Endless;
    }
}
