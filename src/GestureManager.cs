/*
 * Turns single-finger touches and twist gestures from EasyTouch into game actions: pressing GUI
 * buttons, placing or dragging bombs, intercepting missiles, collecting items, and pausing or
 * resuming. Reset must run first because it looks up the camera anchor, and pauseHandler is only
 * set by On_GameReady, which also subscribes the touch handlers and sets inGame; On_GameStop
 * unsubscribes them. On_TouchDown runs a fixed priority chain in which each stage can return
 * early, and On_TouchUp completes the touch and then clears the per-touch flags. Between touches,
 * Update keeps firing at a locked target or into a burst area. Every bomb placement passes through
 * one shared cooldown in TryPlacingBomb.
 */
using UnityEngine;

public class GestureManager : TASingleton<GestureManager> {

    /// <summary>
    /// Sphere-cast radius used for manual collection on a plain tap; a swipe uses 35 instead.
    /// </summary>
    private const int TAP_COLLECT_RADIUS = 5;

    /// <summary>
    /// Both static events start as empty lambdas, so they can be invoked without a null check even
    /// when nothing has subscribed.
    /// </summary>
    public static System.Action OnSilentPauseResumed = () => { };
    public float silentPauseMinDuration;
    public static System.Action OnTargetIntercepted = () => { };
    public float bossCameraDamping;

    /// <summary>
    /// Static, so it is shared by every instance; only the first GestureManager ever created
    /// survives Awake.
    /// </summary>
    private static bool created = false;

    private CameraAnchor cameraAnchor;
    private bool inCameraMovement;
    private bool inBombPlacing;
    private bool inItemCollection;
    private int mapTilesLayerMask;
    private int mapElementsLayerMask;
    private int collectablesLayerMask;
    private int guiLayerMask;
    private int enemiesLayerMask;
    /// <summary>
    /// lastBombPlacingTime and minTimeToNextBombPlacing form the placement cooldown. A placement is
    /// allowed only when more than minTimeToNextBombPlacing seconds have passed since the last one.
    /// </summary>
    private float lastBombPlacingTime;
    private float lastInterceptionAttemptTime;
    private float minTimeToNextBombPlacing;
    private float lastCollectionTime;
    private bool inMenuToggle;
    /// <summary>
    /// A bomb created but not yet armed, used by drag-and-drop; the finger moves it and touch-up
    /// arms it.
    /// </summary>
    private Bomb pendingBomb;
    private bool readyForWeaponSelection;
    private bool readyForInterception;
    private GameObject interceptionTrail;
    private GameObject interceptionAttemptEffect;
    public float interceptionTouchMaxDuration;
    public bool enableRapidInterception;
    private PauseHandler pauseHandler;
    private bool inGame;
    private bool inSilentPause;
    private bool enableResumingSilentPauseByTouch;
    private float silentPauseTime;
    /// <summary>
    /// Enemy that Update fires at automatically while no finger is down; null when nothing is
    /// locked.
    /// </summary>
    private GameObject lockedTarget;
    private bool isTouchDown;
    private GameObject lockIndicator;
    /// <summary>
    /// Set when a CameraControlButton fires, and makes On_TouchDown ignore the rest of that touch
    /// until touch-up or a silent-pause resume clears it.
    /// </summary>
    private bool blockCameraControl;
    /// <summary>
    /// Shots still to fire around burstPosition; Update decrements it only when a placement
    /// succeeds, so the cooldown paces the burst.
    /// </summary>
    private int burstCount;
    private Vector3 burstPosition;
    private float burstRadius;


    void Awake() {
        // The layer masks are computed only in the surviving instance; a duplicate is destroyed
        // before it uses them.
        if (!created) {
            created = true;
            mapTilesLayerMask = 1 << LayerMask.NameToLayer("MapTiles");
            mapElementsLayerMask = 1 << LayerMask.NameToLayer("MapElements");
            collectablesLayerMask = 1 << LayerMask.NameToLayer("Collectables");
            enemiesLayerMask = 1 << LayerMask.NameToLayer("Enemies");
            guiLayerMask = 1 << LayerMask.NameToLayer("GUI");
        } else {
            Destroy(gameObject);
        }
    }

