using System.IO;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>The game scene from the menu: world build, the drive, the waves and stages, the tutorial hints.</summary>
    public class GameSceneTests
    {
        // From the menu straight into the first stage (calculated level 1), or through the lobby's Go button.
        const string FromMenu = "wait 8\nclick TapToPlayButton\nwait 12\n";
        const string ThroughLobby = "wait 8\nclick TapToPlayButton\nwait 3\nclick GoButton\nwait 12\n";

        [Fact]
        public void LoadingTheGameSceneBuildsTheWorldAndReachesGameReady()
        {
            string output = PlayerRun.Run("wait 8\nclick TapToPlayButton\nwait 1\nclick Splash\nwait 11\nclick Splash");
            Assert.Contains("[scene] GameScene", output);
            Assert.Contains("StageStart:NYC 1", output);
            // The splash shows while the world builds and switches itself off once the game is ready.
            Assert.Equal(1, Count(output, "no active object named Splash"));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheCarStopsAtEachStagesRedLightGoesOnAtGreenAndReachesTheAmbush()
        {
            // From calculated level 5 on the traffic lights start red; the debug file starts at round 3.
            string dir = PlayerRun.NewDataDir();
            File.WriteAllText(Path.Combine(dir, "debug"), "startStage=7\n");
            string output = PlayerRun.Run(ThroughLobby + "tap Car\nwait 6\nclick TrafficLightLabel\nwait 10\nclick TrafficLightLabel\n"
                + "wait 20\nclick CameraControlButton0", dir);
            Assert.Contains("StageStart:NYC 7", output);
            // The countdown shows while the car waits at the red light and goes once it turns green.
            Assert.Equal(1, Count(output, "no active object named TrafficLightLabel"));
            Assert.DoesNotContain("no active object named CameraControlButton0", output);

            // Stage 2 of round 3: its light stands ahead of the car's start too.
            dir = DataDir("startStage=8\n");
            output = PlayerRun.Run(ThroughLobby + "tap Car\nwait 6\nclick TrafficLightLabel\nwait 10\nclick TrafficLightLabel", dir);
            Assert.Contains("StageStart:NYC 8", output);
            Assert.Equal(1, Count(output, "no active object named TrafficLightLabel"));
        }

        [Fact]
        public void TheFirstAmbushShowsItsHintsTakesCameraTapsAndEndsTheStageThenTheThirdStageMovesToTheNextRound()
        {
            string dir = PlayerRun.NewDataDir();
            // The first ambush opens with the rotation hint, paused (the zones' buttons on) until a tap. Zone 0 (left) attacks
            // first for 5 to 10 s, then after 1 s zone 1 (right) for 5 to 10 s: zone 1 attacks 11 s in, zone 0 not before 12 s.
            // The first throw brings the thrown-object hint, which follows it.
            string thrown = string.Concat(System.Linq.Enumerable.Repeat("wait 0.5\nclick ThrownTutorial(Clone)\n", 20));
            // Turned to zone 1, zone 0's button (no warning on it) lies where the weapon boxes were before the panel slid
            // away: a tap there is a touch on the game (an interception attempt), not a weapon choice. Zone 0 may attack
            // again from 12 s, so a second tap comes after the wave's 20 s, when the zones have stopped.
            string first = PlayerRun.Run(FromMenu + "tap Car\nwait 24\nclick CameraControlButton0\nclick CameraControlButton1\n"
                + "click AmbushRotationTutorial\nclick InterceptionAttempt\ntap Car\n" + thrown
                + "wait 1.2\ntap CameraControlButton1\nwait 0.2\ntap CameraControlButton1\nwait 2\nclick CameraControlButton1/bg\n"
                + "tap CameraControlButton0\nwait 4\ntap CameraControlButton0\nclick InterceptionAttempt\nclick AmbushRotationTutorial\nwait 20", dir);
            // The camera turned to zone 1 (its warning is off) and the tap on zone 0's place reached the game.
            Assert.Equal(1, Count(first, "no active object named CameraControlButton"));
            Assert.Contains("no active object named CameraControlButton1/bg", first);
            Assert.Equal(1, Count(first, "no active object named InterceptionAttempt"));
            Assert.Equal(1, Count(first, "no active object named AmbushRotationTutorial"));
            Assert.True(Count(first, "> click ThrownTutorial(Clone)") > Count(first, "no active object named ThrownTutorial(Clone)"));
            Assert.Matches(@"Ambush:Completion:HitCount = [1-9]", first);
            Assert.Contains("CompleteStage (area NYC 1)", first);
            Assert.Contains("[scene] GameOver", first);
            Assert.Contains("\"LastCompletedStage\": 1", Prefs(dir));
            Assert.Contains("\"TutorialMessagesShowed\": \"TutorialDropBombs;AmbushRotationTutorial;ThrownTutorial;\"", Prefs(dir));

            Assert.Contains("[scene] BonusScene", PlayerRun.Run(ThroughLobby + "tap Car\nwait 55", dir));
            Assert.Contains("StageEnd:Success:NYC 3", PlayerRun.Run(ThroughLobby + "tap Car\nwait 55", dir));
            // All the round's tasks are done: the next start is in the next round.
            Assert.Contains("(area NYC 4)", PlayerRun.Run("wait 8", dir));
        }

        [Fact]
        public void AWaveStartHintPausesUntilATouchAndIsNotShownAgain()
        {
            string dir = PlayerRun.NewDataDir();
            string first = PlayerRun.Run(FromMenu + "click TutorialDropBombs\nwait 30\nclick CameraControlButton0\n"
                + "tap Car\nwait 1\nclick TutorialDropBombs\nwait 25", dir);
            // Shown at the first wave's start; the game stays paused (no ambush) until the touch closes it.
            Assert.Equal(1, Count(first, "no active object named TutorialDropBombs"));
            Assert.Contains("no active object named CameraControlButton0", first);
            Assert.Contains("TutorialDropBombs;", Prefs(dir));

            string second = PlayerRun.Run(FromMenu + "click TutorialDropBombs\nwait 28\nclick CameraControlButton0", dir);
            Assert.Contains("no active object named TutorialDropBombs", second);
            Assert.DoesNotContain("no active object named CameraControlButton0", second);
        }
    }
}
