/*
 * Builds the GameOver and BonusScene scenes, which Install's scene builder reaches through
 * reflection on their method names, and two dialog builders that other scenes share. GameOver
 * makes a UI root whose anchor holds the message dialog, the leaderboard dialog and the game-over
 * screen. On that screen, TAGameOver gets the result labels, panels and queued dialogs, and
 * GameOverHandler gets what it reacts to: the complete and failed objects, the name label, the
 * play button, the leaderboard and the inbox. The dialog helpers create each dialog under a parent
 * and return the component the caller stores. BonusScene builds a tap-to-spin screen and a
 * separate 3D wheel whose prize configs come from "Type amount" strings parsed by Wheel.
 */
using UnityEngine;

namespace Player
{
    /// <summary>
    /// After a run: the game-over screen (results, XP bar, queued goal/day/rank dialogs, buttons, inbox,
    /// leaderboard) and the bonus wheel; plus the builders other scenes share (inbox, score-submit error).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Install's SceneBuilder finds this private static method by its exact name, "GameOver",
        /// so renaming it stops the scene from being built.
        /// </summary>
        static void GameOver()
        {
            // With no argument, NewUIRoot leaves this camera untagged; only ScreenUI roots get the
            // MainCamera tag.
            GameObject anchor = Anchor(NewUIRoot());
            // The anchor's parent is the UI root, so GUIObjects sits on the root, as in ScreenUI,
            // while its message dialog hangs under the anchor.
            anchor.transform.parent.gameObject.AddComponent<GUIObjects>().messageDialog = BuildMessageDialog(anchor);
            // Built before the screen, the leaderboard dialog is the screen's sibling under the
            // anchor, not its child; the handler reaches it only through the field set below.
            LeaderboardDialog leaderboard = BuildLeaderboardDialog(anchor);

            // GameOverHandler listens to every collider under its object, dialogs included ("CloseDialog").
            GameObject screen = Obj("GameOverScreen", anchor);
            // Both components sit on the same screen object, and the handler shares the name label
            // and the leaderboard with TAGameOver's panels.
            TAGameOver over = screen.AddComponent<TAGameOver>();
            GameOverHandler handler = screen.AddComponent<GameOverHandler>();
            handler.leaderboardDialog = leaderboard;
            handler.Complete = Obj("Complete", screen);
            handler.Failed = Obj("Failed", screen);

            GameObject results = Obj("Results", screen);
            over.stageSuccessPanel = Obj("StageSuccessPanel", results);
            over.StageSuccessIcon = Obj("StageSuccessIcon", over.stageSuccessPanel).AddComponent<UISprite>();
            over.StageSuccessLabel = Label("StageSuccessLabel", over.stageSuccessPanel);
            over.StageSuccess = Label("StageSuccess", over.stageSuccessPanel);
            over.coinsPanel = Obj("CoinsPanel", results);
            over.Coins = Label("Coins", over.coinsPanel);
            over.GameXP = Label("GameXP", results);
            over.Enemies = Label("Enemies", results);
            over.Distance = Label("Distance", results);
            over.Health = Label("Health", results);
            over.Combos = Label("Combos", results);
            over.TotalScore = Label("TotalScore", results);
            // The scale tween starts disabled, so it does not run until a script enables it.
            over.TotalScore.gameObject.AddComponent<TweenScale>().enabled = false;
            over.CurrentRank = Label("CurrentRank", results);
            over.NextRank = Label("NextRank", results);
            over.Progress = Obj("Progress", results).AddComponent<UISprite>();
            over.bipSound = Obj("BipSound", results).AddComponent<AudioSource>();
            over.bipSound.clip = Resources.Load<AudioClip>("Audio/bip");

            // The name is an input field: typing into it changes the label the handler compares.
            GameObject nameInput = Obj("PlayerName", screen);
            nameInput.AddComponent<BoxCollider>();
            // One label serves as the input's label, TAGameOver.PlayerName and the handler's
            // playerNameLabel, so text typed with "type PlayerName <name>" reaches all three.
            nameInput.AddComponent<UIInput>().label = over.PlayerName = handler.playerNameLabel = Label("Label", nameInput);

            over.contestReminderLabel = Label("ContestReminderPanel", screen, "weeklyrace_connect_msg");
            // The collider makes the reminder label clickable, like the buttons.
            over.contestReminderLabel.gameObject.AddComponent<BoxCollider>();
            over.contestNotAvailableLabel = Label("ContestNotAvailableLabel", screen);
            over.contestStatusPanel = Obj("ContestStatusPanel", screen);
            Label("ContestScoreDigits", over.contestStatusPanel);
            Label("ContestTargetDigits", over.contestStatusPanel);
            Obj("FlagIcon", over.contestStatusPanel).AddComponent<UISprite>();

            over.buttonsPanel = Obj("ButtonsPanel", screen);
            // These buttons are stored nowhere; "click HomeButton" and similar commands find them
            // by name while they are active.
            foreach (string name in new[] { "HomeButton", "StatsButton", "LeaderboardButton", "MessagesButton", "FacebookButton", "BuyCoins" })
                Button(name, over.buttonsPanel);
            GameObject play = Button("PlayAgainButton", over.buttonsPanel);
            Label("ButtonLabel", play);
            handler.playButton = play.GetComponent<UIButton>();

            // These dialogs are created under the screen, so their colliders fall under the
            // handler's object.
            over.goalAchievedDialog = GoalDialog(screen);
            over.dayCompletedDialog = DayDialog(screen);
            over.newRankDialog = RankDialog(screen);
            handler.userMessagesDialog = BuildInbox(screen);
        }