    private void Update() {
        // The branches are exclusive: Escape-to-pause takes priority, then auto-fire at a locked
        // target, and only with no lock does a burst continue.
        if (inGame && Input.GetKeyDown(KeyCode.Escape) && !pauseHandler.pause) {
            DoPause();
        } else if (inGame && lockedTarget != null) {
            // While the finger is down, On_TouchDown and On_TouchUp own placement, so auto-fire
            // waits. Passing releaseLockedTarget false keeps the lock across shots, and
            // isScreenPosition false skips the raycast and any new auto-lock.
            if (!isTouchDown) {
                TryPlacingBomb(GetLockedTargetHitPosition(), false, true, false);
            }
            UpdateLockIndicator();
        } else if (inGame && burstCount > 0) {
            // Picks a random point in a horizontal disc. For example, with burstRadius 10 and c =
            // (0.3, -0.5), the bomb lands at burstPosition + (3, 0, -5).
            Vector2 c = UnityEngine.Random.insideUnitCircle;
            Vector3 bombPos = burstPosition + new Vector3(c.x, 0, c.y) * burstRadius;
            if (TryPlacingBomb(bombPos, false, true, false)) {
                burstCount--;
            }
        }
    }



    public void Init4GameScene() {
        Reset();
    }

    public void RunAfterRestartGameScene() {
        Reset();
    }

    /// <summary>
    /// Runs again on every scene start or restart. It sets inGame false so Update ignores input
    /// until On_GameReady sets it again.
    /// </summary>
    private void Reset() {
        cameraAnchor = GameObject.Find("CameraAnchor").GetComponent<CameraAnchor>();
        inCameraMovement = false;
        inItemCollection = false;
        inBombPlacing = false;
        inMenuToggle = false;
        lastBombPlacingTime = 0f;
        minTimeToNextBombPlacing = 0f;
        pendingBomb = null;
        readyForWeaponSelection = true;
        readyForInterception = true;
        interceptionTrail = null;
        interceptionAttemptEffect = null;
        inGame = false;
        inSilentPause = false;
        lockedTarget = null;
        isTouchDown = false;
        blockCameraControl = false;
        burstCount = 0;
    }


    private float touchDurationToPower(float duration) {
        return Mathf.Min(duration * 100, 1000000);
    }

