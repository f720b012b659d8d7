using UnityEngine;

namespace Player
{
    /// <summary>
    /// The weekly race dialog that the menu and the game-over screen open: the friends' score table (rows
    /// from their prefab, filled by the score tab once the leaderboard loads), the goals and prize panels,
    /// the gift view that sends a trick or treat to a friend, and its own buttons (their clicks go to the
    /// dialog by name).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>Gift buttons a panel of the gift view; buttons beyond the power-ups of their kind hide.</summary>
        const int GiftButtons = 6;

        static LeaderboardDialog BuildLeaderboardDialog(GameObject parent)
        {
            GameObject go = Obj("LeaderboardDialog", parent);
            LeaderboardDialog dialog = go.AddComponent<LeaderboardDialog>();
            dialog.timeLabel = Label("TimeLabel", go);
            dialog.totalCoins = Label("TotalCoins", go);
            dialog.trickOrTreatButton = Obj("TrickOrTreatButton", go);
            dialog.progressButton = Obj("ProgressButton", go);
            dialog.errorMessage = Obj("ErrorMessage", go);
            Label("ErrorText", dialog.errorMessage, "weeklyrace_connect_msg");
            Label("FreeCoinsText", dialog.errorMessage, "weeklyrace_connect_free_coins");
            Button("ConnectToFacebookButton", dialog.errorMessage, "general_connect");
            Obj("TableBG", go);
            Obj("BigBG", go);

            // The table lays its rows out in a grid inside a scrolled container that the dialog shows and hides.
            GameObject container = Obj("GridContainer", go);
            container.AddComponent<UIDraggablePanel>();
            GameObject grid = Obj("Grid", container);
            grid.AddComponent<UIGrid>();
            LeaderboardTable table = dialog.leaderboardTable = grid.AddComponent<LeaderboardTable>();
            table.maxEntryCount = 10;
            table.entryPrefab = Engine.CreateAsset("LeaderboardEntry", BuildLeaderboardEntry);
            table.sendGiftDialog = BuildSendGiftDialog(go);
            // The score tab, selected: it fills the table whenever the leaderboard loads.
            GameObject tab = Obj("ScoreSelector", go);
            Label("SelectorLabel", tab);
            dialog.leaderboardSelector = tab.AddComponent<LeaderboardSelector>();
            dialog.leaderboardSelector.table = table;
            dialog.leaderboardSelector.isSelected = true;

            GameObject goals = Obj("GoalsPanel", go);
            for (int i = 0; i < 3; i++)
            {
                GameObject goal = Obj("GoalPanel" + i, goals);
                goal.AddComponent<UIPanel>();
                Label("GoalLabel", goal);
            }
            GameObject bottom = Obj("BottomPanel", go);
            Obj("CurrentGoalPanel", bottom);
            Obj("ContestEndedPanel", bottom);
            GameObject prize = Obj("CurrentPrizePanel", go);
            Label("CurrentPrizelLabel", prize);
            GameObject prizeItem = Obj("PrizeItem0", prize);
            Label("CountLabel", prizeItem);
            Obj("ItemImage", prizeItem).AddComponent<UISprite>();
            Button("RefreshButton", go);
            GameObject invite = Button("InviteFriendsButton", go);
            Label("CoinsValue", Obj("FreeCoinsText", invite));
            Obj("Arrow", Obj("NoPlayingFriendsMessage", go));

            // Shown when a gift costs more coins than the player has; the gift stays parked until the next show.
            GUIDialog noCoins = Dialog<GUIDialog>("NotEnoughCoinsDialog", go);
            Label("Message", noCoins.gameObject, "general_not_enough_coins");
            noCoins.gameObject.FindChild("CloseDialog").AddComponent<DialogCloseButton>().dialog = noCoins;
            dialog.notEnoughCoinsDialog = noCoins;

            Button("CloseDialog", go).AddComponent<DialogCloseButton>().dialog = dialog;
            go.SetActive(false);
            return dialog;
        }

        /// <summary>
        /// One table row: position, name, picture, score, the car on the goal track with a target per goal,
        /// and the gift icon shown on friends' rows, whose click opens the gift view for that friend.
        /// </summary>
        static void BuildLeaderboardEntry(GameObject go)
        {
            go.AddComponent<LeaderboardEntry>();
            foreach (string name in new[] { "PositionLabel", "NameLabel", "RankLabel", "ScoreLabel" })
                Label(name, go);
            Obj("EntryBG", go).AddComponent<UISprite>();
            foreach (string name in new[] { "RankBG", "Picture", "CarIcon", "Crown", "Progress" })
                Obj(name, go);
            for (int i = 0; i < 3; i++)
                Obj("Target" + i, go).AddComponent<UISprite>();
            Obj("SendGiftsPanel", go).AddComponent<BoxCollider>();
        }

        /// <summary>
        /// The gift view: the friend's header, a grid of trick buttons and one of treat buttons, the picked
        /// gift, the send button with its price and the way back to the table. Hidden until a row is clicked.
        /// </summary>
        static SendGiftDialog BuildSendGiftDialog(GameObject parent)
        {
            GameObject go = Obj("SendGiftDialog", parent);
            SendGiftDialog send = go.AddComponent<SendGiftDialog>();
            GameObject header = Obj("HeaderPanel", go);
            Label("PlayerName", header);
            Obj("Picture", header).AddComponent<UITexture>();
            foreach (string panel in new[] { "TricksPanel", "TreatsPanel" })
            {
                GameObject grid = Obj("Grid", Obj(panel, go));
                for (int i = 0; i < GiftButtons; i++)
                {
                    GameObject button = Obj("Button" + i, grid);
                    button.AddComponent<BoxCollider>();
                    button.AddComponent<GiftButton>();
                    Obj("Icon", button).AddComponent<UISprite>();
                    Label("Price", button);
                    Label("Name", button);
                }
            }
            GameObject selected = Obj("SelectedGiftPanel", go);
            Obj("Unknown", selected);
            Obj("Icon", selected).AddComponent<UISprite>();
            Label("Text", selected);
            Label("Price", Button("DoSendGiftButton", go));
            Button("BackButton", go);
            go.SetActive(false);
            return send;
        }
    }
}
