/*
 * Lets an enemy fire pooled projectiles at the player's car. Each frame Update decides whether it
 * can shoot: visible on screen, host enemy alive, a raycast reaching a collider tagged
 * main_car_model, and the car more than 90 units away. It aims WeaponGO at the car and starts the
 * Shoot coroutine, which walks a firing pattern chosen at reset and stops once shooting is no
 * longer allowed. OnPrepareGameObject must run before Update, because it sets the car, layer mask,
 * fire rate and host enemy.
 */
using UnityEngine;
using System;
using System.Collections;

public class Shooter : MonoBehaviour, IGameObjectLifecycleListener
{
    private GameObject car;

    int layerIndex;
    Ray shootingRay;
    RaycastHit rayHit;

    private bool shooting = false;

    public string projectileName;
    public float distance = 600f;
    public float projectileSpeed = 650f;
    public float bulletsPerSec = 5f;
    public float shootingRateFactor = 1f;
    public GameObject WeaponGO;
    public Transform BarrelPosition;

    public Transform RayOrigin;
    public GameObject lightObject;
    public bool followCar;

    private Enemy enemyHost;

    private bool canShoot = false;

    public bool CanShoot
    {
        get { return canShoot; }
        set { canShoot = value; }
    }

    public Animation BarrelShootAnim;

    private int patternID;

    /// <summary>
    /// Each character is one time step: '1' fires a projectile, '0' waits.
    /// </summary>
    private string[] shootingPatterns = new string[] { "01110", "01010101000", "0111111110", "0110", "010" };

    private bool projectileFired = false;

    public bool ProjectileFired
    {
        get { return projectileFired; }
    }

    public bool HasTarget
    {
        get { return rayHit.collider != null; }
    }


    public Vector3 Target
    {
        get
        {
            // Valid only while HasTarget is true; 12 units above the hit collider's position.
            return rayHit.collider.transform.position + Vector3.up * 12f;
        }
    }

    void Update()
    {
        // The checks short-circuit: IsDirectLinetoCar refreshes shootingRay and rayHit only when
        // the earlier checks pass, so the ray data can be from an earlier frame.
        canShoot = Utility.IsVisible(transform, 0.1f) && !enemyHost.IsDead() && IsDirectLinetoCar() && ((car.transform.position - transform.position).magnitude > 90f);

        if (lightObject != null)
        {
            lightObject.SetActive(canShoot);
        }
        if (WeaponGO != null)
        {
            WeaponGO.transform.LookAt(car.transform.position + Vector3.up * WeaponGO.transform.localPosition.y);
        }
        if ((!(shooting)) && canShoot)
        {
            StartCoroutine(Shoot());
        }
    }

    private IEnumerator Shoot()
    {
        shooting = true;
        int pidx = 0;
        // Example: "01110" at 5 bullets per second steps every 0.2 seconds and fires on steps 1 to
        // 3, giving three shots in each 1-second cycle.
        var plen = shootingPatterns[patternID].Length;
        // canShoot is re-read after every wait, so the loop ends within one step of it turning
        // false; the pattern position restarts at 0 on the next burst.
        while (canShoot)
        {
            if (shootingPatterns[patternID].Substring(pidx, 1) == "1")
            {
                projectileFired = true;
                var go = GameServerProxy.getPoolManager().GetGameObject(projectileName, shootingRay.origin, 0f, null, 0, 0);
                // The projectile aims at the hit collider 12 units up and, with followCar, tracks
                // the car with an 11-unit upward offset.
                go.GetComponent<Projectile>().Go(BarrelPosition.position, rayHit.collider.transform.position + Vector3.up * 12f, projectileSpeed, followCar ? car : null, new Vector3(0, 11, 0));

                if (BarrelShootAnim != null)
                {
                    BarrelShootAnim.Play();
                }
            }
            yield return new WaitForSeconds((1 / bulletsPerSec));
            pidx++;
            if (pidx == plen)
                pidx = 0;
        }
        projectileFired = false;
        shooting = false;
    }

    private bool IsDirectLinetoCar()
    {
        shootingRay = new Ray();
        rayHit = new RaycastHit();
        if (RayOrigin != null)
        {
            shootingRay.origin = RayOrigin.position;
        }
        else
        {
            // Without RayOrigin the ray starts 12 units above the shooter, matching the 12-unit
            // lift applied at the car end.
            shootingRay.origin = transform.position + Vector3.up * 12f;
        }
        shootingRay.direction = car.transform.position + Vector3.up * 12f - shootingRay.origin;
        // The mask holds only the PerspectiveCar and Roads layers, so roads can block the line,
        // and the first hit within distance units must be tagged main_car_model.
        if ((Physics.Raycast(shootingRay, out rayHit, distance, layerIndex)) && rayHit.collider.tag == "main_car_model")
        {
            return true;
        }
        return false;
    }

    #region IGameObjectLifecycleListener methods
    public void OnResetGameObject()
    {
        // A new random pattern for each reuse from the pool; Range with int bounds never returns
        // the array length.
        patternID = UnityEngine.Random.Range(0, shootingPatterns.Length);
        shooting = false;
    }

    public void OnPrepareGameObject()
    {
        car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
        layerIndex = (1 << LayerMask.NameToLayer("PerspectiveCar"));
        layerIndex |= (1 << LayerMask.NameToLayer("Roads"));

        // Fire rate is the level's rate times this shooter's factor.
        bulletsPerSec = TASingleton<LevelManager>.Instance.GetBulletsRate() * shootingRateFactor;
        enemyHost = GetComponent<Enemy>();

        if (RayOrigin == null)
            RayOrigin = BarrelPosition; // use old transform
    }

    public void OnReturnGameObject()
    {
    }
    #endregion
}
