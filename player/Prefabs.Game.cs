/*
 * Registers, by resource name, a build routine for each game prefab. RegisterGame walks the four
 * name tables and the single entries, and pairs each name with a routine that adds components,
 * tags, layers, colliders and child objects to the GameObject it is handed. Most routines build
 * through Child, which parents a new object before running its setup; several enemies share
 * HealthBar. Some routines look up other names through Resources.Load, such as Detonator-Carhit,
 * RoofShooter1, Dynamite, Grenade and HealthBox1, so those names must also be registered when
 * those routines run.
 */
using System;
using UnityEngine;

namespace Player
{
    public static partial class Prefabs
    {
        /// <summary>
        /// Names that begin with RealTree get the plain scenery build in RegisterGame; every other
        /// name here gets BuildBuilding, whose roof can carry a shooter.
        /// </summary>
        static readonly string[] Scenery =
        {
            "BSchool.1", "BSchool.2", "BSchool.4", "NYC-B-103", "NYC-B-106", "NYC-B-107", "NYC-B-108", "NYC-B-301", "NYC-B-305",
            "NYC-B-307", "NYC-B-308", "NYC-B-201", "NYC-B-202", "NYC-B-203", "NYC-B-205", "RealTree3", "RealTree2", "RealTree6", "RealTree8",
        };

        /// <summary>The enemy cars and the calculated level from which each one takes part.</summary>
        static readonly (string name, int level)[] EnemyCars =
        {
            ("GeneralCar05", 1), ("GeneralCar07", 1), ("GeneralCar09", 2), ("GeneralCar10", 3), ("GeneralCar13", 1),
            ("GeneralCar15", 4), ("GeneralCar16", 5), ("GeneralCar17", 6), ("GeneralCar18", 7),
        };

        /// <summary>
        /// These are registered with the prefix Lndmrk- before the name, so a load has to ask for
        /// Lndmrk-EmpireState, not EmpireState; each one gets the plain scenery build.
        /// </summary>
        static readonly string[] Landmarks =
        {
            "EmpireState", "NYCAmericanMuseumNHistory", "NYCTimeSQ2", "NYCMadisonSQRGarden", "NYCNYU1", "NYCNYU2", "NYCNYU3", "NYCCityhall",
            "NYCWS.1", "NYCWS.2", "NYCWS.3", "NYCWS.4", "NYCWS.5", "NYCWS.6", "NYCWS.7", "NYCWS.8",
        };

        /// <summary>Pool entries that are only parked and handed out here (their behaviour belongs to later jobs).</summary>
        static readonly string[] Plain =
        {
            "Airplane01", "AirBomb", "BulletProjectile", "SniperProjectile",
            "Landmine1", "TNTCrate1", "RoadBlast", "AirStrike", "Missile", "TimeBomb2", "Fire1",
            "Detonator-Tiny", "Detonator-Sparks", "Detonator-Insanity", "Detonator-Mega", "Detonator-Chunks",
            "Detonator-Carhit", "Detonator-Multi", "SmallCarHitEffect", "2xCombo", "3xCombo", "4xCombo", "SuperCombo",
        };

