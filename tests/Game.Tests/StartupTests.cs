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
        }
    }
}
