/*
 * Runs a pooled scene object through its spawn and return cycle. Initialize caches the object's
 * components, shadows and lifecycle listeners once, and the later calls read those caches, so it
 * must run first. UnPark spawns the object: it marks it in use, activates it, places it, runs the
 * listeners' prepare and reset hooks, rebuilds static shadows and may fire a detonator. Park
 * reverses this: it deactivates the object, resets its position and ids, notifies the listeners
 * and unregisters static shadows.
 */
using UnityEngine;
using System.Collections.Generic;

public class Poolable : MonoBehaviour, IDetonatorPool {
    // this flag is set when the object is in the pool, and unset when it is spawned into the world
    public bool inPool = true;
    protected const int HIDE_MARGIN = 325;


    // when an object is explosive, such as a bomb, it is activated upon spawn
    public bool autoExplodeDetonator = true;

    public bool notGroundObject;

    public bool hidden;

    #region Square Definition
    public MapTileID tileID;
    #endregion


    #region Track Definition
    public bool firstTimeUsed;

    // We don't wanna render some GOs like the fields!
    public bool notRendered;
    #endregion

    #region CameraCulling

    // some GOs like cars, should stay alive all the time
    private bool isAlwaysActive;

    public bool alwaysRendered;

    public bool onlyParticles;
    #endregion

    public string visualID = "NoId";

    private bool needZorder;

    private float surfaceAngle;

    protected Vector3 unParkLocation;
    private ObjectAttributes attributes = null;
    
    #region GameObject Lifecycle Notification
    private Animation _animation;
    private Collider _collider;
    private AudioSource _audio;
    private Renderer[] _renderers;
    private FS_ShadowSimple[] _shadows;
    private List<IGameObjectLifecycleListener> lifecycleListeners;
    private string itemType;
    private long itemID;
    #endregion

    /// <summary>
    /// Caches components so later calls avoid repeated lookups; the name becomes itemType_itemID,
    /// e.g. "Tree_42", which GetTypeName splits again.
    /// </summary>
    public void Initialize(string itemType, long itemID) {
        _animation = animation;
        _collider = collider;
        _audio = audio;
        _renderers = GetComponentsInChildren<Renderer>();
        _shadows = GetComponentsInChildren<FS_ShadowSimple>();
        lifecycleListeners = Utility.GetComponentsImplementingInterface<IGameObjectLifecycleListener>(gameObject);
        this.itemType = itemType;
        this.itemID = itemID;


        name = itemType + "_" + itemID;

        detonator = GetComponent<Detonator>();
        // Map tiles and segment objects are flagged once here so RefreshTransform leaves their
        // placement alone.
        mapTile = GetComponent<MapTile>() != null;
        segmentGameObject = GetComponent<SegmentGameObject>() != null;

        // Sampling applies the animation's current pose at once.
        if (_animation != null) {
            _animation.Sample();
        }
    }

    public string ItemType {
        get { return itemType; }
    }

    public long ItemID {
        get { return itemID; }
    }


    #region Mostly Unused