    /// <summary>
    /// Returns true whenever the touch ray hits any object on the GUI layer, even if no branch acts
    /// on it. The caller then stops all in-world handling for that touch-down.
    /// </summary>
    private bool HandleUIGesture(Gesture gesture) {
        bool processedAsUI = false;
        GameObject guiObject = GetTouchedGUIObject(gesture);
        if (guiObject != null) {
            processedAsUI = true;
            CrossHair crossHair = guiObject.GetComponent<CrossHair>();
            // A crosshair press counts as an interception only when the interception cooldown has
            // passed and the touch is shorter than interceptionTouchMaxDuration. Otherwise it
            // falls to the other GUI checks.
            if (crossHair != null && readyForInterception && gesture.actionTime < interceptionTouchMaxDuration && crossHair.targetObject != null) {
                Interceptable interceptable = Utility.GetComponentImplementingInterface<Interceptable>(crossHair.targetObject);
                if (interceptable != null) {
                    InterceptionAttemptPerformed();
                    interceptable.Intercept();
                    OnTargetIntercepted();
                }
            } else {
                ShowableMenuToggler showableToggler = guiObject.GetComponent<ShowableMenuToggler>();
                if (showableToggler != null) {
                    // inMenuToggle stays set until the touch ends, so a single touch toggles a
                    // menu at most once.
                    if (showableToggler.AcceptInput() && !inMenuToggle) {
                        inMenuToggle = true;
                        showableToggler.ToggleMenu();
                    }
                } else {
                    WeaponPanel weaponPanel = guiObject.GetComponent<WeaponPanel>();
                    if (weaponPanel != null && !inMenuToggle && readyForWeaponSelection) {
                        string weapon = weaponPanel.GetWeapon();
                        // Tapping the already active weapon reverts to the default.
                        // EnableDragAndDrop is checked before the switch, so it tests the weapon
                        // being deselected.
                        if (TASingleton<WeaponManager>.Instance.GetActiveWeaponName() == weapon) {
                            if (EnableDragAndDrop()) {
                                readyForWeaponSelection = false;
                            }
                            TASingleton<WeaponManager>.Instance.SelectDefaultWeapon();
                        } else if (TASingleton<WeaponManager>.Instance.GetWeaponCount(weapon) > 0) {
                            TASingleton<WeaponManager>.Instance.SetActiveWeapon(weapon);
                            if (TASingleton<GUIProxy>.Instance.activeWeaponPanel.activeSelf) {
                                TASingleton<GUIProxy>.Instance.activeWeaponPanel.GetComponent<ShowableMenuToggler>().ToggleMenu();
                                inMenuToggle = true;
                            }
                            if (EnableDragAndDrop()) {
                                readyForWeaponSelection = false;
                            }
                        } else {
                            TASingleton<SoundManager>.Instance.PlayUnavailableItemSound();
                        }
                    } else if (guiObject.name == "CameraButton") {
                        // The button acts only when the held touch is longer than 3 seconds;
                        // releasing it is handled separately in HandleUIGestureUp.
                        if (gesture.actionTime > 3f) { // seconds
                            TASingleton<WaveManager>.Instance.ForceLevelCompletion();
                        }
                    } else if (guiObject.name == "CameraRightButton") {
                        Camera.main.transform.parent.GetComponent<CameraPositioning>().RotateSideways(179.9f, true, bossCameraDamping);
                        // The button is hidden right after use, so each side-rotation button works
                        // once until other code shows it again.
                        guiObject.SetActive(false);
                    } else if (guiObject.name == "CameraLeftButton") {
                        Camera.main.transform.parent.GetComponent<CameraPositioning>().RotateSideways(181.1f, true, bossCameraDamping);
                        guiObject.SetActive(false);
                    } else if (guiObject.GetComponent<CameraControlButton>() != null) {
                        // blockCameraControl makes one CameraControlButton press execute at most
                        // once per touch.
                        if (!blockCameraControl) {
                            blockCameraControl = true;
                            guiObject.GetComponent<CameraControlButton>().Execute();
                        }
                    }
                }
            }
        }
        return processedAsUI;
    }

    private void ReleasePendingBomb() {
        // Only an unarmed bomb is cancelled; an armed one is left in the world. The reference is
        // dropped in both cases.
        if (pendingBomb != null && !pendingBomb.IsArmed()) {
            pendingBomb.CancelBomb();
        }
        pendingBomb = null;
    }

    /// <summary>
    /// Clears blockCameraControl and the touch flags so the touch that resumed the game does not go
    /// on to place bombs or press buttons. With a target still locked, the cooldown is zeroed so
    /// Update can fire on the next frame.
    /// </summary>
    public void ResumeFromSilentPause() {
        inSilentPause = false;
        pauseHandler.Resume(false);
        OnSilentPauseResumed();
        blockCameraControl = false;
        if (lockedTarget != null) {
            minTimeToNextBombPlacing = 0;
        }
        isTouchDown = false;
        ResetFlagsAfterTouchFinished();
        // revert to standard bomb
        TASingleton<WeaponManager>.Instance.SelectDefaultWeapon();
    }

    private void InterceptionAttemptPerformed() {
        lastInterceptionAttemptTime = Time.time;
    }

