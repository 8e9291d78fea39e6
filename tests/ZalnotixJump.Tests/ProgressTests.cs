using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

public class ProgressTests : Game
{
    static T Live<T>() where T : UnityEngine.Object
    {
        var all = UnityEngine.Object.FindObjectsOfType(typeof(T));
        return all.Length == 0 ? null : (T)all[all.Length - 1];
    }

    [Fact]
    public void CompletedAchievementIsClaimedForGemsAndMovesToItsNextLevel()
    {
        Host();
        WaitsForNetwork = true;
        Assert.True(RunUntil(() => MissionSystem.Achievements.Count > 0)); // the missions come from the server
        WaitsForNetwork = false;
        MissionSystem.IncrementProgress(MissionTypes.MysteryBox, 1); // as a mystery box pickup does
        string seen = Host("tap MainMenu.btn_Achievements", "look");
        Assert.Contains("lbl_Desc: Achievement: MysteryBox 1", seen);

        LiAchievment row = Array.Find((LiAchievment[])Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(LiAchievment)), o => (LiAchievment)o),
            r => r.lbl_Desc.Text.Contains("MysteryBox"));
        Assert.Equal("1/1", row.lbl_Progress.Text);
        Assert.True(row.btn_Claim.gameObject.activeSelf);
        int gems = Froggy.Gems;
        UIManager.instance.Tap(row.btn_Claim);
        Assert.Equal(gems + 2, (int)Froggy.Gems);
        Assert.Equal("2", row.lbl_Level.Text);
        Assert.Equal("1/10", row.lbl_Progress.Text);
        Assert.False(row.btn_Claim.gameObject.activeSelf);
    }

    [Fact]
    public void WelcomeGiftPaysForASlotMachineSpinThatWinsAndCloses()
    {
        UnityEngine.Random.seed = 7;
        Assert.Contains("screen WelcomePopup", Host("look"));
        int gems = Froggy.Gems;
        Host("tap WelcomePopup.btn_Ok");
        Assert.Equal(gems + 50, (int)Froggy.Gems);

        Assert.DoesNotContain("lbl_L:", Host("tap MainMenu.btn_SlotMachine", "wait 3.5", "look")); // the prize list waits for "Win these"
        Host("tap SlotMachineGui.btn_ShowItemList");
        Assert.True(Live<SlotMachineGui>().btn_LeverKnob.transform.position.x < -5000f); // which pushes the machine, lever and all, aside
        Host("tap SlotMachineGui.btn_ShowItemList", "drag SlotMachineGui.btn_LeverKnob 0 -400", "wait 0.5");
        Assert.Equal(1, (int)SecurePlayerPrefs.GetInt("SMRolls", 0));
        Assert.True(Froggy.Gems - gems - 40 + Froggy.Coins + Froggy.ChallangeTickets > 0); // 10 gems paid, a prize won

        Host("tap SlotMachineGui.btn_Back", "wait 1");
        Assert.Null(Live<SlotMachineGui>());
        Assert.DoesNotContain("screen WelcomePopup", Host("look"));
    }

    [Fact]
    public void MysteryBoxOfTheRoundIsSpunOnTheSlotMachineBeforeTheResults()
    {
        UnityEngine.Random.seed = 3;
        Host("tap WelcomePopup.btn_Ok", "tap MainMenu.btn_Start", "wait 1");
        Froggy.SlotMachineCoins += 1; // as a mystery box pickup does
        Froggy.Position = Froggy.Position + Vector3.down * 3000; // the frog falls below the view
        Assert.True(RunUntil(() => Live<SlotMachineGui>() != null, 30f)); // and the round ends
        Assert.Contains("lbl_Info: 1 spins left", Host("wait 3.5", "look"));

        int purse = Froggy.Coins + Froggy.Gems + Froggy.ChallangeTickets;
        string seen = Host("drag SlotMachineGui.btn_LeverKnob 0 -400", "wait 3", "look");
        Assert.True(Froggy.Coins + Froggy.Gems + Froggy.ChallangeTickets > purse); // the free spin's prize
        Assert.Contains("screen EndgameScreen", seen); // the last spin hands on to the results
    }

    [Fact]
    public void DailyWordShowsInTheMenuAndItsRewardIsClaimedOnceComplete()
    {
        string seen = Host("look");
        Assert.Contains("lbl_Dwg: " + WordGame.CurrentWord, seen);
        Assert.EndsWith(WordGame.CurrentWord.Length.ToString(), DWG.Instance.lbl_Info.Text); // the gem reward

        WordGame.Complete(); // as the letters picked up in rounds do
        DWG.Instance.Setup();
        Assert.DoesNotContain("lbl_Dwg", Host("look")); // the word goes with its background
        int gems = Froggy.Gems;
        Host("tap DWG.btn_ClaimReward");
        Assert.Equal(gems + WordGame.CurrentWord.Length, (int)Froggy.Gems);
        Assert.True(WordGame.IsRewarded);

        // A word list ending in a newline, with a comma before each newline, gives no empty word.
        string words = Directory.CreateTempSubdirectory("zj").FullName, resources = EngineHost.ResourcesFolder;
        File.WriteAllText(Path.Combine(words, "WordGameWords.txt"), "lake,\nreed,\nlily,\nmoss,\nfern,\nbug,\n");
        EngineHost.ResourcesFolder = words;
        try
        {
            for (int i = 0; i < 5; i++)
            {
                Froggy.Coins = WordGame.NewWordPrice;
                WordGame.BuyNewWord(); // as the menu's buy button does
                Assert.NotEmpty(WordGame.CurrentWord);
            }
        }
        finally { EngineHost.ResourcesFolder = resources; }
    }

    [Fact]
    public void PowerupMissionKeepsItsPowerupWhenSavedAndLoadedAgain()
    {
        var doc = new XmlDocument();
        doc.LoadXml("<M I=\"7\" D=\"M_COLLECTPOWERUP\" G=\"2\" IS=\"0\" P=\"Shield\"/>");
        var mission = new CollectPowerupMission();
        mission.LoadFromXml(doc.DocumentElement);
        var saved = doc.CreateElement("M");
        mission.SaveToXml(saved);
        var loaded = new CollectPowerupMission();
        loaded.LoadFromXml(saved);
        Assert.Equal(PowerupTypes.Shield, loaded.PowerupType);
    }

    [Fact]
    public void GemRushBarOpensItsFillPanelAndClosesIt()
    {
        // The first tap shows the gem rush tutorial, whose target is the same button: its next tap opens the panel without
        // instant fill (the tutorial is still up), so the panel is opened once more.
        Host("tap MainMenu.btn_FillBar", "wait 1", "tap MainMenu.btn_FillBar", "wait 1", "tap GemRushFill.btn_Close", "wait 1");
        string seen = Host("tap MainMenu.btn_FillBar", "wait 1", "look");
        Assert.Contains("lbl_Title: Gem rush", seen);
        Assert.Contains("[btn_InstantFill]: Fill now", seen);
        Assert.Contains("lbl_GemRushTapToOpen", Host("tap GemRushFill.btn_Close", "wait 1", "look"));
    }

    [Fact]
    public void FreeChallengeTicketIsGivenAfterHalfAnHourAway()
    {
        Host();
        TutorialManager.Instance.CompleteSM();
        Froggy.ChallangeTickets = 0;
        ItemSpawnManager.LastChallengeTicketGivingTime = DateTime.UtcNow - TimeSpan.FromMinutes(31);
        int tickets = Froggy.ChallangeTickets;
        Host("wait 0.5");
        Assert.Equal(tickets + 1, (int)Froggy.ChallangeTickets);
    }
}
