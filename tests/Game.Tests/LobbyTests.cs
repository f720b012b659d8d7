/*
 * These tests drive the player with scripted commands from the main menu into the lobby and its
 * shop, site screen and car screen, then check what it printed and what it saved. Each data folder
 * holds a clear-text profile whose first task is already achieved, so tap-to-play opens the lobby
 * instead of a game. Every script starts with ToLobby, and Run appends a quit. Scene order is
 * checked by searching the output by position. After the run, Profile and Prefs read back the
 * saved files.
 */
using System;
using System.IO;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>The lobby shop, its exits, site selection and car selection, reached from the main menu.</summary>
    public class LobbyTests
    {
        // Menu ready after ~4 s; on level 2 "tap to play" opens the lobby.
        const string ToLobby = "wait 7\nclick TapToPlayButton\nwait 2\n";

        /// <summary>A data dir with a clear-text profile (debug switches) on level 2, holding the given coins.</summary>
        static string Level2DataDir(int coins = 500) =>
            DataDir(ClearText, t => t.Replace("taskId=1101;state=NEW", "taskId=1101;state=ACHIEVED")
                .Replace(":coins=500:", ":coins=" + coins + ":"));

        /// <summary>
        /// Level2DataDir keeps the template's 500 coins, so the armor upgrade spends all of them
        /// and the bomb for 10 must be refused.
        /// </summary>
        [Fact]
        public void LobbyUpgradesWithItsCoinsThenRefusesABombItCannotPay()
        {
            string dir = Level2DataDir();
            string output = PlayerRun.Run(ToLobby +
                "click UpgradesSelector\nclick BuyPU\n" +          // armor level 1 for all 500 coins
                "click WeaponsSelector\nclick BuyPU\n" +           // a bomb for 10: not enough coins, dialog
                "key Escape\n" +                                   // closes the dialog, stays in the lobby
                "wait 1\nkey Escape\nwait 2", dir);

            Assert.Contains("[scene] LobbyScene", output);
            Assert.Contains("GA design: PurchaseItem:UPGInitialHealth = 1", output);
            Assert.DoesNotContain("PurchaseItem:TimeBomb1", output);
            // The slice up to the second Escape must show no MainMenu load, which proves the first
            // Escape only closed the dialog. The menu may appear only from the first Escape
            // onward.
            int firstEscape = output.IndexOf("> key Escape");
            Assert.DoesNotContain("LoadScene:MainMenu", output.Substring(0, output.IndexOf("> key Escape", firstEscape + 1)));
            Assert.Contains("[scene] MainMenu", output.Substring(firstEscape));
            // Leaving saved the profile: coins spent, the upgrade's level and next price, the bombs untouched.
            string profile = Profile(dir);
            Assert.Contains(":coins=0:", profile);
            Assert.Contains("name=UPGInitialHealth;description=Armor;details=More health at the start;usage=1;", profile);
            // The [^\n]* keeps the match on the upgrade's own line, so the next price of 1000
            // belongs to UPGInitialHealth and not to a later item.
            Assert.Matches("name=UPGInitialHealth;[^\n]*price=1000;", profile);
            // The bombs keep the template's usage of 20 because the refused purchase changed
            // nothing.
            Assert.Contains("name=TimeBomb1;description=Time bomb;details=Explodes where it lands;usage=20;", profile);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void MenuLobbySiteLobbyCarLobbyPathBuysOnceIsRefusedOnceAndSaves()
        {
            string dir = Level2DataDir();
            string output = PlayerRun.Run(ToLobby +
                "click BuyPU\n" +                                  // a bomb: 500 -> 490 coins
                "click SitePanel\nwait 2\nclick BackButton\nwait 2\n" +
                "click CarPanel\nwait 2\nswipe left\n" +           // the SUV, locked, 1000 coins
                "click UnlockButton\nkey Escape\nkey Escape\nwait 2\n" +
                "click GoButton\nwait 2", dir);

            // The scenes are listed in the order the script visits them after the menu.
            string[] scenes = { "[scene] LobbyScene", "[scene] SiteScene", "[scene] LobbyScene", "[scene] CarSelectionScene",
                "[scene] LobbyScene", "[scene] GameScene" };
            // Each search starts just past the previous hit, so a scene found only earlier in the
            // output gives -1 and fails the assert.
            int at = output.IndexOf("[scene] MainMenu");
            foreach (string scene in scenes)
            {
                at = output.IndexOf(scene, at + 1);
                Assert.True(at > 0, scene + " missing or out of order:\n" + output);
            }
            // The bomb count goes from the template's 20 to 21, and the coins drop from 500 to
            // 490.
            Assert.Contains("GA design: PurchaseItem:TimeBomb1 = 21", output);
            // With 490 coins the 1000-coin SUV cannot be unlocked, so no car purchase is logged
            // and the SUV stays locked.
            Assert.DoesNotContain("PurchaseCar:", output);
            string profile = Profile(dir);
            Assert.Contains(":coins=490:", profile);
            Assert.Contains(":name=SUV;locked=True:", profile);
            // Both Escapes left the car screen without OkButton, so the saved selection is still
            // the template's truck.
            Assert.Contains(":selected_model=PickupTruck;selected_material=pickup_truck_light_blue:", profile);
        }

        [Fact]
        public void SiteSelectionMovesBetweenSitesAndKeepsTheRouteOfAnUnofferedSite()
        {
            string dir = Level2DataDir();
            string output = PlayerRun.Run(ToLobby + "click SitePanel\nwait 2\n" +
                "click LeftButton\n" +                             // first card: no left arrow
                "swipe left\nclick RightButton\n" +                // last card: no right arrow
                "swipe right\nclick RightButton\nwait 1\nclick LeftButton\nwait 1\nclick RightButton\nwait 1\n" +
                "click Difficulty2\nclick PlayButton\nwait 2", dir);

            Assert.Contains("no active object named LeftButton", output);
            Assert.Contains("no active object named RightButton", output);
            // Splitting on the phrase yields one more piece than there are hits. Exactly two hits
            // means every other arrow click found an active button.
            Assert.Equal(2, output.Split("no active object").Length - 1);
            Assert.Contains("[scene] LobbyScene", output.Substring(output.IndexOf("> click PlayButton")));
            // The chosen Paris card is not a site the cache offers: route and site stay, the difficulty is saved.
            string prefs = Prefs(dir);
            Assert.Contains("\"Difficulty\": 2", prefs);
            Assert.Contains("\"Route\": \"NewYorkR1\"", prefs);
            Assert.Contains("\"SiteID\": \"Site1\"", prefs);
            Assert.Contains("\"MovementMode\": \"GENERATED\"", prefs);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void CarSelectionUnlocksPaintsAndSavesTheCarButRefusesOneItCannotPay()
        {
            // With 1500 coins, the SUV at 1000 leaves 500, which is too little for the 5000-coin
            // Taxi. That explains the 500 checked at the end.
            string dir = Level2DataDir(1500);
            string output = PlayerRun.Run(ToLobby + "click CarPanel\nwait 2\n" +
                "swipe left\nclick UnlockButton\nclick ColorButton_1\n" +            // SUV for 1000, black
                "click RightButton\nwait 1\nclick UnlockButton\nclick CloseDialog\n" + // Taxi, 5000: refused
                "click LeftButton\nwait 1\nclick OkButton\nwait 2", dir);

            Assert.Contains("GA design: PurchaseCar:SUV", output);
            Assert.DoesNotContain("PurchaseCar:Taxi", output);
            // The selection is logged as the model and the chosen material joined by a double
            // underscore.
            Assert.Contains("GA design: SelectCar:SUV__suv_black", output);
            Assert.Contains("[scene] LobbyScene", output.Substring(output.IndexOf("> click OkButton")));
            string profile = Profile(dir);
            Assert.Contains(":coins=500:", profile);
            Assert.Contains(":selected_model=SUV;selected_material=suv_black:", profile);
            Assert.Contains(":name=SUV;locked=False:", profile);
            Assert.Contains(":name=Taxi;locked=True:", profile);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
