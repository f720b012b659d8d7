/*
 * Drives a traffic car along road-map points and reacts to other cars and to damage. ResetMovement
 * sets up the route, either copying a prototype's points or picking a first target through
 * GetNextPoint, and sets the car to MOVING. Update then runs each frame. It calls HandleCollisons
 * to adjust slowDownFactor, moves toward nextPoint, fetches rotationNextPoint early to bend the
 * path into turns, and swaps points on arrival. Hit lowers slowDownFactor and drives the smoke,
 * and at zero health starts a vanishing flight that ends in WaitAndKill. lastPoint, nextPoint and
 * rotationNextPoint are shared by the movement, scoring and collision code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Moveable : Enemy {
    public const string ATTR_MOVEMENT_STRATEGY = "MOVEMENT_STRATEGY";
    public const string ATTR_DRIVING_SIDE = "DRIVING_SIDE";
    public const string ATTR_ALLOW_COMING_FROM_BEHIND = "ALLOW_COMING_FROM_BEHIND";

    /// <summary>
    /// Cars ahead whose forward vectors differ by less than this many degrees count as driving the
    /// same way, so this car follows them rather than yielding.
    /// </summary>
    private const float SAME_DIRECTION_MAX_ANGLE = 20f;

    /// <summary>
    /// When false, CalcNextPointNegativeScore excludes any candidate for which
    /// WillBeComingFromBehindMainCar is true. ResetMovement sets it to true.
    /// </summary>
    public bool allowComingFromBehindMainCar = false;
    public int defaultSpeedAddition = 0;
    /// <summary>
    /// Added to baseSpeed to give the cruising speed. Update multiplies that sum by slowDownFactor.
    /// </summary>
    public int speedAddition = 0;
    public float baseSpeed = 0;
    private Vector3 initialLocation;
    private float rotationAngle;
    private Vector3 vanishDirection;
    public MoveableState state;
    /// <summary>
    /// Lets a return to lastPoint score 2000000 instead of int.MaxValue. WaitForNewPoints sets it,
    /// and ResetMovement and GoToNextPointWhenReady clear it.
    /// </summary>
    private bool allowMovingToLastPoint = false;
    /// <summary>
    /// Cached by GetCurrentMovementAngle and returned when the car sits exactly on nextPoint, where
    /// no direction can be measured.
    /// </summary>
    private float lastAngle = 0;
    private NavInfo lastPoint = null;
    private NavInfo nextPoint = null;
    private NavInfo generated = null;
    private Car mainCarScript;
    /// <summary>
    /// Current speed in units per second, recomputed each moving frame. UpdateTireSkid trims it by
    /// 4 percent per skidding frame, and Explode sets it to 0.
    /// </summary>
    public float speed;
    public float VANISH_MOVEMENT_SPEED = 500f;
    public float VANISH_ROTATION_SPEED = 100f;
    public GameObject engineSmokePrefab;
    private GameObject engineSmoke;
    private float startTime;
    private GameObject modelContainer;
    public GameObject offsetContainer;
    private HidingObject hidingObject;
    public StaticShadow shadowComponent;
    public MovementStrategy strategy;
    private wheel[] wheels;
    public AudioClip tireSqualSound;
    public AudioSource tireSoundSource;
    public AudioClip flySoundClip;
    public AudioSource flySoundSource;
    public bool isObstacle;
    /// <summary>
    /// A bit mask rather than an index: 1 shifted left by the layer number, which is the form
    /// Physics.Raycast takes.
    /// </summary>
    private int enemiesLayerIndex;
    private GeneralCarModel generalCarModel;
    /// <summary>
    /// Multiplier on cruising speed that normally eases back toward 1. Hits scale it down, and
    /// HandleCollisons moves it toward a target that depends on the slow-down reason.
    /// </summary>
    public float slowDownFactor = 1f;
    public SlowDownReason slowDownReason;
    public GameObject slowDownObject;
    /// <summary>
    /// Length of the forward obstacle ray. It is also the denominator when the junction case scales
    /// the target speed by hit distance.
    /// </summary>
    private int rayLen = 100;
    /// <summary>
    /// Static, so all instances share these clips and only the first InitHornSounds call loads
    /// them.
    /// </summary>
    public static AudioClip[] hornAudioClips;
    public AudioSource hornAudioSource;

	/// <summary>
	/// Caches the child containers, wheels and model and creates the audio sources. ResetMovement,
	/// Update and HandleCollisons depend on modelContainer and offsetContainer found here, so both
	/// children must exist.
	/// </summary>
	void Awake () {
        InitHornSounds();
		hidingObject = GetComponent<HidingObject>();
        enemiesLayerIndex = 1 << LayerMask.NameToLayer( "Enemies" );
        generalCarModel = gameObject.GetComponentInChildren<GeneralCarModel>();
        modelContainer = gameObject.FindChild("ModelContainer");
        offsetContainer = gameObject.FindChild("OffsetContainer");
        shadowComponent = modelContainer.GetComponent<StaticShadow>();
        offsetContainer.transform.localPosition = Vector3.zero;
        wheels = GetComponentsInChildren<wheel>();
        
        if(engineSmokePrefab != null) {
            if(engineSmoke == null) {
                // The smoke is parented to the car, rotated to point upward and placed at a fixed
                // local offset. It stays hidden until UpdateSmoke runs after a hit.
                engineSmoke = Utility.NewInstance(engineSmokePrefab, transform.position, gameObject, gameObject);
                engineSmoke.transform.Rotate(270, 0, 0, Space.World);

                engineSmoke.transform.localPosition = new Vector3(7.5f, 6f, 0f);
            }
            engineSmoke.SetActive(false);
        }

        // A source is added only when a clip is set and none was assigned. The looping squeal
        // stays silent at 0.1 volume until UpdateTireSkid plays it.
        if( tireSqualSound != null && tireSoundSource == null ) {
            tireSoundSource = gameObject.AddComponent<AudioSource>();
            tireSoundSource.playOnAwake = false;
            tireSoundSource.loop = true;
            tireSoundSource.volume = .1f;
            tireSoundSource.clip = tireSqualSound;                
        }
        if(flySoundClip != null && flySoundSource == null) {
            flySoundSource = gameObject.AddComponent<AudioSource>();
            flySoundSource.playOnAwake = false;
            flySoundSource.loop = false;
            flySoundSource.volume = 1f;
            flySoundSource.clip = flySoundClip;
        }
	}

    private void InitHornSounds() {
        if(hornAudioClips == null) {
            hornAudioClips = new AudioClip[3];
            hornAudioClips[0] = Resources.Load<AudioClip>("Audio/single_horn");
            hornAudioClips[1] = Resources.Load<AudioClip>("Audio/singlelong_horn");
            hornAudioClips[2] = Resources.Load<AudioClip>("Audio/two_horns");
        }
        if(hornAudioSource == null) {
            hornAudioSource = gameObject.AddComponent<AudioSource>();
            hornAudioSource.playOnAwake = false;
            hornAudioSource.loop = false;
            hornAudioSource.volume = .3f;
        }
    }

    /// <summary>
    /// Honks only when the car is visible and no horn is already sounding, and even then only 4
    /// times in 10. Random.Range(0, 10) returns 0 to 9, and only 6 to 9 pass.
    /// </summary>
    private void PlayHorn() {
        if(!Utility.IsVisible(gameObject.transform, 0)) {
            return;
        }
        if(!hornAudioSource.isPlaying && UnityEngine.Random.Range(0, 10) >= 6) {
            hornAudioSource.clip = hornAudioClips[UnityEngine.Random.Range(0, hornAudioClips.Length)];
            hornAudioSource.Play();
        }        
    }

	void Start () {
	}

    /// <summary>
    /// Leans the model into turns and drives the skid effects. It acts only while MOVING and only
    /// when the car is inside the main camera's viewport (x and y in 0..1, in front of the camera).
    /// </summary>
    private void UpdateTireSkid(Quaternion newRotation) {
        if(state != MoveableState.MOVING) { return; }
        Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);
        if(pos.x >= 0f && pos.x <= 1f && pos.y >= 0f && pos.y <= 1f && pos.z >= 0f) {
            // The turn still to go, in degrees, is scaled by speed squared, so skidding grows fast
            // with speed. A 30 degree turn at speed 100 gives 30 * 10000 / 17000 ≈ 17.6, which is
            // then clamped to ±70.
            float angle = Mathf.DeltaAngle(offsetContainer.transform.localRotation.eulerAngles.y, newRotation.eulerAngles.y);
            float offset = (angle * speed*speed) / 17000f;
            if(offset > 70f) { offset = 70f; }
            if(offset < -70f) { offset = -70f; }

            // Yaws the model container, not the steering container, by up to 1.8 times the offset
            // (at most 126 degrees). It eases at 1.4 per second so the model drifts rather than
            // snaps.
            modelContainer.transform.localRotation = Quaternion.Slerp(modelContainer.transform.localRotation, Quaternion.Euler(0, offset * 1.8f, 0), 1.4f * Time.deltaTime);
            if(tireSoundSource != null) {
                // Pitch rises 0.2 for every 100 of speed above 100, so speed 150 gives 1.1.
                tireSoundSource.pitch = 1f + ((speed / 100) - 1f) * 0.2f;
            }
            // An offset beyond 8 counts as a skid: speed loses 4 percent this frame, the squeal
            // loops and tire smoke starts. Smoke stops only below 5, so between 5 and 8 it keeps
            // its previous state.
            if(Mathf.Abs(offset) > 8f) {
                speed *= .96f;
                if(tireSoundSource != null && !tireSoundSource.isPlaying) {
                    tireSoundSource.Play();
                }
                foreach (wheel w in wheels) {
                    if(w.tireSmokeInstance != null) {
                        w.tireSmokeInstance.enableEmission = true;
                    }
                }
            } else {
                if(tireSoundSource != null && tireSoundSource.isPlaying) {
                    tireSoundSource.Stop();
                }            
            }
            if(Mathf.Abs(offset) < 5f) {
                foreach (wheel w in wheels) {
                    if(w.tireSmokeInstance != null) {
                        w.tireSmokeInstance.enableEmission = false;
                    }                
                }
            }
        }
    }

    /// <summary>
    /// Uses the model container, which can sit offset from the root, so positions read here track
    /// the drawn car.
    /// </summary>
    public override Vector3 GetVisualPosition() {
        return modelContainer.transform.position;
    }

    /// <summary>
    /// Reinitializes a car at a spawn point. With a prototype, it copies that car's route points,
    /// position, heading and health ratio but leaves state as it is. For example, a prototype at 30
    /// of 60 health gives this car half of its own maxHealth. Without a prototype, it builds a
    /// start point from initialLocation, asks GetNextPoint for a first target and sets MOVING.
    /// </summary>
    public void ResetMovement( Vector3 initialLocation, Moveable prototype ) {
        if(engineSmoke != null) {
            engineSmoke.SetActive(false);
        }
        // Fetched before any route is picked, because CalcNextPointNegativeScore measures
        // candidates against the main car.
        mainCar = GameStaticConfigurator.Instance.GetCar();
        mainCarScript = mainCar.GetComponent<Car>();
        if(wheels != null) {
            foreach (wheel w in wheels) {
                if(w.tireSmokeInstance != null) {
                    w.tireSmokeInstance.enableEmission = false;
                }       
            }
        }
        // Set to true here, so WillBeComingFromBehindMainCar never excludes a candidate during
        // this first pick.
        allowComingFromBehindMainCar = true;
        float xOffset = Mathf.Abs(modelContainer.transform.localPosition.x);

        // Drops the car to the road height 0.2 that every NavInfo location uses.
        transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
        if( prototype != null ) {
            lastPoint = prototype.lastPoint;
            generated = prototype.generated;
            rotationNextPoint = prototype.rotationNextPoint;
            nextPoint = prototype.nextPoint;
            transform.position = initialLocation;            
            offsetContainer.transform.rotation = prototype.offsetContainer.transform.rotation;

            health = maxHealth * ( prototype.health / prototype.maxHealth );
        } else {
            lastPoint = null;
            rotationAngle = 0;
            allowMovingToLastPoint = false;
            NavInfo current = createNavInfo(initialLocation);
            generated = GetNextPoint(current);
            rotationNextPoint = generated;
            lastPoint = current;
            // When no target exists, the car keeps its position and nextPoint stays null. The next
            // Update then finds it MOVING with no target and calls KillNow.
            if(generated != null) {
                transform.position = current.location;
                nextPoint = generated;
            } else {
                nextPoint = null;
            }
            state = MoveableState.MOVING;
        }
        if(DebugManager.Instance.disableCarColliders) {
            gameObject.GetComponentInChildren<GeneralCarModel>().collider.enabled = false;
        }
        this.startTime = Time.time;
    }
    
    /// <summary>
    /// Wraps a raw position as a route point at road height 0.2. location and roadPoint are equal,
    /// so GetNextPoint can look up connections from it.
    /// </summary>
    private NavInfo createNavInfo( Vector3 position ) {
        NavInfo info = new NavInfo(0, 0, 0, 0, 0);
        info.location = new Vector3(position.x, 0.2f, position.z);
        info.roadPoint = info.location;
        return info;
    }

    public float GetStartTime() {
        return this.startTime;
    }

    private void PlayFlySound() {
        if(gameObject != null && flySoundSource != null && flySoundSource.enabled) {
            // Volume falls linearly with distance from the main car and reaches zero at 300 units.
            // At 150 units it plays at 0.5.
            flySoundSource.volume = (1f - Mathf.Clamp01(GetDistanceFromMainCar() / (350f-50)));
            flySoundSource.Play();
        }
    }

    /// <summary>
    /// Runs the base explosion first, then does the local teardown only once. A vanishing car stays
    /// VANISHING so its flight in Update continues. The fly sound plays 0.1 seconds later through
    /// Invoke. When the car was heading into a segment, the exit is reported to TrafficManager.
    /// </summary>
    public override void Explode( bool kill, Vector3 location, bool showExplosionEffect = true, GameObject explosionEffectOverride = null) {
        base.Explode( kill, location, showExplosionEffect, explosionEffectOverride );
        if( state != MoveableState.EXPLODED ) {
            if(state != MoveableState.VANISHING) {
                state = MoveableState.EXPLODED;
            }
            speed = 0;
            if( shadowComponent != null ) {
                shadowComponent.Hide();
            }
            if(tireSoundSource != null) {
                tireSoundSource.Stop();
            }
            if(flySoundSource != null) {
                Invoke("PlayFlySound", 0.1f);
            }
            if(hidingObject != null) {
                hidingObject.ReportGone();
            }
            if(nextPoint != null && nextPoint.segment != null) {
                TrafficManager.Instance.SegmentExited(nextPoint.segment, gameObject);
                CancelInvoke("GoToNextPointWhenReady");
            }
        }
    }

    /// <summary>
    /// Slows the car in proportion to damage. Each surviving hit multiplies slowDownFactor by 1 -
    /// power/(maxHealth*2.5), or by 1 - power/(maxHealth*0.7) for special attacks. With maxHealth
    /// 100, a normal hit of 50 keeps 80 percent of the factor. A lethal hit starts
    /// VanishToDirection instead.
    /// </summary>
    public override void Hit( float power, Vector3 hitLocation, bool isSpecialAttack , string bombType) {
        base.Hit( power, hitLocation, isSpecialAttack, bombType);
        // Runs after base.Hit, so the smoke reads the health value that call leaves.
        UpdateSmoke();
        if(health > 0f) {
            slowDownFactor  *= 1 - power / ( maxHealth * ( isSpecialAttack ? .7f : 2.5f ) );
        }
        if( health <= 0f ) {
            VanishToDirection(GetVisualPosition() - hitLocation);
        } else if(isSpecialAttack) {
            // A special attack that does not kill plays the HitShake clip at half speed.
            modelContainer.animation["HitShake"].speed = 0.5f;
            modelContainer.animation.Play("HitShake");
        }
    }

    private void UpdateSmoke() {
        if(engineSmoke != null) {
            engineSmoke.SetActive(true);
            // Emission scales with damage taken. At 40 of 100 health it emits (1 - 0.4) * 150 =
            // 90, and at full health none.
            engineSmoke.particleSystem.emissionRate = ( 1 - this.health / maxHealth ) * 150;
        }
    }

    public void SetMoving() {
        if(!IsDead()) {
            state = MoveableState.MOVING;
        }
    }

    /// <summary>
    /// Swaps the current and previous targets so the car heads back where it came from.
    /// rotationNextPoint is left unchanged.
    /// </summary>
    public void TurnAround() {
       NavInfo tmp = nextPoint; 
       nextPoint = lastPoint;
       lastPoint = tmp;
    }

    public void VanishToDirection( Vector3 direction ) {
        // Repeated calls are ignored once vanishing. The target is a random spot within 500 units
        // of the car horizontally and 150 above the camera, then moved halfway toward the camera.
        if( state == MoveableState.VANISHING) {
            return;
        }
        state = MoveableState.VANISHING;
        Vector2 random = UnityEngine.Random.insideUnitCircle * 500f;
        
        vanishDirection = new Vector3(transform.position.x + random.x, Camera.main.transform.position.y + 150, transform.position.z + random.y);
        vanishDirection = (vanishDirection + Camera.main.transform.position) / 2;
    }

    public float GetSpeed() {
        return this.speed;
    }

    public bool IsMoving() {
        return this.state == MoveableState.MOVING;
    }

    /// <summary>
    /// Casts one ray forward on the Enemies bit mask and sets slowDownReason and slowDownFactor
    /// from what it hits. Cars within 20 degrees of this heading are followed, cars crossing at up
    /// to 160 degrees make this car yield, and oncoming cars trigger a slide. Obstacles only
    /// trigger a slide toward a pending turn. If nothing applies, a main car alongside can slow the
    /// car; otherwise the factor eases back to 1 at one unit per second.
    /// </summary>
    private void HandleCollisons() {
        if(isObstacle) {
            return;
        }
        Ray ray = new Ray();
        RaycastHit hit = new RaycastHit();
        // The ray starts a third of the shadow length behind the steering container and 5 units
        // up, so it begins inside the car. Every threshold below subtracts this offset from the
        // hit distance.
        insideCarRayOffset = this.shadowComponent.height / 3f;
        ray.origin = offsetContainer.transform.position + Vector3.up * 5 - offsetContainer.transform.forward * insideCarRayOffset;
        ray.direction = offsetContainer.transform.forward;
        slowDownReason = SlowDownReason.NONE;
        // Only colliders tagged general_car that are not this object count. The other car is
        // reached through its GeneralCarModel.
        if(Physics.Raycast(ray, out hit, rayLen, enemiesLayerIndex) && hit.collider.tag == "general_car" && hit.collider.gameObject != gameObject) {
            Moveable other = hit.collider.GetComponent<GeneralCarModel>().GetMoveable();
            this.slowDownObject = other.gameObject;
            if(!other.isObstacle) {
                float angle = Mathf.Abs(Vector3.Angle(hit.collider.transform.forward, offsetContainer.transform.forward));
                float localZ = offsetContainer.transform.InverseTransformPoint(hit.transform.position).z;
                if(angle < SAME_DIRECTION_MAX_ANGLE) {
                    float slow = 1.0f;
                    // Follows a slower car within 70 units by targeting the speed ratio. For
                    // example, the other car at 60 and own cruising speed 80 gives 0.75.
                    if(other.speed < baseSpeed + speedAddition && hit.distance - insideCarRayOffset < 70) {
                        slowDownReason = SlowDownReason.CAR_INFRONT;
                        slow = other.speed / (baseSpeed + speedAddition);
                    }                    
                    // When the car ahead is within 35 units and in front, the target is halved and
                    // approached five times faster.
                    if(hit.distance - insideCarRayOffset < 35 && localZ >= 0) {
                        slowDownReason = SlowDownReason.CAR_INFRONT_OVERLAP;
                        slowDownFactor = Mathf.MoveTowards(slowDownFactor, slow * .5f, Time.deltaTime * 5f) ;
                    } else {
                        slowDownFactor = Mathf.MoveTowards(slowDownFactor, slow, Time.deltaTime);
                    }
                } else if(angle < 160) {
                    // Yields only if the other car is not already yielding to this one and is not
                    // overlapping a car ahead, so two crossing cars don't both stop. The target
                    // grows with distance up to 0.7 and never drops below 0.05. With an offset of
                    // 10, a hit at 55 gives (45/90) * 0.7 = 0.35.
                    if(gameObject != other.slowDownObject && other.slowDownReason != SlowDownReason.CAR_INFRONT_OVERLAP) { 
                        slowDownReason = SlowDownReason.CAR_INJUNCTION;
                        slowDownFactor = Mathf.MoveTowards(slowDownFactor, Mathf.Max((hit.distance - insideCarRayOffset) / (rayLen - insideCarRayOffset) * 0.7f, 0.05f), Time.deltaTime * 6f);
                        PlayHorn();
                    }
                } else if(hit.distance - insideCarRayOffset < 40){
                    slowDownReason = SlowDownReason.CAR_HEADTOHEAD;
                    modelContainer.animation["SlideRight"].speed = speed / 80;
                    modelContainer.animation.Play("SlideRight");
                    PlayHorn();
                }
            } else if(rotationNextPoint != null && rotationNextPoint != nextPoint && hit.distance - insideCarRayOffset < 50) {
                if(offsetContainer.transform.InverseTransformPoint(rotationNextPoint.location).x > 0 ) {
                    modelContainer.animation["SlideLeft"].speed = speed / 80;
                    modelContainer.animation.Play("SlideLeft");
                } else {
                    modelContainer.animation["SlideRight"].speed = speed / 80;
                    modelContainer.animation.Play("SlideRight");
                }
            }
        }
        // The side check applies only when nothing was hit, the main car exists, the level's
        // reduction is below 1 and the main car is within 140 units.
        if(slowDownReason == SlowDownReason.NONE && mainCar != null && LevelManager.Instance.GetSideCarSpeedReduction() < 1) {
            if(GetDistanceFromMainCar() < 80+60) {
                Vector3 carForward = mainCar.transform.forward;
                Vector3 carWheelForward = offsetContainer.transform.forward;
                // For unit vectors, the bisector makes half the angle between the two headings.
                // The 23 to 65 degree window therefore matches headings that differ by about 46 to
                // 130 degrees.
                Vector3 carDividerLine = carWheelForward + carForward;
                float angle = Vector3.Angle(carForward, carDividerLine);
                if(angle > 23f && angle < 65f) {
                    slowDownReason = SlowDownReason.CAR_SIDEIMPACT;
                    slowDownFactor = Mathf.MoveTowards(slowDownFactor, LevelManager.Instance.GetSideCarSpeedReduction(), Time.deltaTime);
                }
            }
        }
        if(slowDownReason == SlowDownReason.NONE) {
            slowDownFactor = Mathf.MoveTowards(slowDownFactor, 1f, Time.deltaTime);
        }
    }
    
	/// <summary>
	/// HandleCollisons runs before any state check, so it also runs for exploded, waiting and
	/// vanishing cars. EXPLODED and WAITING then stop here.
	/// </summary>
	protected override void Update () {
        base.Update();
        HandleCollisons();
        if( state == MoveableState.EXPLODED ) {
            return;
        }
        if( state == MoveableState.WAITING ) {
            return;
        }
        if( state == MoveableState.VANISHING ) {
            // Exact equality is reachable because MoveTowards lands on the target once the
            // remaining distance fits in one step. The car then waits 1.5 seconds for WaitAndKill.
            if( transform.position == vanishDirection ) {
                state = MoveableState.WAITING;
                StartCoroutine(WaitAndKill(1.5f));
            } else {
                transform.position = Vector3.MoveTowards(transform.position, vanishDirection, Time.deltaTime * VANISH_MOVEMENT_SPEED);
                transform.Rotate(Vector3.right, Time.deltaTime * VANISH_ROTATION_SPEED);
                transform.Rotate(Vector3.up, Time.deltaTime * VANISH_ROTATION_SPEED);
                transform.Rotate(Vector3.forward, Time.deltaTime * VANISH_ROTATION_SPEED);
            }
        } else if(this.state == MoveableState.MOVING && nextPoint != null) {
            // A global halt freezes route movement but not collision handling or vanishing.
            if(TrafficManager.Instance.haltTraffic) {
                return;
            }
            float distanceToPoint = (nextPoint.location - transform.position).magnitude;
            // The following point is fetched once the car is within 50 units of its target and no
            // separate point is queued.
            if(rotationNextPoint == null || nextPoint == rotationNextPoint) {
                if(distanceToPoint < 50f) {
                    rotationNextPoint = GetNextPoint(nextPoint); 
                }

            }
            // Rounds corners: within half the shadow length plus 10 of the target, the target
            // itself slides toward the following point at a tenth of the speed.
            if(rotationNextPoint != null && distanceToPoint < shadowComponent.height / 2f + 10 && distanceToPoint > 1f ) {
                nextPoint.location = Vector3.MoveTowards(nextPoint.location, rotationNextPoint.location, Time.deltaTime * speed * 0.1f);
            }

            // On arrival, the queued point becomes the target. If none was queued, nextPoint
            // becomes null and a later Update calls KillNow.
            if(distanceToPoint < 0.1f) {
                lastPoint = nextPoint;
                nextPoint = rotationNextPoint;
                rotationNextPoint = null;
            }
           if(nextPoint != null) {
                // For example, baseSpeed 60 plus speedAddition 20 at a factor of 0.5 moves the car
                // 40 units per second.
                speed = (baseSpeed + speedAddition) * slowDownFactor;
                transform.position = Vector3.MoveTowards(transform.position, nextPoint.location, Time.deltaTime * speed);
                if(transform.position != nextPoint.location) {
                    Vector3 lookRayDirection;
                    // Near the target, the car aims at the following point so it faces the coming
                    // turn early.
                    if(rotationNextPoint != null && distanceToPoint < shadowComponent.height/2 + 10) {
                        lookRayDirection =  rotationNextPoint.location - transform.position;
                    } else {
                        lookRayDirection = nextPoint.location - transform.position;
                    }
                    Quaternion newRot = Quaternion.LookRotation(lookRayDirection);
                    // The turn rate scales with speed: at speed 100 the slerp fraction is 3 per
                    // second.
                    offsetContainer.transform.rotation = Quaternion.Slerp(offsetContainer.transform.rotation, newRot, 0.03f * Time.deltaTime * speed);
                    UpdateTireSkid(newRot);
                }
            }
        } else if(nextPoint == null){
            KillNow();
        }		
	}

    /// <summary>
    /// The point after nextPoint, used to aim and to bend the path into turns. It is null until
    /// Update fetches it within 50 units of the target.
    /// </summary>
    private NavInfo rotationNextPoint = null;

    /// <summary>
    /// Advances to the generated point, disallows a return to lastPoint and sets canEnter, then
    /// finishes after one frame.
    /// </summary>
    private IEnumerator GoToNextPointWhenReady() {
        if(generated.segment != null) {
        }
        lastPoint = nextPoint;
        nextPoint = generated;
        
        allowMovingToLastPoint = false;
        canEnter = true;

        yield return 0;
    }

    private bool canEnter = false;
    private float insideCarRayOffset;
    /// <summary>
    /// After two seconds, unless dead, resumes moving and permits a return to lastPoint, which then
    /// scores 2000000 instead of being excluded.
    /// </summary>
    private IEnumerator WaitForNewPoints()
    {
        yield return new WaitForSeconds(2f);
        if(!IsDead()) {
            state = MoveableState.MOVING;
            allowMovingToLastPoint = true;
        }
    }
    
    /// <summary>
    /// Timed pause: WAITING now, then MOVING after secs unless dead by then. The timer is not
    /// stored, so ResumeDriving or another pause does not cancel it.
    /// </summary>
    public void PauseDriving( float secs ) {
        if(!IsDead()) {
            state = MoveableState.WAITING;
            StartCoroutine( PauseDrivingEnum( secs ) );
        }
    }
    
    /// <summary>
    /// The car stays WAITING until ResumeDriving or SetMoving.
    /// </summary>
    public void PauseDriving() {
        if(!IsDead()) {
            state = MoveableState.WAITING;
        }
    }

    public bool IsInPause() {
        return state == MoveableState.WAITING;
    }

    public void ResumeDriving() {
        if(!IsDead()) {
            state = MoveableState.MOVING;
        }
    }

    private IEnumerator PauseDrivingEnum( float secs ) {
        yield return new WaitForSeconds(secs);
        if(!IsDead()) {
            state = MoveableState.MOVING;
        }
    }
    
    /// <summary>
    /// Returns the heading in degrees from world +z. Targets with larger x give 0 to 180 measured
    /// from forward, and the others give 180 plus the angle from back. A target along +x gives 90
    /// and one along −x gives 270. One straight along +z has equal x and gives 360.
    /// </summary>
    public float GetCurrentMovementAngle() {
        if(nextPoint == null) return 0;
        Vector3 nextPosition = nextPoint.location;
        if(transform.position == nextPosition) {
            return lastAngle;
        }

        float angle;
        if(nextPosition.x <= transform.position.x) {
            angle = Vector3.Angle(nextPosition - transform.position, Vector3.back);
            angle = 180 + angle;    
        } else {
            angle = Vector3.Angle(nextPosition - transform.position, Vector3.forward);
        }
        lastAngle = angle;
        return angle;
    }
    
    /// <summary>
    /// Marks that no point was found. GetNextPoint compares candidates against it.
    /// </summary>
    public static readonly Vector3 NULL_VECTOR3 = new Vector3(int.MaxValue, int.MaxValue, int.MaxValue);

    /// <summary>
    /// Delegates to strategy when one is set. Otherwise it reads the road map's connections at the
    /// current road point (y 0), scores each connected point and keeps the lowest score, with ties
    /// keeping the earliest. Returns null when there are no connections or no point scores below
    /// int.MaxValue.
    /// </summary>
    private NavInfo GetNextPoint( NavInfo currPoint ) {
        if(strategy != null) {
            return strategy.GetNextPoint();
        }
        DirectionalSegment nextSeg = null;
        Vector3 nextPoint;

        Vector3 currPosition = new Vector3( currPoint.roadPoint.x, 0, currPoint.roadPoint.z );
        ICollection<RouteConnection> connections = TrafficManager.Instance.RoadMap.GetConnections(currPosition);
        if(connections == null) {
            nextPoint = NULL_VECTOR3;
        } else {
            IList<Vector3> connectionPoints = RouteMap.CreatePointList(connections);
            int nPts = int.MaxValue;
            nextPoint = NULL_VECTOR3;
            foreach(Vector3 point in connectionPoints) {
                int newNPts = CalcNextPointNegativeScore(currPoint, point);
                if( newNPts < nPts ) {
                    nextPoint = point;
                    nPts = newNPts;
                }
            }
            if(nextPoint != NULL_VECTOR3) {
                nextSeg = new DirectionalSegment(currPosition, nextPoint);
            }
        }

        NavInfo nextNavPoint = null;
        if( nextPoint != NULL_VECTOR3 ) {
            nextNavPoint = new NavInfo(0, 0, 0, 0, 0);
            nextNavPoint.roadPoint = new Vector3(nextPoint.x, 0.2f, nextPoint.z);
            // The target location is the road point at height 0.2. The angle below is measured
            // from the car's current position.
            nextNavPoint.location = currPoint != null ? GetDrivingPositionTargetPoint(currPoint.roadPoint, nextPoint) : nextNavPoint.roadPoint;

            nextNavPoint.angle = Vector3.Angle(nextNavPoint.location - transform.position, Vector3.forward);
            nextNavPoint.segment = nextSeg;
        }

        return nextNavPoint == null ? null : nextNavPoint;
    }

    /// <summary>
    /// Returns the destination road point at road height. The from point does not affect the
    /// result.
    /// </summary>
    private Vector3 GetDrivingPositionTargetPoint(Vector3 fromRoadPoint, Vector3 toRoadPoint) {
        return new Vector3(toRoadPoint.x, 0.2f, toRoadPoint.z);
    }

     /// <summary>
     /// True when this car is within 175 units of the main car, faces within 45 degrees of the
     /// direction toward it, and lies within 135 degrees of the main car's backward direction.
     /// </summary>
     public bool IsComingFromBehindMainCar() {
        if(mainCar == null) return false;
        float distance = GetDistanceFromMainCar();
        Vector3 forward = transform.position - mainCar.transform.position;
        Vector3 mainbackwards = -mainCar.transform.forward;
        Vector3 reverseForward = -forward;
        
        return distance < 50f+125 && Vector3.Angle(transform.forward, reverseForward) < 45f && Vector3.Angle(forward, mainbackwards) < 135;
    }

    /// <summary>
    /// Predicts the same for a candidate target. It requires the car to be within 250 units, the
    /// step toward the candidate to run with the main car's forward direction (under 90 degrees),
    /// and the car to sit in the main car's rear half.
    /// </summary>
    public bool WillBeComingFromBehindMainCar(Vector3 candidate) {
        if(mainCar == null) return false;
        float distance = GetDistanceFromMainCar();        
        Vector3 nextDirection = candidate - transform.position;
        Vector3 forward = transform.position - mainCar.transform.position;
        Vector3 backwardsMain = -mainCar.transform.forward;

        return distance < 250f && Vector3.Angle(nextDirection, mainCar.transform.forward) < 90f && Vector3.Angle(forward, backwardsMain) < 90f;
    }

    /// <summary>
    /// Lower is better, and int.MaxValue excludes a candidate. Excluded candidates are those that
    /// would approach the player from behind while that is forbidden, or a return to lastPoint
    /// unless allowed, which otherwise costs 2000000. Other candidates cost their distance to the
    /// main car plus 1000000 for a dead end and 50000 for a near U-turn. A candidate 120 units away
    /// with a single connection scores 1000120.
    /// </summary>
    private int CalcNextPointNegativeScore( NavInfo currPoint, Vector3 candidate) {
        int nPts = 0;
        
        if(!this.allowComingFromBehindMainCar && this.WillBeComingFromBehindMainCar(candidate)) {
            nPts = int.MaxValue;
        } else if(this.IsSameAsLastPoint(candidate)) {
            if(!this.allowMovingToLastPoint) {
                nPts = int.MaxValue;
            } else {
                nPts = 2000000;
            }
            
        }  else {
            //Score goes very high if candidate has very few connections (road stop)
            if(TrafficManager.Instance.RoadMap.GetConnectedPointsCount(candidate) <= 1) {
                nPts += 1000000;
            }
            //Score goes higher if the turn gets very sharp (avoid road stop and sharp turn)
            if(this.IsVerySharpTurn(candidate, currPoint)) {
                nPts += 50000;
            }
            //Score is the distance between player's car and the candidate
            Vector3 direction = candidate - mainCar.transform.position;
            Vector3 realForward = currPoint.location - mainCar.transform.position;
            Vector3 newDirection = candidate - mainCar.transform.position;
            // A candidate more than 160 degrees from the current point, as seen from the main car,
            // gets int.MinValue, which beats every other score.
            bool comingFrom45BehindPlayer = Vector3.Angle(realForward, newDirection) > 160;
            if(comingFrom45BehindPlayer) {
                nPts = int.MinValue;
            } else {
                // The distance is truncated to int, so candidates closer together than one unit
                // can tie.
                nPts += (int) Vector3.Distance(candidate, mainCar.transform.position);
            }
            
        }
        return nPts;
    }

    /// <summary>
    /// Compares only x and z, exactly, against lastPoint's location rather than its road point.
    /// </summary>
    private bool IsSameAsLastPoint(Vector3 point) {
        return lastPoint != null && point.x == lastPoint.location.x && point.z == lastPoint.location.z;
    }

    /// <summary>
    /// True when the step to the candidate points back within 10 degrees of the way the car came,
    /// which is nearly a U-turn.
    /// </summary>
    private bool IsVerySharpTurn(Vector3 point, NavInfo currPoint) {
        return lastPoint != null && currPoint != null && Vector3.Angle(lastPoint.location-  currPoint.location, point - currPoint.location) < 10;
    }
    
    private void OnDisable() {
        if(gameObject != null && GestureManager.Instance != null) {
            GestureManager.Instance.EnemyDisabled(gameObject);
        }        
    }

    protected override GameObject GetMainRenderer() {
        // Searches under the GeneralCarModel cached in Awake.
        return Utility.FindFirstRenderedChild(generalCarModel.gameObject);
    }

    public override void OnResetGameObject() {
        base.OnResetGameObject();
        transform.localScale = Vector3.one;
    }

    public override void OnPrepareGameObject() {
        base.OnPrepareGameObject();
        // Applies the current animation state to the model at once, before the next frame.
        modelContainer.animation.Sample();
    }
    
}
