/*
 * Drives the player car along navigation points and reacts to what it hits. Each frame, Update
 * speeds the car up toward topSpeed and moves the camera container toward the current NavInfo
 * target. It also turns the parent transform toward the target's angle and asks Navigator for the
 * next point once the target is reached. The carState field ties together driving, waiting, timed
 * stops, sliding, jumping and wheels-up; touch, swipe and trigger handlers change it, and
 * SetDefaultStatus puts it back to DRIVING once animations finish. Handlers subscribed in OnEnable
 * load the car model stats (On_GameReady) and fetch the first point (On_StartNavigation). Hits
 * lower health through LowerHealth, but with the monstrosity powerup they destroy the other object
 * and award coins instead.
 */
using UnityEngine;
using System;
using System.Collections;

public class Car : MonoBehaviour {
    
	/// <summary>
	/// Static, so it is shared by every Car; raised only when a stage-end point is reached in
	/// GENERATED movement mode.
	/// </summary>
	public static event OnDestinationReachedHandler On_DestinationReached;
	public delegate void OnDestinationReachedHandler();
	/// <summary>
	/// Starts as an empty delegate, so it has a target even with no subscribers; GetAttacked still
	/// null-checks it because the public field can be reassigned.
	/// </summary>
	public static Action<Attacker> On_HitByAttacker = delegate(Attacker a) { };
	
    /// <summary>
    /// Multiplies the drift angle in UpdateTireSkid; Awake sets 1.8 for snow and 1.2 for winter
    /// rain, otherwise it stays 1.
    /// </summary>
    private float slideFactor = 1f;
    /// <summary>
    /// Added to actualSpeed per second in Update; StopGradually makes it negative and On_GameReady
    /// or ResumeDriving reload it from the model definition.
    /// </summary>
    public float acceleration = 10;	// acceleration and wheel turn speed
	/// <summary>
	/// Damage percent at or above which PlayHitEffect is called with big set to true.
	/// </summary>
	public float bigHitDamageThreshold;
    /// <summary>
    /// Percentage cut from actualSpeed on hits that reduce speed, for example 30 turns a speed of
    /// 100 into 70.
    /// </summary>
    public float hitSpeedPenaltyPercent = 30;
	
	// Car templates
	public GameObject car3dShadow;
    public GameObject car3dBody;
	public CarScaleController car3dScaleController;

    public GameObject pfCoinBlast;
    
  	private GameObject rlSkid;
    private GameObject rrSkid;
    private GameObject frSkid;
    private GameObject flSkid;

	public GameObject skidMarksPrefab;
	public GameObject policeCarPrefab;
	public GameObject wheelSmokePrefab;
	public GameObject jumpEffectPrefab;


	private GameObject jumpEffect;
	
	private GameObject policeCar;
	private GameObject engineSmoke;
	private GameObject engineFire;
	
	public ParticleSystem tireSmokeA;
    public ParticleSystem tireSmokeB;
	
	private Gesture lastGesture;
	
	// Sounds
	public AudioSource skidSound;
	public AudioSource tireSqualSound;
	public AudioSource engineSound;
	public AudioSource jumpSound;
	public AudioSource engineStartSound;
	public AudioSource hitSound;
	public AudioSource bigHitSound;
	public AudioSource monstrosityHitSound;
	
	public GameObject monstrosityHitEffect;
	
	public float rotateSmooth;		// rotate interpolation
    /// <summary>
    /// Current speed; Update forces it to 0 while WAITING and clamps it between 0 and topSpeed
    /// scaled by stopFactor.
    /// </summary>
    public float actualSpeed;			// speed to move
    public float topSpeed;			// top movement speed

    GameObject mainCamera;
	GameObject speedGauge;
    bool isDestinationReached = false;
	
	public CarStateEnum carState = CarStateEnum.WAITING;
	/// <summary>
	/// Time.time at which the car entered STOPPED at a timed point.
	/// </summary>
	private float stoppedTime;
	
	/// <summary>
	/// Integer copy of the last speed given to UpdateGauges, read every 0.2 s by
	/// UpdateDistancePoints.
	/// </summary>
	private int carSpeed;		// no animation to implement gradual change, so do this
	
	GameObject fuelGauge;
	/// <summary>
	/// Kept between 0 and 1 by UpdateFuel and RefillFuel; drives the fuel needle.
	/// </summary>
	public float fuelLevel = 1f;
	
