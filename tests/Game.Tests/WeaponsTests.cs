using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game scene's touch play: weapons, interceptions, pick-ups, power-ups, health and Save Me, pause.</summary>
    public class WeaponsTests
    {
        // Into the first stage; the tap on the car closes the first wave's hint. The first barrel stack
        // on the road is on screen a few seconds later.
        const string FromMenu = "wait 8\nclick TapToPlayButton\nwait 12\ntap Car\nwait 4\n";
        const string Quit = "tap PauseButton\nwait 1\ntap QuitButton\n";

        // A clear-text profile (debug switches), so the test can read what the game saved.
        static string DataDir(string debug = "")
        {
            string dir = PlayerRun.NewDataDir();
            File.WriteAllText(Path.Combine(dir, "debug"), "cleartextprfread\ncleartextprfwrite\n" + debug);
            return dir;
        }

        static string Profile(string dir) => File.ReadAllText(Path.Combine(dir, "profile", "PRF"));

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
            Assert.Equal(1, Regex.Matches(output, "no active object named PauseDialog").Count);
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
            // The ambush at the stage's end: both zones' throwers throw at the car; each throw shows a crosshair.
            string ambush = FromMenu + "wait 20\nclick CameraControlButton0\nclick CameraControlButton1\n";
            string taps = string.Concat(System.Linq.Enumerable.Repeat("wait 0.5\ntap CrossHair\n", 24));
            string output = PlayerRun.Run(ambush + taps + Quit);
            // The first interception after the wave's first 5 s gives health, the others a money bag.
            Assert.True(Regex.Matches(output, "no active object named CrossHair").Count < 23);
            Assert.True(Stat(output, "Score:Coins:") >= 5);
            Assert.True(Stat(output, "Score:Health") > 100);
            Assert.DoesNotContain("Exception", output);

            string untouched = PlayerRun.Run(ambush + "wait 12\n" + Quit);
            Assert.True(Stat(untouched, "Score:Health") < 100);
        }
    }
}
