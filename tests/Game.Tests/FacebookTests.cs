using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>Facebook login and logout, the weekly race and the gifts, through the player and the sign-in stand-in.</summary>
    public class FacebookTests
    {
        // The menu loads after 3 s and is ready 1 s later; the inbox opens by itself with the daily bonus.
        const string Boot = "wait 7\n";

        static int Value(string profile, string key) =>
            int.Parse(Regex.Match(profile, ":" + key + "=(-?\\d+):").Groups[1].Value);

        /// <summary>
        /// A friends file in the data folder: the player (20001, score 0) and two friends, Ana (20002, 1200) and
        /// Ben (20003, 300), pending app requests, and a weekly contest that ends in three days.
        /// </summary>
        static Dictionary<string, string> Friends(string dir, string requests = "")
        {
            string end = DateTime.UtcNow.AddDays(3).ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'+0000'");
            string file = Path.Combine(dir, "friends.json");
            File.WriteAllText(file, "{ \"appId\": \"200000000000002\",\n"
                + " \"me\": { \"id\": \"20001\", \"name\": \"Test Player\", \"first_name\": \"Test\", \"score\": 0 },\n"
                + " \"friends\": [ { \"id\": \"20002\", \"name\": \"Ana Costa\", \"first_name\": \"Ana\", \"score\": 1200 },\n"
                + "   { \"id\": \"20003\", \"name\": \"Ben Okafor\", \"first_name\": \"Ben\", \"score\": 300 } ],\n"
                + " \"requests\": [ " + requests + " ],\n \"contestEndTime\": \"" + end + "\" }");
            return new Dictionary<string, string> { { "FB_FRIENDS_FILE", file } };
        }

        [Fact]
        public void ConnectChecksPermissionsGivesTheGemsOnceAndLogoutOnStatsShowsConnectAgain()
        {
            string dir = PlayerRun.NewDataDir();
            // Menu connect; on Stats log out (its button hides), connect again there and log out again.
            string output = PlayerRun.Run(Friends(dir), Boot + "click FacebookButton\nwait 1\nclick StatsButton\nwait 3\n"
                + "click LogoutFromFacebookButton\nwait 1\nclick LogoutFromFacebookButton\nclick FacebookButton\nwait 1\n"
                + "click LogoutFromFacebookButton\nwait 1", dir);

            Assert.Equal(2, Count(output, "FB Login 20001 (Test Player) scope=publish_actions,user_friends"));
            Assert.Equal(2, Count(output, "FB API GET me/permissions"));
            Assert.Equal(2, Count(output, "FB API GET me?fields=name,first_name,picture"));
            Assert.Equal(2, Count(output, "FB API GET me/apprequests"));
            Assert.Contains("FB API GET 200000000000002/scores", output);
            Assert.Equal(1, Count(output, "no active object named LogoutFromFacebookButton"));
            Assert.Equal(1, Count(output, "GA design: ConnectToFacebook"));
            Assert.Equal(4, Value(Profile(dir), "gems"));
            string prefs = File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json"));
            Assert.Contains("\"ConnectedToFacebook\": 1", prefs);
            Assert.Contains("\"User\": \"20001\"", prefs);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void WeeklyRaceConnectsFromTheLeaderboardShowsTheFriendsAndRefreshes()
        {
            string dir = PlayerRun.NewDataDir();
            // Not connected yet: the dialog offers to connect; then the table, contest and goals load, and a
            // friend's row (the top one) opens the gift view, whose Back returns to the table.
            string output = PlayerRun.Run(Friends(dir), Boot + "click LeadersButton\nwait 1\nclick ConnectToFacebookButton\nwait 2\n"
                + "click RefreshButton\nwait 2\nclick SendGiftsPanel\nwait 1\nclick BackButton\nwait 1", dir);

            Assert.DoesNotContain("no active object", output);
            Assert.Equal(2, Count(output, "FB API GET 200000000000002/scores?fields=user%7Bid,name,first_name,picture%7D,score"));
            Assert.Equal(2, Count(output, "GA design: ViewLeaderboard"));
            Assert.Contains("FB API GET weekly_contest?fields=data", output);
            Assert.Equal(4, Value(Profile(dir), "gems"));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void StageEndSubmitsTheRunsScoreAndTheGameOverLeaderboardLoadsIt()
        {
            string dir = PlayerRun.NewDataDir();
            // Connected, the first stage to its ambush's end; on game over the rank dialog closes first.
            string output = PlayerRun.Run(Friends(dir), Boot + "click FacebookButton\nwait 1\nclick TapToPlayButton\nwait 12\n"
                + "tap Car\nwait 22\nclick CameraControlButton0\nclick CameraControlButton1\ntap Car\nwait 40\nclick CloseDialog\nwait 1\n"
                + "click LeaderboardButton\nwait 2\nclick RefreshButton\nwait 1", dir);

            // The board score (0) plus the run's XP, posted after the stage's leaderboard reload.
            Match xp = Regex.Match(output, @"Score:XP = (\d+) ");
            Assert.True(int.Parse(xp.Groups[1].Value) > 0);
            Assert.Contains("FB API POST me/scores score=" + xp.Groups[1].Value + "\n", output);
            Assert.Contains("[scene] GameOver", output);
            Assert.DoesNotContain("no active object", output);
            Assert.Equal(2, Count(output, "GA design: ViewLeaderboard (area NYC 2)"));
        }

        [Fact]
        public void GiftToAFriendIsSentAsAnAppRequestAndPaidAfterIt()
        {
            string dir = PlayerRun.NewDataDir();
            // The top row is Ana's; the cheapest trick is the first button of the tricks panel.
            string output = PlayerRun.Run(Friends(dir), Boot + "click FacebookButton\nwait 1\nclick LeadersButton\nwait 1\n"
                + "click SendGiftsPanel\nwait 0.5\nclick TricksPanel/Grid/Button0\nclick DoSendGiftButton\nwait 1", dir);

            Assert.DoesNotContain("no active object", output);
            Assert.Matches(@"FB AppRequest \d+ to=20002 data=Trick;\w+ ", output);
            Assert.Contains("GA design: SentTrick:", output);
            Assert.True(Value(Profile(dir), "coins") < 500);
            Assert.DoesNotContain("Exception", output);

            // A trick picked while the send is in flight does not change the price paid for the sent one.
            string other = PlayerRun.NewDataDir();
            PlayerRun.Run(Friends(other), Boot + "click FacebookButton\nwait 1\nclick LeadersButton\nwait 1\n"
                + "click SendGiftsPanel\nwait 0.5\nclick TricksPanel/Grid/Button0\nclick DoSendGiftButton\nclick TricksPanel/Grid/Button1\nwait 1", other);
            Assert.Equal(Value(Profile(dir), "coins"), Value(Profile(other), "coins"));
        }

        [Fact]
        public void GiftTheCoinsDoNotCoverIsKeptAndTheLeaderboardReopensWithItAtTheMenu()
        {
            // A clear-text profile (debug switches) with no coins.
            string dir = DataDir(ClearText, t => t.Replace(":coins=500:", ":coins=0:"));

            // Not enough coins: the gift is parked; to the store and back, the menu reopens the gift view.
            string output = PlayerRun.Run(Friends(dir), Boot + "click FacebookButton\nwait 1\nclick LeadersButton\nwait 1\n"
                + "click SendGiftsPanel\nwait 0.5\nclick TricksPanel/Grid/Button0\nclick DoSendGiftButton\nwait 0.5\n"
                + "click NotEnoughCoinsDialog/CloseDialog\nwait 0.5\nclick BuyCoins\nwait 3\nclick BackButton\nwait 5\n"
                + "click DoSendGiftButton\nwait 0.5\nclick NotEnoughCoinsDialog/CloseDialog\nwait 0.5", dir);

            Assert.Contains("[scene] StoreScene", output);
            Assert.Equal(2, Count(output, "[scene] MainMenu"));
            Assert.DoesNotContain("no active object", output);
            Assert.DoesNotContain("FB AppRequest", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void IncomingGiftIsQueuedWithAMessageItsRequestDeletedAndItPlaysInTheNextRun()
        {
            string dir = PlayerRun.NewDataDir();
            string output = PlayerRun.Run(Friends(dir,
                "{ \"id\": \"77001\", \"from\": \"20003\", \"message\": \"A surprise\", \"data\": \"Treat;Shield\" },"
                + " { \"id\": \"77002\", \"from\": \"20002\", \"message\": \"Hi\", \"data\": \"Hello;there\" }"),
                Boot + "click FacebookButton\nwait 1", dir);

            // The gift's request is deleted; a request that is no gift stays.
            Assert.Equal(1, Count(output, "FB API DELETE 77001"));
            Assert.DoesNotContain("DELETE 77002", output);
            string profile = Profile(dir);
            Assert.Contains(":type=Treat;from=20003;fromDisplayName=Ben;giftName=Shield;", profile);
            Assert.Contains("textKey=messages_surprise_received", profile);

            // Next start, not connected: 10 to 11 s into the drive Ben's treat shows and turns the shield on.
            string run = PlayerRun.Run(Boot + "click TapToPlayButton\nwait 12\nclick ShieldEffect\ntap Car\nwait 14\n"
                + "click FriendGoodImage\nclick FriendEvilImage\nclick ShieldEffect\nwait 10\ntap Car\nwait 30", dir);
            Assert.Equal(1, Count(run, "no active object named ShieldEffect"));
            Assert.Contains("no active object named FriendEvilImage", run);
            Assert.DoesNotContain("no active object named FriendGoodImage", run);
            Assert.Contains("[scene] GameOver", run);
            Assert.DoesNotContain("giftName=Shield", Profile(dir));
            Assert.DoesNotContain("Exception", output + run);
        }
    }
}