	/// <summary>
	/// Null until On_StartNavigation, and Update does nothing with movement while it is null.
	/// </summary>
	NavInfo targetPoint;
    /// <summary>
    /// Set while any animation plays, so ResetCarTransform runs once when the animations end.
    /// </summary>
    bool animationNeedRewind = false;
	public float twoWheelStart = 0;
	public float twoWheelTimer = 1f;
	/// <summary>
	/// Stops a second traffic-light trigger from starting another WaitToGreenLight coroutine.
	/// </summary>
	private bool isWaitingForGreenLight = false;

	/// <summary>
	/// State saved by PauseDriving and restored by ContinueDriving.
	/// </summary>
	private CarStateEnum previousState;
	private Chasable chasable;
	/// <summary>
	/// Damage and hit handling run only between On_GameReady and On_GameStop.
	/// </summary>
	private bool inGame = false;
	private CarSkin carSkin;

	public CarModelDef currentCarDef;

	/// <summary>
	/// Scales both acceleration and the speed cap near timed stop points; reset to 1 each frame.
	/// </summary>
	float stopFactor = 1f;

	/// <summary>
	/// Caches scene objects by name and picks the grip factor from the current weather season.
	/// </summary>
	void Awake() {
		mainCamera = GameObject.Find("MainCameraContainer");
        speedGauge = GameObject.Find("SpeedArrow");
		fuelGauge = GameObject.Find("FuelArrow");
		carSkin = GetComponent<CarSkin>();
        engineSmoke = transform.FindChild("EngineSmoke").gameObject;
		engineFire = transform.FindChild("EngineFire").gameObject;
		chasable = GetComponent<Chasable>();
		
		// less grip on winter tracks
		if (TASingleton<WeatherGen>.Instance.curWeather.season == WeatherSeason.WINTER_SNOW) {
			slideFactor = 1.8f;	
		} else if (TASingleton<WeatherGen>.Instance.curWeather.season == WeatherSeason.WINTER_RAIN) {
			slideFactor = 1.2f;
		}
	}
	
	
    /// <summary>
    /// Distance score is polled every 0.2 s rather than every frame; the jump effect is created as
    /// a child 4 units below and stays hidden until a jump.
    /// </summary>
    private void Start() {
		InvokeRepeating("UpdateDistancePoints", 0, 0.2f);
        jumpEffect = Utility.NewInstance(jumpEffectPrefab, Vector3.zero, gameObject, null);
        jumpEffect.transform.localPosition = new Vector3(0,-4,0);
		jumpEffect.SetActive(false);
	}
	
	/// <summary>
	/// Applies the chosen model and material, then copies acceleration, speed penalty and top speed
	/// from its definition; LowerHealth and ResumeDriving depend on currentCarDef being set here.
	/// </summary>
	void On_GameReady() {
		isWaitingForGreenLight = false;
        isDestinationReached = false;
		
		carSkin.SetModelAndMaterial(TASingleton<GameSettings>.Instance.CarModel, TASingleton<CarModelManager>.Instance.LoadCarMaterial(TASingleton<GameSettings>.Instance.CarMaterial));
		currentCarDef = TASingleton<CarModelManager>.Instance.FindModelByName(TASingleton<GameSettings>.Instance.CarModel);
		
		acceleration = currentCarDef.acceleration;
		hitSpeedPenaltyPercent = currentCarDef.prcntSlowOnHit;
		// Example: a base speed of 80 plus a speedAddon of 20 gives a topSpeed of 100.
		topSpeed = TASingleton<LevelManager>.Instance.GetBaseCarSpeed() + currentCarDef.speedAddon;
		
		inGame = true;
		
		engineStartSound.Play();
		engineSound.pitch = 0.3f;
		engineSound.Play();
		
		carSkin.UpdateDamageSkin(1f);
	}
	
	/// <summary>
	/// Marks the car out of play so hits are ignored; it also silences the engine and parks the
	/// state at WAITING.
	/// </summary>
	public void On_GameStop() {
		inGame = false;
		engineSound.Stop();
		tireSqualSound.Stop();
        carState = CarStateEnum.WAITING;
	}
	

    void ResetShadowPosition() {
    }
	
	public bool IsDestinationReached
	{
		get { return isDestinationReached; }
	}


    /// <summary>
    /// Saves the state only when not already WAITING, so a second pause does not overwrite the
    /// saved state with WAITING.
    /// </summary>
    public void PauseDriving() {
        if (carState != CarStateEnum.WAITING) {
            previousState = carState;
            carState = CarStateEnum.WAITING;
        }
    }
	
    /// <summary>
    /// If the saved state was WAITING, for example after a double pause, the car still drives on
    /// unless its destination has been reached.
    /// </summary>
    public void ContinueDriving() {
		carState = previousState;
        if (carState == CarStateEnum.WAITING &&  !isDestinationReached) {
            carState = CarStateEnum.DRIVING;
        }
    }
	
