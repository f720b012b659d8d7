/*
 * Builds the main menu scene from code: it registers the loading overlay builder, makes the main
 * camera, then creates the persistent manager objects with their settings, runs the optional game
 * data hook, and finally builds the menu UI. Each manager is a new GameObject holding one
 * component, made by Manager<T>; several are parented under the GameManager object and the rest
 * sit at the scene root. The UI helpers Button, Label and Dialog make the NGUI pieces (collider,
 * sprite, localized label) that the menu, the dialogs and the other screens of this class share.
 * Setup order matters: GameSettings is created first and PersistentManagerData runs only after
 * every manager exists.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The main menu scene: the managers that live through scene loads (on a later load of the menu their
    /// copies destroy themselves through their created guards), the menu buttons, panels and dialogs.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Game-only Inspector data of the persistent managers built here (weapons, power-ups, waves,
        /// spawners, terrain...): another scene file may implement it; it runs before their Awake.
        /// </summary>
        static partial void PersistentManagerData();

        static void MainMenu()
        {
            // Only passes BuildLoadingAnimation as a callback under the name "LoadingAnimation";
            // the overlay is not built here.
            Resources.RegisterPrefab("LoadingAnimation", BuildLoadingAnimation);
            GameObject cam = Obj("Main Camera");
            // The "MainCamera" tag is what Unity's Camera.main looks up.
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            PersistentManagers();
            // Runs after PersistentManagers, so any fields it sets override the values assigned
            // there. If no declaration implements the partial method, the call does nothing.
            PersistentManagerData();
            MenuUI();
        }

        // ---------------------------------------------------------------- persistent managers

        static T Manager<T>(string name = null, GameObject parent = null) where T : Component
        {
            // With no name given, the object is named after the component type, so
            // Manager<GameManager>() makes an object called "GameManager". A given parent is
            // passed on to Obj.
            return Obj(name ?? typeof(T).Name, parent).AddComponent<T>();
        }

        static void PersistentManagers()
        {
            // GameSettings first: the Awakes run in this order and GameServerProxy/GameDirector read it.
            GameSettings settings = Manager<GameSettings>();
            // GameSettings fields are set right after it is created, before any other manager
            // exists.
            settings.StaticProfileData = false;
            settings.webServerURL = WebServerURL;

            // Managers with a created guard but no DontDestroyOnLoad live under the lasting GameManager.
            GameManager gm = Manager<GameManager>();
            // AdsActivator and SegmentTimer share the GameManager object itself rather than
            // getting child objects.
            gm.gameObject.AddComponent<AdsActivator>();
            gm.gameObject.AddComponent<SegmentTimer>();
            // Every manager below that passes keep as its parent becomes a child of the
            // GameManager object.
            GameObject keep = gm.gameObject;
            Manager<DebugManager>(null, keep);
            // One model a site ID, at the same index as in Prefabs.SiteIDs and loaded from
            // "Sites/<id>Model"; for example, an ID "X" loads "Sites/XModel".
            Manager<SiteCacheManager>(null, keep).siteModels = System.Array.ConvertAll(Prefabs.SiteIDs, id => Resources.Load<GameObject>("Sites/" + id + "Model"));
            Manager<GestureManager>(null, keep);
            Manager<WeaponManager>(null, keep);
            Manager<PUManager>(null, keep);
            Manager<HealthManager>(null, keep);
            Manager<CollectableManager>(null, keep);
            Manager<CarModelManager>(null, keep);
            UpgradeManager upgrades = Manager<UpgradeManager>(null, keep);
            // The price array below has five entries, one for each step up to this maximum of 5.
            upgrades.maxUpgradeValue = 5;
            upgrades.pricePerCurrentUpgradeLevel = new UpgradePrice[5];
            for (int i = 0; i < 5; i++)
                upgrades.pricePerCurrentUpgradeLevel[i] = new UpgradePrice { price = 500 << i, currency = InventoryItemCurrency.Coins };
            Manager<FuelManager>(null, keep);
            Manager<GeneralCarSpawner>(null, keep);
            Manager<ObstacleSpawner>(null, keep);
            Manager<AirplaneSpawner>(null, keep);
            // SetServerMode sets the navigation source at boot, so the navigator is needed from the menu on.
            Manager<Navigator>(null, keep);
            // Every CarSkin asks it for the scene's "Car" at Start, the lobby and car selection ones too.
            Manager<GameStaticConfigurator>(null, keep);

            // From here on, managers get no parent and sit at the scene root.
            Manager<GameDirector>();
            // Before the player manager: at game stop the run is banked first, then PlayerInfoLoader saves it.
            Manager<BalanceManager>();
            // Built by hand rather than through Manager<T> because one object carries two
            // components.
            GameObject player = Obj("PlayerManager");
            player.AddComponent<PlayerController>();
            player.AddComponent<PlayerInfoLoader>();
            Manager<NetworkInterface>();
            Manager<PrefabsParent>();
            Manager<ProfileManager>();
            Manager<RankManager>();
            Manager<InventoryManager>();
            Manager<TaskManager>();
            Manager<GameTaskMonitor>();
            Manager<ScoreManager>();
            Manager<GiftManager>();
            Manager<LeaderboardManager>();
            Manager<ProfileServerUpdater>();
            Manager<GameServerProxy>();
            Manager<GameWorldController>();
            Manager<LocationManager>();
            Manager<TerrainGen>();
            Manager<TrafficManager>();
            Manager<WaveManager>();
            Manager<WorldSetupManager>();

            MessageManager messages = Manager<MessageManager>();
            // Seven days is the message lifetime.
            messages.daysUntilMessageExpiration = 7;
            messages.autoOpenWindow = true;

            // Streak day n pays dailyBonusPerDay[n-1] times the rank's coin multiplier.
            Manager<BonusManager>().dailyBonusPerDay = new[] { 100, 150, 200, 250, 300, 400, 500 };

            LevelManager levels = Manager<LevelManager>();
            // Three levels a round, which matches the three level profiles below.
            levels.numberOfLevelsPerRound = 3;
            levels.maxDifficulty = 1;
            // One profile a stage of the route package; the second stage ends at the bonus wheel.
            levels.levelProfiles = new[]
            {
                new LevelProfile { level = "1", weatherId = "Clear" },
                new LevelProfile { level = "2", weatherId = "Clear", hasBonusWheel = true },
                new LevelProfile { level = "3", weatherId = "Clear" },
            };
            // The single round uses only "Clear", the one weather id defined for WeatherGen below.
            levels.roundProfiles = new[] { new RoundProfile { roundName = "Day", weatherIDs = new[] { "Clear" } } };
            // An empty array rather than null, so there are no stage completion messages.
            levels.stageCompletionMessages = new StageCompletionMessage[0];
            // Five ranks; the multiplier steps up from 1 to 3, giving 1, 1, 2, 2, 3.
            levels.coinMultiplierPerRank = new[] { 1, 1, 2, 2, 3 };

            Manager<WeatherGen>().weatherDefs = new[]
            {
                new WeatherDef
                {
                    // This id "Clear" is the one the level and round profiles above refer to; fog
                    // runs from 600 to 2000.
                    id = "Clear", displayName = "weather_clear", fogStart = 600, fogEnd = 2000,
                    ambientColor = Color.white, skyDomeMaterials = new[] { "Clear" }, FSEffect = new string[0],
                },
            };

            StoreManager store = Manager<StoreManager>();
            store.removeAdsItemIdSuffix = "removeads";
            // The first four packs are shown as store entries Pack0 to Pack3 by their index. The
            // fifth pack's itemId equals removeAdsItemIdSuffix.
            store.coinPacks = new[]
            {
                Pack("coins_1000", 1000, 0, 0.99f, "store_pkg_coins_small"),
                Pack("coins_5000", 5000, 0, 3.99f, "store_pkg_coins_big"),
                Pack("gems_10", 0, 10, 1.99f, "store_pkg_gems_small"),
                Pack("gems_50", 0, 50, 7.99f, "store_pkg_gems_big"),
                Pack("removeads", 0, 0, 1.99f, "storescene_remove_ads"),
            };
            // The social items pay 100 coins at a price of 0; the restore item pays nothing.
            store.facebookLikeItem = Pack("facebook_like", 100, 0, 0, "store_facebook_like");
            store.twitterFollowItem = Pack("twitter_follow", 100, 0, 0, "store_twitter_follow");
            store.youtubeSubscribeItem = Pack("youtube_subscribe", 100, 0, 0, "store_youtube_subscribe");
            store.restorePurchasesItem = Pack("restore_purchases", 0, 0, 0, "store_restore_purchases");

            FacebookManager facebook = Manager<FacebookManager>();
            facebook.contestObjectIDs = new[] { "weekly_contest" };
            facebook.freeCoinsForInvitingFriends = 200;
            facebook.freeGemsForConnect = 2;
            // A blank 64 by 64 texture.
            facebook.defaultPlayerTexture = new Texture2D(64, 64);
            // How long a contest score submit may take before the game offers a retry.
            facebook.defaultTimeout = 10;

            ContestManager contest = Manager<ContestManager>();
            // Three goals in ascending order of score; each gives TimeBomb1, 5, 10 or 20 of them.
            contest.goals = new[] { Goal(1000, 5), Goal(5000, 10), Goal(20000, 20) };

            SoundManager sound = Manager<SoundManager>();
            // Every AudioSource slot gets its own source playing the clip of the same name.
            foreach (FieldInfo f in typeof(SoundManager).GetFields())
            {
                if (f.FieldType == typeof(AudioSource))
                {
                    // Each source goes on its own child object named after the field, for example
                    // a field "jump" gets child "jump" with clip "Audio/jump".
                    AudioSource source = Obj(f.Name, sound.gameObject).AddComponent<AudioSource>();
                    source.clip = Resources.Load<AudioClip>("Audio/" + f.Name);
                    f.SetValue(sound, source);
                }
                else if (f.FieldType == typeof(AudioClip))
                {
                    // Clip-only fields get the clip with no source of their own.
                    f.SetValue(sound, Resources.Load<AudioClip>("Audio/" + f.Name));
                }
            }

            C4Localization loc = Manager<C4Localization>();
            // langs and names are parallel arrays: the same index gives the asset name and the
            // native display name.
            string[] langs = { "English", "French", "Spanish", "Russian", "German" };
            string[] names = { "English", "Français", "Español", "Русский", "Deutsch" };
            loc.languages = new TextAsset[langs.Length];
            loc.LangsData = new LocalData[langs.Length];
            for (int i = 0; i < langs.Length; i++)
            {
                loc.languages[i] = Resources.Load<TextAsset>(langs[i]);
                // For example, i = 1 loads TextAsset "French", shows "Français" and uses sprite
                // "flag_french". ToLowerInvariant keeps the sprite name independent of the device
                // culture.
                loc.LangsData[i] = new LocalData { localName = names[i], spriteName = "flag_" + langs[i].ToLowerInvariant() };
            }
            // Both font references are fresh UIFont components on child objects of the
            // localization manager.
            loc.mainUIFont_ref = Obj("MainUIFont", loc.gameObject).AddComponent<UIFont>();
            loc.arialUIFont_ref = Obj("ArialUIFont", loc.gameObject).AddComponent<UIFont>();
        }

        static CoinPackStoreItem Pack(string id, int coins, int gems, float price, string name)
        {
            // Arguments run id, coins, gems, price, then display key, so Pack("gems_10", 0, 10,
            // 1.99f, ...) sells 10 gems and no coins.
            return new CoinPackStoreItem { itemId = id, coinAmount = coins, gemAmount = gems, price = price, displayName = name };
        }

        static ContestGoal Goal(int score, int bombs)
        {
            // Every goal shares one prize name and provider; only the target score and the bomb
            // count differ.
            return new ContestGoal
            {
                targetScore = score,
                prize = new Prize
                {
                    prizeName = "weeklyrace_prize",
                    items = new[] { new PrizeItem { itemName = "TimeBomb1", amount = bombs, provider = "InventoryPrizeProvider" } },
                },
            };
        }

        /// <summary>The overlay GameDirector shows while a scene loads: a half-second fade.</summary>
        static void BuildLoadingAnimation(GameObject go)
        {
            go.AddComponent<UIPanel>();
            // The fade lasts half a second.
            go.AddComponent<TweenAlpha>().duration = 0.5f;
            go.AddComponent<LoadingAnimation>();
            Obj("LoadingLabel", go).AddComponent<UILabel>().text = "Please wait...";
            Obj("LoadingIcon", go).AddComponent<UISprite>().spriteName = "clock";
            Obj("LoadingImage", go).AddComponent<UISprite>();
            Obj("Dimmer", go).AddComponent<UISprite>();
        }

        // ---------------------------------------------------------------- menu UI

        static GameObject Button(string name, GameObject parent, string label = null)
        {
            GameObject go = Obj(name, parent);
            // The BoxCollider is what lets NGUI send clicks to the button.
            go.AddComponent<BoxCollider>();
            go.AddComponent<UIButton>();
            // The background sprite takes the button's own name, so every button name must also be
            // a sprite name, for example "SoundButton".
            Obj("Background", go).AddComponent<UISprite>().spriteName = name;
            if (label != null)
            {
                UILabel l = Obj("Label", go).AddComponent<UILabel>();
                l.text = label;
                // The localization key doubles as the label's starting text.
                l.gameObject.AddComponent<UILocalize>().key = label;
            }
            return go;
        }

        static UILabel Label(string name, GameObject parent, string key = null)
        {
            UILabel label = Obj(name, parent).AddComponent<UILabel>();
            // Without a key the label gets no UILocalize and keeps whatever text is set later.
            if (key != null) label.gameObject.AddComponent<UILocalize>().key = key;
            return label;
        }

        static void MenuUI()
        {
            GameObject root = NewUIRoot();
            GameObject anchor = Anchor(root);

            MessageDialog messageDialog = BuildMessageDialog(anchor);
            // The message dialog sits under the anchor, outside MainMenu, and is reached through
            // GUIObjects on the root.
            root.AddComponent<GUIObjects>().messageDialog = messageDialog;

            // ClickHandler listens to every collider under its object: the menu buttons, the language
            // panel and the dialogs whose close button is "CloseDialog".
            GameObject menu = Obj("MainMenu", anchor);
            GameObject loading = Label("LoadingLabel", menu, "general_loading").gameObject;
            GameObject tapToPlay = Button("TapToPlayButton", menu, "mainmenu_tap_to_play");
            // Tap-to-play starts hidden while the loading label shows; ClickHandler receives both
            // of them.
            tapToPlay.SetActive(false);
            // Tap-to-play comes first, then the ten named buttons, so allButtons holds 11 entries.
            // The sound, language and messages buttons are not in this list.
            var buttons = new List<GameObject> { tapToPlay };
            foreach (string name in new[] { "SettingsButton", "StatsButton", "LeadersButton", "InfoButton", "MoreGamesButton",
                "EmailBYW", "BuyCoins", "ShopButton", "FacebookButton", "NoAdsButton" })
                buttons.Add(Button(name, menu));
            GameObject soundButton = Button("SoundButton", menu, "mainmenu_sound_on");
            GameObject langButton = Button("LangButton", menu);
            Label("Label", langButton); // no key: ClickHandler writes the current language's own name here
            GameObject langPanel = Obj("LangPanel", menu);
            // Same order as the languages loaded for C4Localization.
            foreach (string name in new[] { "EnglishButton", "FrenchButton", "SpanishButton", "RussianButton", "GermanButton" })
                Button(name, langPanel);
            TweenPosition langTween = langPanel.AddComponent<TweenPosition>();
            langTween.duration = 0.3f;
            // The tween is disabled so it does not play when it is created; the panel itself
            // starts hidden.
            langTween.enabled = false;
            langPanel.SetActive(false);

            GameObject messagesButton = Button("MessagesButton", menu);
            Label("CountLabel", messagesButton);
            Obj("CountBG", messagesButton).AddComponent<UISprite>();
            GameObject envelope = Obj("FlyEnvelope", messagesButton);
            TweenPosition fly = envelope.AddComponent<TweenPosition>();
            // Group 2 marks the envelope's tween apart from other tweens.
            fly.tweenGroup = 2;
            fly.duration = 0.5f;
            fly.enabled = false;
            envelope.SetActive(false);
            messagesButton.AddComponent<ShowMessagesButton>();
            GameObject giftTip = Label("GiftMessageTip", messagesButton, "tutorial_gift_message").gameObject;
            giftTip.AddComponent<UIPanel>();
            giftTip.SetActive(false);

            GameObject saleTip = Button("SaleTip", menu, "tutorial_mainmenu_sale");
            saleTip.AddComponent<UIPanel>();
            saleTip.AddComponent<SaleTipUIHandler>().timeLabel = Label("TimeLabel", saleTip);
            saleTip.SetActive(false);
            TutorialManager tutorials = root.AddComponent<TutorialManager>();
            // The tip names match the names of their hidden panel objects.
            tutorials.messages = new[] { Tip("GiftMessageTip", giftTip), Tip("SaleTip", saleTip) };

            InfoDialog info = Dialog<InfoDialog>("InfoDialog", menu);
            info.versionLabel = Label("VersionLabel", info.gameObject);
            // Both dialogs are children of menu, so their "CloseDialog" buttons are under the
            // ClickHandler object.
            UserMessagesDialog inbox = BuildInbox(menu);

            ClickHandler click = menu.AddComponent<ClickHandler>();
            click.tapToPlayButton = tapToPlay;
            click.loadingLabel = loading;
            click.allButtons = buttons.ToArray();
            click.moreGamesButton = buttons.Find(b => b.name == "MoreGamesButton");
            // Both lookups go by the names in the loop above; renaming a button there makes Find
            // return null, and this line then throws.
            click.noAdsButton = buttons.Find(b => b.name == "NoAdsButton").GetComponent<UIButton>();
            click.soundButton = soundButton.GetComponent<UIButton>();
            click.langButton = langButton;
            click.langPanel = langPanel;
            click.langPanelTween = langTween;
            click.infoDialog = info;
            click.userMessagesDialog = inbox;
            // This dialog is built under the anchor, not under menu.
            click.leaderboardDialog = BuildLeaderboardDialog(anchor);
        }

        static TutorialMessage Tip(string name, GameObject panel)
        {
            // Start criteria CUSTOM with run level -1 and empty wave and item lists; pausing is
            // not required.
            return new TutorialMessage
            {
                name = name, messageObject = panel, runLevel = -1, applytoWaves = new string[0],
                affectedItemTypes = new string[0], startingCriteria = TutStartingCriteria.CUSTOM, requiresPause = false,
            };
        }

        /// <summary>A hidden dialog with a "CloseDialog" button.</summary>
        static T Dialog<T>(string name, GameObject parent) where T : GUIDialog
        {
            GameObject go = Obj(name, parent);
            T dialog = go.AddComponent<T>();
            Button("CloseDialog", go);
            // The object is hidden only after the close button is added, so it is built complete
            // but starts invisible.
            go.SetActive(false);
            return dialog;
        }

        static MessageDialog BuildMessageDialog(GameObject parent)
        {
            GameObject go = Obj("MessageDialog", parent);
            // GUIDialog and MessageDialog share one object; the close button gets the GUIDialog,
            // not the MessageDialog.
            GUIDialog dialog = go.AddComponent<GUIDialog>();
            MessageDialog md = go.AddComponent<MessageDialog>();
            md.titleLabel = Label("Title", go);
            md.messageLabel = Label("Message", go);
            md.iconSprite = Obj("Icon", go).AddComponent<UISprite>();
            // The icon's fade is disabled, so it does not run when the dialog is built.
            md.iconSprite.gameObject.AddComponent<TweenAlpha>().enabled = false;
            md.closeButton = Button("CloseButton", go).AddComponent<DialogCloseButton>();
            md.closeButton.dialog = dialog;
            md.okButton = Button("OkButton", go, "general_ok").AddComponent<DialogActionButton>();
            md.cancelButton = Button("CancelButton", go, "general_cancel").AddComponent<DialogActionButton>();
            go.SetActive(false);
            return md;
        }

        /// <summary>One inbox row: text, icon, time, new/done marks and the action button.</summary>
        static void BuildMessageEntry(GameObject go)
        {
            UserMessageEntry entry = go.AddComponent<UserMessageEntry>();
            // New messages show in white and read ones in gray.
            entry.newMessageColor = Color.white;
            entry.oldMessageColor = Color.gray;
            Label("MessageText", go);
            Label("TimeLabel", go);
            Label("DoneText", go);
            Obj("MessageIcon", go).AddComponent<UISprite>();
            Obj("DoneInd", go).AddComponent<UISprite>();
            Obj("NewInd", go).AddComponent<UISprite>();
            GameObject action = Obj("ActionButton", go);
            // The action button gets a collider so it can be clicked; it has no background sprite,
            // unlike Button.
            action.AddComponent<BoxCollider>();
            action.AddComponent<UserMessageActionButton>();
            Label("ActionLabel", action);
        }
    }
}
