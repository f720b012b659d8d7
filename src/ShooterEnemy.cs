/*
 * Gives an enemy a repeating shot effect. Once SetTarget and StartShooting have been called, Shoot
 * runs every interval seconds and draws the child LineRenderer from this object to the target,
 * hiding it again after effectLength. OnDestroy cancels all pending invokes.
 */
using UnityEngine;

public class ShooterEnemy : MonoBehaviour
{
    private Transform target;
    private Transform source;
    private float shootingInterval;
    private bool isShootingActive = false;
    private LineRenderer shotLine;
    private float interval;
    
    public float effectLength = 0.2f;
    private void Awake()
    {
        source = gameObject.transform;
        
        // Get the line renderer
        shotLine = GetComponentInChildren<LineRenderer>();
        shotLine.enabled = false;
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
    }
    
    public void StartShooting(float interval)
    {
        this.interval = interval;
        
        InvokeRepeating("Shoot", interval, interval);

        isShootingActive = true;
    }

    private void StopShooting()
    {
        CancelInvoke("Shoot");
                
        isShootingActive = false;
    }

    public bool IsShootingActive
    {
        get { return isShootingActive; }
    }

    #region Shooting

    public void Shoot()
    {
        ShowShotEffects();
    }

    private void ShowShotEffects()
    {
        if(shotLine == null
            || source == null
            || target == null) {
            // No line is drawn while the target is unset or has been destroyed.
            return;
        }

        shotLine.SetPosition (0, source.position);
        shotLine.SetPosition (1, target.position);
        shotLine.enabled = true;

        // With an interval of 0.5 and effectLength 0.2, the line shows for 0.2 s of every 0.5 s;
        // with an interval of 0.1 it is never hidden, only redrawn on each shot.
        if (interval > effectLength) {
            this.Invoke("HideShotEffects", effectLength);
        }
    }

    private void HideShotEffects()
    {
        if(shotLine == null) {
            return;
        }

        shotLine.enabled = false;
    }
    
    #endregion

    #region Cleanup
    private void OnDestroy()
    {
        CancelInvoke();
    }
    #endregion
}
