/*
 * Drives the menus through the console host's typed commands and checks what look prints against
 * the statics the commands change: splash and how-to-play on start, the panels and exit popup, the
 * shop tutorial step's reward, notifications scheduled after sign-in, progress kept across two
 * host processes, data documents and localization keys, and XML round trips of store entries,
 * segments and bone angles.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Game
{
    [Fact]
    public void StartShowsSplashTextsThenTheMainMenuWithHowToPlayOnce()
    {
        SecurePlayerPrefs.SetString("LastStartTime", DateTime.Now.AddDays(-1).ToString()); // the game was last started yesterday
        string seen = Host("look");
        Assert.Equal(DateTime.Now.Date, DateTime.Parse(SecurePlayerPrefs.GetString("LastStartTime", "")).Date); // this start is kept
        Assert.Matches(@"splash: \S", seen);
        Assert.Contains("screen MainMenu", seen);
        Assert.Contains("lbl_HTP: How to play", seen);
        Assert.DoesNotContain("screen HowToPlay", Host("tap HowToPlay.btn_InputEater", "look"));
    }

    [Fact]
    public void MainMenuOpensItsPanelsAndGoesBackToTheExitPopup()
    {
        // The shop button needs two taps because its first only shows the tutorial step, as the
        // next test checks; the wait lets the panel open before look.
        string seen = Host("key Escape", "tap MainMenu.btn_Left", "tap MainMenu.btn_Left", "wait 2", "look");
        Assert.Contains("lbl_LeftTitle: Shop", seen);
        // The red badge is the sum of buyable powerups, upgrades and clothing sets, and is absent
        // from the printout when that sum is zero.
        int buyable = ItemStore.GetBuyablePowerupsCount() + ItemStore.GetBuyableFroggyUpgCount() + ItemStore.GetBuyableClothingSetsCount();
        if (buyable > 0) Assert.Contains("lbl_LeftRed: " + buyable, seen);
        else Assert.DoesNotContain("lbl_LeftRed", seen);
        seen = Host("key Escape", "wait 1", "tap MainMenu.btn_Right", "tap MainMenu.btn_Right", "wait 2", "look");
        Assert.Contains("lbl_RightTitle: Weekly mission", seen);
        Assert.Contains("screen ExitPopup", Host("key Escape", "wait 1", "key Escape", "look"));
        Host("tap ExitPopup.btn_Ok", "tap MainMenu.btn_ErrorReport");
        Assert.True(EngineHost.QuitRequested);
        Assert.StartsWith("mailto:", EngineHost.LastOpenedUrl);
        PopupManager.Instance.ClosePopup(); // the game has quit: its popup flag goes with it
    }

    [Fact]
    public void ShopTutorialStepWaitsForItsTapThenRewardsAndIsKept()
    {
        string seen = Host("key Escape", "tap MainMenu.btn_Left", "look");
        Assert.Contains("lbl_Title: Shop", seen);
        Assert.DoesNotContain("lbl_LeftTitle", seen);
        // After the first tap the step counter is still 0: the step only advances and pays on its
        // own tap.
        Assert.Equal(0, (int)SecurePlayerPrefs.GetInt("ShopStep", 0));
        int gems = (int)Froggy.Gems;
        Assert.Contains("lbl_LeftTitle: Shop", Host("tap MainMenu.btn_Left", "wait 2", "look"));
        // The second tap pays 10 gems and stores step 1, which a later start reads to skip the
        // step.
        Assert.Equal(gems + 10, (int)Froggy.Gems);
        Assert.Equal(1, (int)SecurePlayerPrefs.GetInt("ShopStep", 0));
    }

    [Fact]
    public void WeeklyEndsAreScheduledAsDeviceNotifications()
    {
        // Id and display name separated by a semicolon, kept set for the whole test because the
        // login completes over later stepped frames.
        Environment.SetEnvironmentVariable("ZALNOTIX_PLAYER", "7001;Ann Frog");
        try
        {
            WaitsForNetwork = true;
            Host("key Escape");
            DeviceNotifications.Scheduled.Clear();
            Froggy.Friends.LoginToFacebook();
            // Two schedules are expected, one for the weekly mission end and one for the
            // tournament end; the tournament one is told apart by its different id.
            Assert.True(RunUntil(() => DeviceNotifications.Scheduled.Count == 2));
            var mission = DeviceNotifications.Scheduled.Single(n => n.Text == "NOTIF_WEEKLYMISSION_END".Localize());
            Assert.Equal(WeeklyMissionClient.Instance.MissionEndTime, mission.Time);
            Assert.Contains(DeviceNotifications.Scheduled, n => n.Time == WeeklyTournament.Instance.TournamentEndTime && n.Id != mission.Id);
        }
        finally
        {
            WaitsForNetwork = false;
            Environment.SetEnvironmentVariable("ZALNOTIX_PLAYER", null);
            Froggy.Friends.LogoutFromFacebook();
        }
    }

    // Two runs of the console host, as a player starts the game twice on the same data folder.
    [Fact]
    public void ProgressIsKeptWhenTheGameIsStartedAgain()
    {
        string data = Directory.CreateTempSubdirectory("zj").FullName;
        // First run leaves how-to-play, takes the shop tutorial step and quits, saving to the
        // shared folder.
        Run(data, "key Escape", "tap MainMenu.btn_Left", "tap MainMenu.btn_Left", "wait 1", "quit");
        string seen = Run(data, "look", "tap MainMenu.btn_Left", "wait 2", "look");
        // The second run must show the step's 10 gems, no how-to-play, and the shop panel opening
        // on the first tap because the step is stored done.
        Assert.Contains("gems 10", seen);
        Assert.DoesNotContain("screen HowToPlay", seen);
        Assert.Contains("lbl_LeftTitle: Shop", seen);
        Assert.DoesNotContain("lbl_Title: Shop", seen);
    }

    // Issue 13: every document loads whole through its own loader (an error would cut the load short), and each key a screen
    // localizes is in every language.
    [Fact]
    public void DataDocumentsLoadWholeAndEveryLanguageHasTheKeysTheScreensUse()
    {
        // Booting fills the stores; each is then compared with a count of elements in its source
        // document.
        Host();
        Func<string, XElement> doc = name => XDocument.Load(Path.Combine(EngineHost.ResourcesFolder, name + ".xml")).Root;
        Assert.All(doc("Themes").Elements("T"), t => Assert.NotNull(ThemeStore.Themes[(int)t.Attribute("I")]));
        Assert.Equal(doc("Froggy").Elements().Count(), ObjectStore.Objects.Count + ObjectStore.Atlases.Count + ObjectStore.Skeletons.Count + ObjectStore.Sprites.Count);
        Assert.Equal(doc("Items").Elements().Sum(e => e.Elements().Count()), ItemStore.Passives.Count + ItemStore.Consumables.Count + ItemStore.Cloths.Count + ItemStore.ClothingSets.Count);
        MissionSystem.Load(null, true);
        Assert.Equal(doc("Missions").Elements().Sum(e => e.Elements().Count()), MissionSystem.MissionsById.Count);

        // Matches both call forms, e.g. "BTN_OK".Localize() in group 1 and Localize("BTN_OK") in
        // group 2, each with or without Formatted.
        var literal = new Regex(@"""(\w+)""\s*\.\s*Localize(?:Formatted)?\b|Localize(?:Formatted)?\(\s*""(\w+)""");
        var keys = Directory.GetFiles(Path.Combine(Root, "002_ZalnotixJump", "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(f => literal.Matches(File.ReadAllText(f))).Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).Distinct().ToList();
        Assert.True(keys.Count > 100);
        // The current language is process-wide, so it is put back to English even when an
        // assertion fails.
        try
        {
            foreach (Localizer.Locals language in Enum.GetValues(typeof(Localizer.Locals)))
            {
                Localizer.Current = language;
                // A missing key localizes to text starting with "Localization not found"; each
                // failure is listed as language and key.
                Assert.Empty(keys.Where(k => k.Localize().StartsWith("Localization not found")).Select(k => language + ": " + k));
            }
        }
        finally { Localizer.Current = Localizer.Locals.English; }
    }

    // Issue 27: object store entries and a shipped segment's platforms, saved and loaded again, read back as first loaded,
    // also where the decimal separator is a comma.
    [Fact]
    public void ObjectStoreEntriesAndSegmentPlatformsSavedReadBackAsLoaded()
    {
        // With a comma separator, any float written or parsed by the current culture turns 12.5
        // into 12,5, so the round trips below catch culture-bound formatting.
        var culture = CultureInfo.CurrentCulture;
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture = comma;
        try
        {
            var doc = new XmlDocument();
            doc.LoadXml("<F><Sp I=\"90\" AI=\"1\">" + string.Concat(Enumerable.Repeat("<F U=\"0.5;0;0.25;0.25\"/>", 300)) + "</Sp>"
                + "<B I=\"2\" N=\"arm\" R=\"12.5\"><AD><A N=\"wave\"><D F=\"3\" P=\"5;4;0\"/></A></AD></B></F>");
            XmlNode copy;

            var sprite = new ZalnotixJump.FJSprite();
            // Loading on a background thread with a five-second join makes a load that never
            // returns fail the test instead of hanging it.
            var load = new Thread(() => sprite.LoadOptimizedXml(doc.DocumentElement["Sp"])) { IsBackground = true };
            load.Start();
            Assert.True(load.Join(5000)); // all 300 frames
            sprite.SaveToXmlOptimized(copy = doc.CreateElement("Sp"));
            var spriteAgain = new ZalnotixJump.FJSprite();
            spriteAgain.LoadOptimizedXml(copy);
            Assert.Equal(sprite.UVs, spriteAgain.UVs);

            var thumbnail = ObjectStore.Objects[829].Thumbnail;
            thumbnail.SaveOptimizedXml(copy = doc.CreateElement("THBNL"));
            Assert.Equal(thumbnail.UV, new ZalnotixJump.FJThumbnail(copy).UV);

            var bone = new ZalnotixJump.FJBone(null);
            bone.LoadOptimizedXml(doc.DocumentElement["B"]);
            bone.SaveToXmlOptimized(copy = doc.CreateElement("B"));
            var boneAgain = new ZalnotixJump.FJBone(null);
            boneAgain.LoadOptimizedXml(copy);
            Assert.Equal(12.5f, boneAgain.Rotation);
            Assert.Equal(bone.AnimationDatas["wave"][0].Position, boneAgain.AnimationDatas["wave"][0].Position);

            // Platforms are saved one at a time and loaded into a fresh pattern in the same order,
            // so both lists must match position by position.
            Pattern segment = Pattern.Load("Challenge1_2", "1"), segmentAgain = new Pattern("again");
            foreach (PlatformData platform in segment.platforms)
            {
                segment.SaveToXml(copy = doc.CreateElement("platform"), platform);
                segmentAgain.LoadFromXml(copy);
            }
            Assert.Equal(segment.platforms.Select(p => (p.posx, p.posy, p.blinkTime)), segmentAgain.platforms.Select(p => (p.posx, p.posy, p.blinkTime)));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    // Issue 27: a bone turned at rest keeps its rest angle on a keyframe that adds no turn, as its reset pose has it.
    [Fact]
    public void BoneTurnedAtRestKeepsItsAngleOnAKeyframeThatAddsNoTurn()
    {
        var doc = new XmlDocument();
        doc.LoadXml("<Sk I=\"9001\" N=\"arm\"><B I=\"1\" N=\"root\"><B><B I=\"2\" N=\"arm\" R=\"30\"><AD><A N=\"wave\"><D F=\"0\"/><D F=\"4\" R=\"10\"/></A></AD></B></B></B>"
            + "<A><A N=\"wave\" F=\"5\" L=\"0\"/></A></Sk>");
        var skeleton = new ZalnotixJump.FJSkeleton();
        skeleton.LoadOptimizedXml(doc.DocumentElement);
        // Registered under 9001 so FJSkeletonImpl finds it by id; removed in finally because the
        // store is process-wide.
        ObjectStore.Skeletons.Add(9001, skeleton);
        try
        {
            var arm = new FJSkeletonImpl(9001);
            arm.PlayAnimation("wave");
            // Frame 0's keyframe carries no R, so the arm must show its rest 30 degrees, compared
            // to three decimals.
            arm.UpdateActors(1f, 0.1f); // frame 0
            Assert.Equal(30f, arm.GetBoneById(2).Trans.localEulerAngles.z, 3);
        }
        finally { ObjectStore.Skeletons.Remove(9001); }
    }

    /// <summary>
    /// Starts the host as a separate dotnet process on the given folder, writes each command as a
    /// line, closes input to end the run and returns its output.
    /// </summary>
    static string Run(string data, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "--data", data, "--fast" })
            { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        using (var p = Process.Start(start))
        {
            p.ErrorDataReceived += (s, e) => { };
            p.BeginErrorReadLine();
            foreach (var c in commands) p.StandardInput.WriteLine(c);
            p.StandardInput.Close();
            // Output is read to its end before waiting for exit, so a full output pipe cannot
            // stall the wait.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }
}
