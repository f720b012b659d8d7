/*
 * Builds three scenes in code by creating GameObjects and components and storing the ones each
 * scene's handler needs in its fields: the lobby, the site carousel and the car carousel. Each
 * scene method creates a UI root, adds its handler component, then fills it from shared builders
 * for cameras, preview cars, dialogs, carousel controls, map markers and shop cells. PreviewLayer
 * links the 3D parts: preview cameras render only that layer, and the preview cars and containers
 * are put on it. Both carousels run SelectionControls before any step that reads the anchor or
 * other controls it assigns.
 */
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The lobby (power-up shop grid, site and car panels) and the two carousels it opens: site selection
    /// and car selection.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Layer index, not a mask: PreviewCamera turns it into the culling mask 1 &lt;&lt; 13,
        /// which is 8192.
        /// </summary>
        const int PreviewLayer = 13; // PerspectiveCar: what the 3D preview cameras render

        static void LobbyScene()
        {
            GameObject lobby = Obj("Lobby", NewUIRoot(true));
            LobbyHandler handler = lobby.AddComponent<LobbyHandler>();

            GameObject scroll = Obj("PUPanel", lobby);
            scroll.AddComponent<UIDraggablePanel>();
            handler.puGrid = Obj("PUGrid", scroll).AddComponent<UIGrid>();
            // The grid starts a new row after three cells, so seven items fill rows of 3, 3 and 1.
            handler.puGrid.maxPerLine = 3;
            // The shop-cell prefab is built once as an asset by BuildInventoryCell and kept on the
            // handler; the grid is left empty here.
            handler.puSelectionPrefab = Engine.CreateAsset("PUSelection", BuildInventoryCell);

            handler.gridSelector = Obj("GridSelector", lobby);
            // Each tuple pairs a tab button's name with the item type that its
            // InventoryItemTypeSelector is given.
            foreach (var tab in new[] { ("WeaponsSelector", InventoryItemType.Weapon), ("PowerupsSelector", InventoryItemType.Powerup),
                ("UpgradesSelector", InventoryItemType.Upgrade) })
                Button(tab.Item1, handler.gridSelector).AddComponent<InventoryItemTypeSelector>().inventoryItemType = tab.Item2;

            handler.task = Label("TaskLabel", lobby);
            handler.taskDesc = Label("TaskDescLabel", lobby);
            handler.rankLabel = Label("RankLabel", lobby);
            handler.playerName = Label("PlayerName", lobby);
            handler.totalScore = Label("TotalScore", lobby);
            handler.totalCoins = Label("TotalCoins", lobby);
            handler.totalGems = Label("TotalGems", lobby);
            handler.stageLabel = Label("StageLabel", lobby);
            handler.weatherImage = Obj("WeatherImage", lobby).AddComponent<UISprite>();
            // These buttons are created, but none of them is stored in a handler field.
            foreach (string name in new[] { "GoButton", "HomeButton", "CarPanel", "BuyCoins", "MessagesButton", "FacebookButton" })
                Button(name, lobby);
            GameObject sitePanel = Button("SitePanel", lobby);
            Label("Title", sitePanel);
            Obj("SelectIcon", sitePanel);

            handler.notEnoughCoinsDialog = NotEnoughCoinsDialog(lobby);
            // Only the lobby's copy of the dialog gets an OK button; the copy made in
            // SelectionControls has just the message label.
            Button("OkButton", handler.notEnoughCoinsDialog.gameObject, "general_ok");
            handler.userMessagesDialog = BuildInbox(lobby);

            // The 3D preview: the chosen site's model goes into SiteContainer, the chosen car is painted in CarContainer/Car.
            handler.camera3D = PreviewCamera("Camera3D");
            // Unlike PUSelection, this asset is given no builder method, so nothing here adds
            // children to it.
            handler.gpsModelPrefab = Engine.CreateAsset("GPSModel", null);
            // The container is moved onto the preview layer so that Camera3D, which culls
            // everything else, can render it.
            Obj("SiteContainer").layer = PreviewLayer;
            GameObject cars = Obj("CarContainer");
            cars.layer = PreviewLayer;
            // The container gets a single preview car, named "Car", as its child.
            PreviewCar(cars);
        }

        static void SiteScene()
        {
            GameObject root = NewUIRoot(true);
            GameObject go = Obj("SiteSelection", root);
            SiteSelection handler = go.AddComponent<SiteSelection>();
            // Must run first: it sets the anchor, arrows, labels and dialog that the rest of the
            // site carousel relies on.
            SelectionControls(handler, root, go);
            handler.useSelectionArrows = true;

            // One card a site, named by site ID; each card carries its campaign map (the handler also
            // finds the maps as the children of "Items"). Site2 is a site the site cache does not offer.
            GameObject items = Obj("Items", go);
            // Only two cards are built, each named by its site ID and tagged with a route.
            foreach (var site in new[] { ("Site1", RouteEnum.NewYorkR1), ("Site2", RouteEnum.Paris) })
            {
                GameObject card = Obj(site.Item1, items);
                card.AddComponent<SiteItem>().routeType = site.Item2;
                card.AddComponent<SiteMap>();
                // The inner frame is scaled to 300 by 200 local units.
                Obj("FrameInner", card).transform.localScale = new Vector3(300, 200, 1);
                Label("DayLabel", card);
                // Each card gets markers Point1, Point2 and Point3.
                for (int i = 1; i <= 3; i++)
                    MapMarker(card, i);
            }

            GameObject difficulty = Obj("Difficulty", root);
            for (int i = 1; i <= 3; i++)
            {
                // x is (i − 2) × 120, so the three buttons sit at −120, 0 and 120, centred on the
                // row.
                GameObject button = Place(Button("Difficulty" + i, difficulty), (i - 2) * 120, 0);
                Obj("Dimmer", button).AddComponent<UISprite>();
                Label("Text", button, "sites_difficulty_" + i);
            }
            // The whole difficulty row then moves 120 units down, below the cards.
            difficulty.transform.localPosition = new Vector3(0, -120, 0);
            Place(Button("PlayButton", root), 300, -200);
            Place(Button("BackButton", root), -300, -200);

            handler.weatherPanel = Obj("WeatherPanel", root);
            handler.weatherSprite = Obj("WeatherSprite", handler.weatherPanel).AddComponent<UISprite>();
            handler.weatherLabel = Label("WeatherLabel", handler.weatherPanel);
            handler.shiftLabel = Label("ShiftLabel", handler.weatherPanel);
            handler.commentLabel = Label("CommentLabel", root);
        }

        static void CarSelectionScene()
        {
            GameObject root = NewUIRoot(true);
            // Created with no UI parent and put on the preview layer, so the 3D cars beneath it
            // are seen through the preview cameras rather than the UI camera.
            GameObject go = Obj("CarSelection");
            go.layer = PreviewLayer;
            CarSelection handler = go.AddComponent<CarSelection>();
            // Must come before the loop, because each CarItem copies handler.anchor, which this
            // call assigns.
            SelectionControls(handler, root, go);

            // One painted car a model, named after it; the handler sorts and spaces them by model index.
            GameObject items = Obj("Items", go);
            // One item is built for each entry in Prefabs.Cars, named after its model.
            foreach (var car in Prefabs.Cars)
            {
                GameObject itemGo = Obj(car.model, items);
                CarItem item = itemGo.AddComponent<CarItem>();
                item.anchor = handler.anchor;
                item.colors = car.colors;
                // The array matches the number of material names; Resources.Load returns null for
                // a name that has no asset under CarMaterials.
                item.materials = new Material[car.materials.Length];
                for (int i = 0; i < car.materials.Length; i++)
                    item.materials[i] = Resources.Load<Material>("CarMaterials/" + car.materials[i]);
                PreviewCar(itemGo);
            }

            handler.camera3D = PreviewCamera("Camera3D");
            // Both cameras cull the same layer, so each one renders only the preview content.
            handler.topmostCamera = PreviewCamera("TopmostCamera");
            handler.okButton = Place(Button("OkButton", root, "general_ok"), 0, -200);
            // The unlock button shares the OK button's position at (0, −200), and its price and
            // currency icons are children of it.
            handler.unlockButton = Place(Button("UnlockButton", root, "lobbyscene_unlock_now"), 0, -200);
            Label("PriceText", handler.unlockButton);
            Obj("CoinsIcon", handler.unlockButton).AddComponent<UISprite>();
            Obj("GemsIcon", handler.unlockButton).AddComponent<UISprite>();
            handler.lockedIcon = Obj("LockedIcon", root);
            handler.lockedIcon.AddComponent<UISprite>();
            // The scale tween is added disabled, so it does not play until the handler enables it.
            handler.lockedIcon.AddComponent<TweenScale>().enabled = false;
            Place(Button("ChangeColorButton", root), 300, -120);
            // Four colour buttons sit at x = (i − 1.5) × 120, which is −180, −60, 60 and 180, with
            // ChangeColorButton further right at 300.
            handler.colorButtons = new GameObject[4];
            for (int i = 0; i < handler.colorButtons.Length; i++)
            {
                handler.colorButtons[i] = Place(Button("ColorButton_" + i, root), (i - 1.5f) * 120, -120);
                Obj("bg", handler.colorButtons[i]).AddComponent<UISprite>();
            }
            handler.healthRating = Rating("HealthRating", root);
            handler.speedRating = Rating("SpeedRating", root);
        }

        // ---------------------------------------------------------------- shared pieces

        static Camera PreviewCamera(string name)
        {
            Camera cam = Obj(name).AddComponent<Camera>();
            // Shifting 1 by the layer index gives a mask with only the preview layer's bit set.
            cam.cullingMask = 1 << PreviewLayer;
            return cam;
        }

        /// <summary>A live copy of the car prefab named "Car" under parent.</summary>
        static void PreviewCar(GameObject parent)
        {
            // Every preview car, in the lobby and in each carousel item, is an instance of the
            // same "Cars/Car" prefab; per-model colours and materials are held on the CarItem.
            GameObject car = (GameObject)Object.Instantiate(Resources.Load("Cars/Car"));
            // Instantiate names a clone "Car(Clone)", so it is renamed to match the "Car" child
            // name.
            car.name = "Car";
            car.transform.parent = parent.transform;
            // Without the preview layer, the culling mask of the preview cameras would hide the
            // car.
            car.SetLayer(PreviewLayer);
        }

        /// <summary>Hidden "not enough coins" dialog with its close button and a store button.</summary>
        static GUIDialog NotEnoughCoinsDialog(GameObject parent)
        {
            GUIDialog dialog = Dialog<GUIDialog>("NotEnoughCoinsDialog", parent);
            // The dialog shows a single localised message with the key general_not_enough_coins.
            Label("Message", dialog.gameObject, "general_not_enough_coins");
            return dialog;
        }

        /// <summary>The carousel's anchor, arrows, labels, dialog and swipe area, shared by both selection scenes.</summary>
        static void SelectionControls(SelectionHandler handler, GameObject root, GameObject handlerGo)
        {
            // root must be a UIRoot built by NewUIRoot, or this field stays null.
            handler.uiRoot = root.GetComponent<UIRoot>();
            handler.anchor = Obj("SelectionAnchor", handlerGo).AddComponent<SelectionAnchor>();
            handler.rightButton = Place(Button("RightButton", root), 350, 0);
            handler.leftButton = Place(Button("LeftButton", root), -350, 0);
            handler.nameLabel = Label("NameLabel", root);
            handler.balanceLabel = Label("BalanceLabel", root);
            handler.gemsLabel = Label("GemsLabel", root);
            Place(Button("BuyCoins", root), 350, 200);
            handler.notEnoughCoinsDialog = NotEnoughCoinsDialog(root);
            // A full-screen collider behind the controls receives the swipes.
            GameObject swipe = Obj("SwipeReceiver", root);
            swipe.transform.localPosition = new Vector3(0, 0, 10);
            // A 1000 by 1000 local-unit box, one unit deep, so touches that miss a control still
            // land on a collider.
            swipe.AddComponent<BoxCollider>().size = new Vector3(1000, 1000, 1);
            // The field name is kept as spelled on the handler.
            handler.swipeReciever = swipe;
            // Each selection scene creates its own top-level EasyTouch object.
            Obj("EasyTouch").AddComponent<EasyTouch>();
        }

        /// <summary>Puts a control at a UI position (pixels from the screen centre), off the swipe area's centre.</summary>
        static GameObject Place(GameObject go, float x, float y)
        {
            // z is 0 for every control, in front of the swipe receiver, which sits at z = 10.
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        static RatingBar Rating(string name, GameObject parent)
        {
            GameObject go = Obj(name, parent);
            // The bar's foreground sprite child exists before the RatingBar component is added.
            Obj("RatingFG", go).AddComponent<UISprite>();
            return go.AddComponent<RatingBar>();
        }

        /// <summary>Campaign map point "Point&lt;i&gt;": label (tweened), icon and route segment.</summary>
        static void MapMarker(GameObject map, int index)
        {
            GameObject go = Obj("Point" + index, map);
            UILabel text = Label("Text", go);
            // The label gets both a scale tween and a colour tween.
            text.gameObject.AddComponent<TweenScale>();
            text.gameObject.AddComponent<TweenColor>();
            Obj("Icon", go).AddComponent<UISprite>();
            Obj("Route", go).AddComponent<UISprite>();
            go.AddComponent<MapPointMarker>();
        }

        /// <summary>One shop cell: the buy button and the labels, icons and bars that the lobby fills per item.</summary>
        static void BuildInventoryCell(GameObject go)
        {
            // The price, amount and currency icons are children of the buy button, not of the
            // cell.
            GameObject buy = Button("BuyPU", go);
            buy.AddComponent<BuyItemButton>();
            Label("PriceLabel", buy);
            Label("AmountLabel", buy);
            Obj("CoinsIcon", buy).AddComponent<UISprite>();
            Obj("GemsIcon", buy).AddComponent<UISprite>();
            foreach (string name in new[] { "LockedLabel", "RankLabel", "RankTitle", "UsageLabel", "CountLabel", "NameLabel", "LevelLabel", "DetailsLabel" })
                Label(name, go);
            // One of these sprite children is itself named "UISprite".
            foreach (string name in new[] { "LockedIcon", "RankImage", "AvailableInd", "CountBG", "UISprite" })
                Obj(name, go).AddComponent<UISprite>();
            GameObject bar = Obj("UpgradeBar", go);
            bar.AddComponent<UISprite>();
            // The filler is a child of the bar sprite, so it moves with the bar.
            Obj("UpgradeBarFiller", bar).AddComponent<UISprite>();
        }
    }
}