    private void On_TouchDown(Gesture gesture) {
        // Only the first finger drives the game; other fingers are ignored here and in On_TouchUp.
        if (gesture.fingerIndex != 0) { // stop here if not finger 1
            return;
        }
        if (blockCameraControl) {
            return;
        }
        // wasTouched records the state before this event, though nothing below reads it.
        bool wasTouched = isTouchDown;
        isTouchDown = true;
        if (pauseHandler.pause) {
            // Elapsed time uses realtimeSinceStartup, which advances regardless of time scale. A
            // silent pause therefore ends by touch only after at least silentPauseMinDuration real
            // seconds.
            if (inSilentPause && enableResumingSilentPauseByTouch && Time.realtimeSinceStartup - silentPauseTime > silentPauseMinDuration) {
                ResumeFromSilentPause();
            }
            return;
        }
        if (inCameraMovement) {
            return;
        }
        if (TASingleton<WeaponManager>.Instance.isInterceptionMode) {
            // Re-checks readiness on each touch-down: ready once more than the fire rate has
            // passed since the last attempt. For example, with a last attempt at 12.0 and a rate
            // of 0.5, a touch at 12.4 is not ready but one at 12.6 is.
            readyForInterception = Time.time - lastInterceptionAttemptTime > TASingleton<UpgradeManager>.Instance.GetFireRate();
        }
        // While an item collection is in progress, GUI checks are skipped, so a collecting touch
        // cannot also press buttons.
        if (!inItemCollection && HandleUIGesture(gesture)) {
            return;
        }
        if (TASingleton<WeaponManager>.Instance.isInterceptionMode && readyForInterception) {
            InterceptionAttemptPerformed();
            TASingleton<SoundManager>.Instance.PlaySimpleShotSound();
            Vector3 touchPos = gesture.GetTouchToWordlPoint(100f);
            // One effect object is created lazily and then moved and replayed for each attempt.
            if (interceptionAttemptEffect == null) {
                interceptionAttemptEffect = TASingleton<WeaponManager>.Instance.CreateInterceptionAttemptEffect();
            }
            interceptionAttemptEffect.transform.position = touchPos;
            interceptionAttemptEffect.GetComponent<ParticleSystem>().Play();
        }
        if (pendingBomb != null) {
            Vector3 pos = GetTouchPositionOnGround(gesture);
            // A pending drag-and-drop bomb follows the finger over ground tiles. If the finger
            // leaves the ground, the bomb is cancelled and the touch falls through to the steps
            // below.
            if (pos != Moveable.NULL_VECTOR3) {
                pendingBomb.SetLocation(pos);
                return;
            } else {
                ReleasePendingBomb();
            }
        }

        GameObject target = EasyTouch.GetCurrentPickedObject(0);
        // Tapping a live enemy missile intercepts it directly and ends handling for this touch.
        if (target != null && target.tag == "enemymissle" && !target.GetComponent<Projectile>().IsDead()) {
            target.GetComponent<Projectile>().Intercept();
            return;
        }

        if (!TASingleton<DebugManager>.Instance.disableAutoCollect) {
            GameObject collectableTouched = GetTouchedObject(gesture, collectablesLayerMask);
            if (collectableTouched != null && collectableTouched.tag == "collectable") {
                collectableTouched.GetComponent<CollectableItem>().CollectNow(false);
                inBombPlacing = false;
                return;
            }
        }

        // Rapid-fire weapons place and arm immediately. If the cooldown blocks placement while a
        // burst is active, the burst is re-centred on the touched ground point instead.
        if (EnableRapidFire()) {
            readyForWeaponSelection = false;
            if (TryPlacingBomb(gesture, true)) {
                return;
            } else if (burstCount > 0) {
                burstPosition = GetTouchPositionOnGround(gesture);
            }
        } else if (EnableDragAndDrop() && pendingBomb == null) {
            if (TryPlacingBomb(gesture, false)) {
                return;
            }
        }

        if (TASingleton<DebugManager>.Instance.disableAutoCollect) {
            // swipe == None means a tap, giving a 5-unit sphere cast, while a swipe sweeps 35
            // units. Every CollectableItem hit is collected, not just the first.
            float radius = gesture.swipe == EasyTouch.SwipeType.None ? TAP_COLLECT_RADIUS : 35;
            RaycastHit[] hits = GetTouchedObjectsWithRadius(gesture, radius, collectablesLayerMask);
            for (int i = 0; i < hits.Length; ++i) {
                GameObject obj = hits[i].collider.gameObject;
                if (obj != null && obj.GetComponent<CollectableItem>() != null) {
                    TASingleton<CollectableManager>.Instance.Collect(obj.GetComponent<CollectableItem>());
                    inItemCollection = true;
                }
            }
        }

        // The final decision whether touch-up should place a bomb. A swipe cancels it unless
        // weapons are draggable, and otherwise it is armed only on the first event of a touch
        // (actionTime 0) with no camera move or collection in progress.
        if (!TASingleton<GUIProxy>.Instance.IsDraggableWeapons() && gesture.swipe != EasyTouch.SwipeType.None) { // cancel bombplacing
            inBombPlacing = false;
        } else if (gesture.actionTime == 0 && !inCameraMovement && !inItemCollection) {
            inBombPlacing = true;
        }
    }