	/// <summary>
	/// The Navigator multiplier is added only while moving, so a car at speed 0 does not creep
	/// forward.
	/// </summary>
	public float GetMovementSpeed()
	{
		return actualSpeed == 0 ? 0 : actualSpeed + TASingleton<Navigator>.Instance.SpeedMutilplier();
	}
	
    /// <summary>
    /// A negative acceleration makes Update slow the car down until the clamp holds it at 0;
    /// ResumeDriving undoes this.
    /// </summary>
    public void StopGradually(float speed) {
        acceleration = -speed;
    }
	
	public void ResumeDriving() {
		acceleration = currentCarDef.acceleration;
	}
	
    /// <summary>
    /// Movement runs only when not WAITING and a target exists. Each frame it computes speed, moves
    /// and turns, updates the model and gauges, handles arrival, and times out wheels-up.
    /// </summary>
    void Update() {
		stopFactor = 1;
		
        if (carState == CarStateEnum.WAITING) {
            actualSpeed = 0;
        }
		
        if (carState != CarStateEnum.WAITING && targetPoint != null) {
			// Returning early freezes the car in place while keeping its speed.
			if (TASingleton<TrafficManager>.Instance.haltTraffic) {
				return;
			}
			
			// Distance is measured from the camera container because that is the object moved
			// toward the target.
			float distance = (targetPoint.location - mainCamera.transform.position).magnitude;
			SetDefaultStatus();

			// Within 60 units of a timed stop, speed is capped by distance: at 30 units the factor
			// is 0.5, and at 10 units 10/60 is about 0.17, which is raised to the 0.4 floor.
			if (targetPoint.stopTime > 0f && distance < 60f) {
				// stop gradually
				stopFactor = Mathf.Max(distance / 60f, 0.4f);
			}
			
			actualSpeed += acceleration * Time.deltaTime * stopFactor;
			
            if (actualSpeed > topSpeed * stopFactor) {
                actualSpeed = topSpeed * stopFactor;
			}
            // simple handling of negative speed - no reverse gear movement yet
            if (actualSpeed < 0) {
                actualSpeed = 0;
			}
			
			UpdateFuel(actualSpeed);
            
            // MoveTowards never overshoots, so the exact equality check below can become true.
            mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, targetPoint.location, Time.deltaTime * GetMovementSpeed());
            // Turn rate scales with actualSpeed, so a stopped car does not turn.
            transform.parent.transform.rotation = Quaternion.Slerp(transform.parent.transform.rotation, Quaternion.Euler(0f, targetPoint.angle, 0f), rotateSmooth * Time.deltaTime * actualSpeed);
			
			Update3dCar();
			
			int health = TASingleton<HealthManager>.Instance.GetHealth();
			
			UpdateGauges(actualSpeed);
			
            // Arrival: the reached point is handed to chasable before the next point replaces it.
            if (mainCamera.transform.position == targetPoint.location)
			{				
				chasable.SetLastPoint(targetPoint);
				
				if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED) {
		            // A stage end stops the car for good and notifies Navigator and subscribers;
		            // returning skips the wheels-up handling this frame.
		            if (targetPoint.isStageEnd) {
						carState = CarStateEnum.WAITING;
	                    isDestinationReached = true;
						
						tireSqualSound.Stop();
						
						TASingleton<Navigator>.Instance.DestinationReached();
						
						On_DestinationReached();
						
						return;
		            }
		            
					// The STOPPED state and its start time are recorded only once per timed point.
					if (targetPoint.stopTime > 0f && carState != CarStateEnum.STOPPED) {
						carState = CarStateEnum.STOPPED;
						stoppedTime = Time.time;
					}
					
					// While stopped, the speed needle eases toward 0; after stopTime seconds the
					// car drives again.
					if (carState == CarStateEnum.STOPPED) {
						UpdateGauges(0f);
						if (Time.time > stoppedTime + targetPoint.stopTime) {
							carState = CarStateEnum.DRIVING;
						}
					}
						
					// The next point is fetched only after the stop ends, so the car stays on this
					// point meanwhile.
					if (carState != CarStateEnum.STOPPED) {
						targetPoint = TASingleton<Navigator>.Instance.GetNextPoint();
						chasable.SetNextPoint(targetPoint);
					}
					
				} else {
					
					// Other movement modes have no stage ends or timed stops; the state goes back
					// to DRIVING except during a jump.
					targetPoint = TASingleton<Navigator>.Instance.GetNextPoint();
					chasable.SetNextPoint(targetPoint);
					
					if (carState != CarStateEnum.JUMP_START && carState != CarStateEnum.JUMP) {
						carState = CarStateEnum.DRIVING;
					}
				}
            }
            
