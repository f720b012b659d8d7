using Xunit;

namespace Game.Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartupSceneLoadsTheMainMenuAfterItsDelay()
        {
            string early = PlayerRun.Run("wait 2.5");
            Assert.Contains("[scene] StartupScene", early);
            Assert.DoesNotContain("[scene] MainMenu", early);

            string late = PlayerRun.Run("wait 3.5");
            Assert.Contains("[scene] MainMenu", late);

            // A debug file that sets one pool size twice is still read to its end.
            string twice = PlayerRun.Run("wait 3.5", PlayerRun.DataDir("pool.Coin1=5\npool.Coin1=6\n"));
            Assert.Contains("[scene] MainMenu", twice);
            Assert.DoesNotContain("Exception", twice);
        }
    }
}
