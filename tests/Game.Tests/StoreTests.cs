using System;
using System.IO;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>Store, stats/rename, developer settings and GPS mode, reached from the menu through the player.</summary>
    public class StoreTests
    {
        // The menu loads after 3 s and is ready 1 s later; the inbox opens by itself with the daily bonus.
        const string Boot = "wait 7\n";

        /// <summary>A data folder whose PlayerPrefs hold the given settings (GameSettings' keys).</summary>
        static string DirWithPrefs(string ints, string floats, string strings)
        {
            string dir = PlayerRun.NewDataDir();
            File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"),
                "{ \"ints\": {" + ints + "}, \"floats\": {" + floats + "}, \"strings\": {" + strings + "} }");
            return dir;
        }

        // ---------------------------------------------------------------- J29 store

        [Fact]
        public void StoreSendsPacksToBillingAndPaysSocialItemsOnce()
        {
            string dir = PlayerRun.NewDataDir();
            string output = PlayerRun.Run(Boot + "click ShopButton\nwait 2\n" +
                "click Pack0/BuyItemButton\nwait 1\nclick Pack2/BuyItemButton\nwait 1\n" +
                "click FacebookLike/BuyItemButton\nwait 1\nclick FacebookLike/BuyItemButton\nwait 1\n" +
                "click YoutubeSubscribe/BuyItemButton\nwait 1\nclick BackButton\nwait 2", dir);

            Assert.Contains("[scene] StoreScene", output);
            Assert.Contains("GA design: StoreEntered:DefaultOffer:MainMenuShopButton", output);
            // The billing stand-in answers unpaid: nothing is credited and the contacting dialog closes.
            Assert.Contains("Soomla BuyItem coins_1000: not paid", output);
            Assert.Contains("Soomla BuyItem gems_10: not paid", output);
            Assert.Equal(1, Count(output, "OpenURL: http://links.example/facebook"));
            Assert.Contains("OpenURL: http://links.example/youtube", output);
            // 500 template coins + 100 for the like + 100 for the subscription, no gems bought.
            Assert.Contains(":coins=700:", Profile(dir));
            Assert.Contains(":gems=2:", Profile(dir));
            Assert.Contains("\"LikedFacebookPage\": 1", Prefs(dir));
            Assert.Contains("\"SubscribedYoutube\": 1", Prefs(dir));
            Assert.Contains("\"FollowedTwitter\": 0", Prefs(dir));
            Assert.Equal(2, Count(output, "[scene] MainMenu"));
        }

        [Fact]
        public void ThirdLaunchStartsASaleThatTheStoreShows()
        {
            string dir = PlayerRun.NewDataDir();
            string template = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "PRF.txt"));
            Directory.CreateDirectory(Path.Combine(dir, "profile"));
            File.WriteAllText(Path.Combine(dir, "profile", "PRF"),
                Utility.EncryptData(template.Replace("prf_version=2\n", "prf_version=2\nlaunch_count=2\n")));

            // An object that is not shown cannot be clicked: the sale panel shows only during a sale.
            string output = PlayerRun.Run(Boot + "click ShopButton\nwait 2\nclick SaleTimeLabel\nclick Pack1/BuyItemButton\nwait 1", dir);

            Assert.Contains("GA design: StoreEntered:ThreeLaunchesSale:MainMenuShopButton", output);
            Assert.DoesNotContain("no active object named SaleTimeLabel", output);
            Assert.Contains("Soomla BuyItem coins_5000: not paid", output);
            Assert.Contains("special_offer_id=ThreeLaunchesSale", Profile(dir));
            Assert.Contains(":coins=500:", Profile(dir));

            string noSale = PlayerRun.Run(Boot + "click ShopButton\nwait 2\nclick SaleTimeLabel");
            Assert.Contains("no active object named SaleTimeLabel", noSale);
        }

        // ---------------------------------------------------------------- J30 stats and rename

        [Fact]
        public void StatsRenameIsSavedAndPostedToTheProfileServer()
        {
            string dir = PlayerRun.NewDataDir();
            var (output, server) = RunWithProfileServer(null, Boot + "click StatsButton\nwait 2\n" +
                "click FacebookButton\nwait 3\ntype PlayerName Road Hero\nclick BackButton\nwait 3", dir);

            Assert.Contains("[scene] StatsScene", output);
            Assert.Contains("FB Login 10001 (Test Player)", output);
            Assert.Contains("GA design: ChangeName", output);
            Assert.Contains("updateplayer username=10001 displayName=Road Hero", server);
            Assert.Contains("\"PlayerNameSubmitted\": 1", Prefs(dir));
            Assert.Contains(":displayName=Road Hero:", Profile(dir));
            Assert.Equal(2, Count(output, "[scene] MainMenu"));
        }

        [Fact]
        public void StatsEmptyOrHiddenNameChangesNothing()
        {
            string dir = PlayerRun.NewDataDir();
            // Logged out, the name input is hidden; logged in, an emptied name is ignored.
            var (output, server) = RunWithProfileServer(null, Boot + "click StatsButton\nwait 2\ntype PlayerName Nobody\n" +
                "click FacebookButton\nwait 3\ntype PlayerName\nkey Escape\nwait 3", dir);

            Assert.Contains("no active object named PlayerName", output);
            Assert.DoesNotContain("ChangeName", output);
            Assert.DoesNotContain("updateplayer", server);
            Assert.Contains("\"PlayerNameSubmitted\": 0", Prefs(dir));
            Assert.Equal(2, Count(output, "[scene] MainMenu"));
        }

        // ---------------------------------------------------------------- J31 developer settings

        [Fact]
        public void SettingsSaveStoresTheFieldsClearsTheTileCacheAndReturns()
        {
            // The popups show the stored values (Casey = User3, death mode off) and Save writes them back
            // with the typed address. (Tile caching is left on: with it off, the next start would not
            // load the route package and the menu would not get ready.)
            string dir = DirWithPrefs("\"GameOver\": 0", "\"SystemVolume\": 0.25",
                "\"User\": \"User3\", \"Route\": \"NewYorkR1\", \"MovementMode\": \"GENERATED\"");
            Directory.CreateDirectory(Path.Combine(dir, "tiles", "77"));
            File.WriteAllText(Path.Combine(dir, "tiles", "77", "55.png"), "tile");

            string output = PlayerRun.Run(Boot + "click SettingsButton\nwait 2\nclick ClearCache\nwait 0.5\n" +
                "type InpServerAddress localhost\nclick Save\nwait 2", dir);

            Assert.Contains("[scene] SettingsScene", output);
            Assert.False(Directory.Exists(Path.Combine(dir, "tiles")));
            string prefs = Prefs(dir);
            Assert.Contains("\"SERVER_IP\": \"localhost\"", prefs);
            Assert.Contains("\"User\": \"User3\"", prefs);
            Assert.Contains("\"Route\": \"NewYorkR1\"", prefs);
            Assert.Contains("\"GameOver\": 0", prefs);
            Assert.Contains("\"EnableTileCaching\": 1", prefs);
            Assert.Contains("\"MovementMode\": \"GENERATED\"", prefs);
            // The volume saved is the listener's, which the sound manager has set to 1 (sound on).
            Assert.Contains("\"SystemVolume\": 1", prefs);
            Assert.Equal(2, Count(output, "[scene] MainMenu"));
        }

        [Fact]
        public void SettingsCancelReturnsWithoutSaving()
        {
            string dir = PlayerRun.NewDataDir();
            string output = PlayerRun.Run(Boot + "click SettingsButton\nwait 2\ntype InpServerAddress localhost\nclick Cancel\nwait 2", dir);

            Assert.Equal(2, Count(output, "[scene] MainMenu"));
            Assert.Contains("\"SERVER_IP\": \"127.0.0.1\"", Prefs(dir));
        }

        // ---------------------------------------------------------------- J36 GPS mode

        [Fact]
        public void GpsModeStartsLocationReplayButTheMenuNeverGetsReady()
        {
            // In GPS mode the boot starts the location replay instead of loading the route package, and
            // nothing reports the system ready: the menu keeps its loading label and never offers play.
            string dir = DirWithPrefs("", "", "\"MovementMode\": \"GPS\"");
            string output = PlayerRun.Run(Boot + "click TapToPlayButton\nclick SettingsButton\nwait 1", dir);

            Assert.Contains("[scene] MainMenu", output);
            Assert.Contains("no active object named TapToPlayButton", output);
            Assert.DoesNotContain("[scene] SettingsScene", output);
            Assert.False(File.Exists(Path.Combine(dir, "NewYorkR1", "NewYorkR1.pb")));
            Assert.Contains("\"MovementMode\": \"GPS\"", Prefs(dir));
        }
    }
}
