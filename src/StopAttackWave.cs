/*
 * Runs a stationary ambush wave: the car is paused and attacks come from zones placed around it,
 * each zone bound to one camera control button. InitializeForStage must run first, since it
 * fetches the car that PrepareWave and the attack-point builders read, and it loads the wave's
 * background music. PrepareWave builds the zones from WaveConfig, keeping only zones and points
 * already unlocked for the current round, and subscribes handlers that count interceptions, hits
 * and health awards. StartWave runs the AttackLoop coroutine, which keeps handing the attack to
 * another zone until WrapUpWave clears isAttackActive and stops every zone, and WaveCompleted
 * removes the subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StopAttackWave : BossWave
{
    float attackWarningTime;
    /// <summary>
    /// Set in InitializeForStage and dereferenced by PrepareWave and both attack-point builders, so
    /// those need InitializeForStage to have run.
    /// </summary>
    Car mainCar;
    List<AttackZone> attackZones;
    /// <summary>
    /// Zone most recently told to attack; AttackLoop stops it before choosing the next one and
    /// never picks it twice in a row.
    /// </summary>
    AttackZone lastAttackZone;
    /// <summary>
    /// Both counters are reset in PrepareWave and only incremented by the event handlers; they feed
    /// CanWrapUpWave and ReportAnalytics.
    /// </summary>
    int interceptionCount;
    int hitCount;
    /// <summary>
    /// Gate checked by AttackLoop on each pass and after its one-second pause; cleared by
    /// InitializeForStage and WrapUpWave.
    /// </summary>
    bool isAttackActive;
    public int rotationTutorialStage;

    public override void InitializeForStage()
    {
        // CancelInvoke with no arguments drops every pending Invoke on this component, such as a
        // PrepareEnvironmentOnceDown still queued from an earlier PrepareWave.
        CancelInvoke();
        isAttackActive = false;
        mainCar = GameStaticConfigurator.Instance.GetCar().GetComponent<Car>();

        // Any non-null debug name wins over the level profile, including an empty one, which leads
        // to BGMusic being set to null below.
        string newMusic = DebugManager.Instance.stopattackmusic == null ? LevelManager.Instance.GetCurrentLevelProfile().stopAttackMusic : DebugManager.Instance.stopattackmusic;

        // The clip is reloaded only when the configured name differs from the loaded clip's name;
        // the old clip is unloaded first so two tracks are not held at once.
        if ((BGMusic == null) || (BGMusic.name != newMusic))
        {
            if (BGMusic != null) Resources.UnloadAsset(BGMusic);
            if (!string.IsNullOrEmpty(newMusic))
            {
                BGMusic = (AudioClip)Resources.Load("BGMusic/" + newMusic, typeof(AudioClip));
            }
            else
            {
                BGMusic = null;
            }
        }
    }

    ThrowerAttackPoint CreateThrowerAttackPoint(AttackZone targetZone, AttackPointConfig attackPointConfig)
    {
        ThrowerAttackPoint attackPoint = new ThrowerAttackPoint();
        attackPoint.zone = targetZone;
        // The hiding object is placed at the configured position and turned to face the car, and
        // the thrower spawned behind it is stored on the same attack point.
        attackPoint.hidingObject = Utility.NewInstance(attackPointConfig.hidingObjectPrefab.gameObject, attackPointConfig.position);
        attackPoint.hidingObject.name = targetZone.name + "_" + attackPointConfig.hidingObjectPrefab.gameObject.name;
        attackPoint.hidingObject.transform.LookAt(mainCar.transform.position);
        SpawnThrower(attackPoint);
        return attackPoint;    
    }

    AerialAttackPoint CreateAerialAttackPoint(AttackZone targetZone, AttackPointConfig attackPointConfig)
    {
        AerialAttackPoint attackPoint = new AerialAttackPoint();
        attackPoint.zone = targetZone;
        // Aerial points spawn nothing; they keep only the direction from the car to the configured
        // position.
        attackPoint.fromDirection = attackPointConfig.position - mainCar.transform.position;
        return attackPoint;
    }

    void CreateAttackPoints(AttackZone targetZone, AttackPointConfig attackPointConfig)
    {
        // The Aerial case adds a point only when the zone has no aerial point yet, while
        // ThrowerAndAerial adds one of each without that check; any other type adds nothing.
        switch (attackPointConfig.attackType)
        {
            case AttackPointType.Thrower: targetZone.attackPoints.Add(CreateThrowerAttackPoint(targetZone, attackPointConfig));
                break;
            case AttackPointType.Aerial: if (targetZone.FindFirstAttackPoint((ap) => (ap is AerialAttackPoint)) == null)
                    targetZone.attackPoints.Add(CreateAerialAttackPoint(targetZone, attackPointConfig));          
                break;
            case AttackPointType.ThrowerAndAerial:
                targetZone.attackPoints.Add(CreateThrowerAttackPoint(targetZone, attackPointConfig));
                targetZone.attackPoints.Add(CreateAerialAttackPoint(targetZone, attackPointConfig));
                break;
        }

    }

    void PrepareEnvironmentOnceDown()
    {
        // Runs three seconds after PrepareWave through Invoke, and hides the end-of-stage flag
        // only if the car had already reached its destination.
        if (mainCar.IsDestinationReached)
        {
            Navigator.Instance.HideEndOfStageFlag();
        }
    }

    public override void PrepareWave()
    {
        ApplyDefaultCameraPosition();
        PUManager.Instance.DeactivateAllActivePowerups();
        Invoke("PrepareEnvironmentOnceDown", 3.0f);

        mainCar.SwitchToGroundView();
        mainCar.PauseDriving();
        WeaponManager.Instance.isInterceptionMode = true;
        WeaponManager.Instance.crossHairMinSize = LevelManager.Instance.GetCrossHairMinSize();
        WeaponManager.Instance.crossHairMaxSize = LevelManager.Instance.GetCrossHairMaxSize();
        GUIProxy.Instance.weaponsPanel.Hide();
        interceptionCount = 0;
        hitCount = 0;
        AirplaneSpawner.Instance.defaultAirplaneSpeed = 600;
        attackWarningTime = LevelManager.Instance.GetAttackWarningTime();
        GUIProxy.Instance.DeactivateAllCameraControlButtons();
        CameraControlButton[] allCameraControlButtons = GUIProxy.Instance.GetAllCameraControlButtons();

        attackZones = new List<AttackZone>();
        lastAttackZone = null;
        // Counts only zones kept for this round; it names them zone0, zone1 and so on and indexes
        // allCameraControlButtons, so the kept zones must not outnumber the buttons.
        int countAttackZones = 0;
        int currentLevel = LevelManager.Instance.GetCurrentRound();
        foreach (AttackZoneConfig attackZoneConfig in WaveConfig.attackZones)
        {
            // A zone or point whose initialRound is above the current round is skipped entirely
            // and uses up no button or name index.
            if (attackZoneConfig.initialRound > currentLevel) continue;
            AttackZone attackZone = new AttackZone("zone" + countAttackZones);
            foreach (AttackPointConfig attackPointConfig in attackZoneConfig.attackPoints)
            {
                if (attackPointConfig.initialRound > currentLevel) continue;
                // A position of exactly zero counts as unset and takes the zone's center of view;
                // the assignment writes into the shared config, so later waves see the filled-in
                // value.
                if (attackPointConfig.position == Vector3.zero) attackPointConfig.position = attackZoneConfig.centerOfView;
                CreateAttackPoints(attackZone, attackPointConfig);
            }

            //Set up rotation settings
            Vector3 camCenter = new Vector3(attackZoneConfig.centerOfView.x, mainCar.transform.position.y, attackZoneConfig.centerOfView.z);
            // The center is flattened to the car's height so LookRotation gives a pure yaw; a
            // center straight along +x from the car yields 90 degrees.
            attackZone.attackAngle = Quaternion.LookRotation(camCenter - mainCar.transform.position).eulerAngles.y;
            attackZone.rotationButton = allCameraControlButtons[countAttackZones++];
            attackZone.rotationButton.rotationAngle = attackZone.attackAngle;
            attackZone.rotationButton.centerPosition = mainCar.transform.position;
            attackZone.rotationButton.targetPosition = camCenter;
            attackZone.rotationButton.attackZone = attackZone;
            attackZones.Add(attackZone);
        }

        // The tutorial zone is attackZones[1], so a tutorial run needs at least two kept zones.
        if (TutorialManager.Instance.IsInTutorial())
        {
            GetTutorialAttackZone().rotationButton.ExecuteSlowly();
        }

        // Each subscription here is paired with a removal in WaveCompleted; without it the
        // handlers would keep counting in later waves.
        GestureManager.OnTargetIntercepted += OnTargetIntercepted;
        Car.On_HitByAttacker += On_HitByAttacker;
        PUManager.OnHealthAwarded += OnHealthAwarded;
        CameraControlButton.OnCameraRotated += OnCameraRotated;
    }

    public override void StartWave()
    {
        // With no kept zones nothing is scheduled, the buttons stay inactive and AttackLoop never
        // starts.
        if (attackZones.Count > 0)
        {
            PUManager.Instance.ScheduleHealthAward(5);
            foreach (AttackZone zone in attackZones) zone.rotationButton.SetButtonActive(true);
            isAttackActive = true;
            StartCoroutine("AttackLoop");
        }
    }

    IEnumerator AttackLoop()
    {
        // Evaluated once, so the forced first pick of zone 0 happens at most once per run of the
        // loop.
        bool showRotationTutorial = LevelManager.Instance.GetCurrentCalculatedLevel() == rotationTutorialStage;
        while (isAttackActive)
        {
            if (lastAttackZone != null)
            {
                lastAttackZone.StopAttacking();
                yield return new WaitForSeconds(1);
                // WrapUpWave may clear the flag during the one-second pause, so it is checked
                // again before another zone is started.
                if (!isAttackActive) yield break;
            }

            AttackZone newAttackZone;
            if (showRotationTutorial)
            {
                newAttackZone = attackZones[0];
                showRotationTutorial = false;
                TutorialManager.Instance.ShowMessage("AmbushRotationTutorial");
            }
            else
            {
                // Redraws until the pick differs from the last zone; the first pass has no last
                // zone, and a single-zone list leaves the loop before a second pass, so this
                // cannot spin forever.
                do
                {
                    newAttackZone = Utility.RandomItem(attackZones);
                }
                while (newAttackZone == lastAttackZone);
            }
            newAttackZone.StartAttacking(attackWarningTime);
            lastAttackZone = newAttackZone;
            // Drawn from the level's duration range on every pass, though the single-zone branch
            // below does not use it.
            float attackDuration = Utility.RandomNumber(LevelManager.Instance.GetZoneAttackDurationRange());
            // With one zone the camera turns to it, its button is disabled and the loop ends,
            // leaving that zone attacking until WrapUpWave stops it.
            if (attackZones.Count == 1)
            {
                newAttackZone.rotationButton.ExecuteSlowly();
                newAttackZone.rotationButton.SetButtonActive(false);
                break;
            }
            else
            {
                yield return new WaitForSeconds(attackDuration);
            }
        }

    }

    AttackZone GetTutorialAttackZone()
    {
        return attackZones[1];
    }

    bool LaunchTutorialAttack()
    {
        AttackZone targetZone = GetTutorialAttackZone();

        // Only the zone's first attack point is tried; when it cannot attack, nothing is launched
        // and false is returned.
        if (targetZone.attackPoints[0].CanAttack())
        {
            targetZone.AttackAtSpecificPoint(targetZone.attackPoints[0], attackWarningTime);
            // The message is timed to the earliest hit minus the thrown object's flight time minus
            // 0.1; with a hit in 4.0 and a flight of 1.5 it appears after 2.4 seconds.
            Invoke("ShowTutorialAttackMessage", targetZone.GetEarliestTimeUntilHit() - LevelManager.Instance.GetThrownObjectDurationInAir() - 0.1f);
            return true;
        }

        return false;
    }

    void LaunchCameraRotationTutorialAttack()
    {
        // Forces zone 0's first point to attack without checking CanAttack, then shows the
        // rotation message 0.1 seconds later.
        lastAttackZone = attackZones[0];
        lastAttackZone.AttackAtSpecificPoint(lastAttackZone.attackPoints[0], attackWarningTime);
        Invoke("ShowCameraRotationTutorialMessage", 0.1f);
    }

    void ShowTutorialAttackMessage()
    {
        TutorialManager.Instance.ShowMessage("TutorialAttack");
    }

    void ShowCameraRotationTutorialMessage()
    {
        TutorialManager.Instance.ShowMessage("AmbushRotationTutorial");
    }

    void LaunchAttack()
    {    
        // The first attack of a tutorial comes from the tutorial zone, and lastAttackZone changes
        // only when that attack was actually launched.
        if (TutorialManager.Instance.IsInTutorial() && interceptionCount == 0)
        {
            if (LaunchTutorialAttack()) lastAttackZone = GetTutorialAttackZone();
        }
        else if (attackZones.Count == 1)
        {
            lastAttackZone = attackZones[0];
            lastAttackZone.AttackIfPossible(attackWarningTime);
        }
        else
        {
            bool tutorialMode = TutorialManager.Instance.IsInTutorial() && interceptionCount > 0;
            // A switch needs a positive switch percentage and then happens when there is no
            // previous zone, in the tutorial after an interception, when the previous zone cannot
            // attack, or on a random roll.
            bool switchZone = (LevelManager.Instance.GetAttackZoneSwitchPercentage() > 0) && (lastAttackZone == null || tutorialMode || !lastAttackZone.CanAttack() || Utility.RandomBool(LevelManager.Instance.GetAttackZoneSwitchPercentage()));
            
            if (switchZone)
            {
                if (tutorialMode)
                {
                    LaunchCameraRotationTutorialAttack();
                }
                else
                {
                    // Up to ten random picks; a pick equal to the last zone or one that cannot
                    // attack is retried, and if all ten fail no attack starts and lastAttackZone
                    // stays as it was.
                    int tryCount = 10;
                    for (int i = 0; i < tryCount; ++i)
                    {
                        AttackZone targetZone = Utility.RandomItem(attackZones);
                        if (targetZone != lastAttackZone && targetZone.AttackIfPossible(attackWarningTime) != null)
                        {
                            lastAttackZone = targetZone;
                            break;
                        }
                    }
                }
            }
            else
            {
                lastAttackZone.AttackIfPossible(attackWarningTime);
            }
        }
    }

    void SpawnThrower(ThrowerAttackPoint attackPoint)
    {
        Thrower thrower = ObstacleSpawner.Instance.CreateThrower(attackPoint.hidingObject.transform.position);

        thrower.throwMechanism = ThrowMechanism.CalculatedThrowMechanism;
        // The thrower stays put, throws at the car from any distance and direction, and only hides
        // at the level's percentage and durations; DoHide makes it start hidden.
        thrower.maxThrowingDistance = int.MaxValue;
        thrower.target = mainCar.gameObject;
        thrower.runAwayAfterThrowing = false;
        thrower.hideAfterThrowing = false;
        thrower.throwOnlyFaceToFace = false;
        thrower.hidingObj = attackPoint.hidingObject;
        thrower.maxDistanceBeforeRunaway = 0.0f;
        thrower.hidingPercentage = LevelManager.Instance.GetThrowerHidingPercentage();
        thrower.hidingDurationRange = LevelManager.Instance.GetThrowerHidingDurationRange();
        thrower.DoHide();

        attackPoint.thrower = thrower;
    }

    public override bool CanBeLaunchedNow()
    {
        // Both enums are cast to int before comparing, so the config's wave type only needs the
        // same numeric value as BossWaveType.StopAttackWave.
        return WaveConfig != null && (int)WaveConfig.waveType == (int)BossWaveType.StopAttackWave && LevelManager.Instance.GetCurrentRound() >= WaveConfig.initialRound;
    }

    public override bool ForceCompletionWhenTimeEnds()
    {
        return false;
    }

    public override void WrapUpWave()
    {
        // AttackLoop sees the cleared flag at its next check, and every zone is stopped here,
        // including one left attacking by the single-zone branch.
        isAttackActive = false;
        foreach (AttackZone zone in attackZones)
        {
            zone.StopAttacking();
        }
    }

    public override void WaveCompleted()
    {
        GUIProxy.Instance.DeactivateAllCameraControlButtons();
        GUIProxy.Instance.DeactivateAllWarningSigns();
        GestureManager.OnTargetIntercepted -= OnTargetIntercepted;
        Car.On_HitByAttacker -= On_HitByAttacker;
        PUManager.OnHealthAwarded -= OnHealthAwarded;
        CameraControlButton.OnCameraRotated -= OnCameraRotated;
    }

    public override bool CanWrapUpWave()
    {
        if (TutorialManager.Instance.IsInTutorial())
        {
            // In a tutorial the wave may end only after six or more interceptions.
            return interceptionCount > 5;
        }
        else
        {
            return true;
        }
    }

    void OnCameraRotated(CameraControlButton cameraControlButton)
    {
    }

    void OnTargetIntercepted()
    {
        interceptionCount++;
    }

    void On_HitByAttacker(Attacker attacker)
    {
        hitCount++;
    }

    void OnHealthAwarded()
    {
        // Every award schedules the next one, so after the first award, scheduled with 5 in
        // StartWave, the later ones are scheduled with 10 until the handler is removed.
        PUManager.Instance.ScheduleHealthAward(10);
    }

    public override AudioClip GetBackgroundMusic()
    {
        return BGMusic;
    }


    public override bool SupportsShield()
    {
        return false;
    }

    public override void ApplyDefaultCameraPosition()
    {
        // Expects the main camera's parent to carry a CameraPositioning component.
        Camera.main.transform.parent.GetComponent<CameraPositioning>().SendToChasersPosition();
    }

    public override void ReportAnalytics()
    {
        bool success = HealthManager.Instance.GetHealth() > 0;
        // The reported attack count adds hits to interceptions; with 3 interceptions, 2 hits and
        // no health left the total is 5, which reports a quick failure with 2 hits.
        int interceptionCountUI = interceptionCount + hitCount;

        if (success)
        {
            Analytics.AmbushCompletionAttackCount(interceptionCountUI);
            Analytics.AmbushCompletionHitCount(hitCount);
        }
        else
        {
            if (interceptionCountUI <= 5)
            {
                Analytics.AmushQuickFailure(hitCount);
            }
            else
            {
                Analytics.AmbushFailureAttackCount(interceptionCountUI);
                Analytics.AmbushFailureHitCount(hitCount);
            }
        }        
    }
}
