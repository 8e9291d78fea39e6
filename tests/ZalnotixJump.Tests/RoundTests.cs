/*
 * Plays whole rounds through the scripted host and checks their rules through the game's own
 * static state. Each test sends command strings (taps, waits, "look") to Host, steps frames with
 * RunUntil or EngineHost, and asserts on the returned text and on Gamelogic and Froggy. Helpers
 * put a pooled platform or a new item in the character's path, and Score pulls one label's value
 * out of the "look" text. Mode, map and theme data sit in statics shared across tests, so career
 * tests end with BackToEndless and the pickup test clears the theme's collected pieces by
 * reflection.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// A round, its powerups and pickups, and pause: the player's paths through the host, the rules through the game's own classes.
public class RoundTests : Game
{
    /// <summary>
    /// Pops a pooled instance of the first prefab in Gamelogic.Instance.Platforms whose controller
    /// type matches; First throws if no prefab has that type.
    /// </summary>
    static PlatformBase Platform(PlatformControllers type, Vector3 pos)
    {
        var p = PlatformPool.Pop(Gamelogic.Instance.Platforms.First(b => b.ControllerType == type));
        // Detached so it stays where it is put instead of moving with whatever it was parented to.
        p.Trans.parent = null;
        p.Trans.position = pos;
        return p;
    }

    // The character just above the platform, falling onto it.
    static void FallOnto(PlatformBase p)
    {
        Froggy.Position = p.Trans.position + Vector3.down * 10;
        // With a 10-unit gap and 300 units per second downward, one 1/30 s step covers exactly the
        // gap (300 / 30 = 10), so the landing happens in the single step the tests take next.
        Froggy.Velocity = Vector3.down * 300;
    }

    /// <summary>
    /// Places a new item at the item collider's position offset by its centre, so it overlaps the
    /// collider and is picked up in the following frames without the character moving.
    /// </summary>
    static U3DIngameItem ItemOnFroggy(IngameItemTypes type)
    {
        var item = U3DIngameItem.Create(type);
        item.Trans.position = Froggy.ItemCollider.transform.position + Froggy.ItemCollider.center;
        return item;
    }

    // Career rounds leave their mode and map in the game's statics: back to endless for the next test.
    static void BackToEndless()
    {
        Gamelogic.CurrentMap = 0;
        Froggy.CurrentTheme.CurrentMode = ChallangeModes.Endless;
    }

    /// <summary>
    /// Takes the last line of the "look" text containing the label and a colon and returns what
    /// follows the first colon, trimmed; "lbl_DistScore: 1234" gives "1234". Last throws if no line
    /// matches.
    /// </summary>
    static string Score(string seen, string label)
    {
        return seen.Split('\n').Last(l => l.Contains(label + ":")).Split(':')[1].Trim();
    }

    [Fact]
    public void StartClimbDieEndScreenAndBackToMenuKeepsTheBestScore()
    {
        Host();
        // Fixes UnityEngine.Random's seed so random-driven play after this point repeats between
        // runs.
        Random.seed = 7;
        string seen = Host("tap MainMenu.btn_Start", "wait 1.5", "look");
        Assert.Contains("state Ingame", seen);
        Assert.True(Gamelogic.Instance.FroggyMaxHeight > 1000);

        seen = Host("left", "wait 12", "look");
        Assert.Contains("state End", seen);
        Assert.Contains("screen EndgameScreen", seen);
        // The label shows the max height truncated to an int, as this cast does.
        int score = (int)Gamelogic.Instance.FroggyMaxHeight;
        Assert.Equal(score.ToString(), Score(seen, "lbl_DistScore"));

        seen = Host("tap EndgameScreen.btn_Next", "wait 2", "look");
        Assert.Contains("state Start", seen);
        Assert.Contains("screen MainMenu", seen);
        Assert.DoesNotContain("screen EndgameScreen", seen);
        Assert.Equal(score.ToString(), Score(seen, "lbl_HSScore"));
        // The best score is also stored in SecurePlayerPrefs under the current theme's id, read
        // here with 0 as the default.
        Assert.Equal(score, (int)SecurePlayerPrefs.GetFloat(Froggy.CurrentTheme.Id.ToString(), 0));

        // More rounds in the same launch: each Next goes back to the menu.
        for (int round = 2; round <= 3; round++)
        {
            // Later rounds need only 0.5 s to reach Ingame, and the same steer-and-wait sequence
            // ends each one.
            seen = Host("none", "tap MainMenu.btn_Start", "wait 0.5", "look");
            Assert.Contains("state Ingame", seen);
            seen = Host("left", "wait 12", "tap EndgameScreen.btn_Next", "wait 2", "look");
            Assert.Contains("state Start", seen);
            Assert.DoesNotContain("screen EndgameScreen", seen);
        }
    }

    // Climbed through every height band of the background, fallen, saved and fallen again: no tile pool runs out.
    [Fact]
    public void FallenCharacterIsOfferedSaveMeAndGemsBringItBack()
    {
        Host("tap MainMenu.btn_Start", "wait 1");
        // stderr goes to a buffer for the body so everything logged can be searched afterwards;
        // the finally restores the original writer even when an assertion fails.
        var log = new System.IO.StringWriter();
        var stderr = System.Console.Error;
        System.Console.SetError(log);
        try
        {
            Froggy.SaveMeRocket(new Vector3(0, 30000 - Gamelogic.Instance.HeightOffset, 0));
            Assert.True(RunUntil(() => !Froggy.Rocket, 25));
            // Three gems before the tap and two after: one save costs one gem.
            Froggy.Gems = 3;
            // A 3000-unit drop takes the character out of the round; the 2.5 s wait gives the HUD
            // time to offer the save button.
            Froggy.Position = Froggy.Position + Vector3.down * 3000;
            string seen = Host("wait 2.5", "tap IngameHud.btn_SaveMe", "wait 0.2", "look");
            Assert.Contains("state Ingame", seen);
            Assert.Equal(2, (int)Froggy.Gems);
            Assert.DoesNotContain("Save me", seen); // hidden with its button
            Assert.False(Froggy.Died);
            Assert.True(Froggy.Rocket);
            Assert.True(Froggy.Velocity.y > 0);

            // The second fall gets no tap, so within 2.5 s the character is dead.
            Assert.True(RunUntil(() => !Froggy.Rocket, 5));
            Froggy.Position = Froggy.Position + Vector3.down * 3000;
            Host("wait 2.5");
            Assert.True(Froggy.Died);
        }
        finally { System.Console.SetError(stderr); }
        // Checked after the writer is restored, over everything logged during the climb and both
        // falls.
        Assert.DoesNotContain("Empty list", log.ToString());
    }

    [Fact]
    public void LandingClimbsFallingEndsAndTheEndScreenCountsDistanceAndCoins()
    {
        Host("tap MainMenu.btn_Start");
        // Waits for the first descent so the platform placed next is met by a falling character.
        Assert.True(RunUntil(() => Froggy.Velocity.y < 0));
        float before = Gamelogic.Instance.FroggyMaxHeight;
        Platform(PlatformControllers.Normal, Froggy.Position + Vector3.down * 60);
        // A bounce shows as velocity turning upward, then back to zero or down at the apex, each
        // within a second.
        Assert.True(RunUntil(() => Froggy.Velocity.y > 0, 1));
        Assert.True(RunUntil(() => Froggy.Velocity.y <= 0, 1));
        // The apex must lie more than 200 above the max height read before the bounce.
        Assert.True(Gamelogic.Instance.FroggyMaxHeight > before + 200);

        ItemOnFroggy(IngameItemTypes.Coin);
        // 0.2 s at 1/30 s per frame is six frames for the pickup to register.
        EngineHost.RunFor(0.2f, 1f / 30f);
        // The count is a string; at least one, since the round may already have collected others.
        int coins = int.Parse(Gamelogic.Instance.collectedCoinCount);
        Assert.True(coins >= 1);

        Froggy.Position = Froggy.Position + Vector3.down * 3000;
        // Up to 5 s for the End state; the 4 s wait after it lets the end screen fill its labels
        // before they are read.
        Assert.True(RunUntil(() => Gamelogic.Instance.GameState == eGameState.End, 5));
        string seen = Host("wait 4", "look");
        Assert.Equal(((int)Gamelogic.Instance.FroggyMaxHeight).ToString(), Score(seen, "lbl_DistScore"));
        Assert.Equal(coins.ToString(), Score(seen, "lbl_CoinScore"));
    }

    [Fact]
    public void CareerGoalMetByItsEventIsCompleted()
    {
        Host();
        // Tickets are set before the map starts; the paused-career test shows a career start
        // costing one.
        Froggy.ChallangeTickets = 2;
        Gamelogic.Instance.SetMap(1);
        Gamelogic.Instance.StartFroggy(false);
        GoalData goals = Gamelogic.Instance.CurrentMapGoals;
        Assert.False(goals.isFirstGoalCompletedNow);

        // Fires the first goal's event with its parameter raised to at least 1: a parameter of 0
        // sends 1, a parameter of 5 sends 5.
        Gamelogic.Instance.CheckEvent(goals.firstGoal, Mathf.Max(1, goals.firstGoalParam));
        Assert.True(goals.isFirstGoalCompletedNow);
        // Completion is also recorded for the map, read back through GetMapGoals(1).
        Assert.True(Gamelogic.Instance.GetMapGoals(1).isFirstGoalCompletedEarlier);
        BackToEndless();
    }

    [Fact]
    public void PlatformsBounceBreakKillOrUseTheShield()
    {
        Host();
        WaitsForNetwork = true;
        Assert.True(RunUntil(() => MissionSystem.MissionsById.ContainsKey(23))); // once a run, from the server
        WaitsForNetwork = false;
        // Progress is read before the landing so only the increase is compared.
        int jumps = MissionSystem.MissionsById[23].Progress;
        // Each platform sits 1000 above the last so earlier ones stay out of the way.
        var normal = Platform(PlatformControllers.Normal, new Vector3(0, 2000, 0));
        FallOnto(normal);
        EngineHost.Step(1f / 30f);
        // Bounce speed is sqrt(2·g·h) for jump height h and gravity g, checked to one decimal
        // place; h 100 and g 980 give sqrt(196000) ≈ 442.7.
        Assert.Equal(Mathf.Sqrt(Froggy.GetJumpHeight(JumpModes.Normal, 0) * 2 * -Physics.gravity.y), Froggy.Velocity.y, 1);
        Assert.Equal(jumps + 1, (int)MissionSystem.MissionsById[23].Progress);

        var breaking = Platform(PlatformControllers.Breaking, new Vector3(0, 3000, 0));
        FallOnto(breaking);
        EngineHost.Step(1f / 30f);
        Assert.True(Froggy.Velocity.y > 0);
        // A breaking platform still bounces the character, enters its Jumping break state with the
        // collider off, then is recycled within 2 s.
        Assert.Equal(BreakStates.Jumping, breaking.BreakState);
        Assert.False(breaking.Collider.enabled);
        Assert.True(RunUntil(() => breaking.Recicled, 2));

        var spike = Platform(PlatformControllers.Spike, new Vector3(0, 4000, 0));
        // One shield, which the spike landing then uses up instead of the life.
        Assert.True(Froggy.AddShield());
        FallOnto(spike);
        EngineHost.Step(1f / 30f);
        Assert.Equal(0, (int)Froggy.ShieldCount);
        Assert.False(Froggy.Died);
        Assert.True(Froggy.Velocity.y > 0);

        // The same spike again, now with no shield left, kills.
        FallOnto(spike);
        EngineHost.Step(1f / 30f);
        Assert.True(Froggy.Died);
    }

    // A wormhole platform throws the character into the wormhole, whose segments end with the exit: the wormhole lasts up to it
    // and the exit brings the character back out.
    [Fact]
    public void WormholeCarriesTheFrogToItsExit()
    {
        Host("tap MainMenu.btn_Start", "wait 1");
        FallOnto(Platform(PlatformControllers.Wormhole, new Vector3(0, 3000, 0)));
        Assert.True(RunUntil(() => Gamelogic.IsInWormhole, 1));
        PlatformBase exit = null;
        // Searches all PlatformBase objects each frame for an unrecycled wormhole exit and takes
        // the lowest; the assignment inside the lambda keeps it for the steps after.
        Assert.True(RunUntil(() => (exit = Object.FindObjectsOfType(typeof(PlatformBase)).Cast<PlatformBase>()
            .Where(p => p.ControllerType == PlatformControllers.WormholeExit && !p.Recicled).OrderBy(p => p.Trans.position.y).FirstOrDefault()) != null, 2));

        // 300 below the exit the character is still in the wormhole after a step: only landing on
        // the exit ends it.
        Froggy.Position = exit.Trans.position + Vector3.down * 300;
        EngineHost.Step(1f / 30f);
        Assert.True(Gamelogic.IsInWormhole);
        FallOnto(exit);
        EngineHost.Step(1f / 30f);
        Assert.False(Gamelogic.IsInWormhole);
        Assert.True(Froggy.Velocity.y > 0);
    }

    [Fact]
    public void TouchFiresARocketThatLiftsForItsTimeThenEnds()
    {
        Host("tap MainMenu.btn_Start", "wait 0.5");
        // One rocket in stock for the touch to fire; the count drops to 0 at once.
        Froggy.RestoreRockets(1);
        float from = Froggy.Position.y;
        Host("touch");
        Assert.Equal(0, (int)Froggy.RocketCount);
        EngineHost.RunFor(2f, 1f / 30f);
        Assert.True(Froggy.Rocket);
        // Over 2 s of 1/30 s steps the rocket lifts the character more than 3000.
        Assert.True(Froggy.Position.y > from + 3000);
        Assert.True(RunUntil(() => !Froggy.Rocket, 2));
        // Cast to object so Assert.Null checks the reference itself, not the truth value used
        // above.
        Assert.Null((object)Froggy.Rocket);
    }

    [Fact]
    public void PickupsGiveWhatTheyHold()
    {
        Host();
        Froggy.Reset();
        int coins = Froggy.Coins, gems = Froggy.Gems, tickets = Froggy.ChallangeTickets;
        // All items spawn at once on the collider and are collected within the same 0.2 s.
        foreach (var type in new[] { IngameItemTypes.Coin, IngameItemTypes.Ruby, IngameItemTypes.Gem, IngameItemTypes.Rocket, IngameItemTypes.Shield,
                                     IngameItemTypes.CoinMagnet, IngameItemTypes.Parachute, IngameItemTypes.Net,
                                     IngameItemTypes.ChallengeTicket, IngameItemTypes.CollectionItem })
            ItemOnFroggy(type);
        EngineHost.RunFor(0.2f, 1f / 30f);

        Assert.Equal(coins + 6, (int)Froggy.Coins);
        Assert.Equal(gems + 1, (int)Froggy.Gems);
        Assert.Equal(tickets + 1, (int)Froggy.ChallangeTickets);
        // Rocket and shield are checked as absolute counts of 1, so the asserts expect Reset to
        // leave both at 0.
        Assert.Equal(1, (int)Froggy.RocketCount);
        Assert.Equal(1, (int)Froggy.ShieldCount);
        Assert.True(Froggy.Magnet && Froggy.Parachute && Froggy.Net);
        Assert.Single(Froggy.CurrentTheme.CollectedCollectionItemIds);
        // The theme's pieces outlive the test: the next one starts without any.
        typeof(Theme).GetField("collectedCollectionItemIds", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Froggy.CurrentTheme, null);

        ItemOnFroggy(IngameItemTypes.Balloon);
        EngineHost.RunFor(0.2f, 1f / 30f);
        Assert.True(Froggy.Balloon);
    }

    [Fact]
    public void PauseContinuesAfterTheCountdownOrGoesBackToTheMenu()
    {
        string seen = Host("tap MainMenu.btn_Start", "wait 1", "tap IngameHud.btn_Pause", "wait 1", "look");
        Assert.Contains("screen PauseScreen", seen);
        Assert.DoesNotContain("lbl_PauseGameMission", seen); // the endless part only
        // Tapping a button not on screen makes Host throw an ArgumentException whose message
        // contains "not shown"; the endless pause screen has no Restart.
        Assert.Contains("not shown", Assert.Throws<System.ArgumentException>(() => Host("tap PauseScreen.btn_Restart")).Message);
        Assert.Equal(0f, Time.timeScale);

        seen = Host("tap PauseScreen.btn_Continue", "wait 1", "look");
        // One second into the resume countdown the label reads 2, and time stays stopped until it
        // ends.
        Assert.Contains("lbl_321: 2", seen);
        Assert.DoesNotContain("Paused", seen);
        // After 2.5 s more the countdown is over and time runs at scale 1 again.
        seen = Host("wait 2.5", "look");
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("screen PauseScreen", seen);
        Assert.Contains("state Ingame", seen);

        seen = Host("tap IngameHud.btn_Pause", "wait 0.5", "tap PauseScreen.btn_Menu", "wait 1", "look");
        Assert.Contains("state Start", seen);
        Assert.Contains("screen MainMenu", seen);
        Assert.DoesNotContain("screen PauseScreen", seen);
    }

    [Fact]
    public void PausedCareerRoundRestartsForATicketOrGoesToTheMap()
    {
        // Map 1 started from the star map, as the player does.
        Host("tap WelcomePopup.btn_Ok", "tap MainMenu.btn_Starmap", "wait 1",
             "tap MainMenu.btn_Starmap", "wait 2", "tap Planet[0].btn_Bgr", "wait 1", "tap TutorialPopup.btn_Ok", "wait 1", "tap Career.btn_Start");
        // Tickets are read after the career start, so only the restart's cost is measured.
        int tickets = Froggy.ChallangeTickets;
        string seen = Host("wait 0.5", "tap IngameHud.btn_Pause", "look");
        Assert.DoesNotContain("lbl_PauseGame:", seen); // the career part only
        // The career pause screen offers Restart and Map but no Continue.
        Assert.Contains("not shown", Assert.Throws<System.ArgumentException>(() => Host("tap PauseScreen.btn_Continue")).Message);
        seen = Host("tap PauseScreen.btn_Restart", "wait 1.7", "look");
        Assert.Contains("state Ingame", seen);
        Assert.Equal(tickets - 1, (int)Froggy.ChallangeTickets);
        Assert.Equal(ChallangeModes.Career, Froggy.CurrentTheme.CurrentMode);

        Froggy.ChallangeTickets = 1; // the last ticket pays for a restart too
        Assert.DoesNotContain("screen PauseScreen", Host("tap IngameHud.btn_Pause", "tap PauseScreen.btn_Restart", "wait 1.7", "look"));
        Assert.Equal(0, (int)Froggy.ChallangeTickets);

        // Map leaves the round for the star map in the Start state.
        seen = Host("tap IngameHud.btn_Pause", "tap PauseScreen.btn_Map", "wait 2", "look");
        Assert.Contains("state Start", seen);
        Assert.Contains("screen StarMapGui", seen);
        BackToEndless();
    }
}