    public virtual void Park() {
        inPool = true;

        // Normal objects are deactivated outright; an always-active object stays active, and
        // BecameInvisible switches off its parts instead.
        if (!isAlwaysActive) {
            gameObject.SetActive(false);
            // Particle-only objects also deactivate every child; UnPark reactivates them and
            // replays the particles.
            if (onlyParticles) {
                int childCount = this.transform.childCount;
                for (int i = 0; i < childCount; ++i) {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
        unParkLocation = new Vector3(0f, 0f, 0f);

        // This object has to become visible, when parked
        hidden = false;

        // Reset visualId, so we can't run checks on it!
        visualID = "NoId";

        tileID = MapTileID.Empty;

        // Move to ORIGIN, we can run lots of checks on that!
        transform.position = new Vector3(0f, 0f, 0f);

        // hidden was just cleared, so this call passes its guard and leaves hidden true, ready for
        // BecameVisible in UnPark.
        BecameInvisible(false);

        if (lifecycleListeners != null) {
            foreach (IGameObjectLifecycleListener l in lifecycleListeners) {
                l.OnReturnGameObject();
            }
        }

        // Shadows are unregistered only once the object has been spawned, since only UnPark sets
        // firstTimeUsed and this class never clears it.
        if(firstTimeUsed && _shadows != null) {
            foreach(FS_ShadowSimple s in _shadows) {
                if(s.isStatic) {
                    s.unRegisterGeometry();
                }
            }
        }
    }

    /// <summary>
    /// _surfaceAngle is in radians and becomes a yaw in RefreshTransform.
    /// </summary>
    public virtual void UnPark(Vector3 loc, float _surfaceAngle = 0) {
        // Is actually used once!
        firstTimeUsed = true;

        inPool = false;

        // Store whether the track is curving around as a surface or not in the golbal scope!
        unParkLocation = loc;
        surfaceAngle = _surfaceAngle;


        if (!isAlwaysActive) {
            gameObject.SetActive(true);
        }

        // Setting hidden first lets BecameVisible run its body, which clears it again.
        hidden = true;

        // Init the on-off code up top!
        BecameVisible();

        if (lifecycleListeners != null) {
            // Prepare hooks run at most once until MarkNotPrepared resets the flag, and always
            // before the reset hooks.
            if (!wasPrepared) {
                PrepareForStage();
            }
            foreach (IGameObjectLifecycleListener l in lifecycleListeners) {
                l.OnResetGameObject();
            }
        }

        RefreshTransform();
        if (onlyParticles) {
            int childCount = this.transform.childCount;
            for (int i = 0; i < childCount; ++i) {
                transform.GetChild(i).gameObject.SetActive(true);
            }
            // Play(true) also plays child systems; onlyParticles objects need a ParticleSystem on
            // the root.
            this.GetComponent<ParticleSystem>().Play(true);
        }

        // Shadows are rebuilt after RefreshTransform so they match the new position.
        if (!TASingleton<DebugManager>.Instance.disableShadows) {
            ApplyShadow();
        }

        // Explosive objects go off on spawn unless autoExplodeDetonator is cleared.
        if (detonator != null && autoExplodeDetonator) {
            detonator.Explode();
        }
    }

    private void ApplyShadow() {
        // Skipped while inactive; _shadows is read without a null check, so Initialize must have
        // run.
        if (gameObject.activeSelf) {
            foreach (FS_ShadowSimple shadow in _shadows) {
                if (shadow.isStatic) {
                    shadow.CalculateShadowGeometry();
                }
            }
        }
    }

    /// <summary>
    /// force re-runs the hiding when hidden is already true; only always-active objects get their
    /// renderers, collider, animation, audio and this component switched off.
    /// </summary>
    protected virtual void BecameInvisible(bool force = false) {

        if (hidden == false || force) {
            hidden = true;

            if (isAlwaysActive) {
                setRenderersEnabled(false);
                if (_collider != null) {
                    _collider.enabled = false;
                }
                if (_animation != null) {
                    _animation.enabled = false;
                }
                if (_audio != null) {
                    _audio.enabled = false;
                }
                enabled = false;
            }

        }
    }

    /// <summary>
    /// Acts only when hidden is true, and re-enables parts only for always-active objects.
    /// </summary>
    protected virtual void BecameVisible() {

        if (hidden == true) {
            hidden = false;

            if (isAlwaysActive) {
                setRenderersEnabled(true);

                if (_collider != null) {
                    _collider.enabled = true;
                }
                if (_animation != null) {
                    _animation.enabled = true;
                 }
                if (_audio != null) {
                    _audio.enabled = true;
                }
                enabled = true;
            }
        }
    }
    #endregion //MostlyUnused

    #region Mostly Used

    private void RefreshTransform() {
        // Only plain ground objects are snapped; map tiles and segment objects keep their current
        // position, and notGroundObject ones take the full location.
        if (!mapTile && !segmentGameObject && !notGroundObject) {
            // Random.Range(1, 10) on ints excludes 10, so the height lands between 0.21 and 0.29.
            transform.position = new Vector3(unParkLocation.x, 0.2f + Random.Range(1, 10) * 0.01f, unParkLocation.z);
            // 57.29578 converts radians to degrees, e.g. 1.5708 gives about 90, used as a yaw.
            float angle = this.surfaceAngle * 57.29578f;
            this.transform.rotation = Quaternion.Euler (new Vector3(0.0f, angle, 0.0f));
        }
        else if(notGroundObject) {
            transform.position = unParkLocation;
        }
    }

    private void OnBecameVisible() {

    }

    public void SetActive(bool active) {
        gameObject.SetActive(active);
    }
    /// <summary>
    /// Objects flagged notRendered are left untouched, collider included.
    /// </summary>
    public void setRenderersEnabled(bool enabled) {

        if (notRendered) {
            return;
        }
        foreach (Renderer renderer in _renderers) {
            renderer.enabled = enabled;
        }
        foreach (FS_ShadowSimple shadow in _shadows) {
            shadow.enabled = enabled;
        }
        if (_collider != null) {
            _collider.enabled = enabled;
        }
    }

    /// <summary>
    /// Stopping and rewinding makes the next activation start the animation from its first frame.
    /// </summary>
    public void OnDisable() {

        if (_animation != null) {
            _animation.Stop();
            _animation.Rewind();
        }
    }

    /// <summary>
    /// Created on first read, so assigning null only makes the next read create a fresh instance.
    /// </summary>
    public ObjectAttributes Attributes {
        get {
            if (attributes == null) {
                attributes = new ObjectAttributes();
            }
            return attributes;
        }
        set {
            attributes = value;
        }
    }

    /// <summary>
    /// Returns the text before the first underscore, e.g. "Tree_42" gives "Tree"; a type holding an
    /// underscore is cut at it.
    /// </summary>
    public static string GetTypeName(string name) {
        string[] splitName = name.Split('_');
        return splitName[0];
    }

    protected GameObject GetCar() {
        return GameObject.Find("Car");
    }

    public void ReturntoPool() {
        GameServerProxy.getPoolManager().returnGameObject(gameObject);
    }
    private Detonator detonator;
    private bool segmentGameObject;
    private bool mapTile;

    public void PrepareForStage() {
        if (lifecycleListeners != null) {
            foreach (IGameObjectLifecycleListener l in lifecycleListeners) {
                l.OnPrepareGameObject();
            }
        }
        wasPrepared = true;
    }
    private bool wasPrepared = false;
    public bool WasPrepared {
        get { return wasPrepared; }
    }
    /// <summary>
    /// Makes the next UnPark run the prepare hooks again.
    /// </summary>
    public void MarkNotPrepared() {
        wasPrepared = false;
    }

    #endregion //MostlyUsed
}
