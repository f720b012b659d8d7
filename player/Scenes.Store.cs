using UnityEngine;

namespace Player
{
    /// <summary>
    /// The secondary screens reached from the menu: the store (packs, social items, sale panel), the
    /// player stats with the rename input and Facebook buttons, and the developer settings.
    /// </summary>
    public static partial class Scenes
    {
        static void StoreScene()
        {
            GameObject store = Obj("Store", ScreenUI());
            StoreUIHandler handler = store.AddComponent<StoreUIHandler>();
            handler.coinsLabel = Label("CoinsLabel", store);
            handler.gemsLabel = Label("GemsLabel", store);
            handler.salePanel = Obj("SalePanel", store).AddComponent<UIPanel>();
            handler.saleTimeLabel = Label("SaleTimeLabel", handler.salePanel.gameObject);
            handler.betaMessage = Label("BetaMessage", store).gameObject;
            handler.betaMessage.AddComponent<TweenScale>().enabled = false;
            handler.betaMessage.SetActive(false);
            handler.coinsAddedSound = Obj("CoinsAddedSound", store).AddComponent<AudioSource>();
            handler.coinsAddedSound.clip = Resources.Load<AudioClip>("Audio/coinsAdded");

            // One entry a pack of StoreManager.coinPacks (the remove-ads pack is sold from the menu),
            // then the social items; "click <Entry>/BuyItemButton" buys one.
            handler.uiItemsContainer = Obj("Items", store);
            UIFont font = Engine.CreateAsset("StoreFont", go => go.AddComponent<UIFont>()).GetComponent<UIFont>();
            for (int i = 0; i < 4; i++)
                StoreEntry("Pack" + i, handler.uiItemsContainer, StoreItemType.COIN_PACK, i, font);
            StoreEntry("FacebookLike", handler.uiItemsContainer, StoreItemType.FACEBOOK_LIKE, 0, font);
            StoreEntry("TwitterFollow", handler.uiItemsContainer, StoreItemType.TWITTER_FOLLOW, 0, font);
            StoreEntry("YoutubeSubscribe", handler.uiItemsContainer, StoreItemType.YOUTUBE_SUBSCRIBE, 0, font);
            Button("BackButton", store);
        }

        /// <summary>A store entry: name and amount labels, the buy button with its price label, and the
        /// sale panel (packs) or the consumed mark (social items).</summary>
        static void StoreEntry(string name, GameObject parent, StoreItemType type, int index, UIFont font)
        {
            GameObject go = Obj(name, parent);
            StoreUIItem item = go.AddComponent<StoreUIItem>();
            item.itemType = type;
            item.indexInStore = index;
            Label("item_name", go).font = font;
            Label("item_value", go).font = font;
            Label("BuyLabel", Button("BuyItemButton", go)).font = font;
            if (type == StoreItemType.COIN_PACK)
            {
                GameObject offer = Obj("SpecialOffer", go);
                Label("item_oldvalue", offer).font = font;
                Obj("item_line", offer).AddComponent<UISprite>().spriteName = "line";
            }
            else
            {
                Obj("consumed_image", go).AddComponent<UISprite>().spriteName = "consumed";
            }
        }

        static void StatsScene()
        {
            GameObject stats = Obj("Stats", ScreenUI());
            StatsUIHandler handler = stats.AddComponent<StatsUIHandler>();
            handler.rankLabel = Label("RankLabel", stats);
            handler.nextRankLabel = Label("NextRankLabel", stats);
            handler.scoreLabel = Label("ScoreLabel", stats);
            handler.coinsLabel = Label("CoinsLabel", stats);
            handler.gemsLabel = Label("GemsLabel", stats);
            handler.distanceLabel = Label("DistanceLabel", stats);
            handler.enemiesLabel = Label("EnemiesLabel", stats);
            // The name label is the rename input's own label ("type PlayerName <name>").
            handler.playerNameLabel = Label("PlayerName", stats);
            handler.playerNameLabel.gameObject.AddComponent<BoxCollider>();
            handler.nameInput = handler.playerNameLabel.gameObject.AddComponent<UIInput>();
            handler.nameInput.label = handler.playerNameLabel;
            handler.nameInput.maxChars = 20;
            handler.profileUITexture = Obj("ProfilePicture", stats).AddComponent<UITexture>();
            handler.facebookButton = Button("FacebookButton", stats, "general_connect").GetComponent<UIButton>();
            handler.facebookLogoutButton = Button("LogoutFromFacebookButton", stats).GetComponent<UIButton>();
            Button("BackButton", stats);
            handler.levelDebugPanel = Obj("LevelDebugPanel", stats);
            handler.levelDebugProfileText = Label("LevelDebugProfileText", handler.levelDebugPanel);
            Button("SwitchDebugProfileButton", handler.levelDebugPanel);
            Button("ApplyDebugProfileButton", handler.levelDebugPanel);
        }

        static void SettingsScene()
        {
            GameObject settings = Obj("Settings", ScreenUI());
            foreach (string name in new[] { "Save", "Cancel", "ClearCache" })
                Button(name, settings);
            // The address field is the label of its own input ("type InpServerAddress <address>").
            UILabel address = Label("InpServerAddress", settings);
            address.gameObject.AddComponent<BoxCollider>();
            address.gameObject.AddComponent<UIInput>().label = address;
            // Only the hosts that resolve to this machine are listed.
            Popup("Server List", settings, "Localhost", "Cloud Server");
            Popup("Route List", settings, "New York City - USA", "Rishon Holon - Israel", "Holon - Israel",
                "Paris - France", "Kineret - Israel", "Tel Aviv - Israel", "Sderot Rokah - Israel");
            Popup("Users List", settings, "<Default>", "Alex", "Blake", "Casey", "Dana", "Evan", "Finn", "Gale");
            Popup("Mode List", settings, "Yes", "No");
            Popup("GPS Mode List", settings, "Generated", "GPS");
            Popup("Cache Mode List", settings, "On", "Off");
            GameObject volume = Obj("VolSlider", settings);
            volume.AddComponent<BoxCollider>();
            volume.AddComponent<UISlider>().eventReceiver = settings;
            Obj("Thumb", volume).AddComponent<UISprite>().spriteName = "thumb";
            // Added last so its Start, which shows the stored settings, follows the popups' first
            // selection (the server list's would otherwise overwrite the shown address).
            settings.AddComponent<SettingEventHandler>();
        }

        static UIPopupList Popup(string name, GameObject parent, params string[] items)
        {
            GameObject go = Obj(name, parent);
            go.AddComponent<BoxCollider>();
            UIPopupList popup = go.AddComponent<UIPopupList>();
            popup.items.AddRange(items);
            popup.textLabel = Label("Label", go);
            popup.eventReceiver = parent;
            return popup;
        }

        /// <summary>A UI root with its NGUI camera, the shared message dialog (GUIObjects) and an
        /// anchor panel; returns the anchor.</summary>
        static GameObject ScreenUI()
        {
            GameObject root = NewUIRoot(true);
            GameObject anchor = Anchor(root);
            root.AddComponent<GUIObjects>().messageDialog = BuildMessageDialog(anchor);
            return anchor;
        }
    }
}
