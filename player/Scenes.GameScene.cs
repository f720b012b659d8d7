/*
 * Builds the game scene in a fixed order: the sky, then the car with its camera rig and
 * helicopter, then the in-game managers with road and traffic-light data, then the HUD. GUIProxy
 * on the UI root is handed most of the labels, sliders, panels and dialogs as they are made, and
 * helpers such as HudPlace, WeaponItem, BuildSplash and GameTips each make one HUD part.
 * PersistentManagerData works on managers that already exist: it finds each one by type and fills
 * its prefab, wave and power-up fields, loading game prefabs by the names under which Prefabs
 * registers them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The game scene: the car rig under the moving camera container, the follow camera, the in-game
    /// managers and world builders, the HUD that GUIProxy binds and the loading splash; plus the game-only
    /// Inspector data of the persistent managers (pool folders, waves, spawner prefabs, power-ups).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Only calls the builders in turn; each one makes its objects at the scene root or under
        /// parents it creates itself.
        /// </summary>
        static void GameScene()
        {
            Obj("SkyDome").AddComponent<MeshRenderer>();
            CarRig();
            InGameManagers();
            Hud();
        }

        // ---------------------------------------------------------------- car and camera

        static void CarRig()
        {
            // The container travels along the route; the car and its parent only turn and animate.
            GameObject container = Obj("MainCameraContainer");
            // The follow camera targets this anchor; the helicopter anchor sits 120 up and 60 back
            // from the container.
            GameObject anchor = Obj("CameraAnchor", container);
            anchor.AddComponent<CameraAnchor>();
            Obj("HelicopterAnchor", container).transform.localPosition = new Vector3(0, 120, -60);
            GameObject angler = Obj("Car3dContainer", container);
            angler.AddComponent<Animation>();
            GameObject carGo = Obj("Car", angler);
            // Because the car is off the GUI layer, the main camera draws it, since that camera's
            // mask leaves out only GUI.
            carGo.layer = LayerMask.NameToLayer("PerspectiveCar");
            carGo.tag = "main_car_model";
            carGo.AddComponent<Animation>();
            carGo.AddComponent<Chasable>();
            // The damage overlay is a material built with a null shader.
            carGo.AddComponent<CarSkin>().damageMaterial = new Material((Shader)null);
            BoxCollider box = carGo.AddComponent<BoxCollider>();
            // The body stands on the road (its pivot at the wheels); shooters aim 12 units above the pivot.
            box.center = new Vector3(0, 8, 0);
            // A size of 12 by 16 by 24 around a centre raised by 8 spans y from 0 to 16, x from -6
            // to 6 and z from -12 to 12, so the box starts at the pivot.
            box.size = new Vector3(12, 16, 24);
            // A trigger box on a kinematic Rigidbody means overlaps are reported while code alone
            // moves the car and nothing gets pushed.
            box.isTrigger = true;
            carGo.AddComponent<Rigidbody>().isKinematic = true;
            Car car = carGo.AddComponent<Car>();
            car.rotateSmooth = 0.05f;
            car.bigHitDamageThreshold = 20;
            car.jumpEffectPrefab = Engine.CreateAsset("JumpEffect", null);
            car.monstrosityHitEffect = Engine.CreateAsset("Detonator-Carhit", null);
            // These effect children are made inactive, so they stay hidden until something
            // switches them on.
            foreach (string name in new[] { "EngineSmoke", "EngineFire", "Lights" })
                Obj(name, carGo).SetActive(false);
            car.tireSmokeA = Obj("TireSmokeA", carGo).AddComponent<ParticleSystem>();
            car.tireSmokeB = Obj("TireSmokeB", carGo).AddComponent<ParticleSystem>();
            // Reflection gives every public Car field of type AudioSource its own child, named
            // after the field, with an AudioSource; a new field of that type is filled without any
            // change here.
            foreach (var f in typeof(Car).GetFields())
                if (f.FieldType == typeof(AudioSource)) f.SetValue(car, Obj(f.Name, carGo).AddComponent<AudioSource>());
            // One body a model; CarSkin shows the one the player drives.
            GameObject models = Obj("ModelContainer", carGo);
            // Same seven names in the same order as Prefabs.Cars; each body gets an empty clip
            // registered under HitShake, so playing that name finds a clip.
            foreach (string model in new[] { "PickupTruck", "SUV", "Taxi", "Van1", "Coupe", "Hummer", "CopCar" })
            {
                GameObject body = Obj(model, models);
                body.AddComponent<MeshFilter>();
                body.AddComponent<MeshRenderer>();
                body.AddComponent<Animation>().AddClip(new AnimationClip(), "HitShake");
                body.AddComponent<CarScaleController>();
                body.AddComponent<IAmBodyMesh>();
            }
            // Child 0 is PickupTruck, the first body made, so it becomes the starting car3dBody.
            car.car3dBody = models.transform.GetChild(0).gameObject;

            // The follow camera: Camera.main's parent positions it around the anchor.
            GameObject rig = Obj("CameraPositioning");
            SmoothFollow follow = rig.AddComponent<SmoothFollow>();
            follow.target = anchor.transform;
            // A distance of 220 and a height of 260 match defaultGamePosition below; stopCurve is
            // an empty curve.
            follow.distance = 220;
            follow.height = 260;
            follow.stopCurve = new AnimationCurve();
            CameraPositioning positions = rig.AddComponent<CameraPositioning>();
            // Each preset is a distance, a height and an angle. The initial ones stand far back
            // and high at 600 and 900, and the front view uses a negative distance of -220 with
            // angle 180.
            positions.initialPosition1 = Pos(600, 900, 0);
            positions.initialPosition2 = Pos(600, 900, 0);
            positions.defaultGamePosition = Pos(220, 260, 0);
            positions.defaultFrontCameraPosition = Pos(-220, 260, 180);
            positions.airStrikePosition = Pos(300, 500, 0);
            positions.closerGamePosition = Pos(150, 180, 0);
            positions.gameOverPosition = Pos(260, 320, 0);
            positions.chasersPosition = Pos(160, 200, 0);
            positions.combinedInterceptionPosition = Pos(200, 240, 0);
            GameObject cam = Obj("Main Camera", rig);
            cam.tag = "MainCamera";
            Camera camera = cam.AddComponent<Camera>();
            camera.farClipPlane = 3000;
            // Clearing only the GUI bit lets the main camera draw every other layer, and the GUI
            // camera's mask sets only that bit, so each layer is drawn by exactly one of the two
            // cameras.
            camera.cullingMask = ~(1 << LayerMask.NameToLayer("GUI"));
            cam.AddComponent<AudioListener>();
            cam.AddComponent<CameraShaker>();

            // The helicopter stands at the scene root, not under the moving container, with two
            // fire particle children.
            GameObject heli = Obj("Helicopter");
            heli.AddComponent<SmoothFollow3D>();
            foreach (string name in new[] { "LeftFire", "RightFire" })
                Obj(name, heli).AddComponent<ParticleSystem>();
            heli.AddComponent<Helicopter>();
        }

        /// <summary>
        /// Packs the three numbers into one camera preset; the rig's position presets are the only
        /// place it is used.
        /// </summary>
        static CameraPosition Pos(float distance, float height, float angle)
        {
            return new CameraPosition { distance = distance, height = height, angle = angle };
        }

        // ---------------------------------------------------------------- in-game managers

        static void InGameManagers()
        {
            Manager<GameStaticConfigurator>();
            Manager<StateChangeEventManager>();
            Manager<InGameWorldBuilder>();
            PreGameWorldBuilder builder = Manager<PreGameWorldBuilder>();
            // Both reject lists start as empty arrays, not null; each tile takes at most 10
            // enrichments.
            builder.rejectListByPosition = new Vector2[0];
            builder.rejectListByName = new string[0];
            builder.defaultMaxEnrichmentsPerTile = 10;
            // A traffic light on each stage's road, 104 units ahead of where the car starts (40 before the stage's second route point).
            builder.localEnrichments = new[]
            {
                new LocalEnrichment { prefab = Resources.Load<GameObject>("TrafficLight"), position = new Vector3(1690, 0, 1800) },
                new LocalEnrichment { prefab = Resources.Load<GameObject>("TrafficLight"), position = new Vector3(1690, 0, 2568) },
                new LocalEnrichment { prefab = Resources.Load<GameObject>("TrafficLight"), position = new Vector3(2266, 0, 2760), surfaceAngle = 90 },
            };
            RoadGenerator roads = Manager<RoadGenerator>();
            // One asphalt material with a blank 256 by 256 texture serves both the normal road set
            // and the snow road set.
            Material asphalt = new Material((Shader)null) { name = "Asphalt", mainTexture = new Texture2D(256, 256) };
            roads.roadMaterials = new[] { asphalt };
            roads.roadMaterials_snow = new[] { asphalt };
        }

        // ---------------------------------------------------------------- HUD and splash

        static void Hud()
        {
            // NGUI's layout: the root scales an 800-unit-high virtual screen to the orthographic GUI camera's 2 units.
            GameObject root = Obj("UI Root");
            UIRoot uiRoot = root.AddComponent<UIRoot>();
            // With automatic off, manualHeight 800 fixes the virtual screen at 800 units high
            // whatever the window size.
            uiRoot.automatic = false;
            uiRoot.manualHeight = 800;
            root.layer = LayerMask.NameToLayer("GUI");
            GameObject uiCam = Obj("Camera", root);
            uiCam.layer = root.layer;
            Camera guiCamera = uiCam.AddComponent<Camera>();
            guiCamera.orthographic = true;
            // An orthographic size of 1 shows 2 units from top to bottom; near -10 and far 10 keep
            // objects on both sides of z 0 in view.
            guiCamera.orthographicSize = 1;
            guiCamera.nearClipPlane = -10;
            guiCamera.farClipPlane = 10;
            // Depth 1 makes this camera render after cameras of lower depth.
            guiCamera.depth = 1;
            guiCamera.cullingMask = 1 << root.layer;
            UICamera uiCamera = uiCam.AddComponent<UICamera>();
            // Four anchors under the GUI camera; the centre one keeps its default side and is the
            // one handed to GUIProxy.
            GameObject center = Obj("Anchor-Center", uiCam);
            UIAnchor centerAnchor = center.AddComponent<UIAnchor>();
            GameObject topLeft = Obj("Anchor-TopLeft", uiCam);
            topLeft.AddComponent<UIAnchor>().side = UIAnchor.Side.TopLeft;
            GameObject topRight = Obj("Anchor-TopRight", uiCam);
            topRight.AddComponent<UIAnchor>().side = UIAnchor.Side.TopRight;
            GameObject bottom = Obj("Anchor-Bottom", uiCam);
            bottom.AddComponent<UIAnchor>().side = UIAnchor.Side.Bottom;

            // GUIProxy on the root is handed each HUD part as it is made below.
            GUIProxy gui = root.AddComponent<GUIProxy>();
            gui.uiCamera = uiCamera;
            gui.centerAnchor = centerAnchor;
            gui.hudPanel = topLeft.AddComponent<UIPanel>();
            // All stats labels share one panel under the top-right anchor; the coin sprite also
            // gets an Animation.
            GameObject stats = Obj("StatsPanel", topRight);
            gui.scoreLabel = Label("ScoreLabel", stats);
            gui.coinsLabel = Label("CoinsLabel", stats);
            gui.diamondsLabel = Label("DiamondsLabel", stats);
            gui.coinsSprite = Obj("CoinsSprite", stats).AddComponent<UISprite>();
            gui.coinsSprite.gameObject.AddComponent<Animation>();
            gui.rankLabel = Label("RankLabel", stats);
            gui.waveLabel = Label("WaveLabel", stats);
            gui.clockLabel = Label("ClockLabel", stats);
            gui.speedLabel = Label("SpeedLabel", stats);
            gui.distanceLabel = Label("DistanceLabel", stats);
            gui.pauseLabel = Label("PauseLabel", stats);
            gui.debugLabel = Label("DebugLabel", stats);
            gui.healthSlider = Obj("HealthSlider", topLeft).AddComponent<UISlider>();
            gui.healthText = Label("HealthText", topLeft);
            // No heart panels: an empty array, not null.
            gui.heartPanels = new GameObject[0];
            gui.carProgressSlider = Obj("CarProgressSlider", topLeft).AddComponent<UISlider>();
            gui.carProgressLabel = Label("CarProgressLabel", topLeft);
            Obj("SpeedArrow", topLeft);
            Obj("FuelArrow", topLeft);

            GameObject taskProgress = Obj("TaskProgress", topLeft);
            gui.taskProgress = taskProgress.AddComponent<UISlider>();
            // The task popup sits under the centre anchor with four image sprites and a title, and
            // starts hidden; its scale tween is added disabled so it does not run by itself, and
            // TaskProgress is given the same popup.
            gui.taskPopup = Obj("TaskPopup", center);
            gui.taskPopup.AddComponent<WaveIntroMessage>();
            gui.taskPopup.AddComponent<TweenScale>().enabled = false;
            for (int i = 1; i <= 4; i++) Obj("Image" + i, gui.taskPopup).AddComponent<UISprite>();
            gui.taskTitleLabel = Label("TaskTitleLabel", gui.taskPopup);
            gui.taskPopup.SetActive(false);
            taskProgress.AddComponent<TaskProgress>().taskPopup = gui.taskPopup;

            // The failure and success views, the dimmer and the warning text; all of them except
            // the dimmer start hidden.
            gui.FailedTexture = Obj("FailedTexture", center).AddComponent<UITexture>();
            gui.FailedTexture.gameObject.SetActive(false);
            gui.successTexture = Obj("SuccessTexture", center);
            gui.successTexture.SetActive(false);
            gui.dimmer = Obj("Dimmer", center);
            gui.dimmer.AddComponent<UISprite>();
            gui.warningText = Label("WarningText", center);
            gui.warningText.gameObject.SetActive(false);
            // These are assets, not scene objects; the award asset is stored as its UISprite
            // component.
            gui.shortMessagePrefab = Engine.CreateAsset("ShortMessage", go => go.AddComponent<UILabel>());
            gui.puAwardPrefab = Engine.CreateAsset("PUAward", go => go.AddComponent<UISprite>()).GetComponent<UISprite>();
            gui.preGameSlider = Obj("PreGameSlider", center).AddComponent<UISlider>();
            // The combo labels are taken from the pool by these prefabs' names.
            gui.comboLabel2 = Resources.Load<GameObject>("2xCombo");
            gui.comboLabel3 = Resources.Load<GameObject>("3xCombo");
            gui.comboLabel4 = Resources.Load<GameObject>("4xCombo");
            gui.comboLabelSuper = Resources.Load<GameObject>("SuperCombo");

            // The ambush controls: one rotation button a zone and the warning signs over attack points.
            gui.cameraControlPanel = Obj("CameraControlPanel", center);
            // Four rotation buttons, each a GUI-layer collider with background and urgency
            // sprites, turning at 120 with damping 1 and holding its own alert AudioSource; all
            // start inactive.
            for (int i = 0; i < 4; i++)
            {
                GameObject b = Obj("CameraControlButton" + i, gui.cameraControlPanel);
                b.layer = root.layer;
                b.AddComponent<BoxCollider>();
                Obj("bg", b).AddComponent<UISprite>();
                Obj("urgency", b).AddComponent<UISprite>();
                CameraControlButton ccb = b.AddComponent<CameraControlButton>();
                ccb.rotationSpeed = 120;
                ccb.rotationDamping = 1;
                ccb.alertSound = b.AddComponent<AudioSource>();
                b.SetActive(false);
            }
            // Four warning signs, numbered 0 to 3 like the buttons, which also start inactive.
            for (int i = 0; i < 4; i++)
            {
                GameObject w = Obj("WarningSign" + i, gui.cameraControlPanel);
                w.AddComponent<UISprite>();
                w.AddComponent<WarningSign>();
                w.SetActive(false);
            }
            gui.cameraRightButton = Button("CameraRightButton", bottom);
            gui.cameraLeftButton = Button("CameraLeftButton", bottom);
            gui.cameraRightButton.layer = gui.cameraLeftButton.layer = root.layer;
            // CameraButton sits at (560, 250) under the top-right anchor; the right and left
            // buttons mirror each other at x 520 and -520, both at y -250 under the bottom anchor.
            HudPlace(Button("CameraButton", topRight), 560, 250);
            HudPlace(gui.cameraRightButton, 520, -250);
            HudPlace(gui.cameraLeftButton, -520, -250);

            gui.trafficLightLabel = Label("TrafficLightLabel", center);
            gui.trafficLightLabel.gameObject.SetActive(false);
            gui.trafficLightSprite = Obj("TrafficLightSprite", center).AddComponent<UISprite>();
            gui.trafficLightTimeIcon = Obj("TrafficLightTimeIcon", center).AddComponent<UISprite>();

            // Weapons, power-up and friend panels (bound here, driven by the weapons/power-up jobs).
            GameObject weapons = Obj("WeaponsPanel", bottom);
            weapons.AddComponent<TweenPosition>().enabled = false;
            // Hide plays the slide from where the panel sits (the origin) down off screen, its boxes too; Show plays it back.
            weapons.GetComponent<TweenPosition>().to = new Vector3(0, -200, 0);
            gui.weaponsPanel = weapons.AddComponent<WeaponsPanel>();
            // One box a weapon, fanned out from the (hidden) active weapon box: the first is the default weapon.
            var items = new List<Showable>();
            foreach (string weapon in new[] { "SimpleShot1", "TimeBomb1" })
            {
                // The count is taken before the item is added, so SimpleShot1 goes into
                // WeaponPanel1 and TimeBomb1 into WeaponPanel2.
                GameObject item = WeaponItem("WeaponPanel" + (items.Count + 1), weapons, weapon);
                item.AddComponent<Showable>();
                item.AddComponent<WeaponPanel>();
                items.Add(item.GetComponent<Showable>());
            }
            // With a null weapon, the active box gets no Selectable, and its sprite names come out
            // as just _box, since null concatenated with _box gives _box.
            gui.activeWeaponPanel = WeaponItem("ActiveWeaponPanel", bottom, null);
            gui.activeWeaponPanel.transform.localPosition = new Vector3(-600, -330, 0);
            // The toggler works on the two weapon boxes collected above.
            gui.activeWeaponPanel.AddComponent<ShowableMenuToggler>().items = items.ToArray();
            gui.activeWeaponPanel.AddComponent<ActiveWeaponPanel>();
            gui.activeWeaponPanel.SetActive(false);
            gui.weaponsShade = Obj("WeaponsShade", bottom);
            gui.powerupStatusPanel = Obj("PowerupStatusPanel", topLeft);
            gui.powerupIndicators = Obj("PowerupIndicators", topLeft);
            // The indicators sit at (-300, 330) with a gap of 10 between them; each indicator
            // asset has size 60 and alpha 1, with its scale tween idle.
            gui.powerupIndicators.transform.localPosition = new Vector3(-300, 330, 0);
            PowerupIndicators indicators = gui.powerupIndicators.AddComponent<PowerupIndicators>();
            indicators.hgap = 10;
            indicators.indicatorPrefab = Engine.CreateAsset("PUIndicator", go =>
            {
                go.AddComponent<UISprite>();
                go.AddComponent<TweenScale>().enabled = false;
                PUIndicator indicator = go.AddComponent<PUIndicator>();
                indicator.alpha = 1;
                indicator.size = 60;
            });
            // The friend panel holds the picture, the good and evil sprites (each with its own
            // sound), the speech bubble and the name label, and starts hidden.
            gui.friendPanel = Obj("FriendPanel", center);
            gui.friendPanel.AddComponent<UIPanel>();
            gui.friendPanel.AddComponent<TweenPosition>().enabled = false;
            gui.friendPanel.AddComponent<TweenAlpha>().enabled = false;
            gui.friendImage = Obj("FriendImage", gui.friendPanel).AddComponent<UITexture>();
            gui.friendGoodImage = Obj("FriendGoodImage", gui.friendPanel).AddComponent<UISprite>();
            gui.friendGoodImage.gameObject.AddComponent<AudioSource>();
            gui.friendEvilImage = Obj("FriendEvilImage", gui.friendPanel).AddComponent<UISprite>();
            gui.friendEvilImage.gameObject.AddComponent<AudioSource>();
            gui.friendBubble = Obj("FriendBubble", gui.friendPanel);
            gui.friendBubble.AddComponent<TweenScale>().enabled = false;
            gui.bubbleLabel = Label("BubbleLabel", gui.friendBubble);
            gui.friendNameLabel = Label("FriendNameLabel", gui.friendPanel);
            gui.friendPanel.SetActive(false);

            // Pause button and its dialog; the Save Me and gem dialogs.
            // Pause button and its dialog; the Save Me and gem dialogs (the paused game takes their taps on release).
            GameObject pause = HudPlace(Button("PauseButton", topRight), 600, 350);
            PauseHandler pauseHandler = pause.AddComponent<PauseHandler>();
            GameObject pauseDialog = Obj("PauseDialog", center);
            pauseHandler.dialog = pauseDialog.AddComponent<GUIDialog>();
            string[] pauseButtons = { "ResumeButton", "BackToMenuButton", "QuitButton" };
            for (int i = 0; i < pauseButtons.Length; i++)
                HudPlace(Button(pauseButtons[i], pauseDialog), 0, 200 - 120 * i);
            // HudPlace returns the button it places, so its UIButton can be read straight away.
            gui.soundButton = HudPlace(Button("SoundButton", pauseDialog), 0, -200).GetComponent<UIButton>();
            pauseDialog.SetActive(false);
            GameObject saveMe = Obj("SaveMeDialog", center);
            gui.saveMeDialog = saveMe.AddComponent<GUIDialog>();
            gui.saveMeBalanceLabel = Label("BalanceLabel", saveMe);
            gui.saveMeRemainingTimeSprite = Obj("RemainingTime", saveMe).AddComponent<UISprite>();
            HudPlace(Button("SaveMeButton", saveMe), 0, 0);
            saveMe.SetActive(false);
            GameObject gems = Obj("BuyGemsDialog", center);
            gems.AddComponent<GUIDialog>();
            // The gem dialog carries both a GUIDialog and a BuyGemsDialog, and the buy button,
            // label and price text are wired into the BuyGemsDialog.
            gui.buyGemsDialog = gems.AddComponent<BuyGemsDialog>();
            gui.buyGemsDialog.buyGemsButton = Button("BuyGemsButton", gems);
            Button("CloseButton", gems);
            gui.buyGemsDialog.label = Label("Label", gems);
            gui.buyGemsDialog.priceText = Label("PriceText", gems);
            gems.SetActive(false);
            gui.scoreSubmitErrorDialog = BuildScoreSubmitErrorDialog(center);

            GameObject splash = Obj("Splash", center);
            // The splash panel sits under the centre anchor, and BuildSplash fills it.
            gui.splashPanel = splash.AddComponent<UIPanel>();
            BuildSplash(splash);

            // _ObjLocator gets a top layer under the centre anchor and a popup-label asset;
            // GUIObjects gets the message dialog.
            _ObjLocator locator = root.AddComponent<_ObjLocator>();
            locator.topLayer = Obj("TopLayer", center);
            locator.scorePopupLabel = Engine.CreateAsset("ScorePopupLabel", go => go.AddComponent<UILabel>());
            root.AddComponent<GUIObjects>().messageDialog = BuildMessageDialog(center);

            root.AddComponent<TutorialManager>().messages = GameTips(center);
            // A scale of 2/800 = 0.0025 turns the 800-unit virtual height into the GUI camera's 2
            // units; for example, 350 virtual units become 0.875 world units.
            root.transform.localScale = Vector3.one * (2f / 800);
        }

        /// <summary>A GUI-layer button at a spot of the 800-unit-high virtual screen, its collider a finger's size.</summary>
        static GameObject HudPlace(GameObject button, float x, float y)
        {
            button.layer = LayerMask.NameToLayer("GUI");
            button.transform.localPosition = new Vector3(x, y, 0);
            // The button must already carry a BoxCollider for this line to resize; 140 by 90
            // virtual units comes to 0.35 by 0.225 world units at the root's scale.
            button.GetComponent<BoxCollider>().size = new Vector3(140, 90, 1);
            return button;
        }

        /// <summary>A weapon box: the sprites and count parts that Selectable switches.</summary>
        static GameObject WeaponItem(string name, GameObject parent, string weapon)
        {
            GameObject go = Obj(name, parent);
            go.layer = LayerMask.NameToLayer("GUI");
            go.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
            // All seven sprite parts take the weapon name plus _box, for example SimpleShot1_box.
            foreach (string part in new[] { "AvailableSprite", "UnavailableSprite", "SelectedBG", "AvailableBG", "UnavailableBG", "CountBG", "CountBG0" })
                Obj(part, go).AddComponent<UISprite>().spriteName = weapon + "_box";
            Label("CountLabel", go);
            // Only a real weapon gets a Selectable; its itemName is the same prefab name that
            // WeaponManager lists.
            if (weapon != null) go.AddComponent<Selectable>().itemName = weapon;
            return go;
        }

        /// <summary>The loading screen: the turning globe, a tip, the progress bar and a wandering cross.</summary>
        static void BuildSplash(GameObject splash)
        {
            GameObject earth = Obj("Earth", splash);
            // Both alpha tweens start disabled; the background's tween lasts 1.
            earth.AddComponent<TweenAlpha>().enabled = false;
            GameObject back = Obj("BackGround", splash);
            back.AddComponent<TweenAlpha>().enabled = false;
            back.GetComponent<TweenAlpha>().duration = 1f;
            GameObject cross = Obj("Cross", splash);
            TweenPosition crossTween = cross.AddComponent<TweenPosition>();
            crossTween.duration = 2f;
            Splash s = splash.AddComponent<Splash>();
            // When the cross tween of length 2 finishes, it sends CrossMoved to the splash object,
            // which holds the Splash component.
            crossTween.eventReceiver = splash;
            crossTween.callWhenFinished = "CrossMoved";
            s.msgLabel = Label("MsgLabel", splash);
            s.counterLabel = Label("CounterLabel", splash);
            GameObject globeGo = Obj("Globe", splash);
            GameObject c1 = Obj("Container1", globeGo);
            // The globe model is nested two containers deep under Globe, and the location display
            // sits beside them.
            Obj("GlobeModel", Obj("Container2", c1)).AddComponent<Animation>();
            GameObject display = Obj("LocationDisplay", globeGo);
            Obj("LocationIndicator", display).AddComponent<TweenAlpha>().enabled = false;
            Label("LocationLabel", display).gameObject.AddComponent<TweenAlpha>().enabled = false;
            s.globe = globeGo.AddComponent<Globe>();
            GameObject tips = Obj("TipPanel", splash);
            Label("TipLabel", tips);
            TipPanel tipPanel = tips.AddComponent<TipPanel>();
            // Three tip keys for the tip panel to choose from.
            tipPanel.allTips = new[] { "tip_intercept", "tip_weapons", "tip_coins" };
            s.tipPanel = tipPanel;
            GameObject bar = Obj("ProgressBar", Obj("Progress", splash));
            s.progressBar = bar.AddComponent<UISlider>();
        }

        /// <summary>The in-game hints: the first-wave and ambush-rotation ones pause until a touch, the thrown-object one follows a throw for 3 s.</summary>
        static TutorialMessage[] GameTips(GameObject parent)
        {
            var tips = new List<TutorialMessage>();
            foreach (string name in new[] { "TutorialDropBombs", "AmbushRotationTutorial", "ThrownTutorial", "TutorialAttack" })
            {
                // Each tip is a label keyed with tutorial_ plus the lowercased name, for example
                // tutorial_tutorialdropbombs; it gets its own UIPanel and starts hidden.
                GameObject panel = Label(name, parent, "tutorial_" + name.ToLowerInvariant()).gameObject;
                panel.AddComponent<UIPanel>();
                panel.SetActive(false);
                // All four start as custom-started tips that end after a single timeout of 3 and
                // pause the game.
                tips.Add(new TutorialMessage
                {
                    name = name, messageObject = panel, runLevel = -1, applytoWaves = new string[0],
                    affectedItemTypes = new string[0], startingCriteria = TutStartingCriteria.CUSTOM,
                    endingCriteria = TutEndingCriteria.TIMEOUT, timeOutLength = 3, timeOutCount = 1, requiresPause = true,
                });
            }
            // Only the first tip starts by itself, 1 after a SimpleLandWave begins; that is the
            // name of the wave object made in PersistentManagerData.
            tips[0].startingCriteria = TutStartingCriteria.WAVE_START;
            tips[0].applytoWaves = new[] { "SimpleLandWave" };
            tips[0].timeFromWaveStart = 1f;
            return tips.ToArray();
        }

        // ---------------------------------------------------------------- persistent managers' game data

        static partial void PersistentManagerData()
        {
            // The pools' folders live under the lasting PrefabsParent, since the pools are filled at boot.
            GameObject parent = GameObject.Find("PrefabsParent");
            // Thirteen folder objects are created under PrefabsParent.
            foreach (string dir in new[] { "ENEMIES", "BOMBS", "BOMBS-INFERNO", "EXPLOSIONS-MAIN", "EXPLOSIONS-OTHER", "COINS",
                "TILES", "BUILDINGS", "TRAFFIC-LIGHTS", "TREES", "ROADVECTORS", "LANDMARKS", "OTHER" })
                Obj(dir, parent);

            // Each manager below is found by type among the objects already in the scene, not
            // created here.
            Navigator navigator = Object.FindObjectOfType(typeof(Navigator)) as Navigator;
            navigator.stageEndFlagPrefab = Engine.CreateAsset("StageEndFlag", null);

            TerrainGen terrain = Object.FindObjectOfType(typeof(TerrainGen)) as TerrainGen;
            terrain.terrainAtlas = "Atlas";
            terrain.terrainAtlas_snow = "AtlasSnow";
            // Both lookup textures are blank 16 by 16 textures; the atlases are named by string,
            // and the shaders are looked up by name.
            terrain.lookupTex = new Texture2D(16, 16);
            terrain.wlookupTex = new Texture2D(16, 16);
            terrain.terrainShader = Shader.Find("Terrain/Blender");
            terrain.waterShader = Shader.Find("Terrain/Water");
            terrain.tileMesh = new Mesh();

            HealthManager health = Object.FindObjectOfType(typeof(HealthManager)) as HealthManager;
            health.baseInitialHealth = 100;

            GeneralCarSpawner cars = Object.FindObjectOfType(typeof(GeneralCarSpawner)) as GeneralCarSpawner;
            var enemyCars = new List<Moveable>();
            // The same nine names as Prefabs.EnemyCars; Resources.Load with Moveable returns the
            // Moveable component of each prefab.
            foreach (string name in new[] { "GeneralCar05", "GeneralCar07", "GeneralCar09", "GeneralCar10", "GeneralCar13", "GeneralCar15", "GeneralCar16", "GeneralCar17", "GeneralCar18" })
                enemyCars.Add(Resources.Load<Moveable>(name));
            cars.allCarPrefabs = enemyCars.ToArray();
            // spawnableCars starts empty, while allCarPrefabs holds all nine cars.
            cars.spawnableCars = new List<Moveable>();
            ObstacleSpawner obstacles = Object.FindObjectOfType(typeof(ObstacleSpawner)) as ObstacleSpawner;
            obstacles.throwerPrefabs = new[] { Resources.Load<GameObject>("Thrower1"), Resources.Load<GameObject>("Thrower2") };
            obstacles.hidingObjPrefabs = new[] { Resources.Load<GameObject>("BarrelStack01") };
            obstacles.spawnablePrefabs = new List<GameObject>();
            (Object.FindObjectOfType(typeof(AirplaneSpawner)) as AirplaneSpawner).airplanePrefabs = new[] { Resources.Load<GameObject>("Airplane01") };

            WeaponManager weaponManager = Object.FindObjectOfType(typeof(WeaponManager)) as WeaponManager;
            weaponManager.defaultWeapon = Resources.Load<GameObject>("SimpleShot1");
            // The default weapon comes first, so this list's order matches the HUD's WeaponPanel1
            // and WeaponPanel2.
            weaponManager.allWeaponsPrefabs = new[] { weaponManager.defaultWeapon, Resources.Load<GameObject>("TimeBomb1") };
            weaponManager.bombRadiusPrefab = Engine.CreateAsset("BombRadius", null);
            weaponManager.smallBoom = Resources.Load<GameObject>("Detonator-Tiny");
            // The crosshair shows in the GUI camera's view (its position is in that camera's units).
            weaponManager.crossHairPrefab = Engine.CreateAsset("CrossHair", go =>
            {
                go.layer = LayerMask.NameToLayer("GUI");
                // 0.08 units in the GUI camera's space is 32 units of the 800-unit virtual screen,
                // since 2 units span 800.
                go.AddComponent<BoxCollider>().size = new Vector3(0.08f, 0.08f, 0.08f);
                go.AddComponent<CrossHair>();
            });
            weaponManager.interceptionTrailPrefab = Engine.CreateAsset("InterceptionTrail", null);
            weaponManager.interceptionAttemptEffectPrefab = Engine.CreateAsset("InterceptionAttempt", go => go.AddComponent<ParticleSystem>());

            GestureManager gestures = Object.FindObjectOfType(typeof(GestureManager)) as GestureManager;
            gestures.interceptionTouchMaxDuration = 0.3f;

            CollectableManager collectables = Object.FindObjectOfType(typeof(CollectableManager)) as CollectableManager;
            // Coin1, Coin2 and Coin3 are built with coin values 1, 2 and 3, so coins, bills and
            // money bags rise in value in that order.
            collectables.coinPrefab = Resources.Load<GameObject>("Coin1");
            collectables.billsPrefab = Resources.Load<GameObject>("Coin2");
            collectables.moneyBagPrefab = Resources.Load<GameObject>("Coin3");
            (Object.FindObjectOfType(typeof(GameSettings)) as GameSettings).saveMeEnabled = true;

            PowerUps(Object.FindObjectOfType(typeof(PUManager)) as PUManager);

            WaveManager waves = Object.FindObjectOfType(typeof(WaveManager)) as WaveManager;
            // The order matters: index 0, SimpleLandWave, is the default, and index 1,
            // StopAttackWave, is the one given a duration of 20 and the rotation stage below.
            waves.supportedWaves = new List<Wave>
            {
                Obj("SimpleLandWave", waves.gameObject).AddComponent<SimpleLandWave>(),
                Obj("StopAttackWave", waves.gameObject).AddComponent<StopAttackWave>(),
            };
            waves.supportedWaves[1].waveDuration = 20;
            // The rotation hint belongs to the first ambush a player meets: stage 1's (calculated level 1).
            ((StopAttackWave)waves.supportedWaves[1]).rotationTutorialStage = 1;
            waves.defaultWaveIndex = 0;
            // The ambush at each stage's end: two zones beside the road, a thrower behind cover in each.
            HidingObject cover = Engine.CreateAsset("Cover", go => go.AddComponent<MeshRenderer>()).AddComponent<HidingObject>();
            Vector3[] stageEnds = { new Vector3(1690, 0, 2376), new Vector3(2074, 0, 2760), new Vector3(2842, 0, 2760) };
            waves.wavesPerLevel = new BossWaveConfig[stageEnds.Length];
            // Each stage end gets two zones offset by x -150 and +150 and z +60; for stage 1 the
            // centres are (1540, 0, 2436) and (1840, 0, 2436). Each zone holds one thrower point
            // from round 1, and each stage gets one StopAttackWave config.
            for (int i = 0; i < stageEnds.Length; i++)
            {
                var zones = new List<AttackZoneConfig>();
                foreach (Vector3 side in new[] { new Vector3(-150, 0, 60), new Vector3(150, 0, 60) })
                    zones.Add(new AttackZoneConfig
                    {
                        initialRound = 1, centerOfView = stageEnds[i] + side,
                        attackPoints = new[] { new AttackPointConfig { initialRound = 1, attackType = AttackPointType.Thrower, hidingObjectPrefab = cover } },
                    });
                waves.wavesPerLevel[i] = new BossWaveConfig { waveType = BossWaveType.StopAttackWave, initialRound = 1, attackZones = zones.ToArray() };
            }
            waves.endOfStageExplosionEffect = Engine.CreateAsset("EndOfStageExplosion", null);
        }

        /// <summary>
        /// One child a power-up, named as its inventory item (the manager and the gifts find them by name).
        /// The tricks (bad ones) join the surprises from calculated level 4 and are sent to friends.
        /// </summary>
        static void PowerUps(PUManager powerups)
        {
            // Surprises come no sooner than 1 after the start and then 5 to 60 apart; power-ups
            // last 10 by default.
            powerups.basePowerupDuration = 10;
            powerups.minTimeBeforeFirstSurprise = 1;
            powerups.minTimeBetweenSurprises = 5;
            powerups.maxTimeBetweenSurprises = 60;
            powerups.healthBoxPrefab = Resources.Load<GameObject>("HealthBox1");
            powerups.surprisePrefab = Resources.Load<GameObject>("SurpriseBox1");
            powerups.badSurprisePrefab = Resources.Load<GameObject>("BadSurpriseBox1");
            // Makes one child under the manager with the given name. The display key is powerup_
            // plus the lowercased name, so CoinsX2 gives powerup_coinsx2 and powerup_coinsx2_desc.
            // Bad ones start at stage 4 and are limited to one per stage, good ones start at stage
            // 1, and HealthBox is neither spawnable nor duration-based.
            T Pu<T>(string name, int price, bool bad = false) where T : PUObject
            {
                GameObject go = Obj(name, powerups.gameObject);
                T pu = go.AddComponent<T>();
                pu.thumbnail = Obj("Thumbnail", go).AddComponent<UISprite>();
                pu.thumbnail.spriteName = name;
                pu.displayName = "powerup_" + name.ToLowerInvariant();
                pu.description = pu.displayName + "_desc";
                pu.price = price;
                pu.isBad = bad;
                pu.minStage = bad ? 4 : 1;
                pu.isSpawnable = name != "HealthBox";
                pu.isSurprise = true;
                pu.limitToOnePerStage = bad;
                pu.durationBased = name != "HealthBox";
                pu.lifetime = 10;
                return pu;
            }
            // Adds an AudioSource to the power-up's own object.
            AudioSource Sound(PUObject pu) => pu.gameObject.AddComponent<AudioSource>();
            // Apart from the free HealthBox, the good power-ups cost between 100 and 300.
            powerups.powerupShield = Pu<PUShield>("Shield", 100);
            powerups.powerupShield.shieldPrefab = Engine.CreateAsset("ShieldEffect", go => go.AddComponent<Shield>());
            powerups.powerupPowerX2 = Pu<PUPowerX2>("X2", 150);
            powerups.powerupPowerX3 = Pu<PUPowerX3>("X3", 250);
            powerups.powerupCoinsX2 = Pu<PUCoinsX2>("CoinsX2", 200);
            Pu<PUMagnet>("Magnet", 250);
            powerups.powerupHealthBox = Pu<PUHealthBox>("HealthBox", 0);
            PUMonstrosity monstrosity = powerups.powerupMonstrosity = Pu<PUMonstrosity>("Monstrosity", 300);
            monstrosity.activationSound = Sound(monstrosity);
            monstrosity.tweenDuration = 1;
            monstrosity.carEffect = Engine.CreateAsset("MonstrosityEffect", go =>
            {
                go.AddComponent<MeshFilter>();
                go.AddComponent<ParticleAnimator>();
            });
            // The tricks are made with bad set to true: Quake 50, Darkness 60, LimoMania 80,
            // CrowFlock 70 and Freeze 90.
            PUQuake quake = powerups.powerupQuake = Pu<PUQuake>("Quake", 50, true);
            quake.activationSound = Sound(quake);
            quake.intensity = 1;
            quake.decay = 0.5f;
            quake.screenEffect = Engine.CreateAsset("QuakeDust", go => go.AddComponent<ParticleSystem>());
            PUDarkness darkness = powerups.powerupDarkness = Pu<PUDarkness>("Darkness", 60, true);
            darkness.screenEffect = Engine.CreateAsset("DarknessOverlay", go =>
            {
                go.AddComponent<UIStretch>();
                go.AddComponent<TweenAlpha>().enabled = false;
            });
            PULimoMania limo = powerups.powerupLimoMania = Pu<PULimoMania>("LimoMania", 80, true);
            limo.activationSound = Sound(limo);
            limo.requiresPreActivation = true;
            limo.screenEffect = Engine.CreateAsset("LimoMania", null);
            // GeneralCar18 is the enemy car in Prefabs.EnemyCars that joins at the highest level,
            // 7.
            limo.limoPrefabName = "GeneralCar18";
            PUCrowFlock crows = powerups.powerupCrowFlock = Pu<PUCrowFlock>("CrowFlock", 70, true);
            // The crow screen effect is an asset whose CrowFlockWild child carries the CrowFlock
            // component.
            crows.screenEffect = Engine.CreateAsset("CrowFlock", go => Obj("CrowFlockWild", go).AddComponent<CrowFlock>());
            PUFreeze freeze = powerups.powerupFreeze = Pu<PUFreeze>("Freeze", 90, true);
            freeze.activationSound = Sound(freeze);
            freeze.carEffect = Engine.CreateAsset("IceEffect", null);
            // The freeze's ice material is built with a null shader and named Ice.
            freeze.iceMaterial = new Material((Shader)null) { name = "Ice" };
        }
    }
}