        static partial void RegisterGame()
        {
            // A Plain entry gets a Poolable component and nothing else.
            foreach (string name in Plain) Resources.RegisterPrefab(name, go => go.AddComponent<Poolable>());
            foreach (string name in Scenery) Resources.RegisterPrefab(name, name.StartsWith("RealTree") ? BuildScenery : BuildBuilding);
            foreach (string name in Landmarks) Resources.RegisterPrefab("Lndmrk-" + name, BuildScenery);
            Resources.RegisterPrefab("SimpleShot1", BuildShot);
            Resources.RegisterPrefab("TimeBomb1", BuildTimeBomb);
            for (int i = 1; i <= 3; i++)
            {
                // The copy is needed because a for loop's i is one variable shared by all passes,
                // and lambdas capturing it would all read 4 once the loop ends; with the copy,
                // Coin1, Coin2 and Coin3 get coin values 1, 2 and 3.
                int value = i;
                Resources.RegisterPrefab("Coin" + i, go => Collectable<Coin>(go).coinValue = value);
            }
            Resources.RegisterPrefab("HealthBox1", BuildHealthBox);
            // The good and bad surprise boxes share one build and differ only in the isBad flag
            // passed on.
            Resources.RegisterPrefab("SurpriseBox1", go => BuildSurpriseBox(go, false));
            Resources.RegisterPrefab("BadSurpriseBox1", go => BuildSurpriseBox(go, true));
            // Each foreach pass has its own car variable, so each lambda keeps its own level; for
            // example, GeneralCar15 is built with level 4.
            foreach (var car in EnemyCars) Resources.RegisterPrefab(car.name, go => BuildEnemyCar(go, car.level));
            // Both throwers get the same build, and so do both thrown explosives on the next line.
            foreach (string name in new[] { "Thrower1", "Thrower2" }) Resources.RegisterPrefab(name, BuildThrower);
            foreach (string name in new[] { "Dynamite", "Grenade" }) Resources.RegisterPrefab(name, BuildThrownObject);
            Resources.RegisterPrefab("BarrelStack01", BuildBarrels);
            Resources.RegisterPrefab("RoofShooter1", BuildRoofShooter);
            Resources.RegisterPrefab("MissleProjectile", BuildMissile);
            // Built inline: pooled, with the detonator and its sound component, but with no
            // renderer and no collider.
            Resources.RegisterPrefab("Detonator-TinyBullet", go =>
            {
                go.AddComponent<Poolable>();
                go.AddComponent<Detonator>();
                go.AddComponent<DetonatorSound>();
            });
            Resources.RegisterPrefab("MapTile", BuildMapTile);
            Resources.RegisterPrefab("RoadPiece", BuildRoadPiece);
            Resources.RegisterPrefab("TrafficLight", BuildTrafficLight);
            // The weather effects are registered under the 2DEffects/ path, for example
            // 2DEffects/Rain, and hold just a ParticleSystem.
            foreach (string name in new[] { "Rain", "Snow" }) Resources.RegisterPrefab("2DEffects/" + name, go => go.AddComponent<ParticleSystem>());
        }

        /// <summary>
        /// Parents the new object before build runs, so build already sees its place in the
        /// hierarchy; the child is returned so calls can nest, as BuildHealthBox does with Model
        /// and HeartModel.
        /// </summary>
        static GameObject Child(GameObject parent, string name, Action<GameObject> build = null)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            build?.Invoke(go);
            return go;
        }

        /// <summary>The default weapon: an unlimited shot (one in stock, never used up) that blows up where it lands.</summary>
        static void BuildShot(GameObject go)
        {
            go.AddComponent<Poolable>();
            Child(go, "BombVisual", c => c.AddComponent<MeshRenderer>());
            Shot shot = go.AddComponent<Shot>();
            shot.unlimited = true;
            shot.initialBalance = 1;
            // The default shot reaches less far and hits less hard than the time bomb: radius 40
            // and power 30 here against 60 and 40 there.
            shot.impactRadius = 40;
            shot.defaultExplosionPower = 30;
            shot.immediateExplosion = true;
        }

        /// <summary>A bomb with a fuse: its stock is the inventory item's usage; it blows up a moment after it lands.</summary>
        static void BuildTimeBomb(GameObject go)
        {
            go.AddComponent<Poolable>();
            Child(go, "BombVisual", c => c.AddComponent<MeshRenderer>());
            TimeBomb bomb = go.AddComponent<TimeBomb>();
            // Besides the wider radius and higher power, the time bomb adds a burn duration of 1
            // and a package amount of 1.
            bomb.impactRadius = 60;
            bomb.defaultExplosionPower = 40;
            bomb.defaultBurnDuration = 1;
            bomb.isSpecialAttack = true;
            bomb.defaultPackageAmount = 1;
        }

        /// <summary>A pick-up: on the Collectables layer, tagged for the touch and the car, expiring when left.</summary>
        static T Collectable<T>(GameObject go) where T : CollectableItem
        {
            go.layer = LayerMask.NameToLayer("Collectables");
            go.tag = "collectable";
            go.AddComponent<Poolable>();
            go.AddComponent<MeshRenderer>();
            // Every pick-up shares these parts; the method returns the type-specific component, so
            // a caller sets its fields at once, as the coins do with coinValue.
            go.AddComponent<SphereCollider>().radius = 8;
            go.AddComponent<Expirable>();
            return go.AddComponent<T>();
        }

