/*
 * Spawns enemy cars from the object pool at road points near the player's car but outside the
 * camera view. StartSpawning repeatedly invokes DoSpawn, which starts the SpawnCars coroutine.
 * SpawnCars finds the nearest road segment, walks the road graph for a free off-screen point and
 * calls SpawnCar, which picks a prefab and configures its Moveable. On_GameReady must run first to
 * set the main car, because SpawnCars does nothing without it. A static flag keeps a single
 * instance alive and destroys any later copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GeneralCarSpawner : TASingleton<GeneralCarSpawner> {
	
	public Moveable[] allCarPrefabs;
	
	public GameObject enemyHealthBarPrefab;

	public int carsPerSpawn;
	public float spawnInterval;

	/* Fixed speed increment multiplier.
	 *
	 * Added to the default speed addition of every newly-spawned vehicle.
	 */
	public int globalSpeedAddition;
	public bool spawnOnlyOnce;
	
	public bool allowComingFromBehindMainCar;
	public bool isSpawningActive;
	
	private string lastCarPrefab = String.Empty;
	
	private float minDistanceFromCar;
	
	private GameObject mainCar;
	public List<Moveable> spawnableCars;
	
	private int enemiesLayerMask;
	
	private bool introducedNewEnemies;
	

	private bool spawning;
	
	private static bool created = false;
	
	void Awake () {
		if (!created) {
			// This bit mask holds only the Enemies layer and is used by Physics.CheckSphere to
			// test for nearby enemies.
			enemiesLayerMask = 1 << LayerMask.NameToLayer("Enemies"); 
			created = true;
		} else {
			Destroy(this.gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {

	}

	public Moveable FindPrefabByName(string name) {
		Moveable result = null;
		
		foreach (Moveable prefab in allCarPrefabs) {
			if (prefab.name == name) {
				result = prefab;
				break;
			}
		}
		
		return result;
	}
	
	private IEnumerator SpawnChasers(int count, Vector3 initialPoint, int initialPointIndex, Chasable chasable) {
		for(int i = 0; i < count; i++)
		{
			if(mainCar != null)
			{
				ChaseStrategy strategy = new ChaseStrategy(mainCar.GetComponent<Chasable>(), initialPointIndex);
				SpawnCar(initialPoint, strategy, "");
			}
			yield return new WaitForSeconds(.5f);
		}
	}
	
	private IEnumerator SpawnCars(int count) {
		// The spawning flag prevents overlapping runs: DoSpawn calls that arrive while a batch is
		// still waiting return at once.
		if(isSpawningActive && mainCar != null && !spawning)
		{
			spawning = true;
			bool spawned = false;

			PointOnSegment carLocation = 
					TASingleton<TrafficManager>.Instance.RoadMap.FindClosestSegment(
							mainCar.transform.position, 25f); // a cheap solution to spawn where the enemies deliberately coded not to spawn.
			
			if (carLocation == null) {
				carLocation = 
						TASingleton<TrafficManager>.Instance.RoadMap.FindClosestSegment(
								mainCar.transform.position, 150f); // search within 150 meters...
			}

			if(carLocation != null) {
				Vector3 point = RandomizePointOnRoad(carLocation.segment.GetP1(), new HashSet<Vector3>());
				
				if(point != Moveable.NULL_VECTOR3)
				{
					// The number of extra cars comes from the random draw below, not from the
					// count argument.
					count = 0;
					SpawnCar(point, null, "");
					yield return new WaitForSeconds(0.05f);
					if (FindPrefabByName(lastCarPrefab).difficulityRating <= 20) {
						// Cars rated 20 or lower may come in a group. Integer Random.Range(0, 3)
						// adds 0, 1 or 2 more of the same prefab at the same point.
						count = UnityEngine.Random.Range(0, 3);

						for(int i = 0; i < count; i++)
						{
							SpawnCar(point, null, lastCarPrefab);
							yield return new WaitForSeconds(0.05f);
						}
					}
					// For example, 2 extra cars with spawnInterval 3 wait 0.2 + 6 = 6.2 s before
					// the flag clears.
					yield return new WaitForSeconds(0.2f + spawnInterval * count);
					spawned = true;
				}
			}
			if (spawned && spawnOnlyOnce) {
				StopSpawning();
			}
			
			spawning = false;
		}
		yield return null;
	}

	private bool IsValidSpawningPoint(Vector3 point) {
		float eligibilityThreshold = 0.1f;
		bool isValid = false;
		Vector3 p = Camera.main.WorldToViewportPoint(point);
		// A point qualifies if it lies more than 10 percent outside the viewport on the left,
		// right or bottom, or anywhere above the top edge, or more than 650 units from the camera.
		// It must also have no enemy collider within 50 units.
		if(p.x < -eligibilityThreshold || p.x > 1 + eligibilityThreshold || p.y < -eligibilityThreshold || p.y > 1
				|| Vector3.Distance (point, Camera.main.transform.position) > 650)
		{
			if(!Physics.CheckSphere(point, 50, enemiesLayerMask))
			{
				isValid = true;
			}
		}
		
		return isValid;
	}
	
	private bool IsBehindMainCar(Vector3 point) {
		Vector3 pointToCarDirection = point - mainCar.transform.position;
		
		float angle = Vector3.Angle(pointToCarDirection, mainCar.transform.forward);

		// The angle is measured between the car's forward direction and the car-to-point vector.
		// For example, a point straight to the side gives 90, so it counts as behind.
		return angle > 60;
	}

	private Vector3 RandomizePointOnRoad(Vector3 currPoint, HashSet<Vector3> visited) {
		Vector3 p = Camera.main.WorldToViewportPoint(currPoint);
		
		float eligibilityThreshold = 0.1f;

		// Unlike IsValidSpawningPoint, this test has no distance alternative. The point must be
		// off-screen, clear of enemies within 50 units and, unless allowed, not behind the main
		// car.
		if(p.x < -eligibilityThreshold || p.x > 1 + eligibilityThreshold || p.y < -eligibilityThreshold || p.y > 1)
		{
			if(!Physics.CheckSphere(currPoint, 50, enemiesLayerMask))
			{
				if(allowComingFromBehindMainCar || !IsBehindMainCar(currPoint)) {
					return currPoint;
				}
			}
		}
		
		// All recursion levels share visited, so each road point is tried at most once per search
		// and cycles in the road graph end.
		visited.Add(currPoint);
		
		ICollection<RouteConnection> connections = TASingleton<TrafficManager>.Instance.RoadMap.GetConnections(currPoint);
		if (connections != null && connections.Count > 0) {
			// Each recursion level keeps its own list, so a failed child leaves the parent's
			// remaining candidates intact.
			List<Vector3> unvisitedPoints = new List<Vector3>();
			foreach (RouteConnection connection in connections) {
				Vector3 nextPoint = connection.TargetPoint;

				if (!visited.Contains(nextPoint)) {
					unvisitedPoints.Add(nextPoint);
				}
			}

			while (unvisitedPoints.Count > 0) {
				Vector3 nextPoint = Utility.RandomItem(unvisitedPoints);
				Vector3 point = RandomizePointOnRoad(nextPoint, visited);
				if (point != Moveable.NULL_VECTOR3) {
					return point;
				}

				unvisitedPoints.Remove(nextPoint);
			}
		}
		
		// NULL_VECTOR3 marks that no usable point is reachable from here.
		return Moveable.NULL_VECTOR3;
	}
	
	public GameObject SpawnCar(Vector3 point, MovementStrategy strategy, string carPrefab = "") {
		return SpawnCar (point, strategy, carPrefab, null);
	}

	public GameObject SpawnCar(Vector3 point, MovementStrategy strategy, string prefab, Moveable prototype, bool force = false) {
		GameObject newEnemy = null;
		
		if (isSpawningActive || force) {
			// An empty prefab name means the spawner chooses. An active limo power-up wins.
			// Otherwise the first choice after a reset prefers a car whose initialLevel equals the
			// current level, and later choices are random.
			if(String.IsNullOrEmpty(prefab))
			{
				if(TASingleton<PUManager>.Instance.powerupLimoMania.IsPowerupActive())
				{
					prefab = TASingleton<PUManager>.Instance.powerupLimoMania.limoPrefabName;
				}
				else
				{
					if(introducedNewEnemies)
					{
						prefab = Utility.RandomItem(spawnableCars).name;
					}
					else
					{
						int currentLevel = TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel();
						
						introducedNewEnemies = true;
						
						Moveable newCarPrefab = spawnableCars.Find(m => m.initialLevel == currentLevel);
						
						if(newCarPrefab != null)
						{
							prefab = newCarPrefab.name;
						}
						else
						{
							prefab = Utility.RandomItem(spawnableCars).name;
						}
					}
				}
				lastCarPrefab = prefab;
			}
			
			newEnemy = GameServerProxy.getPoolManager().GetGameObject(
					prefab, point, 0, null);
					
			Moveable moveable = newEnemy.GetComponent<Moveable>();

			// Each car's speed addition is the global addition plus its prefab default, for
			// example 5 + 3 = 8.
			moveable.speedAddition = globalSpeedAddition + moveable.defaultSpeedAddition;

			moveable.baseSpeed = TASingleton<LevelManager>.Instance.GetBaseCarSpeed();

			moveable.isObstacle = false;
			
			moveable.ResetMovement(point, prototype);
			
			EnemySkin enemySkin = newEnemy.GetComponent<EnemySkin>();

			if (enemySkin != null) {
				enemySkin.ChangeMaterialAccordingToCurrentLevel();
			}
		}
		
		return newEnemy;
	}

	public void Init4GameScene() {
		Reset();
	}

	public void RunAfterRestartGameScene() {
		Reset();
	}

	private void Reset() {		
		introducedNewEnemies = false;
	}	

	public void StartSpawning() {
		isSpawningActive = true;
		// The first DoSpawn runs after 0.01 s, then every spawnInterval seconds until
		// StopSpawning.
		InvokeRepeating("DoSpawn", 0.01f, spawnInterval);
	}
	
	public void StopSpawning() {
		isSpawningActive = false;
		CancelInvoke("DoSpawn");
	}
	
	public void DoSpawn()
	{
		StartCoroutine(SpawnCars(carsPerSpawn));		
	}
	
	public bool IsSpawningActive() {
		return isSpawningActive;
	}
	
	private float CalcMinDistanceFromCar() {
		// Measures, on the ground plane at y 0, the distance between where the view's centre ray
		// and top-centre ray hit. Margin is 0, so nothing is added.
		Ray topRay = Camera.main.ViewportPointToRay(new Vector3(.5f, 1, 0));
		Ray bottomRay = Camera.main.ViewportPointToRay(new Vector3(.5f, .5f, 0));
		
		Plane mPlane = new Plane (Vector3.up, Vector3.zero);
		
		float distanceFromCamera = 0;
		mPlane.Raycast(topRay, out distanceFromCamera);
		Vector3 top = topRay.GetPoint(distanceFromCamera);
		mPlane.Raycast(bottomRay, out distanceFromCamera);
		Vector3 bottom = bottomRay.GetPoint(distanceFromCamera);
		
		float margin = 0;
		
		return Vector3.Distance(bottom, top) + margin;
	}
	
	private void On_GameReady() {
		isSpawningActive = false;
		mainCar = TASingleton<GameStaticConfigurator>.Instance.GetCar();
		
		minDistanceFromCar = CalcMinDistanceFromCar();
		
		allowComingFromBehindMainCar = true;
	}
	
	public void On_GameStop() {
		StopSpawning();
	}
	
	void OnEnable() {
		GameWorldController.On_GameReady += On_GameReady;
		GameManager.On_GameStop += On_GameStop;
	}
	
	void OnDisable() {
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
	}
	
	void OnDestroy() {
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
	}
}
