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
            GameObject anchor = Obj("CameraAnchor", container);
            anchor.AddComponent<CameraAnchor>();
            Obj("HelicopterAnchor", container).transform.localPosition = new Vector3(0, 120, -60);
            GameObject angler = Obj("Car3dContainer", container);
            angler.AddComponent<Animation>();
            GameObject carGo = Obj("Car", angler);
            carGo.layer = LayerMask.NameToLayer("PerspectiveCar");
            carGo.AddComponent<Animation>();
            carGo.AddComponent<Chasable>();
            carGo.AddComponent<CarSkin>().damageMaterial = new Material((Shader)null);
            BoxCollider box = carGo.AddComponent<BoxCollider>();
            box.size = new Vector3(12, 10, 24);
            box.isTrigger = true;
            carGo.AddComponent<Rigidbody>().isKinematic = true;
            Car car = carGo.AddComponent<Car>();
            car.rotateSmooth = 0.05f;
            car.bigHitDamageThreshold = 20;
            car.jumpEffectPrefab = Engine.CreateAsset("JumpEffect", null);
            car.monstrosityHitEffect = Engine.CreateAsset("Detonator-Carhit", null);
            foreach (string name in new[] { "EngineSmoke", "EngineFire", "Lights" })
                Obj(name, carGo).SetActive(false);
            car.tireSmokeA = Obj("TireSmokeA", carGo).AddComponent<ParticleSystem>();
            car.tireSmokeB = Obj("TireSmokeB", carGo).AddComponent<ParticleSystem>();
            foreach (var f in typeof(Car).GetFields())
                if (f.FieldType == typeof(AudioSource)) f.SetValue(car, Obj(f.Name, carGo).AddComponent<AudioSource>());
            // One body a model; CarSkin shows the one the player drives.
            GameObject models = Obj("ModelContainer", carGo);
            foreach (string model in new[] { "PickupTruck", "SUV", "Taxi", "Van1", "Coupe", "Hummer", "CopCar" })
            {
                GameObject body = Obj(model, models);
                body.AddComponent<MeshFilter>();
                body.AddComponent<MeshRenderer>();
                body.AddComponent<Animation>().AddClip(new AnimationClip(), "HitShake");
                body.AddComponent<CarScaleController>();
            }
            car.car3dBody = models.transform.GetChild(0).gameObject;

            // The follow camera: Camera.main's parent positions it around the anchor.
            GameObject rig = Obj("CameraPositioning");
            SmoothFollow follow = rig.AddComponent<SmoothFollow>();
            follow.target = anchor.transform;
            follow.distance = 220;
            follow.height = 260;
            follow.stopCurve = new AnimationCurve();
            CameraPositioning positions = rig.AddComponent<CameraPositioning>();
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
            cam.AddComponent<AudioListener>();
            cam.AddComponent<CameraShaker>();

            GameObject heli = Obj("Helicopter");
            heli.AddComponent<SmoothFollow3D>();
            foreach (string name in new[] { "LeftFire", "RightFire" })
                Obj(name, heli).AddComponent<ParticleSystem>();
            heli.AddComponent<Helicopter>();
        }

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
            builder.rejectListByPosition = new Vector2[0];
            builder.rejectListByName = new string[0];
            builder.defaultMaxEnrichmentsPerTile = 10;
            // A traffic light placed on the first stretch of each stage's road.
            builder.localEnrichments = new[]
            {
                new LocalEnrichment { prefab = Resources.Load<GameObject>("TrafficLight"), position = new Vector3(1690, 0, 1800) },
                new LocalEnrichment { prefab = Resources.Load<GameObject>("TrafficLight"), position = new Vector3(1690, 0, 2440) },
                new LocalEnrichment { prefab = Resources.Load<GameObject>("TrafficLight"), position = new Vector3(2140, 0, 2760), surfaceAngle = 90 },
            };
            RoadGenerator roads = Manager<RoadGenerator>();
            Material asphalt = new Material((Shader)null) { name = "Asphalt", mainTexture = new Texture2D(256, 256) };
            roads.roadMaterials = new[] { asphalt };
            roads.roadMaterials_snow = new[] { asphalt };
        }

        // ---------------------------------------------------------------- HUD and splash

        static void Hud()
        {
            GameObject root = Obj("UI Root");
            root.AddComponent<UIRoot>();
            root.layer = LayerMask.NameToLayer("GUI");
            GameObject uiCam = Obj("Camera", root);
            uiCam.layer = root.layer;
            uiCam.AddComponent<Camera>();
            UICamera uiCamera = uiCam.AddComponent<UICamera>();
            GameObject center = Obj("Anchor-Center", uiCam);
            UIAnchor centerAnchor = center.AddComponent<UIAnchor>();
            GameObject topLeft = Obj("Anchor-TopLeft", uiCam);
            topLeft.AddComponent<UIAnchor>().side = UIAnchor.Side.TopLeft;
            GameObject topRight = Obj("Anchor-TopRight", uiCam);
            topRight.AddComponent<UIAnchor>().side = UIAnchor.Side.TopRight;
            GameObject bottom = Obj("Anchor-Bottom", uiCam);
            bottom.AddComponent<UIAnchor>().side = UIAnchor.Side.Bottom;

            GUIProxy gui = root.AddComponent<GUIProxy>();
            gui.uiCamera = uiCamera;
            gui.centerAnchor = centerAnchor;
            gui.hudPanel = topLeft.AddComponent<UIPanel>();
            GameObject stats = Obj("StatsPanel", topRight);
            gui.scoreLabel = Label("ScoreLabel", stats);
            gui.coinsLabel = Label("CoinsLabel", stats);
            gui.diamondsLabel = Label("DiamondsLabel", stats);
            gui.coinsSprite = Obj("CoinsSprite", stats).AddComponent<UISprite>();
            gui.rankLabel = Label("RankLabel", stats);
            gui.waveLabel = Label("WaveLabel", stats);
            gui.clockLabel = Label("ClockLabel", stats);
            gui.speedLabel = Label("SpeedLabel", stats);
            gui.distanceLabel = Label("DistanceLabel", stats);
            gui.pauseLabel = Label("PauseLabel", stats);
            gui.debugLabel = Label("DebugLabel", stats);
            gui.healthSlider = Obj("HealthSlider", topLeft).AddComponent<UISlider>();
            gui.healthText = Label("HealthText", topLeft);
            gui.heartPanels = new GameObject[0];
            gui.carProgressSlider = Obj("CarProgressSlider", topLeft).AddComponent<UISlider>();
            gui.carProgressLabel = Label("CarProgressLabel", topLeft);
            Obj("SpeedArrow", topLeft);
            Obj("FuelArrow", topLeft);

            GameObject taskProgress = Obj("TaskProgress", topLeft);
            gui.taskProgress = taskProgress.AddComponent<UISlider>();
            gui.taskPopup = Obj("TaskPopup", center);
            gui.taskPopup.AddComponent<WaveIntroMessage>();
            gui.taskPopup.AddComponent<TweenScale>().enabled = false;
            for (int i = 1; i <= 4; i++) Obj("Image" + i, gui.taskPopup).AddComponent<UISprite>();
            gui.taskTitleLabel = Label("TaskTitleLabel", gui.taskPopup);
            gui.taskPopup.SetActive(false);
            taskProgress.AddComponent<TaskProgress>().taskPopup = gui.taskPopup;

            gui.FailedTexture = Obj("FailedTexture", center).AddComponent<UITexture>();
            gui.FailedTexture.gameObject.SetActive(false);
            gui.successTexture = Obj("SuccessTexture", center);
            gui.successTexture.SetActive(false);
            gui.dimmer = Obj("Dimmer", center);
            gui.dimmer.AddComponent<UISprite>();
            gui.warningText = Label("WarningText", center);
            gui.warningText.gameObject.SetActive(false);
            gui.shortMessagePrefab = Engine.CreateAsset("ShortMessage", go => go.AddComponent<UILabel>());
            gui.puAwardPrefab = Engine.CreateAsset("PUAward", go => go.AddComponent<UISprite>()).GetComponent<UISprite>();
            gui.preGameSlider = Obj("PreGameSlider", center).AddComponent<UISlider>();
            GameObject labels = Obj("Combos", center);
            gui.comboLabel2 = Obj("ComboLabel2", labels);
            gui.comboLabel3 = Obj("ComboLabel3", labels);
            gui.comboLabel4 = Obj("ComboLabel4", labels);
            gui.comboLabelSuper = Obj("ComboLabelSuper", labels);

            // The ambush controls: one rotation button a zone and the warning signs over attack points.
            gui.cameraControlPanel = Obj("CameraControlPanel", center);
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
            Button("CameraButton", topRight).layer = root.layer;

            gui.trafficLightLabel = Label("TrafficLightLabel", center);
            gui.trafficLightLabel.gameObject.SetActive(false);
            gui.trafficLightSprite = Obj("TrafficLightSprite", center).AddComponent<UISprite>();
            gui.trafficLightTimeIcon = Obj("TrafficLightTimeIcon", center).AddComponent<UISprite>();

            // Weapons, power-up and friend panels (bound here, driven by the weapons/power-up jobs).
            GameObject weapons = Obj("WeaponsPanel", bottom);
            weapons.AddComponent<TweenPosition>().enabled = false;
            gui.weaponsPanel = weapons.AddComponent<WeaponsPanel>();
            GameObject item = WeaponItem("WeaponPanel1", weapons, "SimpleShot1");
            item.AddComponent<Showable>().available = true;
            item.AddComponent<WeaponPanel>();
            gui.activeWeaponPanel = WeaponItem("ActiveWeaponPanel", bottom, null);
            gui.activeWeaponPanel.AddComponent<ShowableMenuToggler>().items = new[] { item.GetComponent<Showable>() };
            gui.activeWeaponPanel.AddComponent<ActiveWeaponPanel>();
            gui.activeWeaponPanel.SetActive(false);
            gui.weaponsShade = Obj("WeaponsShade", bottom);
            gui.powerupStatusPanel = Obj("PowerupStatusPanel", topLeft);
            gui.powerupIndicators = Obj("PowerupIndicators", topLeft);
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
            GameObject pause = Button("PauseButton", topRight);
            pause.layer = root.layer;
            PauseHandler pauseHandler = pause.AddComponent<PauseHandler>();
            GameObject pauseDialog = Obj("PauseDialog", center);
            pauseHandler.dialog = pauseDialog.AddComponent<GUIDialog>();
            foreach (string name in new[] { "ResumeButton", "BackToMenuButton", "QuitButton", "SaveMeButton" })
                Button(name, pauseDialog).layer = root.layer;
            gui.soundButton = Button("SoundButton", pauseDialog).GetComponent<UIButton>();
            pauseDialog.SetActive(false);
            GameObject saveMe = Obj("SaveMeDialog", center);
            gui.saveMeDialog = saveMe.AddComponent<GUIDialog>();
            gui.saveMeBalanceLabel = Label("BalanceLabel", saveMe);
            gui.saveMeRemainingTimeSprite = Obj("RemainingTime", saveMe).AddComponent<UISprite>();
            saveMe.SetActive(false);
            GameObject gems = Obj("BuyGemsDialog", center);
            gui.buyGemsDialog = gems.AddComponent<BuyGemsDialog>();
            gems.SetActive(false);
            GameObject scoreError = Obj("ScoreSubmitErrorDialog", center);
            gui.scoreSubmitErrorDialog = scoreError.AddComponent<ScoreSubmitErrorDialog>();
            scoreError.SetActive(false);

            GameObject splash = Obj("Splash", center);
            gui.splashPanel = splash.AddComponent<UIPanel>();
            BuildSplash(splash);

            _ObjLocator locator = root.AddComponent<_ObjLocator>();
            locator.topLayer = Obj("TopLayer", center);
            locator.scorePopupLabel = Engine.CreateAsset("ScorePopupLabel", go => go.AddComponent<UILabel>());
            root.AddComponent<GUIObjects>().messageDialog = BuildMessageDialog(center);

            root.AddComponent<TutorialManager>().messages = GameTips(center);
        }

        /// <summary>A weapon box: the sprites and count parts that Selectable switches.</summary>
        static GameObject WeaponItem(string name, GameObject parent, string weapon)
        {
            GameObject go = Obj(name, parent);
            go.layer = LayerMask.NameToLayer("GUI");
            go.AddComponent<BoxCollider>();
            foreach (string part in new[] { "AvailableSprite", "UnavailableSprite", "SelectedBG", "AvailableBG", "UnavailableBG", "CountBG", "CountBG0" })
                Obj(part, go).AddComponent<UISprite>().spriteName = weapon + "_box";
            Label("CountLabel", go);
            if (weapon != null) go.AddComponent<Selectable>().itemName = weapon;
            return go;
        }

        /// <summary>The loading screen: the turning globe, a tip, the progress bar and a wandering cross.</summary>
        static void BuildSplash(GameObject splash)
        {
            GameObject earth = Obj("Earth", splash);
            earth.AddComponent<TweenAlpha>().enabled = false;
            GameObject back = Obj("BackGround", splash);
            back.AddComponent<TweenAlpha>().enabled = false;
            back.GetComponent<TweenAlpha>().duration = 1f;
            GameObject cross = Obj("Cross", splash);
            TweenPosition crossTween = cross.AddComponent<TweenPosition>();
            crossTween.duration = 2f;
            Splash s = splash.AddComponent<Splash>();
            crossTween.eventReceiver = splash;
            crossTween.callWhenFinished = "CrossMoved";
            s.msgLabel = Label("MsgLabel", splash);
            s.counterLabel = Label("CounterLabel", splash);
            GameObject globeGo = Obj("Globe", splash);
            GameObject c1 = Obj("Container1", globeGo);
            Obj("GlobeModel", Obj("Container2", c1)).AddComponent<Animation>();
            GameObject display = Obj("LocationDisplay", globeGo);
            Obj("LocationIndicator", display).AddComponent<TweenAlpha>().enabled = false;
            Label("LocationLabel", display).gameObject.AddComponent<TweenAlpha>().enabled = false;
            s.globe = globeGo.AddComponent<Globe>();
            GameObject tips = Obj("TipPanel", splash);
            Label("TipLabel", tips);
            TipPanel tipPanel = tips.AddComponent<TipPanel>();
            tipPanel.allTips = new[] { "tip_intercept", "tip_weapons", "tip_coins" };
            s.tipPanel = tipPanel;
            GameObject bar = Obj("ProgressBar", Obj("Progress", splash));
            s.progressBar = bar.AddComponent<UISlider>();
        }

        /// <summary>The in-game hints: the first-wave hint pauses until a touch, the ambush one is shown by name.</summary>
        static TutorialMessage[] GameTips(GameObject parent)
        {
            var tips = new List<TutorialMessage>();
            foreach (string name in new[] { "TutorialDropBombs", "AmbushRotationTutorial", "ThrownTutorial", "TutorialAttack" })
            {
                GameObject panel = Label(name, parent, "tutorial_" + name.ToLowerInvariant()).gameObject;
                panel.AddComponent<UIPanel>();
                panel.SetActive(false);
                tips.Add(new TutorialMessage
                {
                    name = name, messageObject = panel, runLevel = -1, applytoWaves = new string[0],
                    affectedItemTypes = new string[0], startingCriteria = TutStartingCriteria.CUSTOM,
                    endingCriteria = TutEndingCriteria.TIMEOUT, requiresPause = true,
                });
            }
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
            foreach (string dir in new[] { "ENEMIES", "BOMBS", "BOMBS-INFERNO", "EXPLOSIONS-MAIN", "EXPLOSIONS-OTHER", "COINS",
                "TILES", "BUILDINGS", "TRAFFIC-LIGHTS", "TREES", "ROADVECTORS", "LANDMARKS", "OTHER" })
                Obj(dir, parent);

            Navigator navigator = Object.FindObjectOfType(typeof(Navigator)) as Navigator;
            navigator.stageEndFlagPrefab = Engine.CreateAsset("StageEndFlag", null);

            TerrainGen terrain = Object.FindObjectOfType(typeof(TerrainGen)) as TerrainGen;
            terrain.terrainAtlas = "Atlas";
            terrain.terrainAtlas_snow = "AtlasSnow";
            terrain.lookupTex = new Texture2D(16, 16);
            terrain.wlookupTex = new Texture2D(16, 16);
            terrain.terrainShader = Shader.Find("Terrain/Blender");
            terrain.waterShader = Shader.Find("Terrain/Water");
            terrain.tileMesh = new Mesh();

            HealthManager health = Object.FindObjectOfType(typeof(HealthManager)) as HealthManager;
            health.baseInitialHealth = 100;

            GeneralCarSpawner cars = Object.FindObjectOfType(typeof(GeneralCarSpawner)) as GeneralCarSpawner;
            var enemyCars = new List<Moveable>();
            foreach (string name in new[] { "GeneralCar05", "GeneralCar07", "GeneralCar09", "GeneralCar10", "GeneralCar13", "GeneralCar15", "GeneralCar16", "GeneralCar17", "GeneralCar18" })
                enemyCars.Add(Resources.Load<Moveable>(name));
            cars.allCarPrefabs = enemyCars.ToArray();
            cars.spawnableCars = new List<Moveable>();
            ObstacleSpawner obstacles = Object.FindObjectOfType(typeof(ObstacleSpawner)) as ObstacleSpawner;
            obstacles.throwerPrefabs = new[] { Resources.Load<GameObject>("Thrower1"), Resources.Load<GameObject>("Thrower2") };
            obstacles.hidingObjPrefabs = new[] { Resources.Load<GameObject>("BarrelStack01") };
            obstacles.spawnablePrefabs = new List<GameObject>();
            (Object.FindObjectOfType(typeof(AirplaneSpawner)) as AirplaneSpawner).airplanePrefabs = new[] { Resources.Load<GameObject>("Airplane01") };

            WeaponManager weaponManager = Object.FindObjectOfType(typeof(WeaponManager)) as WeaponManager;
            weaponManager.defaultWeapon = Resources.Load<GameObject>("SimpleShot1");
            weaponManager.allWeaponsPrefabs = new[] { weaponManager.defaultWeapon };
            weaponManager.bombRadiusPrefab = Engine.CreateAsset("BombRadius", null);
            weaponManager.smallBoom = Resources.Load<GameObject>("Detonator-Tiny");
            weaponManager.crossHairPrefab = Engine.CreateAsset("CrossHair", go => go.AddComponent<CrossHair>());
            weaponManager.interceptionTrailPrefab = Engine.CreateAsset("InterceptionTrail", null);
            weaponManager.interceptionAttemptEffectPrefab = Engine.CreateAsset("InterceptionAttempt", null);

            PUManager powerups = Object.FindObjectOfType(typeof(PUManager)) as PUManager;
            GameObject pu = powerups.gameObject;
            powerups.powerupPowerX2 = pu.AddComponent<PUPowerX2>();
            powerups.powerupPowerX3 = pu.AddComponent<PUPowerX3>();
            powerups.powerupCoinsX2 = pu.AddComponent<PUCoinsX2>();
            powerups.powerupShield = pu.AddComponent<PUShield>();
            powerups.powerupHealthBox = pu.AddComponent<PUHealthBox>();
            powerups.powerupMonstrosity = pu.AddComponent<PUMonstrosity>();
            powerups.powerupQuake = pu.AddComponent<PUQuake>();
            powerups.powerupDarkness = pu.AddComponent<PUDarkness>();
            powerups.powerupLimoMania = pu.AddComponent<PULimoMania>();
            powerups.powerupCrowFlock = pu.AddComponent<PUCrowFlock>();
            powerups.powerupFreeze = pu.AddComponent<PUFreeze>();
            powerups.powerupShield.shieldPrefab = Engine.CreateAsset("ShieldEffect", go => go.AddComponent<Shield>());
            powerups.powerupQuake.screenEffect = Engine.CreateAsset("QuakeDust", null);
            powerups.powerupDarkness.screenEffect = Engine.CreateAsset("DarknessOverlay", go =>
            {
                go.AddComponent<UIStretch>();
                go.AddComponent<TweenAlpha>().enabled = false;
            });
            powerups.powerupFreeze.carEffect = Engine.CreateAsset("IceEffect", null);
            powerups.powerupMonstrosity.carEffect = Engine.CreateAsset("MonstrosityEffect", go => go.AddComponent<MeshFilter>());
            powerups.powerupCrowFlock.screenEffect = Engine.CreateAsset("CrowFlock", null);
            powerups.powerupLimoMania.screenEffect = Engine.CreateAsset("LimoMania", null);
            powerups.powerupLimoMania.limoPrefabName = "GeneralCar18";

            WaveManager waves = Object.FindObjectOfType(typeof(WaveManager)) as WaveManager;
            waves.supportedWaves = new List<Wave>
            {
                Obj("SimpleLandWave", waves.gameObject).AddComponent<SimpleLandWave>(),
                Obj("StopAttackWave", waves.gameObject).AddComponent<StopAttackWave>(),
            };
            waves.supportedWaves[1].waveDuration = 20;
            waves.defaultWaveIndex = 0;
            // The ambush at each stage's end: two zones beside the road, a thrower behind cover in each.
            HidingObject cover = Engine.CreateAsset("Cover", go => go.AddComponent<MeshRenderer>()).AddComponent<HidingObject>();
            Vector3[] stageEnds = { new Vector3(1690, 0, 2376), new Vector3(2074, 0, 2760), new Vector3(2842, 0, 2760) };
            waves.wavesPerLevel = new BossWaveConfig[stageEnds.Length];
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
    }
}
