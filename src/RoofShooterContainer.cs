/*
 * Spawns a pooled enemy on a building roof when the player's car comes near, and returns it to the
 * pool once the car is far away and the building is off screen. Pool callbacks drive the setup.
 * OnPrepareGameObject reads level data and squares the distances. OnResetGameObject rolls whether
 * this building gets a shooter and enables the component only in that case. Update, also gated by
 * the static StartSpawning/StopSpawning switch, then creates or returns the shooter.
 */
using UnityEngine;

public class RoofShooterContainer : MonoBehaviour, IGameObjectLifecycleListener
{
	Transform carTransform;
	int layerIndex;
	
	public GameObject shooterPrefab;
	public GameObject buildingCollider;
    public Renderer buildingRenderer;
	
	public Vector3 posOffset;
		
	/// <summary>
	/// Shared by every container, and read from the level manager only while it is still zero.
	/// </summary>
	static public float probabilityFactor = 0;
	
	Vector3 buildingRoofCenter;
	
	public GameObject shooter;
	
	bool createShooter = false;
    /// <summary>
    /// Stays false until OnPrepareGameObject runs, so a reset before it yields no shooter.
    /// </summary>
    bool minLevelOK = false;

    static bool ready = false;

    float sqrDistanceToSpawn;
    float sqrDistanceToDestroy;

    public float distanceToSpawn = 400;
    public float distanceToDestroy = 800;

    public static void StartSpawning()
    {
        ready = true;
    }

    public static void StopSpawning()
    {
        ready = false;
    }

    void Update()
    {
        // A spawn needs the building visible and the car near; a removal needs it hidden and far,
        // so with the defaults a shooter between 400 and 800 units away is kept.
        if (ready)
        {
            if (!shooter && buildingRenderer.isVisible)
            {
                float sqrMagnitude = (carTransform.position - transform.position).sqrMagnitude;

                if (sqrMagnitude < sqrDistanceToSpawn)
                {
                    CreateShooter();
                }
            }
            else if (shooter && !buildingRenderer.isVisible)
            {
                float sqrMagnitude = (carTransform.position - transform.position).sqrMagnitude;

                if (sqrMagnitude > sqrDistanceToDestroy)
                {
                    DestroyShooter();
                }
            }
        }
    }

    void DestroyShooter()
    {
        GameServerProxy.getPoolManager().returnGameObject(shooter);
        shooter = null;
    }
	
	public Vector3 FindBestPosition()
	{
		Vector3 throughCenter = buildingCollider.transform.position + Vector3.up * buildingCollider.collider.bounds.extents.y * 2 - carTransform.position;
		
		RaycastHit[] hits;
		// Note we only hit on layer "Roads"
		hits = Physics.RaycastAll(carTransform.position, throughCenter, throughCenter.magnitude*1.1f, layerIndex);
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.gameObject == buildingCollider)
			{
				Vector3 wayPoint = new Vector3(hit.point.x, buildingCollider.collider.bounds.extents.y*2 + 0.2f, hit.point.z);
				
				buildingRoofCenter = new Vector3(buildingCollider.collider.bounds.center.x, buildingCollider.collider.bounds.extents.y*2 + 0.2f, buildingCollider.collider.bounds.center.z);
				
				Ray hRay = new Ray(wayPoint, buildingRoofCenter - wayPoint);
				
				// Places the shooter 8 units in from the roof edge the ray crossed, toward the
				// roof centre, at bounds height plus 0.2.
				Vector3 pos = hRay.GetPoint(8f);
				
				return pos;
			}
		}
		
		// Vector3.zero marks a missed building, and CreateShooter then spawns nothing.
		return Vector3.zero;
	}
	
	void CreateShooter()
    {
		Vector3 pos = FindBestPosition();
		
		if (pos != Vector3.zero)
		{
			pos += posOffset;
			
			shooter = GameServerProxy.getPoolManager().GetGameObject(shooterPrefab.name, Vector3.zero, 0, null, 0, 0);
			shooter.transform.position = pos;
			
			shooter.GetComponent<RoofShooter>().roofShooterContainer = this;
		}
	}
	
    public void OnResetGameObject()
    {
		createShooter = minLevelOK && Random.Range(0f, 1f) < probabilityFactor;
		
		if (createShooter)
		{
			carTransform = TASingleton<GameStaticConfigurator>.Instance.GetCar().transform;
			
			if (buildingRenderer == null)
            {
                buildingRenderer = Utility.FindFirstRenderedChild(buildingCollider).renderer;				
			}
			// Update runs only once enabled here, after carTransform is set.
			enabled = true;
		}
		else
		{
			enabled = false;
		}
	}
	
	public void OnPrepareGameObject()
    {
        if (probabilityFactor == 0)
        {
            probabilityFactor = TASingleton<LevelManager>.Instance.GetRoofShooterSpawnPercent();
        }

        layerIndex = 1 << LayerMask.NameToLayer("Roads");
        minLevelOK = shooterPrefab.GetComponent<Enemy>().initialLevel <= TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel();

        // With the defaults these are 160000 and 640000, compared against squared distances so no
        // square root is needed.
        sqrDistanceToSpawn = Mathf.Pow(distanceToSpawn, 2);
        sqrDistanceToDestroy = Mathf.Pow(distanceToDestroy, 2);
	}
			
    public void OnReturnGameObject()
    {
        StopAllCoroutines();
	}
}
