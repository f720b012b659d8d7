using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>The game scene's touch play: weapons, interceptions, pick-ups, power-ups, health and Save Me, pause.</summary>
    public class WeaponsTests
    {
        // Into the first stage; the tap on the car closes the first wave's hint. The first barrel stack
        // on the road (placed 2 to 4 blocks ahead) is well on screen some seconds later.
        const string FromMenu = "wait 8\nclick TapToPlayButton\nwait 12\ntap Car\nwait 9\n";
        const string Quit = "tap PauseButton\nwait 1\ntap QuitButton\n";

        // A clear-text profile (debug switches), so the test can read what the game saved.
        static string DataDir(string debug = "") => PlayerRun.DataDir(ClearText + debug);

        static int Stat(string output, string name) => int.Parse(Regex.Match(output, "GA design: " + Regex.Escape(name) + " = (-?\\d+)").Groups[1].Value);

        [Fact]
        public void TapsDropTheChosenWeaponOnEnemiesAndTheirKillsScoreAndPay()
        {
            string dir = DataDir();
            // The default shot on the first barrels, then the time bomb from its weapon box on the next.
            string output = PlayerRun.Run(FromMenu + "tap BarrelStack01_267\nwait 1\ntap WeaponPanel2\ntap BarrelStack01_268\nwait 2\n" + Quit, dir);

            Assert.Equal(2, Stat(output, "Score:Killed"));
            Assert.True(Stat(output, "Score:Coins:") > 0);
            // One special attack (the time bomb): its count went from 20 to 19 and was saved at the quit.
            Assert.Equal(1, Stat(output, "SpecialAttacksUsed:Failure:NYC 1"));
            Assert.Contains(";usage=19;", Regex.Match(Profile(dir), ":id=1;name=TimeBomb1;[^\n]*").Value);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void PauseFreezesTheGameUntilResumedAndItsDialogLeavesOrQuits()
        {
            string dir = PlayerRun.NewDataDir();
            // Paused by the button, then by Escape; the dialog's sound toggle, resume, and back to the lobby.
            string output = PlayerRun.Run(FromMenu + "tap PauseButton\nwait 5\nclick PauseDialog\ntap SoundButton\ntap ResumeButton\nwait 1\n"
                + "click PauseDialog\nkey Escape\nwait 1\nclick PauseDialog\ntap BackToMenuButton\nwait 5", dir);
            Assert.Single(Regex.Matches(output, "no active object named PauseDialog"));
            Assert.Contains("GA design: GameExit", output);
            Assert.Contains("[scene] LobbyScene", output);
            Assert.Contains("\"SoundOn\": 0", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")));

            // Quit settles the run's balance, saves and ends the player (no later command runs).
            string quit = PlayerRun.Run(FromMenu + Quit + "wait 1", DataDir());
            Assert.Contains("GA design: Total:Coins:NYC 1 = 500", quit);
            Assert.DoesNotContain("> wait 1\n", quit.Substring(quit.IndexOf("> tap QuitButton")));
        }

        [Fact]
        public void TappingAThrowsCrosshairInterceptsItForItsAwardAndUnstoppedThrowsHurtTheCar()
        {
            // The ambush at the stage's end (its hint closed): both zones' throwers throw at the car; each throw shows a crosshair.
            string ambush = FromMenu + "wait 15\nclick CameraControlButton0\nclick CameraControlButton1\ntap Car\n";
            // Taps every 0.1 s for 24 s: the first throw (at most 3 s of delay, then the throw) is caught before the
            // wave's first 5 s, the next some seconds later (the throwers hide for random spells).
            string taps = string.Concat(System.Linq.Enumerable.Repeat("wait 0.1\ntap CrossHair\n", 240));
            string output = PlayerRun.Run(ambush + taps + Quit);
            // An interception before the health award's time (the wave's first 5 s, then every 10 s) gives a money bag, else health.
            Assert.True(Regex.Matches(output, "no active object named CrossHair").Count < 239);
            Assert.True(Stat(output, "Score:Coins:") >= 5);
            Assert.True(Stat(output, "Score:Health") > 100);
            Assert.DoesNotContain("Exception", output);

            string untouched = PlayerRun.Run(ambush + "wait 12\n" + Quit);
            Assert.True(Stat(untouched, "Score:Health") < 100);
        }

        // With surpriseChance=1 the first barrels' kill drops a surprise instead of coins: a health box while
        // the shield is the only power-up the player has, else the surprise box (forceSurprise picks its power-up).
        const string FirstDrop = FromMenu + "tap BarrelStack01_267\nwait 0.2\n";

        [Fact]
        public void TappingAPickUpCollectsItAHealthBoxHealsAndASurpriseBoxStartsAPowerUp()
        {
            string health = PlayerRun.Run(FirstDrop + "tap HealthBox1_1107\nwait 1\n" + Quit, DataDir("surpriseChance=1\n"));
            Assert.Equal(120, Stat(health, "Score:Health"));
            // Without auto-collect a tap gathers the pick-ups around it.
            string manual = PlayerRun.Run(FirstDrop + "tap HealthBox1_1107\nwait 1\n" + Quit, DataDir("surpriseChance=1\nnoautocollect\n"));
            Assert.Equal(120, Stat(manual, "Score:Health"));

            string surprise = PlayerRun.Run(FirstDrop + "click PUIndicator\ntap SurpriseBox1_1114\nwait 1\nclick PUIndicator\n",
                DataDir("surpriseChance=1\nforceSurprise=Shield\n"));
            Assert.Single(Regex.Matches(surprise, "no active object named PUIndicator"));
            Assert.DoesNotContain("no active object named SurpriseBox1_1114", surprise);
        }

        [Theory]
        [InlineData("Shield", "ShieldEffect")]
        [InlineData("X2", null)]
        [InlineData("X3", null)]
        [InlineData("CoinsX2", null)]
        [InlineData("Magnet", null)]
        [InlineData("Monstrosity", "MonstrosityEffect")]
        [InlineData("Quake", "QuakeDust")]
        [InlineData("Darkness", "DarknessOverlay(Clone)")]
        [InlineData("LimoMania", null)]
        [InlineData("CrowFlock", "Main Camera/CrowFlock")]
        [InlineData("Freeze", "IceEffect")]
        public void EachPowerUpRunsForItsDurationThenEnds(string powerUp, string effect)
        {
            // Its indicator (and its effect) show while it runs: 10 s, after LimoMania's 2 s of car swapping. About 20 s into
            // the drive the ambush's hint pauses the game (the quake's dust still settling) until a tap.
            string probe = "click PUIndicator\n" + (effect != null ? "click " + effect + "\n" : "");
            string output = PlayerRun.Run(FirstDrop + "tap SurpriseBox1_1114\nwait 1\n" + probe + "wait 14\ntap Car\nwait 3\n" + probe,
                DataDir("surpriseChance=1\nforceSurprise=" + powerUp + "\n"));
            int shown = output.IndexOf("> wait 14");
            Assert.DoesNotContain("no active object", output.Substring(0, shown));
            Assert.Contains("no active object named PUIndicator", output.Substring(shown));
            if (effect != null) Assert.Contains("no active object named " + effect, output.Substring(shown));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AtZeroHealthSaveMeSpendsAGemToRefillElseTheGemStoreOrTheStageFails()
        {
            // From round 3 (calculated level 7) hits are not capped; a weak car (debug carHealth) dies at the
            // first barrels it meets. The Save Me dialog waits 3.5 s for its button.
            const string debug = "startStage=7\ncarHealth=0.1\n";
            string run = "wait 8\nclick TapToPlayButton\nwait 3\nclick GoButton\nwait 12\ntap Car\nwait 25\n";
            string dir = DataDir(debug);
            string saved = PlayerRun.Run(run + string.Concat(System.Linq.Enumerable.Repeat("wait 0.5\ntap SaveMeButton\n", 40)), dir);
            Assert.Contains("GA design: SaveMe:NYC 7:", saved);
            Assert.DoesNotContain(":gems=2:", Profile(dir));

            // With no gems the button offers the gem store, which answers unpaid; then time runs out.
            string poor = DataDir(debug);
            Directory.CreateDirectory(Path.Combine(poor, "profile"));
            string template = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "PRF.txt"));
            File.WriteAllText(Path.Combine(poor, "profile", "PRF"), template.Replace(":gems=2:", ":gems=0:"));
            string failed = PlayerRun.Run(run + string.Concat(System.Linq.Enumerable.Repeat("wait 0.5\ntap SaveMeButton\nclick BuyGemsButton\n", 40)), poor);
            Assert.Contains("GA design: CancelledGemPurchaseForSaveMe:InStore", failed);
            Assert.DoesNotContain("GA design: SaveMe:", failed);
            Assert.Contains("GA design: StageEnd:Failure:NYC 7", failed);
            Assert.Contains("[scene] GameOver", failed);
            Assert.DoesNotContain("Exception", failed);
        }
    }
}
