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
        public void TheCarStopsAtARedLightGoesOnAtGreenAndReachesTheAmbush()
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
        }

        [Fact]
        public void TheAmbushEndsTheStageAndTheThirdStageMovesToTheNextRound()
        {
            string dir = PlayerRun.NewDataDir();
            string first = PlayerRun.Run(FromMenu + "tap Car\nwait 24\nclick CameraControlButton0\nclick CameraControlButton1\nwait 35", dir);
            Assert.DoesNotContain("no active object named CameraControlButton", first);
            Assert.Matches(@"Ambush:Completion:HitCount = [1-9]", first);
            Assert.Contains("CompleteStage (area NYC 1)", first);
            Assert.Contains("[scene] GameOver", first);
            Assert.Contains("\"LastCompletedStage\": 1", Prefs(dir));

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