			// manage wheels-up
			if (carState == CarStateEnum.WHEELS_UP_LEFT || carState == CarStateEnum.WHEELS_UP_RIGHT) {
				//lasts only a second or so
				if (twoWheelTimer < Utility.TimePassed(twoWheelStart) ) {
					if (carState == CarStateEnum.WHEELS_UP_RIGHT)
						Utility.PlayAnimationRev("3d2WheelsRight", transform.parent.animation);
					else
						Utility.PlayAnimationRev("3d2WheelsLeft", transform.parent.animation);
					carState = CarStateEnum.DRIVING;	
					twoWheelStart = 0;	//reset
				}
			}
        }
    }
	
	/// <summary>
	/// While no animation plays on the car or its parent and the state is DRIVING, the model eases
	/// back to its local origin. After an animation, its transform is reset once.
	/// </summary>
	private void Update3dCar() {
		// rotate towards target position
		if (!this.animation.isPlaying && !transform.parent.animation.isPlaying && carState == CarStateEnum.DRIVING) {
			transform.localPosition = Vector3.Slerp(transform.localPosition, Vector3.zero, Time.deltaTime * actualSpeed);
			ResetShadowPosition();
			if (animationNeedRewind) {
				animationNeedRewind = false;
				ResetCarTransform();
			}
		} else {
			animationNeedRewind = true;
		}
		UpdateWheelsTurn();
		UpdateTireSkid();
		
		// Example: speed 100 gives a pitch of 0.8, speed 150 gives 1.2, and speed 0 gives 0.
		engineSound.pitch = 0.8f + (actualSpeed/100 - 1) * 0.8f;
	}

    void ResetCarTransform() {
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

	/// <summary>
	/// Drift grows with the heading error times the square of the speed, so it only shows at high
	/// speed.
	/// </summary>
	void UpdateTireSkid() {
		if (carState != CarStateEnum.DRIVING) {
			return;
		}
		
		float x = Mathf.DeltaAngle(transform.parent.transform.localRotation.eulerAngles.y, targetPoint.angle);
		// Example: a 20 degree error at speed 100 gives 20, times a snow slideFactor of 1.8 gives
		// 36; the value is clamped to ±80 and then doubled for the model's yaw.
		float angle = x * actualSpeed * actualSpeed / 10000;
		
        angle *= slideFactor;
		
		if (angle > 80) {
			angle = 80;
		}
		if (angle < -80) {
			angle = -80;
		}
		
		transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(0, angle * 2, 0), rotateSmooth * Time.deltaTime * 35);	// 3d model only
		
		tireSqualSound.pitch = 1f + (actualSpeed/100f - 1f) * 0.5f;
		
		// Squeal starts above 7 degrees and stops below 2, so angles in between do not toggle the
		// sound every frame.
		if (Mathf.Abs(angle) > 7f && !tireSqualSound.isPlaying) {
			tireSqualSound.Play();
		}
		if (Mathf.Abs(angle) < 2 && tireSqualSound.isPlaying) {
			tireSqualSound.Stop();
		}
		
		if (Mathf.Abs(angle) > 8) {
			tireSmokeA.enableEmission = true;
			tireSmokeB.enableEmission = true;
		} else {
			tireSmokeA.enableEmission = false;
			tireSmokeB.enableEmission = false;			
		}
	}
	
	/// <summary>
	/// Steering angle is 3.5 times the heading error, clamped to ±35 degrees.
	/// </summary>
	void UpdateWheelsTurn() {
		float angle = 3.5f * Mathf.DeltaAngle(transform.parent.transform.localRotation.eulerAngles.y, targetPoint.angle);
        
		if (angle > 35) {
			angle = 35;
		}
		if (angle < -35) {
			angle = -35;
		}
	}
	
	/// <summary>
	/// Places the car directly at the starting point and heading, without interpolation.
	/// </summary>
	public void On_PreNavigation(Vector3 moveTo, float angle) {
        mainCamera.transform.position = moveTo;
        transform.parent.transform.rotation = Quaternion.Euler(0f, angle, 0f);
	}
	
	/// <summary>
	/// Clears chase tracking, loads the first target and starts driving.
	/// </summary>
	public void On_StartNavigation() {
		chasable.Reset();
		targetPoint = TASingleton<Navigator>.Instance.GetNextPoint();
		chasable.SetNextPoint(targetPoint);
		carState = CarStateEnum.DRIVING;
	}
	
	/// <summary>
	/// Example: speed 100 burns 0.0002 fuel per frame; the level is clamped at 0.
	/// </summary>
	void UpdateFuel(float speed) {
		fuelLevel -= speed * 0.000002f;
		if (fuelLevel < 0) {
			fuelLevel = 0;
		}
	}
	
	void RefillFuel(float amount) {
		fuelLevel += amount;
		if (fuelLevel > 1) {
			fuelLevel = 1;
		}
	}
	
	/// <summary>
	/// Returns to DRIVING from states such as SLIDING, JUMP_START or JUMP_END once neither
	/// animation component is playing; timed stops, jumps and wheels-up manage their own exits.
	/// </summary>
	void SetDefaultStatus() {
		
		if (carState != CarStateEnum.STOPPED &&
			carState != CarStateEnum.JUMP &&
			carState != CarStateEnum.WHEELS_UP_RIGHT &&
			carState != CarStateEnum.WHEELS_UP_LEFT &&
			!base.animation.isPlaying &&
			carState != CarStateEnum.DRIVING &&
			!transform.parent.animation.isPlaying)
		{
            carState = CarStateEnum.DRIVING;
            ResetShadowPosition();            
        }
	}
	
	/// <summary>
	/// Needle angles: the speed needle sits at 133 degrees minus the speed, and the fuel needle
	/// moves from 32 degrees when empty to -32 when full.
	/// </summary>
	void UpdateGauges(float speed) {
		if (speedGauge != null) {
			speedGauge.transform.rotation = Quaternion.Slerp(speedGauge.transform.rotation, Quaternion.Euler(0f, 0f, 133f - speed), Time.deltaTime * 1f);
		}
		if (fuelGauge != null) {
			fuelGauge.transform.rotation = Quaternion.Slerp(fuelGauge.transform.rotation, Quaternion.Euler(0f, 0f, 32f - fuelLevel * 64f), Time.deltaTime * 1f);
		}
		
		carSpeed = (int)speed;
	}
	
	/// <summary>
	/// Integer division: speed 100 scores the multiplier times 2, and speeds under 80 score the
	/// multiplier times 1.
	/// </summary>
	void UpdateDistancePoints() {
		if (carSpeed > 0 && carState == CarStateEnum.DRIVING) {
			TASingleton<ScoreManager>.Instance.RaiseScore(TASingleton<ScoreManager>.Instance.GetMultiplier() * Mathf.Max(1, carSpeed/40));
		}
	}

    /// <summary>
    /// Collectables are ignored here. The shield blocks obstacles and attackers; it also blocks
    /// general cars and projectiles unless monstrosity is active. Traffic lights are handled in
    /// every case.
    /// </summary>
    void OnTriggerEnter(Collider other) {
		
		if (other.tag == "collectable") {
        } else {
			bool isShieldActive = TASingleton<PUManager>.Instance.powerupShield.IsPowerupActive();
			
            if (other.tag == "obstacle" && !isShieldActive) {
                Slide(other.gameObject);
            } else if ((other.tag == "attacker" || other.tag == "enemyexplosives") && !isShieldActive) {
                GetAttacked(other.gameObject);
            } else if (other.tag == "general_car" && ((TASingleton<PUManager>.Instance.powerupMonstrosity.IsPowerupActive()) || (!isShieldActive))) {
                GetHitByMoveable(other.gameObject.GetComponent<GeneralCarModel>().GetMoveable());
            } else if (other.tag == "traffic_light") {
				TrafficLight trafficLight = other.transform.parent.GetComponent<TrafficLight>();
				// Only a red light with no wait already running pauses the car and schedules the
				// green light.
				if (trafficLight.State == TrafficLightState.RED && !isWaitingForGreenLight) {
					PauseDriving();
					trafficLight.ScheduleGreenLight();
					StartCoroutine(WaitToGreenLight(trafficLight));
				}
				TASingleton<GUIProxy>.Instance.ShowTrafficLightUI(trafficLight);
			} else if ((other.tag == "bullet" || other.tag == "enemymissle") && ((TASingleton<PUManager>.Instance.powerupMonstrosity.IsPowerupActive()) || (!isShieldActive))) {
				GetHitByProjectile(other.GetComponent<Projectile>());
			}
        }
    }
	
	/// <summary>
	/// Polls the light every 0.1 s and resumes driving through ContinueDriving once it is no longer
	/// red.
	/// </summary>
	IEnumerator WaitToGreenLight(TrafficLight trafficLight) {
		isWaitingForGreenLight = true;
		while (trafficLight.State == TrafficLightState.RED) {
			yield return new WaitForSeconds(0.1f);
		}
	
		isWaitingForGreenLight = false;
		ContinueDriving();
	}

    /// <summary>
    /// Without monstrosity, the projectile explodes and deals damage without cutting speed; with
    /// it, the projectile explodes, enemy missiles award coins and a hit effect is shown.
    /// </summary>
    public void GetHitByProjectile(Projectile projectile) {
		if (inGame) {
			if (!TASingleton<PUManager>.Instance.powerupMonstrosity.IsPowerupActive()) {
				
				// "explode after hitting"
				projectile.Explode(true);
				
				LowerHealth(projectile.damagePercent, false);
				
				if (projectile.tag == "enemymissle") {
					PlayHitEffect(false);
				}
			} else {
				Vector3 position = projectile.transform.position;
				
				projectile.Explode(false);
				
				if (projectile.tag == "enemymissle") {
					projectile.GetComponent<CoinAwarding>().GiveAward(2);
				}
				
				monstrosityHitSound.Play();
				
				// A pooled effect is used unless pooling is disabled for debugging or the pool
				// returns null, in which case a new instance is created.
				if (TASingleton<DebugManager>.Instance.disableMonstrosityHitPooling ||
					GameServerProxy.getPoolManager().GetGameObject(monstrosityHitEffect.name, position, 0) == null) {
					Utility.NewInstance(monstrosityHitEffect, position);
				}
			}
		}
    }
	
    /// <summary>
    /// Without monstrosity, the car takes damage and loses speed; with it, the other car is
    /// destroyed, counted as a kill and awards coins.
    /// </summary>
    public void GetHitByMoveable(Moveable moveable) {
        if (inGame) {
			if (!TASingleton<PUManager>.Instance.powerupMonstrosity.IsPowerupActive()) {
				PlayHitEffect(false);
				LowerHealth(moveable.damagePercent, true);
			} else {
				Vector3 position = moveable.transform.position;
				
				moveable.Hit(Bomb.MAX_POWER, transform.position, false, "");
				TASingleton<ScoreManager>.Instance.EnemyKilled(moveable.GetComponent<Enemy>());
				
				moveable.GetComponent<CoinAwarding>().GiveAward(2);
				
				monstrosityHitSound.Play();
				
				if (TASingleton<DebugManager>.Instance.disableMonstrosityHitPooling ||
					GameServerProxy.getPoolManager().GetGameObject(monstrosityHitEffect.name, position, 0) == null) {
					Utility.NewInstance(monstrosityHitEffect, position);
				}
			}
        }
    }
	
	/// <summary>
	/// Damage is divided by the model's health, so 20 percent on a car with health 2 passes 10 to
	/// HealthManager.
	/// </summary>
	private void LowerHealth(float amount, bool reduceSpeed = true) {
        TASingleton<HealthManager>.Instance.LowerHealth(amount / currentCarDef.health);       
		if( reduceSpeed  )
        	actualSpeed *= (1f - hitSpeedPenaltyPercent/100);

		carSkin.UpdateDamageSkin();
	}
	
	void ShowPolice() {
	}
	
	
	/// <summary>
	/// With monstrosity and an Enemy component, the source is destroyed for coins; otherwise the
	/// hit effect size depends on bigHitDamageThreshold and damage is applied.
	/// </summary>
	public void GetAttacked(GameObject source) {
		Attacker attacker = source.FindComponentIncludingParents<Attacker>();
        if (inGame) {
			Enemy enemy = source.GetComponent<Enemy>();
			if (TASingleton<PUManager>.Instance.powerupMonstrosity.IsPowerupActive() && enemy != null) {
				Vector3 position = enemy.transform.position;
				
				enemy.Hit(Bomb.MAX_POWER, transform.position, false);
				TASingleton<ScoreManager>.Instance.EnemyKilled(enemy);
				
				enemy.GetComponent<CoinAwarding>().GiveAward(2);
				
				monstrosityHitSound.Play();
				
				if (TASingleton<DebugManager>.Instance.disableMonstrosityHitPooling ||
					GameServerProxy.getPoolManager().GetGameObject(monstrosityHitEffect.name, position, 0) == null) {
					Utility.NewInstance(monstrosityHitEffect, position);
				}
			} else {
				
	            PlayHitEffect(attacker.damagePercent >= bigHitDamageThreshold);
				LowerHealth(attacker.GetCalculatedDamagePercent());
				
				if (On_HitByAttacker != null) {
					On_HitByAttacker(attacker);
				}
			}
        }
		
		// The attacker is removed whether or not the game is running.
		attacker.KillMe(true, true);
    }
	
    void HitByExplosion(GameObject source) {
        if (inGame) {
            GeneralExplosion explosion = source.GetComponent<GeneralExplosion>();

            PlayHitEffect(explosion.DamagePrec >= bigHitDamageThreshold);
            LowerHealth(explosion.DamagePrec);
		}
    }

	
    /// <summary>
    /// Runs once per slide; the SLIDING state is cleared later by SetDefaultStatus after the slide
    /// animation ends.
    /// </summary>
    void Slide(GameObject source) {
        if (carState != CarStateEnum.SLIDING) {
            carState = CarStateEnum.SLIDING;
            Obstacle obstacle = source.GetComponent<Obstacle>();
            if (obstacle != null) {
				LowerHealth(obstacle.damagePercent, true);
                SlideType type = obstacle.slideEffect;
                if (type == SlideType.WATER) {
                    ShowSkidMarks();
					obstacle.Splash();
                    ResetShadowPosition();
                    transform.parent.animation.CrossFade("WaterSlide");
                }
                if (type == SlideType.OIL) {
                    ShowSkidMarks();
					obstacle.Splash();
                    ResetShadowPosition();
                    transform.parent.animation.CrossFade("OilSlide");
                }
                // SlideType.NONE: the obstacle explodes and the car shakes, with no skid marks.
                if (type == SlideType.NONE) {
					// boulder
					obstacle.Explode();
					PlayHitEffect();
				}
				
				skidSound.Play();
            }
        }
    }
	


    /// <summary>
    /// The first Shake argument is 0.8 for big hits and 1.6 otherwise; no shake happens while the
    /// quake powerup is active.
    /// </summary>
    void PlayHitEffect(bool big = false) {
        car3dBody.animation.Play("HitShake");
		
		if (!TASingleton<PUManager>.Instance.powerupQuake.IsPowerupActive()) {
			Camera.main.GetComponent<CameraShaker>().Shake(big ? 0.8f : 1.6f, 5);
		}
    }

    /// <summary>
    /// Creates four skid-mark objects at the world origin, each with a wheel-smoke child turned 90
    /// degrees about x.
    /// </summary>
    void ShowSkidMarks() {
        rlSkid = Utility.NewInstance(skidMarksPrefab, Vector3.zero);
        GameObject smoke = Utility.NewInstance(wheelSmokePrefab, rlSkid.transform.position, rlSkid);
        smoke.transform.localRotation = Quaternion.Euler(90,0,0);
        rrSkid = Utility.NewInstance(skidMarksPrefab, Vector3.zero);
        smoke = Utility.NewInstance(wheelSmokePrefab, rrSkid.transform.position, rrSkid);
        smoke.transform.localRotation = Quaternion.Euler(90,0,0);
        flSkid = Utility.NewInstance(skidMarksPrefab, Vector3.zero);
        smoke = Utility.NewInstance(wheelSmokePrefab, flSkid.transform.position, flSkid);
        smoke.transform.localRotation = Quaternion.Euler(90,0,0);
        frSkid = Utility.NewInstance(skidMarksPrefab, Vector3.zero);
        smoke = Utility.NewInstance(wheelSmokePrefab, frSkid.transform.position, frSkid);
        smoke.transform.localRotation = Quaternion.Euler(90,0,0);
    }
	
	void On_PostSpeed(float newspeed) {
	}
	
    /// <summary>
    /// OnDisable and OnDestroy remove the same handlers, so a disabled or destroyed car gets no
    /// navigation or game events.
    /// </summary>
    void OnEnable() {
        Navigator.On_StartNavigation += On_StartNavigation;
        Navigator.On_PreNavigation += On_PreNavigation;
		GameWorldController.On_GameReady += On_GameReady;
		GameManager.On_GameStop += On_GameStop;
		Navigator.On_PostSpeed += On_PostSpeed;
		
		GameTaskMonitor.On_TaskCanceled += On_TaskCanceled;
    }
	
    void OnDisable() {
        Navigator.On_StartNavigation -= On_StartNavigation;
        Navigator.On_PreNavigation -= On_PreNavigation;
		
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
		
		Navigator.On_PostSpeed -= On_PostSpeed;

		GameTaskMonitor.On_TaskCanceled -= On_TaskCanceled;
    }

	/// <summary>
	/// Canceling a task pauses the car the same way a red light does.
	/// </summary>
	public void On_TaskCanceled(int taskid) {
		PauseDriving();
	}
	
	void OnDestroy() {
		Navigator.On_StartNavigation -= On_StartNavigation;
        Navigator.On_PreNavigation -= On_PreNavigation;
		
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
		
		Navigator.On_PostSpeed -= On_PostSpeed;

		GameTaskMonitor.On_TaskCanceled -= On_TaskCanceled;
	}

    // for touch devices
    public void On_TouchStart(Gesture gesture) {
    }

    /// <summary>
    /// First press on a driving car starts the jump wind-up; a later TouchDown after 3dJumpPre has
    /// finished switches to the airborne JUMP and shows the effect.
    /// </summary>
    public void On_TouchDown(Gesture gesture) {
		if (gesture.pickObject == gameObject) {

	        if (carState == CarStateEnum.DRIVING) {
				carState = CarStateEnum.JUMP_START;
	            ResetShadowPosition();
				transform.parent.animation.CrossFade("3dJumpPre");
				jumpSound.Play();
			}
	        else if (carState == CarStateEnum.JUMP_START && !transform.parent.animation.IsPlaying("3dJumpPre")) {
				carState = CarStateEnum.JUMP;
                jumpEffect.SetActive(true);
	        }
		}
    }

    /// <summary>
    /// Releasing during wind-up or jump lands the car; JUMP_END goes back to DRIVING through
    /// SetDefaultStatus.
    /// </summary>
    public void On_TouchUp(Gesture gesture) {
		if (gesture.pickObject == gameObject) {

	        if (carState == CarStateEnum.JUMP || carState == CarStateEnum.JUMP_START) {
				carState = CarStateEnum.JUMP_END;
	            ResetShadowPosition();                        
	            transform.parent.animation.CrossFade("3dJumpPost");
                jumpEffect.SetActive(false);
	        }
		}
    }

    void On_Swipe(Gesture gesture) {
        if (EasyTouch.GetCurrentPickedObject(0) == gameObject) {
			WheelsUp(gesture.swipe);
        }
    }

    /// <summary>
    /// A swipe opposite to the current tilt levels the car; a swipe in a new direction tilts it
    /// unless the opposite tilt animation is still playing.
    /// </summary>
    void WheelsUp(EasyTouch.SwipeType swipe) {
        if (swipe == EasyTouch.SwipeType.Left) {
            if (carState == CarStateEnum.WHEELS_UP_RIGHT) {
                ResetShadowPosition();
				Utility.PlayAnimationRev("3d2WheelsRight", transform.parent.animation);
                carState = CarStateEnum.DRIVING;
            }
            else if (carState != CarStateEnum.WHEELS_UP_LEFT  && !transform.parent.animation.IsPlaying("3d2WheelsRight")) {
                carState = CarStateEnum.WHEELS_UP_LEFT;
                ResetShadowPosition();
				
				Utility.PlayAnimation("3d2WheelsLeft", transform.parent.animation);	
				twoWheelStart = Time.time;
            }
        }
        if (swipe == EasyTouch.SwipeType.Right) {
            if (carState == CarStateEnum.WHEELS_UP_LEFT) {
                ResetShadowPosition();
				Utility.PlayAnimationRev("3d2WheelsLeft", transform.parent.animation);
                carState = CarStateEnum.DRIVING;
            }
            else if (carState != CarStateEnum.WHEELS_UP_RIGHT && !transform.parent.animation.IsPlaying("3d2WheelsLeft")) {
                carState = CarStateEnum.WHEELS_UP_RIGHT;
                ResetShadowPosition();
				Utility.PlayAnimation("3d2WheelsRight", transform.parent.animation);
				twoWheelStart = Time.time;
            }
        }
    }
	
	public void TurnLights(bool state) {
		transform.FindChild("Lights").gameObject.SetActive(state);
	}

	/// <summary>
	/// The decoration object is shown only when PlayerController reports a match for its material.
	/// </summary>
	private void RefreshDecoration(GameObject modelObj, string decorationName) {
		GameObject carDecorationGO = modelObj.FindChild(decorationName);
		
		if (carDecorationGO != null) {
			bool match = TASingleton<PlayerController>.Instance.LoadCarDecoration(carDecorationGO.renderer.sharedMaterial, decorationName);
			carDecorationGO.SetActive(match);
		}
	}
	
	private void RefreshDecorations(GameObject modelObj) {
		RefreshDecoration(modelObj, "CarDecorationTop");
		RefreshDecoration(modelObj, "CarDecorationLeft");
		RefreshDecoration(modelObj, "CarDecorationRight");
		RefreshDecoration(modelObj, "CarDecorationBack");
	}
	/// <summary>
	/// Does nothing when no scale controller is assigned; the same holds for SwitchToDefaultView.
	/// </summary>
	public void SwitchToGroundView()
	{
		if(car3dScaleController != null)
		{
			car3dScaleController.SwitchToGroundView();	
		}
			
	}
	public void SwitchToDefaultView()
	{
		if(car3dScaleController != null)
		{
			car3dScaleController.SwitchToDefaultView();	
		}	
	}
}
