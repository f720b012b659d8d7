using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>Boot to "system ready" and the main menu's jobs, through the player.</summary>
    public class MainMenuTests
    {
        // The menu loads after 3 s, the route package is ready 1 s later, the inbox opens by itself ~2 s after.
        const string Boot = "wait 7\n";

        [Fact]
        public void BootReachesReadyAndTapToPlayStartsLevelOne()
        {
            string dir = PlayerRun.NewDataDir();
            string output = PlayerRun.Run(Boot + "click TapToPlayButton\nwait 2", dir);

            Assert.Contains("[scene] MainMenu", output);
            Assert.DoesNotContain("no active object named TapToPlayButton", output);
            Assert.Contains("[scene] GameScene", output);
            Assert.True(File.Exists(Path.Combine(dir, "NewYorkR1", "NewYorkR1.pb")));
            Assert.Contains("#Tasks#", Profile(dir));
            // Ads and analytics answer through the stand-ins and the flow goes on.
            Assert.Contains("GA design: StartApp", output);
            Assert.Contains("AdFrameworkEvent:Chartboost:CBDidFailToLoadInterstitial", output);
        }

        [Fact]
        public void TapToPlayAfterTheFirstLevelGoesToTheLobby()
        {
            // A clear-text profile (debug switches) whose first task is done: the player is on level 2.
            string dir = DataDir(ClearText, t => t.Replace("taskId=1101;state=NEW", "taskId=1101;state=ACHIEVED"));

            string output = PlayerRun.Run(Boot + "click TapToPlayButton\nwait 2", dir);

            Assert.Contains("[scene] LobbyScene", output);
            Assert.DoesNotContain("[scene] GameScene", output);
        }

        [Fact]
        public void LanguageAndSoundButtonsChangeAndKeepTheSettings()
        {
            string dir = PlayerRun.NewDataDir();
            PlayerRun.Run(Boot + "click LangButton\nwait 0.5\nclick FrenchButton\nwait 0.5\nclick SoundButton\nwait 0.5", dir);
            Assert.Contains("\"Language\": \"French\"", Prefs(dir));
            Assert.Contains("\"SoundOn\": 0", Prefs(dir));

            PlayerRun.Run(Boot + "click LangButton\nwait 0.5\nclick GermanButton\nwait 0.5\nclick SoundButton\nwait 0.5", dir);
            Assert.Contains("\"Language\": \"German\"", Prefs(dir));
            Assert.Contains("\"SoundOn\": 1", Prefs(dir));
        }

        /// <summary>
        /// The keys the screens hand to the game's localization (not-enough-coins dialog, difficulty and unlock
        /// buttons, splash tips, hints, gift view power-ups) are in every language file. The player prints no label
        /// text, so this loads the five files through C4Localization as the menu does.
        /// </summary>
        [Fact]
        public void EveryLanguageHasTheKeysTheScreensShow()
        {
            UnityEngine.Engine.PersistentDataPath = PlayerRun.NewDataDir();
            var go = new UnityEngine.GameObject("_Localization");
            go.SetActive(false);
            C4Localization loc = go.AddComponent<C4Localization>();
            loc.mainUIFont_ref = go.AddComponent<UIFont>();
            loc.arialUIFont_ref = go.AddComponent<UIFont>();
            go.SetActive(true);
            var keys = new List<string> { "general_not_enough_coins", "lobbyscene_unlock_now", "sites_difficulty_1", "sites_difficulty_2",
                "sites_difficulty_3", "tip_intercept", "tip_weapons", "tip_coins", "tutorial_tutorialdropbombs",
                "tutorial_ambushrotationtutorial", "tutorial_throwntutorial", "tutorial_tutorialattack" };
            foreach (string pu in new[] { "shield", "x2", "x3", "coinsx2", "magnet", "monstrosity", "quake", "darkness", "limomania", "crowflock", "freeze" })
                keys.AddRange(new[] { "powerup_" + pu, "powerup_" + pu + "_desc" });
            foreach (string language in new[] { "English", "French", "Spanish", "Russian", "German" })
            {
                loc.currentLanguage = language;
                Assert.Equal(language, loc.currentLanguage);
                foreach (string key in keys)
                    Assert.True(C4Localization.LocalizeWithParams(key) != key, language + " has no " + key);
            }
        }

        [Fact]
        public void InfoAndEmailButtonsOpenTheirTargets()
        {
            string output = PlayerRun.Run(Boot + "click InfoButton\nwait 0.5\nclick MoreGamesButton\nwait 0.5\nclick EmailBYW\nwait 0.5");
            Assert.Contains("GA design: ViewInfo", output);
            Assert.Contains("OpenURL: mailto:", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Theory]
        [InlineData("SettingsButton", "[scene] SettingsScene")]
        [InlineData("StatsButton", "[scene] StatsScene")]
        [InlineData("BuyCoins", "[scene] StoreScene")]
        [InlineData("ShopButton", "[scene] StoreScene")]
        [InlineData("MessagesButton", "GA design: ViewMessages")]
        public void MenuButtonsReachTheirScenesAndDialogs(string button, string expected)
        {
            string output = PlayerRun.Run(Boot + "click " + button + "\nwait 2");
            Assert.Contains(expected, output);
        }

        [Fact]
        public void EscapeClosesTheTopDialogThenQuits()
        {
            // The inbox opened by itself with the daily bonus; the info dialog goes on top of it.
            string output = PlayerRun.Run(Boot + "click InfoButton\nwait 0.5\nkey Escape\nwait 0.5\nkey Escape\nwait 0.5\nkey Escape\nwait 0.5\nclick SettingsButton\nwait 2");
            Assert.Equal(3, Count(output, "> key Escape"));
            Assert.DoesNotContain("> click SettingsButton", output);
        }

        [Fact]
        public void ProfileIsWrittenEncryptedAndReadBackOnTheNextStart()
        {
            string dir = PlayerRun.NewDataDir();
            PlayerRun.Run(Boot, dir);
            // Reading the inbox saves the profile again, with this start counted.
            PlayerRun.Run(Boot + "click MessagesButton\nwait 0.5\nkey Escape\nwait 0.5", dir);
            Assert.DoesNotContain("#Balance#", File.ReadAllText(Path.Combine(dir, "profile", "PRF")));
            Assert.Contains("launch_count=2", Profile(dir));

            // A swap file left by an interrupted save does not stop the next save.
            File.WriteAllText(Path.Combine(dir, "profile", "PRF.tmp4Del"), "");
            PlayerRun.Run(Boot + "click MessagesButton\nwait 0.5\nkey Escape\nwait 0.5", dir);
            Assert.Contains("launch_count=3", Profile(dir));

            // An unreadable file is replaced by the template, with the error dialog.
            File.WriteAllText(Path.Combine(dir, "profile", "PRF"), "not a profile!");
            string output = PlayerRun.Run(Boot, dir);
            Assert.Contains("GA design: UnreadablePRF", output);
            Assert.Contains("launch_count=1", Profile(dir));
            Assert.Contains("#Tasks#", Profile(dir));
        }

        [Fact]
        public void DailyBonusIsGivenOnceADay()
        {
            string dir = PlayerRun.NewDataDir();
            string first = PlayerRun.Run(Boot, dir);
            string second = PlayerRun.Run(Boot, dir);
            Assert.Contains("CoinBonusAwarded:daily1", first);
            Assert.DoesNotContain("CoinBonusAwarded", second);
            Assert.Equal(1, Count(Profile(dir), "type=CoinBonusUserMessage"));
        }
    }
}