        /// <summary>A hidden dialog with a "CloseDialog" button and the sound its OnEnable plays.</summary>
        static T SoundDialog<T>(string name, GameObject parent) where T : Component
        {
            // The clip path follows the dialog name; for example, "GoalAchievedDialog" loads
            // "Audio/GoalAchievedDialog".
            GUIDialog dialog = Dialog<GUIDialog>(name, parent);
            dialog.gameObject.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/" + name);
            // T is added to the same object as the GUIDialog and the AudioSource, and the caller
            // gets back the T, not the GUIDialog.
            return dialog.gameObject.AddComponent<T>();
        }

        static GoalAchievedDialog GoalDialog(GameObject parent)
        {
            GoalAchievedDialog goal = SoundDialog<GoalAchievedDialog>("GoalAchievedDialog", parent);
            goal.subtitleLabel = Label("Subtitle", goal.gameObject);
            goal.playerNameLabel = Label("PlayerNameLabel", goal.gameObject);
            goal.prizePanel = Obj("PrizePanel", goal.gameObject);
            Label("PrizeName", goal.prizePanel);
            // This makes two prize slots, PrizeItem0 and PrizeItem1, each with a count label and
            // an image.
            for (int i = 0; i < 2; i++)
            {
                GameObject item = Obj("PrizeItem" + i, goal.prizePanel);
                Label("CountLabel", item);
                Obj("ItemImage", item).AddComponent<UISprite>();
            }
            return goal;
        }

        static DayCompletedDialog DayDialog(GameObject parent)
        {
            DayCompletedDialog day = SoundDialog<DayCompletedDialog>("DayCompletedDialog", parent);
            Label("Title", day.gameObject);
            Label("NextDayLabel", day.gameObject);
            return day;
        }

        /// <summary>
        /// Unlike the sound dialogs, this one gets no AudioSource, and it returns the GUIDialog,
        /// not the RankNotificationDialog added to it.
        /// </summary>
        static GUIDialog RankDialog(GameObject parent)
        {
            GUIDialog dialog = Dialog<GUIDialog>("RankNotificationDialog", parent);
            RankNotificationDialog rank = dialog.gameObject.AddComponent<RankNotificationDialog>();
            rank.subtitleLabel = Label("Subtitle", dialog.gameObject);
            rank.rankLabel = Label("RankLabel", dialog.gameObject);
            rank.unlockedItemContainer = Obj("UnlockedItem", dialog.gameObject);
            rank.unlockedIndText = Label("UnlockedIndText", rank.unlockedItemContainer);
            rank.unlockedItemImage = Obj("UnlockedItemImage", rank.unlockedItemContainer).AddComponent<UISprite>();
            rank.unlockedItemText = Label("UnlockedItemText", rank.unlockedItemContainer);
            return dialog;
        }

        /// <summary>
        /// The messages inbox: a hidden dialog with a "CloseDialog" button (handled by the screen's click
        /// handler) and a grid list that adds one row a message. Any scene with a MessagesButton can use it.
        /// </summary>
        internal static UserMessagesDialog BuildInbox(GameObject parent)
        {
            // The inbox component is itself the dialog, so its list view and entry prefab hang
            // directly under the dialog object.
            UserMessagesDialog inbox = Dialog<UserMessagesDialog>("UserMessagesDialog", parent);
            GameObject list = Obj("List", inbox.gameObject);
            list.AddComponent<UIGrid>();
            inbox.listView = list.AddComponent<UserMessagesListView>();
            // The list view is capped at 20 entries.
            inbox.listView.maxEntries = 20;
            inbox.listView.entryPrefab = Engine.CreateAsset("UserMessageEntry", BuildMessageEntry);
            return inbox;
        }

        /// <summary>
        /// The dialog GUIProxy shows when the contest score could not be submitted in time: a label,
        /// "RetryButton" (resubmit) and "CloseButton" (give up and leave). Hidden until shown.
        /// </summary>
        internal static ScoreSubmitErrorDialog BuildScoreSubmitErrorDialog(GameObject parent)
        {
            GameObject go = Obj("ScoreSubmitErrorDialog", parent);
            // The object is deactivated before anything is added, so the dialog starts hidden.
            go.SetActive(false);
            UILabel label = Label("Message", go);
            GameObject retry = Button("RetryButton", go);
            Button("CloseButton", go);
            // Added after its buttons: its Awake binds the clicks of the colliders below it.
            go.AddComponent<GUIDialog>();
            ScoreSubmitErrorDialog dialog = go.AddComponent<ScoreSubmitErrorDialog>();
            // The three messages are stored as strings; the dialog and its label are what use
            // them.
            dialog.errorMessage = "gamescene_score_submit_error";
            dialog.noActiveRaceMessage = "gamescene_race_over";
            dialog.retryMessage = "gamescene_score_submit_retry";
            dialog.label = label;
            dialog.retryButton = retry.GetComponent<UIButton>();
            return dialog;
        }