        static void BuildHealthBox(GameObject go)
        {
            HealthBox box = Collectable<HealthBox>(go);
            box.healthAmount = 20;
            // The award is a separate asset with a Model child that holds the heart renderer;
            // BuildThrownObject reuses this same asset by loading HealthBox1 and reading
            // awardPrefab.
            box.awardPrefab = Engine.CreateAsset("HealthAward", a =>
            {
                Child(Child(a, "Model"), "HeartModel", c => c.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null));
                a.AddComponent<HealthAward>();
            });
        }

        static void BuildSurpriseBox(GameObject go, bool bad)
        {
            // Boom and Crate are made before the shared pick-up parts; whether the box is good or
            // bad depends only on isBad.
            Child(go, "Boom");
            Child(go, "Crate", c => c.AddComponent<MeshRenderer>());
            Collectable<SurpriseBox>(go).isBad = bad;
        }

        /// <summary>An enemy car: the mover on the root, its turning and body containers, a collider tagged general_car.</summary>
        static void BuildEnemyCar(GameObject go, int level)
        {
            go.layer = LayerMask.NameToLayer("Enemies");
            go.AddComponent<Poolable>();
            go.AddComponent<CoinAwarding>();
            Moveable car = go.AddComponent<Moveable>();
            car.initialLevel = level;
            // Health starts at 20 and rises by 5 per level: level 1 gives 25, and GeneralCar18 at
            // level 7 gives 55.
            car.baseMaxHealth = 20 + 5 * level;
            car.baseDamagePercent = 10;
            car.difficulityRating = 10;
            car.defaultSpeedAddition = 10;
            // Loaded by name from the same registry, where Detonator-Carhit is one of the Plain
            // entries.
            car.explosionEffect = Resources.Load<GameObject>("Detonator-Carhit");
            car.healthBar = HealthBar(go);
            // The car nests three levels deep: the root mover, then OffsetContainer, then
            // ModelContainer with the animation and a 14 by 30 shadow, then Body with the
            // collider.
            GameObject offset = Child(go, "OffsetContainer");
            GameObject model = Child(offset, "ModelContainer", c =>
            {
                c.AddComponent<Animation>();
                StaticShadow shadow = c.AddComponent<StaticShadow>();
                shadow.width = 14;
                shadow.height = 30;
            });
            Child(model, "Body", c =>
            {
                // A collider takes the layer of its own object, so Body copies the root's Enemies
                // layer; its 14 by 30 box footprint matches the shadow's size.
                c.layer = go.layer;
                c.tag = "general_car";
                c.AddComponent<MeshFilter>();
                c.AddComponent<MeshRenderer>();
                c.AddComponent<BoxCollider>().size = new Vector3(14, 10, 30);
                c.AddComponent<GeneralCarModel>();
            });
        }

        /// <summary>A thrower: the person that ducks and throws, and the hand holding the next throw.</summary>
        static void BuildThrower(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("Enemies");
            go.AddComponent<Poolable>();
            Child(go, "person", c => c.AddComponent<Animation>());
            Child(go, "Hand", c => c.AddComponent<GrenadeHolder>());
            Thrower thrower = go.AddComponent<Thrower>();
            // The thrower chooses from these two loaded prefabs, and BuildThrownObject builds both
            // of them.
            thrower.thrownObjPrefabs = new[] { Resources.Load<GameObject>("Dynamite"), Resources.Load<GameObject>("Grenade") };
            thrower.hidingDistance = 10;
            thrower.runningSpeed = 60;
            thrower.hidingDurationRange = new FloatRange(1, 2);
        }

        /// <summary>A thrown explosive: it flies at the car and carries an attack sphere that hurts on touch.</summary>
        static void BuildThrownObject(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("Enemies");
            go.AddComponent<Poolable>().notGroundObject = true;
            go.AddComponent<SphereCollider>().radius = 4;
            // A kinematic Rigidbody lets the physics engine report contacts for this collider
            // while code, not forces, moves the object.
            go.AddComponent<Rigidbody>().isKinematic = true;
            ThrownObject thrown = go.AddComponent<ThrownObject>();
            thrown.attachAttacker = true;
            thrown.explosionProximity = 1;
            thrown.lifeDuration = 6;
            thrown.maxThrowingSpeed = 3000;
            thrown.maxElevation = 60;
            thrown.sizeInAir = 1;
            thrown.interceptionAwardCoins = 5;
            thrown.interceptionAwardScore = 10;
            thrown.moneyBagAwardPrefab = Engine.CreateAsset("MoneyBagAward", a =>
            {
                Child(a, "Bag", c => c.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null));
                a.AddComponent<MoneyBagAward>();
            });
            // Uses the HealthBox1 award asset instead of building a second one, which loads
            // HealthBox1 by name.
            thrown.healthAwardPrefab = Resources.Load<HealthBox>("HealthBox1").awardPrefab;
            thrown.explosionRadiusPrefab = Engine.CreateAsset("AttackRadius", a =>
            {
                a.tag = "attacker";
                SphereCollider sphere = a.AddComponent<SphereCollider>();
                // A trigger sphere of radius 6, wider than the thrown body's radius-4 collider,
                // tagged attacker and dealing 10 percent damage.
                sphere.radius = 6;
                sphere.isTrigger = true;
                a.AddComponent<AttackSphere>().damagePercent = 10;
            });
        }

        static void BuildBarrels(GameObject go)
        {
            // Barrels both take and deal damage: an Enemy with 10 health and an Attacker dealing
            // 10 percent, inside a 10-unit cube collider.
            go.layer = LayerMask.NameToLayer("Enemies");
            go.tag = "enemyexplosives";
            go.AddComponent<Poolable>();
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);
            go.AddComponent<CoinAwarding>();
            Enemy barrels = go.AddComponent<Enemy>();
            barrels.baseMaxHealth = 10;
            barrels.baseDamagePercent = 10;
            barrels.healthBar = HealthBar(go);
            go.AddComponent<Attacker>().damagePercent = 10;
        }

        /// <summary>The enemy's health bar (prefabs carry their own, so none is made at stage preparation).</summary>
        static EnemyHealthBar HealthBar(GameObject enemy)
        {
            // Child runs the build before it returns, so GetComponent finds the EnemyHealthBar
            // that was just added; the fg and bg sprites are made before it.
            return Child(enemy, "HealthBar", c =>
            {
                Child(c, "fg", b => b.AddComponent<UISprite>());
                Child(c, "bg", b => b.AddComponent<UISprite>());
                c.AddComponent<EnemyHealthBar>();
            }).GetComponent<EnemyHealthBar>();
        }

        /// <summary>A ground tile: a renderer that takes the terrain materials and a collider for bomb placing.</summary>
        static void BuildMapTile(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("MapTiles");
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // A flat collider 256 by 256 and one unit thick, which ground picks on the MapTiles
            // layer can hit.
            go.AddComponent<BoxCollider>().size = new Vector3(256, 1, 256);
            go.AddComponent<MapTile>();
        }

        /// <summary>A road segment mesh with its crosswalk and street-name children.</summary>
        static void BuildRoadPiece(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("RoadSegments");
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // A trigger reports overlaps without blocking anything; its size is left at the
            // default.
            go.AddComponent<BoxCollider>().isTrigger = true;
            go.AddComponent<SegmentGameObject>();
            go.AddComponent<Poolable>().notGroundObject = true;
            Child(go, "Crosswalk", c => c.AddComponent<MeshRenderer>());
            Child(go, "RoadText", c => c.AddComponent<TextMesh>());
        }

        static void BuildScenery(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("MapElements");
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // Trees, landmarks and buildings share this 40 by 60 by 40 box, centred on the
            // object's origin, so it spans from 30 below to 30 above it.
            go.AddComponent<BoxCollider>().size = new Vector3(40, 60, 40);
            go.AddComponent<Poolable>();
        }

        /// <summary>A building: its roof (a collider on the Roads layer, which the shooter's sight lines meet) may carry a shooter.</summary>
        static void BuildBuilding(GameObject go)
        {
            // Starts from the plain scenery parts, so the MeshRenderer read for buildingRenderer
            // already exists.
            BuildScenery(go);
            RoofShooterContainer roof = go.AddComponent<RoofShooterContainer>();
            roof.shooterPrefab = Resources.Load<GameObject>("RoofShooter1");
            roof.buildingRenderer = go.GetComponent<MeshRenderer>();
            roof.buildingCollider = Child(go, "Roof", c =>
            {
                c.layer = LayerMask.NameToLayer("Roads");
                BoxCollider box = c.AddComponent<BoxCollider>();
                // The roof box has the same size as the root's box, but its centre is raised by
                // 30, so it spans from the child's origin up to 60, while the root's box spans
                // from -30 to 30.
                box.center = new Vector3(0, 30, 0);
                box.size = new Vector3(40, 60, 40);
            });
        }

        /// <summary>
        /// A shooter on a roof: the gun turns, the barrel aims and fires missiles at the car while it sees it.
        /// It joins the game from calculated level 10.
        /// </summary>
        static void BuildRoofShooter(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("Enemies");
            go.tag = "roof_shooter";
            go.AddComponent<Poolable>().notGroundObject = true;
            go.AddComponent<BoxCollider>().size = new Vector3(8, 12, 8);
            go.AddComponent<CoinAwarding>();
            RoofShooter shooter = go.AddComponent<RoofShooter>();
            shooter.initialLevel = 10;
            shooter.baseMaxHealth = 10;
            shooter.baseDamagePercent = 10;
            shooter.healthBar = HealthBar(go);
            shooter.dude = Child(go, "Dude", c => c.AddComponent<MeshRenderer>());
            shooter.gun = Child(go, "Gun");
            // Barrel is a child of Gun and Muzzle is a child of Barrel, so turning the gun carries
            // both, and the barrel's 10-unit raise below carries the muzzle with it; the laser and
            // the ray start from the same Muzzle object.
            shooter.barrel = Child(shooter.gun, "Barrel");
            shooter.lazerOrigin = shooter.rayOrigin = Child(shooter.barrel, "Muzzle");
            shooter.barrel.transform.localPosition = new Vector3(0, 10, 0);
            // The Shooter fires MissleProjectile, the name under which BuildMissile is registered,
            // from the muzzle's transform.
            Shooter gun = go.AddComponent<Shooter>();
            gun.projectileName = "MissleProjectile";
            gun.projectileSpeed = 150;
            gun.BarrelPosition = shooter.rayOrigin.transform;
        }

        /// <summary>A missile: it flies at the car and hurts it on touch; a tap on it shoots it down for its coins.</summary>
        static void BuildMissile(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("Enemies");
            go.tag = "enemymissle";
            go.AddComponent<Poolable>().notGroundObject = true;
            go.AddComponent<SphereCollider>().radius = 4;
            go.AddComponent<AudioSource>();
            // Shooting a missile down pays an award of 2 through its CoinAwarding.
            go.AddComponent<CoinAwarding>().award = 2;
            Child(go, "Body", c => c.AddComponent<MeshRenderer>());
            Projectile missile = go.AddComponent<Projectile>();
            // One blank clip, so the list of shoot sounds is not empty.
            missile.ShootSounds = new[] { new AudioClip() };
            missile.damagePercent = 10;
            missile.accelerate = true;
        }

        /// <summary>A traffic light across the road: its lamps, the countdown label spot and the stop trigger.</summary>
        static void BuildTrafficLight(GameObject go)
        {
            go.AddComponent<Poolable>();
            // Three lamp children, one for each colour, each with its own renderer.
            foreach (string lamp in new[] { "RedLight", "GreenLight", "YellowLight" }) Child(go, lamp, c => c.AddComponent<MeshRenderer>());
            // The countdown label spot sits 40 above the light's origin.
            Child(go, "LabelPosition").transform.localPosition = new Vector3(0, 40, 0);
            Child(go, "StopLine", c =>
            {
                c.tag = "traffic_light";
                BoxCollider box = c.AddComponent<BoxCollider>();
                // The stop line is a trigger 60 wide, 20 high and 8 deep, tagged traffic_light,
                // and it is built before the TrafficLight component is added.
                box.size = new Vector3(60, 20, 8);
                box.isTrigger = true;
            });
            go.AddComponent<TrafficLight>();
        }
    }
}