    private bool HandleUIGestureUp(Gesture gesture) {
        bool processedAsUI = false;
        GameObject guiObject = GetTouchedGUIObject(gesture);
        if (guiObject != null) {
            processedAsUI = true;
            // The pause button acts on release and only when its own CanPause allows it.
            if (guiObject.GetComponent<PauseHandler>() != null && guiObject.GetComponent<PauseHandler>().CanPause()) {
                guiObject.GetComponent<PauseHandler>().Pause(true);
            } else if (guiObject.name == "CameraButton") {
                StartCoroutine(TASingleton<GameManager>.Instance.CleanResources());
            }
        }
        return processedAsUI;
    }

    public void DoPause() {
        if (inGame) {
            pauseHandler.Pause(true);
        }
    }

    /// <summary>
    /// Unlike DoPause, this records inSilentPause and the real start time so On_TouchDown can end
    /// it. Any unarmed pending bomb is cancelled and the default weapon is restored first.
    /// </summary>
    public void SilentPause(bool resumeByTouch = true) {
        ReleasePendingBomb();
        TASingleton<WeaponManager>.Instance.SelectDefaultWeapon();
        pauseHandler.Pause(false);
        inSilentPause = true;
        enableResumingSilentPauseByTouch = resumeByTouch;
        silentPauseTime = Time.realtimeSinceStartup;
    }

    public bool IsInSilentPause() {
        return inSilentPause;
    }

    private void HideInterceptionTrail() {
        if (interceptionTrail != null) {
            interceptionTrail.SetActive(false);
        }
    }

    public void ShowInterceptionTrail(Vector3 location) {
        // One trail object is created lazily and then moved and reactivated for each use.
        if (interceptionTrail == null) {
            interceptionTrail = Utility.NewInstance(TASingleton<WeaponManager>.Instance.interceptionTrailPrefab, location);
        } else {
            interceptionTrail.transform.position = location;
        }
        interceptionTrail.SetActive(true);
    }

    private void On_TouchUp(Gesture gesture) {
        if (gesture.fingerIndex != 0) {
            return;
        }

        // The lock on camera control lasts only until the finger lifts. Zeroing the cooldown lets
        // Update fire at a locked target on the very next frame.
        blockCameraControl = false;
        if (lockedTarget != null) {
            minTimeToNextBombPlacing = 0;
        }

        isTouchDown = false;
        // While paused, only the pause menu buttons respond, and the touch ends here without the
        // flag reset below.
        if (pauseHandler.pause) {
            GameObject touchedObj = GetTouchedGUIObject(gesture);
            if (touchedObj != null) {
                if (touchedObj.name == "ResumeButton") {
                    pauseHandler.Resume(true);
                } else if (touchedObj.name == "BackToMenuButton") {
                    pauseHandler.Resume(false);
                    TASingleton<GameTaskMonitor>.Instance.CancelCurrentTask();
                } else if (touchedObj.name == "QuitButton") {
                    TASingleton<GameManager>.Instance.QuitGame();
                    Utility.QuitApplication();
                } else if (touchedObj.name == "SoundButton") {
                    TASingleton<GameSettings>.Instance.ToggleSound(true);
                    TASingleton<GUIProxy>.Instance.UpdateSoundButton();
                } else if (touchedObj.name == "SaveMeButton") {
                    TASingleton<GUIProxy>.Instance.ApplySaveMe();
                }
            }
            return;
        }

        if (!HandleUIGestureUp(gesture)) {
            if (interceptionTrail != null) {
                HideInterceptionTrail();
            }
            // Releasing the finger arms the dragged bomb and reverts to the default weapon.
            // Otherwise, a touch that qualified for placement places an armed bomb at the release
            // point.
            if (pendingBomb != null) {
                ArmBomb(pendingBomb);
                TASingleton<WeaponManager>.Instance.SelectDefaultWeapon();
            } else if (inBombPlacing) {
                TryPlacingBomb(gesture, true);
            }
        }

        // Runs after arming, so ReleasePendingBomb here only drops the reference when the bomb
        // reports itself armed; an unarmed one is cancelled.
        ResetFlagsAfterTouchFinished();
    }