        // ---------------------------------------------------------------- bonus wheel

        static void BonusScene()
        {
            // This root gets no GUIObjects or message dialog, unlike GameOver's.
            GameObject anchor = Anchor(NewUIRoot());
            GameObject screen = Obj("BonusScreen", anchor);
            BonusHandler handler = screen.AddComponent<BonusHandler>();
            // The spin button is not stored on the handler; "click TapToSpinButton" finds it by
            // name.
            Button("TapToSpinButton", screen);
            handler.collectButton = Button("CollectButton", screen);
            handler.selectedItemPanel = Obj("SelectedItemPanel", screen);
            handler.selectedItemPanel.AddComponent<TweenScale>().enabled = false;
            handler.selectedItemLabel = Label("ItemLabel", handler.selectedItemPanel);
            handler.selectedItemCountLabel = Label("CountLabel", handler.selectedItemPanel);
            handler.selectedItemSprite = Obj("ItemSprite", handler.selectedItemPanel).AddComponent<UISprite>();

            // The wheel lies in the XZ plane and turns about Y; the arrow points at the slot on +X.
            GameObject go = Obj("BonusWheel");
            BonusWheel wheel = handler.bonusWheel = go.AddComponent<BonusWheel>();
            GameObject disc = Obj("Wheel", go);
            disc.AddComponent<Spin>().enabled = false;
            Obj("Items", disc);
            // The arrow at x = 2.6 sits 0.6 beyond the item ring at radius 2, so it points just
            // past the slot on +X.
            Obj("Arrow", go).transform.localPosition = new Vector3(2.6f, 0f, 0f);
            wheel.itemDistanceFromCenter = 2f;
            wheel.itemY = 0.1f;
            // Turns a second over the spin (t from 0 to 1): fast, then slower, never 0 (the sound tick divides by it).
            wheel.spinCurve = AnimationCurve.Linear(0f, 2f, 1f, 0.1f);
            wheel.spinSound = Obj("SpinSound", go).AddComponent<AudioSource>();
            wheel.spinSound.clip = Resources.Load<AudioClip>("Audio/wheel_tick");
            // The registry holds one entry for each of the values 0 to 6, and each material path
            // uses the value's enum name, "BonusWheel/<name>".
            wheel.uiRegistry = new BonusWheelItemUI[7];
            for (int i = 0; i < 7; i++)
            {
                BonusWheelItemType type = (BonusWheelItemType)i;
                wheel.uiRegistry[i] = new BonusWheelItemUI { itemType = type, material = Resources.Load<Material>("BonusWheel/" + type) };
            }
            // Low ranks win mostly coins; above rank 3 any config (maxRank 0) with bigger prizes.
            wheel.wheelConfigs = new[]
            {
                Wheel(3, "Coins 100", "TimeBomb1 5", "Coins 250", "Gems 1", "Coins 150", "Landmine1 3", "Coins 500", "TNTCrate1 2"),
                Wheel(0, "Coins 300", "TNTCrate1 5", "Coins 750", "Gems 2", "Coins 500", "RoadBlast 2", "Coins 1000", "AirStrike 1"),
            };
            wheel.itemPrefab = Engine.CreateAsset("BonusWheelItem", item =>
            {
                item.AddComponent<BonusWheelItemObj>();
                Obj("Image", item).AddComponent<MeshRenderer>();
                Obj("Text", item).AddComponent<TextMesh>();
            });
        }

        /// <summary>A wheel config from "Type amount" prizes.</summary>
        static WheelConfig Wheel(int maxRank, params string[] prizes)
        {
            // Each prize string produces one item, in order, so an empty prize list gives an empty
            // wheel.
            BonusWheelItem[] items = new BonusWheelItem[prizes.Length];
            for (int i = 0; i < prizes.Length; i++)
            {
                // "Coins 100" splits into "Coins" and "100", which gives the Coins type and an
                // amount of 100. A string with no space fails when p[1] is read.
                string[] p = prizes[i].Split(' ');
                // Enum.Parse here matches names case-sensitively and throws on an unknown type,
                // and int.Parse throws on an amount that is not a number.
                items[i] = new BonusWheelItem { itemType = (BonusWheelItemType)System.Enum.Parse(typeof(BonusWheelItemType), p[0]), amount = int.Parse(p[1]) };
            }
            return new WheelConfig { maxRank = maxRank, items = items };
        }
    }
}
