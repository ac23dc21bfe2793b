/*
 * Drives a turret tower that picks one enemy, turns its gun onto it and fires raycast shots, or
 * hands aiming and firing to the player in first-person mode. UpdateTargets orders the live
 * enemies along the path, picks the weakest of the short list and calls AutoControl. AutoControl
 * starts either LockOnTarget, which later starts FireWhenReady and through it Attack, or Idle,
 * which faces the gun at another enemy or at the maze entrance. The looping coroutines keep the
 * call index they were started with and quit once its shared counter has moved on, so incrementing
 * a counter retires stale loops without StopCoroutine. MouseLook switches between this automatic
 * chain and the ManualControl and ClickToExit pair, and the attacking flag keeps shots from
 * overlapping in both modes.
 */
using UnityEngine;
using Boo.Lang;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class turretTowerScript : basicTowerScript
{
    /// <summary>
    /// Passed to ApplyDamage by both Attack and ManualAttack, with 0 between force and depth.
    /// </summary>
    public float explosionForce;
    public float explosionDepth;
    /// <summary>
    /// Rest pause given to RandomPause before Idle turns the gun; it only takes effect after
    /// Start's first UpdateTargets, which runs while currentRestDelay is still 0.
    /// </summary>
    public float restDelay;
    /// <summary>
    /// Camera shake strength and duration, used only by ManualAttack.
    /// </summary>
    public float shakeVelocity;
    public float shakeTime;
    /// <summary>
    /// Put on layer 2, Unity's built-in Ignore Raycast layer, while ClickToExit runs, so the
    /// first-person camera ray passes through the tower's own top.
    /// </summary>
    public GameObject topCollider;
    public Transform gun;
    /// <summary>
    /// Helper transform pointed at the target or entrance; the gun eases toward its local rotation
    /// instead of snapping to it.
    /// </summary>
    public Transform ghost;
    public Transform gunGraphics;
    /// <summary>
    /// Recoil pose for gunGraphics; AnimateGunGraphics blends from zero offset and unit scale
    /// toward these over recoilRelTime times the attack interval.
    /// </summary>
    public Vector3 recoilPos;
    public Vector3 recoilScale;
    public float recoilRelTime;
    /// <summary>
    /// Muzzle points: each spawns one trail per shot, and their averaged position is the origin of
    /// the automatic aim ray.
    /// </summary>
    public Transform[] shotMarkers;
    /// <summary>
    /// Layers tested by both the automatic aim ray and the first-person camera ray, each limited to
    /// 100 units.
    /// </summary>
    public LayerMask rayMask;
    public GameObject sparks;
    public GameObject trail;
    public GameObject fpsTrail;
    /// <summary>
    /// When set, Start copies the gun rotation that SellTower stored, so the replacement tower
    /// keeps the old tower's aim.
    /// </summary>
    public bool isUpgrade;
    public accelLookScript accelLookInstance;
    public GameObject towerSourceObject;
    public AudioClip towerSourceClip;
    public float towerSourcePitch;
    /// <summary>
    /// Automatic target chosen by UpdateTargets, or null when nothing is alive. Attack damages
    /// whatever enemy its ray strikes, which need not be this one.
    /// </summary>
    private Pathwalk lastEnemy;
    private bool fpsControls;
    /// <summary>
    /// lastEnemy as it was before the latest UpdateTargets; AutoControl compares the two so a lock
    /// on the same enemy is not restarted.
    /// </summary>
    private Pathwalk previousTarget;
    /// <summary>
    /// Generation counters: each coroutine holds the value it started with and stops once the
    /// counter has since been incremented.
    /// </summary>
    private int fireWhenReadyIndex;
    private int lockOnTargetIndex;
    private int idleIndex;
    private int manualControlIndex;
    /// <summary>
    /// True while a shot and its cooldown run, so FireWhenReady and ManualControl never start a
    /// second attack meanwhile.
    /// </summary>
    private bool attacking;
    private float currentRestDelay;
    private Pathwalk manualTarget;
    /// <summary>
    /// Latest camera-ray hit, rewritten every frame by ClickToExit and read by ManualControl and
    /// ManualAttack.
    /// </summary>
    private RaycastHit manualHit;
    private bool manualHitFound;
    /// <summary>
    /// Length of shotMarkers but at least 1, so Attack's average never divides by zero; with an
    /// empty array the aim ray starts at the world origin.
    /// </summary>
    private int numShotMarkers;
    /// <summary>
    /// Claimed by each AnimateGunGraphics call, so a newer recoil cancels an older one.
    /// </summary>
    private int animateGunGraphicsIndex;
    /// <summary>
    /// Angular speed limits shared by every turret: the minimum while looking idly or attacking,
    /// the cap, and the factor by which the tower tries to outpace its target's angular speed.
    /// </summary>
    public static float minIdleAngVel = 1F;
    public static float minAttackAngVel = 2F;
    public static float maxAngVel = 4.5F;
    public static float relAngVel = 1.5F;
    /// <summary>
    /// Default tuning; values serialized on the component replace these when Unity loads it.
    /// </summary>
    public turretTowerScript() { explosionForce = 10.0F; restDelay = 5.0F; shakeVelocity = 0.5F; shakeTime = 0.2F; recoilPos = new Vector3((float) 0, (float) 0, -0.05F); recoilScale = new Vector3(0.85F, 1F, 1F); recoilRelTime = 0.5F; towerSourcePitch = 1.0F; }
    /// <summary>
    /// Resets the counters and flags, runs the first UpdateTargets, and only one frame later arms
    /// restDelay, so the first Idle waits RandomPause(0) rather than the full rest.
    /// </summary>
    public virtual IEnumerator Start()
    {
        {
            enemyList = new Array();
            fpsControls = false;
            if (isUpgrade)
            {
                gun.localRotation = upgradeButtonScript.lastLocalRotation;
            }
            fireWhenReadyIndex = 0;
            lockOnTargetIndex = 0;
            idleIndex = 0;
            manualControlIndex = 0;
            attacking = false;
            manualHitFound = false;
            currentRestDelay = (float) 0;
            numShotMarkers = Mathf.Max(1, Extensions.get_length(shotMarkers));
            animateGunGraphicsIndex = 0;
            {
                UpdateTargets();
                yield return null;
            }
            {
                currentRestDelay = restDelay;
            }
        }
    }

    /// <summary>
    /// Turns the gun onto a target over a computed time, then follows it every fixed step. With
    /// attackOrLook true it uses lastEnemy and starts FireWhenReady after the turn; with false it
    /// only looks at enemyListScript.lastEnemy and falls back to Idle with delay when that enemy is
    /// gone. It ends when fpsControls is set or lockOnTargetIndex moves past callIndex.
    /// </summary>
    public virtual IEnumerator LockOnTarget(bool attackOrLook, int callIndex)
    {
        {
            float rotationTime = default(float);
            float curMinAngVel = default(float);
            Pathwalk theTarget = null;
            if (attackOrLook)
            {
                theTarget = lastEnemy;
                curMinAngVel = minAttackAngVel;
            }
            else
            {
                theTarget = enemyListScript.lastEnemy;
                curMinAngVel = minIdleAngVel;
            }
            if (theTarget && theTarget.objectAlive)
            {
                Vector3 targetDir = theTarget.thisTransform.position - gun.position;
                float targetDistance = targetDir.magnitude;
                // A target sitting on the gun gives rotationTime -1, so the timed turn below exits
                // at once and tracking starts directly.
                if (!(targetDistance <= float.Epsilon))
                {
                    ghost.LookAt(theTarget.thisTransform);
                    // rotationTime below is π times this eased angle ratio divided by a closing
                    // angular speed.
                    float relAngle = RenteRa.EaseOut(RenteRa.oneOverOneEighty * Quaternion.Angle(gun.localRotation, ghost.localRotation));
                    // Angular speed of the target seen from the gun; the tower aims to turn
                    // relAngVel times faster, held within the mode's minimum and maxAngVel.
                    // Example: attacking, targetAngVel 1 gives 1.5, raised to the minimum of 2.
                    float targetAngVel = theTarget.currentSpeed / targetDistance;
                    float towerAngVel = Mathf.Clamp(relAngVel * targetAngVel, curMinAngVel, maxAngVel);
                    Vector3 localTargetVel = gun.InverseTransformDirection(theTarget.WorldVelocity());
                    // Target velocity with a component along the gun's forward axis uses the
                    // summed speeds. Otherwise, with tower 2 and target 1, alpha is 0.5: relAngle
                    // 0.3 gives π·0.3/1 ≈ 0.94 s, while relAngle 0.7 takes the long way, π·1.3/3 ≈
                    // 1.36 s.
                    if (!(localTargetVel.z <= 0))
                    {
                        rotationTime = Mathf.PI * relAngle / (targetAngVel + towerAngVel);
                    }
                    else
                    {
                        float alpha = (towerAngVel - targetAngVel) / towerAngVel;
                        if (!(alpha <= relAngle))
                        {
                            rotationTime = Mathf.PI * relAngle / (towerAngVel - targetAngVel);
                        }
                        else
                        {
                            rotationTime = Mathf.PI * ((float) 2 - relAngle) / (towerAngVel + targetAngVel);
                        }
                    }
                }
                else
                {
                    rotationTime = (float) -1;
                }
                {
                    float timer = 0;
                    while (true)
                    {
                        // Timed turn; a lost or dead target ends it, and only look mode then
                        // returns to Idle.
                        if (timer >= rotationTime || fpsControls || callIndex != lockOnTargetIndex)
                        {
                            break;
                        }
                        if (theTarget)
                        {
                            if (theTarget.objectAlive)
                            {
                                timer += Time.deltaTime;
                                float t = Mathf.InverseLerp((float) 0, rotationTime, timer);
                                // The prediction lookahead shrinks from rotationTime toward 0 as
                                // the turn completes.
                                towerInfo.AimUsingPrediction(ghost, theTarget, rotationTime * RenteRa.EaseIn((float) 1 - t));
                                // Each step lerps from the gun's current rotation, so the eased
                                // factor compounds over the turn rather than tracing a fixed path.
                                gun.localRotation = Quaternion.Lerp(gun.localRotation, ghost.localRotation, RenteRa.EasyEase(t));
                                yield return new WaitForFixedUpdate();
                                continue;
                            }
                            else
                            {
                                if (!attackOrLook)
                                {
                                    StartCoroutine_Auto(Idle(true, idleIndex));
                                }
                                yield break;
                            }
                        }
                        else
                        {
                            if (!attackOrLook)
                            {
                                StartCoroutine_Auto(Idle(true, idleIndex));
                            }
                            yield break;
                        }
                    }
                }
                // Firing starts only if this lock was not superseded or taken over during the
                // turn.
                if (attackOrLook)
                {
                    if (!fpsControls)
                    {
                        if (callIndex == lockOnTargetIndex)
                        {
                            StartCoroutine_Auto(FireWhenReady(fireWhenReadyIndex));
                        }
                    }
                }
            }
            else
            {
                if (!attackOrLook)
                {
                    StartCoroutine_Auto(Idle(true, idleIndex));
                }
                yield break;
            }
            // After the turn the gun points straight at the target each fixed step until the lock
            // is retired.
            while (true)
            {
                if (fpsControls || callIndex != lockOnTargetIndex)
                {
                    break;
                }
                if (theTarget)
                {
                    if (theTarget.objectAlive)
                    {
                        gun.LookAt(theTarget.thisTransform);
                        yield return new WaitForFixedUpdate();
                        continue;
                    }
                    else
                    {
                        if (!attackOrLook)
                        {
                            StartCoroutine_Auto(Idle(true, idleIndex));
                        }
                        yield break;
                    }
                }
                else
                {
                    // A destroyed target sends look mode back to Idle; in attack mode nothing is
                    // restarted here.
                    if (!attackOrLook)
                    {
                        StartCoroutine_Auto(Idle(true, idleIndex));
                    }
                }
                yield break;
            }
        }
    }

    /// <summary>
    /// Keeps starting Attack while lastEnemy is alive and no shot is in progress, polling each
    /// fixed step otherwise, until fpsControls is set or fireWhenReadyIndex changes.
    /// </summary>
    public virtual IEnumerator FireWhenReady(int callIndex)
    {
        {
            yield return new WaitForFixedUpdate();
        }
        while (true)
        {
            if (fpsControls || callIndex != fireWhenReadyIndex)
            {
                break;
            }
            if (lastEnemy)
            {
                if (lastEnemy.objectAlive && !attacking)
                {
                    {
                        // Waiting on Attack holds this loop through the whole shot and cooldown.
                        yield return StartCoroutine_Auto(Attack());
                        continue;
                    }
                }
                else
                {
                    {
                        yield return new WaitForFixedUpdate();
                        continue;
                    }
                }
            }
            else
            {
                {
                    yield return new WaitForFixedUpdate();
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Acts only on a real change of mode. Incrementing manualControlIndex retires any earlier
    /// manual loops; entering first person also retires the automatic ones and starts a fresh
    /// ClickToExit and ManualControl pair sharing the new index.
    /// </summary>
    public override void MouseLook(bool state)
    {
        if (fpsControls != state)
        {
            fpsControls = state;
            accelLookInstance.MouseLook(state);
            manualControlIndex++;
            if (state)
            {
                lockOnTargetIndex++;
                fireWhenReadyIndex++;
                idleIndex++;
                StartCoroutine_Auto(ClickToExit(manualControlIndex));
                StartCoroutine_Auto(ManualControl(manualControlIndex));
            }
            else
            {
                // Without delay, AutoControl restarts a lock even on an unchanged target, or goes
                // to Idle at once.
                AutoControl(false);
            }
        }
    }

    /// <summary>
    /// Fires ManualAttack each frame Fire1 is held while a shot is allowed, so holding the button
    /// repeats at the attack interval.
    /// </summary>
    public virtual IEnumerator ManualControl(int callIndex)
    {
        angleIndicatorScript.ai.StartOscillateCharge();
        while (true)
        {
            if (!fpsControls || callIndex != manualControlIndex)
            {
                break;
            }
            if (Input.GetButton("Fire1"))
            {
                // The press frame of a click meant to exit first person does not fire.
                if (!Input.GetButtonDown("Fire1") || !accelLookScript.exit)
                {
                    // manualHitFound is true for any surface on the mask, so a shot with sparks
                    // can land on scenery; damage needs a live manualTarget.
                    if (manualHitFound && !attacking && !gameControllerScript.gamePaused)
                    {
                        yield return StartCoroutine_Auto(ManualAttack());
                        continue;
                    }
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Each frame casts the camera ray, keeps manualTarget and the angle indicator's lock in step
    /// with it, and starts the exit from first person on a click when accelLookScript.exit is set.
    /// On leaving it clears the lock and restores the collider's layer.
    /// </summary>
    public virtual IEnumerator ClickToExit(int callIndex)
    {
        int originalLayer = topCollider.layer;
        topCollider.layer = 2;
        while (fpsControls && callIndex == manualControlIndex)
        {
            manualHitFound = Physics.Raycast(sceneControllerScript.CameraRay(), out manualHit, (float) 100, rayMask.value);
            if (manualHitFound)
            {
                // Only colliders tagged enemy whose Pathwalk is alive become manualTarget; every
                // other outcome clears the target and drops the lock.
                if (Boo.Lang.Runtime.RuntimeServices.ToBool(Boo.Lang.Runtime.RuntimeServices.Invoke(manualHit.collider, "CompareTag", new object[]{"enemy"})))
                {
                    manualTarget = (Pathwalk) Boo.Lang.Runtime.RuntimeServices.Coerce(UnityScript.Lang.UnityRuntimeServices.Invoke(manualHit.collider, "GetComponent", new object[]{typeof(Pathwalk)}, typeof(MonoBehaviour)), typeof(Pathwalk));
                    if (manualTarget.objectAlive)
                    {
                        angleIndicatorScript.ai.LockOnTarget(manualTarget);
                    }
                    else
                    {
                        manualTarget = null;
                        angleIndicatorScript.ai.LockLost();
                    }
                }
                else
                {
                    manualTarget = null;
                    angleIndicatorScript.ai.LockLost();
                }
            }
            else
            {
                manualTarget = null;
                angleIndicatorScript.ai.LockLost();
            }
            if (Input.GetButtonDown("Fire1"))
            {
                if (accelLookScript.exit)
                {
                    sceneControllerScript.sc.StartCoroutine_Auto(sceneControllerScript.sc.ExitFirstPersonView());
                }
            }
            yield return null;
        }
        manualTarget = null;
        angleIndicatorScript.ai.LockLost();
        topCollider.layer = originalLayer;
    }

    /// <summary>
    /// Player shot: starts the indicator charge and camera shake, plays the sound, spawns
    /// first-person trails and sparks at the last camera hit, damages manualTarget if alive, then
    /// holds attacking true for one attack interval.
    /// </summary>
    public virtual IEnumerator ManualAttack()
    {
        attacking = true;
        angleIndicatorScript.ai.StartCoroutine_Auto(angleIndicatorScript.ai.UpdateCharge(Damage.attackInterval[attackNumber]));
        CameraShake.cs.StartCoroutine_Auto(CameraShake.cs.ShakeCamera(fpsTransform.position, shakeTime, shakeVelocity));
        gameControllerScript.PlayOneShotDestroy(towerSourceClip, sceneControllerScript.GetVolumeFromPitch(towerSourcePitch), towerSourcePitch, towerSourceObject, 2);
        foreach (Transform marker in shotMarkers)
        {
            Instantiate(fpsTrail, marker.position, marker.rotation);
        }
        towerInfo.PerfectSparks(sparks, manualHit);
        if (manualTarget)
        {
            if (manualTarget.objectAlive)
            {
                Vector3 forwardUnitVector = gun.TransformDirection(Vector3.forward);
                // Damage table indexed by the enemy's damage type row and the tower's column: with
                // numTowers 4, damageNumber 2 and attackNumber 1 the index is 9.
                int damageIndex = sceneControllerScript.numTowers * manualTarget.damageNumber + attackNumber;
                // The explosion origin is one unit from the target back along the gun's forward
                // axis.
                manualTarget.ApplyDamage(Damage.damageMatrix[damageIndex], explosionForce, manualTarget.thisTransform.position - forwardUnitVector, (float) 0, explosionDepth);
            }
        }
        yield return StartCoroutine_Auto(WaitForShotTime(Damage.attackInterval[attackNumber]));
        attacking = false;
    }

    /// <summary>
    /// Counts elapsed time in fixed steps; a duration of 0 or less returns immediately.
    /// </summary>
    public virtual IEnumerator WaitForShotTime(float duration)
    {
        float timer = 0;
        while (true)
        {
            if (timer >= duration)
            {
                yield break;
            }
            else
            {
                timer += Time.deltaTime;
                yield return new WaitForFixedUpdate();
                continue;
            }
        }
    }

    /// <summary>
    /// Plays the recoil pose on gunGraphics over duration using RenteRa.Envelope; it stops early
    /// once another call takes the index, leaving the pose wherever it was last set.
    /// </summary>
    public virtual IEnumerator AnimateGunGraphics(float duration)
    {
        animateGunGraphicsIndex++;
        int callIndex = animateGunGraphicsIndex;
        float timer = 0;
        while (true)
        {
            if (timer >= duration)
            {
                break;
            }
            if (callIndex == animateGunGraphicsIndex)
            {
                timer += Time.deltaTime;
                float linT = Mathf.InverseLerp((float) 0, duration, timer);
                float t = RenteRa.Envelope(linT);
                gunGraphics.localPosition = Vector3.Lerp(Vector3.zero, recoilPos, t);
                gunGraphics.localScale = Vector3.Lerp(Vector3.one, recoilScale, t);
                yield return null;
                continue;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Automatic shot: casts from the averaged muzzle position along the gun's forward axis and
    /// fires only if it hits a live enemy-tagged collider.
    /// </summary>
    public virtual IEnumerator Attack()
    {
        RaycastHit hit = default(RaycastHit);
        Vector3 avePosition = Vector3.zero;
        foreach (Transform marker in shotMarkers)
        {
            avePosition += marker.position;
        }
        avePosition /= (float) numShotMarkers;
        Vector3 forwardUnitVector = gun.TransformDirection(Vector3.forward);
        Ray ray = new Ray(avePosition, forwardUnitVector);
        if (Physics.Raycast(ray, out hit, (float) 100, rayMask.value) && Boo.Lang.Runtime.RuntimeServices.ToBool(Boo.Lang.Runtime.RuntimeServices.Invoke(hit.collider, "CompareTag", new object[]{"enemy"})))
        {
            Pathwalk theTarget = (Pathwalk) Boo.Lang.Runtime.RuntimeServices.Coerce(UnityScript.Lang.UnityRuntimeServices.Invoke(hit.collider, "GetComponent", new object[]{typeof(Pathwalk)}, typeof(MonoBehaviour)), typeof(Pathwalk));
            if (theTarget.objectAlive)
            {
                // Set only on a hit, so the flag below also tells which path ran.
                attacking = true;
                gameControllerScript.PlayOneShotDestroy(towerSourceClip, sceneControllerScript.GetVolumeFromPitch(towerSourcePitch), towerSourcePitch, towerSourceObject, 128);
                foreach (Transform marker in shotMarkers)
                {
                    Instantiate(trail, marker.position, marker.rotation);
                }
                towerInfo.PerfectSparks(sparks, hit);
                int damageIndex = sceneControllerScript.numTowers * theTarget.damageNumber + attackNumber;
                theTarget.ApplyDamage(Damage.damageMatrix[damageIndex], explosionForce, theTarget.thisTransform.position - forwardUnitVector, (float) 0, explosionDepth);
                // Recoil runs for recoilRelTime of the attack interval, 0.5 by default, while the
                // full interval is waited out.
                StartCoroutine_Auto(AnimateGunGraphics(recoilRelTime * Damage.attackInterval[attackNumber]));
                yield return StartCoroutine_Auto(WaitForShotTime(Damage.attackInterval[attackNumber]));
            }
        }
        // A miss costs one fixed step, so FireWhenReady never raycasts twice in the same step.
        if (attacking)
        {
            attacking = false;
        }
        else
        {
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Without an automatic target, looks at any live enemy through LockOnTarget in look mode, or
    /// else turns the gun to face the maze start marker at minIdleAngVel and waits for an enemy to
    /// appear. An optional random rest comes first.
    /// </summary>
    public virtual IEnumerator Idle(bool delay, int callIndex)
    {
        if (delay)
        {
            yield return new WaitForSeconds(RenteRa.RandomPause(currentRestDelay));
        }
        if (!fpsControls)
        {
            if (callIndex == idleIndex)
            {
                if (enemyListScript.lastEnemy)
                {
                    if (enemyListScript.lastEnemy.objectAlive)
                    {
                        // Starts with the current lockOnTargetIndex without incrementing it, so a
                        // later AutoControl still retires this look.
                        StartCoroutine_Auto(LockOnTarget(false, lockOnTargetIndex));
                        yield break;
                    }
                }
                ghost.LookAt(sceneControllerScript.mazeInfo.startMarkerTransform);
                float relAngle = RenteRa.oneOverOneEighty * Quaternion.Angle(gun.localRotation, ghost.localRotation);
                // Turn time is π times the eased angle ratio over the minimum idle speed.
                float rotationTime = Mathf.PI * RenteRa.EaseOut(relAngle) / minIdleAngVel;
                {
                    float timer = 0;
                    while (true)
                    {
                        if (timer >= rotationTime || fpsControls || callIndex != idleIndex)
                        {
                            break;
                        }
                        timer += Time.deltaTime;
                        float t = Mathf.InverseLerp((float) 0, rotationTime, timer);
                        gun.localRotation = Quaternion.Lerp(gun.localRotation, ghost.localRotation, RenteRa.EasyEase(t));
                        yield return new WaitForFixedUpdate();
                        continue;
                    }
                }
                // Holds the entrance-facing pose until a live enemy appears, then restarts Idle
                // without delay to look at it.
                while (true)
                {
                    if (enemyListScript.lastEnemy != null && enemyListScript.lastEnemy.objectAlive || fpsControls || callIndex != idleIndex)
                    {
                        break;
                    }
                    yield return new WaitForFixedUpdate();
                    continue;
                }
                // The restart passes no delay, so the new Idle looks at the enemy at once.
                if (!fpsControls)
                {
                    if (callIndex == idleIndex)
                    {
                        StartCoroutine_Auto(Idle(false, idleIndex));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses lastEnemy from the live members of enemyList and then hands control to AutoControl
    /// unless the player is aiming.
    /// </summary>
    public override void UpdateTargets()
    {
        Pathwalk temp = null;
        int i = default(int);
        previousTarget = lastEnemy;
        Pathwalk[] aliveList = enemyListScript.GenerateAliveList(enemyList);
        int aliveLength = Extensions.get_length(aliveList);
        {
            if (aliveLength == 0)
            {
                lastEnemy = null;
            }
            else if (aliveLength == 1)
            {
                lastEnemy = aliveList[0];
            }
            else
            {
                // Bubble sort ascending by pathNodeOrder of each enemy's grid cell.
                int j;
                bool swapped;
                j = aliveLength;
                swapped = true;
                while (swapped)
                {
                    j--;
                    swapped = false;
                    i = 0;
                    for (; i < j; i++)
                    {
                        if (MazeGenerator.pathNodeOrder[aliveList[i].gridIndex] > MazeGenerator.pathNodeOrder[aliveList[i + 1].gridIndex])
                        {
                            temp = aliveList[i];
                            aliveList[i] = aliveList[i + 1];
                            aliveList[i + 1] = temp;
                            swapped = true;
                        }
                    }
                }
                // Second pass swaps only neighbours with equal pathNodeOrder, ordering them by
                // pathGridOrder without disturbing the first ordering.
                j = aliveLength;
                swapped = true;
                while (swapped)
                {
                    j--;
                    swapped = false;
                    i = 0;
                    for (; i < j; i++)
                    {
                        if (MazeGenerator.pathNodeOrder[aliveList[i].gridIndex] == MazeGenerator.pathNodeOrder[aliveList[i + 1].gridIndex] && MazeGenerator.pathGridOrder[aliveList[i].gridIndex] > MazeGenerator.pathGridOrder[aliveList[i + 1].gridIndex])
                        {
                            temp = aliveList[i];
                            aliveList[i] = aliveList[i + 1];
                            aliveList[i + 1] = temp;
                            swapped = true;
                        }
                    }
                }
                Pathwalk[] shortList = enemyListScript.GenerateShortList(aliveList);
                // Starting at 2 means only enemies with relHealth below 2 can be picked. The
                // strict comparison keeps the earlier of equal values: 0.8, 0.3, 0.3 selects the
                // first 0.3. If none qualifies, lastEnemy keeps whatever it held before.
                float minRelHealth = (float) 2;
                foreach (Pathwalk shortEnemy in shortList)
                {
                    if (!(shortEnemy.relHealth >= minRelHealth))
                    {
                        minRelHealth = shortEnemy.relHealth;
                        lastEnemy = shortEnemy;
                    }
                }
            }
        }
        if (!fpsControls)
        {
            AutoControl(true);
        }
    }

    /// <summary>
    /// With no target, retires every automatic loop and starts Idle. With a target, restarts the
    /// lock only when the target changed or no delay was asked for; otherwise the running lock and
    /// firing loops continue untouched.
    /// </summary>
    public virtual void AutoControl(bool delay)
    {
        if (lastEnemy == null)
        {
            lockOnTargetIndex++;
            fireWhenReadyIndex++;
            idleIndex++;
            StartCoroutine_Auto(Idle(delay, idleIndex));
        }
        else
        {
            if (lastEnemy != previousTarget || !delay)
            {
                lockOnTargetIndex++;
                fireWhenReadyIndex++;
                idleIndex++;
                StartCoroutine_Auto(LockOnTarget(true, lockOnTargetIndex));
            }
        }
    }

    /// <summary>
    /// Stores the gun rotation for an upgrade's Start, frees the grid cell, plays the sell sound
    /// and destroys the tower. All of this runs at call time, and an empty enumerator is returned.
    /// </summary>
    public override IEnumerator SellTower(bool upgrade)
    {
        upgradeButtonScript.lastLocalRotation = gun.localRotation;
        sceneControllerScript.gridAvailable[gridIndex] = true;
        sceneControllerScript.SellSound(upgrade, transform.position, attackNumber);
        Destroy(gameObject);
        return UnityRuntimeServices.EmptyEnumerator;
    }

    /// <summary>
    /// Shows a full charge on the angle indicator on entering first person.
    /// </summary>
    public override void EnterFirstPersonView()
    {
        angleIndicatorScript.chargeLevel = (float) 1;
    }

    public override void Main()
    {
    }
}