    private void ResetFlagsAfterTouchFinished() {
        ReleasePendingBomb();
        inMenuToggle = false;
        inCameraMovement = false;
        inItemCollection = false;
        inBombPlacing = false;
        readyForWeaponSelection = true;
        readyForInterception = true;
    }

    private Vector3 GetTouchPositionOnMapElement(Gesture gesture) {
        Ray ray = Camera.main.ScreenPointToRay((Vector3)gesture.position);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, mapElementsLayerMask)) {
            return hit.point;
        }
        return Moveable.NULL_VECTOR3;
    }

    private GameObject GetTouchedGUIObject(Gesture gesture) {
        // Casts from the UI camera rather than the main camera, so only objects on the GUI layer
        // are found.
        Ray ray = UICamera.mainCamera.ScreenPointToRay((Vector3)gesture.position);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, guiLayerMask)) {
            return hit.collider.gameObject;
        }
        return null;
    }

    private Vector3 GetTouchPositionOnGround(Gesture gesture) {
        Ray ray = Camera.main.ScreenPointToRay((Vector3)gesture.position);
        RaycastHit hit;
        // Schnittpunkt mit Maptile berechnen
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, mapTilesLayerMask)) {
            return hit.point;
        }
        return Moveable.NULL_VECTOR3;
    }

    private bool EnableRapidFire() {
        // True only when the active weapon supports rapid fire and the debug switch does not
        // disable it.
        return TASingleton<WeaponManager>.Instance.ActiveWeaponPrefab.GetComponent<Bomb>().supportsRapidFire && !TASingleton<DebugManager>.Instance.disableRapidFire;
    }

    private bool EnableDragAndDrop() {
        // Requires both the weapon's own support and the GUI setting for draggable weapons.
        return TASingleton<WeaponManager>.Instance.ActiveWeaponPrefab.GetComponent<Bomb>().supportsDragAndDrop && TASingleton<GUIProxy>.Instance.IsDraggableWeapons();
    }

    private RaycastHit[] GetTouchedObjectsWithRadius(Gesture gesture, float radius, int layerMask) {
        Ray ray = Camera.main.ScreenPointToRay((Vector3)gesture.position);
        // Returns every hit along the ray, not only the nearest, so a swipe can collect several
        // items at once.
        return Physics.SphereCastAll(ray, radius, Mathf.Infinity, layerMask);
    }

    private GameObject GetTouchedObject(Gesture gesture, int layerMask) {
        Ray ray = Camera.main.ScreenPointToRay((Vector3)gesture.position);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.MaxValue, layerMask)) {
            return hit.collider.gameObject;
        }
        return null;
    }

    private PointOnSegment GetTouchPositionOnRoad(Gesture gesture) {
        PointOnSegment pos = null;
        Ray ray = Camera.main.ScreenPointToRay((Vector3)gesture.position);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, mapTilesLayerMask)) {
            Vector3 hitPos = hit.point;
            hitPos = new Vector3(hitPos.x, 0, hitPos.z);
            pos = TASingleton<TrafficManager>.Instance.RoadMap.FindClosestSegment(hitPos, 25);
        }
        return pos;
    }

    private void ArmBomb(Bomb bomb) {
        bomb.SetArmed();
        // A positive debug fireAgility overrides the upgrade fire rate as the cooldown. For
        // example, fireAgility 0 with a fire rate of 0.8 gives 0.8 seconds.
        minTimeToNextBombPlacing = TASingleton<DebugManager>.Instance.fireAgility > 0 ? TASingleton<DebugManager>.Instance.fireAgility : TASingleton<UpgradeManager>.Instance.GetFireRate();
        // Unlimited bombs are never reported as used, so their count is left unchanged.
        if (!bomb.unlimited) {
            TASingleton<WeaponManager>.Instance.WeaponUsed(TASingleton<WeaponManager>.Instance.GetActiveWeaponName());
        }
    }

    /// <summary>
    /// Called when an enemy is disabled; if it was the locked one, the lock and any burst end so
    /// Update stops firing at it.
    /// </summary>
    public void EnemyDisabled(GameObject enemy) {
        if (enemy == lockedTarget) {
            ReleaseLockedTarget();
        }
    }

    private Vector3 GetLockedTargetHitPosition() {
        return lockedTarget.GetComponent<Enemy>().GetVisualPosition();
    }

    /// <summary>
    /// Creates the indicator on first use and afterwards only moves it. When no target is locked,
    /// the indicator is hidden rather than destroyed.
    /// </summary>
    private void UpdateLockIndicator() {
        if (lockedTarget != null) {
            Vector3 lockIndicatorPos = GetLockedTargetHitPosition();
            if (lockIndicator == null) {
                float lockRadius = lockedTarget.GetComponent<Enemy>().lockIndicatorRadius;
                lockIndicator = TASingleton<WeaponManager>.Instance.CreateBombRadius(lockIndicatorPos);
                BombRadius br = lockIndicator.GetComponent<BombRadius>();
                // The inner ring is 85% of the outer one; for example, a lockIndicatorRadius of 10
                // gives an explosion ring of 8.5 inside a radius of 10.
                br.SetExplosionRadius(lockRadius * 0.85f);
                br.SetRadius(lockRadius);
                br.rotating = true;
            } else {
                lockIndicator.GetComponent<BombRadius>().SetBombLocation(lockIndicatorPos);
            }
            lockIndicator.SetActive(true);
        } else if (lockIndicator != null) {
            lockIndicator.SetActive(false);
        }
    }

    private void TryLockingOnTarget(GameObject target) {
        if (target != null) {
            Enemy enemy = null;
            // A general_car object is resolved to its enemy through its GeneralCarModel. If the
            // target is null or dead, any existing lock is left unchanged.
            if (target.tag == "general_car") {
                enemy = target.GetComponent<GeneralCarModel>().GetMoveable();
            } else {
                enemy = target.GetComponent<Enemy>();
            }
            if (enemy != null && !enemy.IsDead()) {
                lockedTarget = enemy.gameObject;
            }
        }
        UpdateLockIndicator();
    }

    /// <summary>
    /// Also clears any burst, so a new tap stops both automatic fire modes.
    /// </summary>
    private void ReleaseLockedTarget() {
        lockedTarget = null;
        burstCount = 0;
        UpdateLockIndicator();
    }


    /// <summary>
    /// A user tap always releases the current lock and gives the screen position, so the ground or
    /// enemy raycast and auto-lock both apply.
    /// </summary>
    private bool TryPlacingBomb(Gesture gesture, bool arm) {
        return TryPlacingBomb(gesture.position, true, arm, true);
    }

    private bool TryPlacingBomb(Vector3 bombPosition, bool isScreenPosition, bool arm, bool releaseLockedTarget) {
        // In interception mode no bomb is placed, and the cooldown timestamp is left unchanged.
        if (TASingleton<WeaponManager>.Instance.isInterceptionMode) {
            return false;
        }
        bool processed = false;
        if (Time.time - lastBombPlacingTime > minTimeToNextBombPlacing) {
            Vector3 screenPos;
            bool found;
            Ray ray = new Ray();
            if (isScreenPosition) {
                ray = Camera.main.ScreenPointToRay(bombPosition);
                RaycastHit hit;
                // Schnittpunkt mit Maptile berechnen 
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, mapTilesLayerMask | enemiesLayerMask)) {
                    screenPos = hit.point;
                    found = true;
                } else {
                    screenPos = Vector3.zero;
                    found = false;
                }
            } else {
                screenPos = bombPosition;
                found = true;
            }
            if (found) {
                GameObject weaponPrefab = TASingleton<WeaponManager>.Instance.ActiveWeaponPrefab;
                // Nothing happens when the active weapon's count is zero. A locked target is
                // released only after this check, so an empty weapon leaves the lock in place.
                if (TASingleton<WeaponManager>.Instance.GetWeaponCount(weaponPrefab.name) > 0) {
                    if (releaseLockedTarget) {
                        ReleaseLockedTarget();
                    }
                    Bomb bombInstance = TASingleton<WeaponManager>.Instance.GetWeaponInstance(weaponPrefab, screenPos);
                    // SetLocation can reject the spot. processed is still set below, so the
                    // cooldown restarts even then.
                    if (bombInstance.SetLocation(screenPos)) {
                        if (arm) {
                            ArmBomb(bombInstance);
                            // Auto-lock re-casts the same ray against enemies only. Hitting one
                            // locks it for Update; missing all enemies starts a burst, capped by
                            // the debug maximum, for example min(8, 5) = 5 shots.
                            if (bombInstance.autoLockOnTarget && isScreenPosition) {
                                RaycastHit hit1;
                                if (Physics.Raycast(ray, out hit1, Mathf.Infinity, enemiesLayerMask)) {
                                    TryLockingOnTarget(hit1.collider.gameObject);
                                } else if (bombInstance.fireBurstCount > 0) {
                                    burstCount = Mathf.Min(bombInstance.fireBurstCount, TASingleton<DebugManager>.Instance.maxShotBurstCount);
                                    burstPosition = bombInstance.transform.position;
                                    burstRadius = bombInstance.fireBurstRadius;
                                }
                            }
                        } else {
                            // Without arming, the bomb becomes the pending drag-and-drop bomb. It
                            // shows its radius only if drag-and-drop applies to the active weapon.
                            pendingBomb = bombInstance;
                            pendingBomb.showRadiusWhenNotArmed = EnableDragAndDrop();
                            ReleaseLockedTarget();
                        }
                    }
                    processed = true;
                }
            }
        }
        if (processed) {
            lastBombPlacingTime = Time.time;
        }
        return processed;
    }

    private void On_TwistEnd(Gesture gesture) {
        inCameraMovement = false;
    }

    /// <summary>
    /// Camera rotation happens only when the debug switch allows it. It sets inCameraMovement,
    /// which makes On_TouchDown ignore touches until the twist ends or the touch is lifted.
    /// </summary>
    private void On_Twist(Gesture gesture) {
        if (TASingleton<DebugManager>.Instance.enableCameraMove) {
            inCameraMovement = true;
            inItemCollection = false;
            inBombPlacing = false;
            cameraAnchor.Rotate(gesture.twistAngle, true, 90);
        }
    }

    private void On_TouchUp2Fingers(Gesture gesture) {
    }

    /// <summary>
    /// The game lifecycle events are tied to the component being enabled, and OnDestroy
    /// unsubscribes as well.
    /// </summary>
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

    public bool IsInGame() {
        return inGame;
    }

    /// <summary>
    /// Looks up the pause button that On_TouchDown, On_TouchUp and DoPause read through
    /// pauseHandler. The camera button is shown only when the debug switch for wave skipping is on.
    /// </summary>
    private void On_GameReady() {
        GameObject pauseButton = GameObject.Find("PauseButton");
        if (pauseButton != null) {
            pauseHandler = pauseButton.GetComponent<PauseHandler>();
        }
        GameObject cameraButton = GameObject.Find("CameraButton");
        if (cameraButton != null) {
            cameraButton.SetActive(TASingleton<DebugManager>.Instance.enableWaveSwitch);
        }
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
        EasyTouch.On_Twist += On_Twist;
        EasyTouch.On_TwistEnd += On_TwistEnd;
        EasyTouch.On_TouchUp2Fingers += On_TouchUp2Fingers;
        inGame = true;
    }

    /// <summary>
    /// Unsubscribes the touch handlers and clears inGame, so Update and DoPause stop acting until
    /// On_GameReady runs again.
    /// </summary>
    public void On_GameStop() {
        inCameraMovement = false;
        inItemCollection = false;
        inBombPlacing = false;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
        EasyTouch.On_Twist -= On_Twist;
        EasyTouch.On_TwistEnd -= On_TwistEnd;
        EasyTouch.On_TouchUp2Fingers -= On_TouchUp2Fingers;
        inGame = false;
    }
}
