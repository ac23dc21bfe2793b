/*
 * Fires volleys of homing missiles in a ring, either automatically at enemies ranked along the
 * maze path or by hand from a first-person view. Start works out the angle between missiles and
 * the spawn point, then calls UpdateTargets, which ranks the alive enemies and restarts
 * AutoControl. MouseLook switches modes and bumps both call indices, so any loop coroutine still
 * running sees a stale index and stops. Manual mode runs ClickToExit, which aims by raycast,
 * alongside ManualControl, which fires. Both attack coroutines share the attacking flag, which
 * allows one volley at a time until WaitForShotTime ends.
 */
using System;

[Serializable]
public class iceTowerScript : basicTowerScript
{
    /// <summary>
    /// Sets angleDelta, the spacing between missiles: 6 gives 360/6 = 60 degrees, and 4 gives 90.
    /// </summary>
    public int numMissiles = 6;
    public float verticalOffset;
    /// <summary>
    /// Each missile is yawed, then pitched by initialAngle about its own right axis, then moved
    /// initialDistance along its new forward from instPosition.
    /// </summary>
    public float initialDistance = 0.5f;
    public float initialAngle = 45.0f;

    public UnityEngine.GameObject missile;
    public UnityEngine.LayerMask rayMask;
    public UnityEngine.GameObject towerCollider;

    public accelLookScript accelLookInstance;

    /// <summary>
    /// Alive enemies in the order set by UpdateTargets; entry 0 is both the reference for the
    /// volley direction and the first to receive missiles.
    /// </summary>
    private Pathwalk[] sortedEnemies;
    private float angleDelta;
    private bool fpsControls;
    /// <summary>
    /// Generation counters: each loop coroutine keeps the value it was started with and exits once
    /// the field moves past it.
    /// </summary>
    private int autoControlIndex;
    private int manualControlIndex;
    /// <summary>
    /// Set for a whole volley plus its wait, so neither control loop starts a second attack on top
    /// of a running one.
    /// </summary>
    private bool attacking;
    private UnityEngine.Vector3 instPosition;
    private Pathwalk manualTarget;
    private UnityEngine.AudioSource towerAudio;

    public virtual void Start()
    {
        enemyList = new UnityScript.Lang.Array();
        attacking = false;
        fpsControls = false;
        angleDelta = ((float)360 / numMissiles);
        autoControlIndex = 0;
        manualControlIndex = 0;
        // Worked out once here, so the spawn point stays where the tower stood at Start.
        instPosition = transform.position + (verticalOffset * UnityEngine.Vector3.up);
        towerAudio = audio;
        // fpsControls is false here, so this call also starts the first AutoControl loop.
        UpdateTargets();
    }

    public override void MouseLook(bool state)
    {
        // Calls that repeat the current state return early, so running coroutines are not
        // restarted.
        if (fpsControls != (state))
        {
            fpsControls = state;
            accelLookInstance.MouseLook(state);
            // Bumping both indices retires whichever loops are running, in either mode, before new
            // ones start with the new values.
            manualControlIndex += 1;
            autoControlIndex += 1;
            if (state)
            {
                StartCoroutine(ClickToExit(manualControlIndex));
                StartCoroutine(ManualControl(manualControlIndex));
            }
            else
            {
                StartCoroutine(AutoControl(autoControlIndex));
            }
        }
    }

    public virtual System.Collections.IEnumerator ManualControl(int callIndex)
    {
        angleIndicatorScript.ai.StartOscillateCharge();
        while (fpsControls && callIndex == manualControlIndex)
        {
        if (manualTarget)
        {
            if ((manualTarget.objectAlive))
            {
                if (UnityEngine.Input.GetButton("Fire1"))
                {
                    // Fire1 being held fires, except on the frame the press begins while
                    // accelLookScript.exit is set; ClickToExit treats that press as leaving the
                    // view.
                    if (!(UnityEngine.Input.GetButtonDown("Fire1")) || !(accelLookScript.exit))
                    {
                        if (!(attacking))
                        {
                            if (!(gameControllerScript.gamePaused))
                            {
                                // Waiting on ManualAttack covers its full interval, so holding
                                // Fire1 fires once per interval, not once per frame.
                                yield return StartCoroutine(ManualAttack());
                                continue;
                            }
                        }
                    }
                }
                // Reached when the target is alive but nothing fired this frame; it yields so the
                // loop does not spin within one frame.
                yield return null;
            }

            else {
                yield return null;
                continue;
            }
        }
        else {
            yield return null;
            continue;
        }
        }
    }

    public virtual System.Collections.IEnumerator ClickToExit(int callIndex)
    {
        UnityEngine.RaycastHit hit = new UnityEngine.RaycastHit();
        int originalLayer = towerCollider.layer;
        // Layer 2 is Unity's built-in Ignore Raycast layer, so the camera ray passes through the
        // tower's own collider; the saved layer is put back when the loop ends.
        towerCollider.layer = 2;
        while (fpsControls && callIndex == manualControlIndex)
        {
            // Casts the camera ray up to 100 units against rayMask every frame, so the lock
            // follows whatever is under the view.
            if ((UnityEngine.Physics.Raycast(sceneControllerScript.CameraRay(), out hit, 100, rayMask.value)))
            {
                if (hit.collider.CompareTag("enemy"))
                {
                    // Only colliders tagged enemy get here; an enemy that is hit but dead clears
                    // the lock in the same way as a miss.
                    manualTarget = (Pathwalk)((UnityEngine.MonoBehaviour)(hit.collider.GetComponent(typeof(Pathwalk))));
                    if ((manualTarget.objectAlive))
                    {
                        angleIndicatorScript.ai.LockOnTarget(manualTarget);
                    }

                    else {
                        manualTarget= (null);
                        angleIndicatorScript.ai.LockLost();
                    }
                }

                else {
                    manualTarget= (null);
                    angleIndicatorScript.ai.LockLost();
                }
            }

            else {
                manualTarget= (null);
                angleIndicatorScript.ai.LockLost();
            }
            if (UnityEngine.Input.GetButtonDown("Fire1") && accelLookScript.exit)
            {
                sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.ExitFirstPersonView());
            }
            yield return null;
        }
        // Runs after the mode changes or a newer ClickToExit takes over, so the lock never
        // outlives manual mode.
        manualTarget = null;
        angleIndicatorScript.ai.LockLost();
        towerCollider.layer = originalLayer;
    }

    public override void UpdateTargets()
    {
        int i;
        int j;
        Pathwalk dummyPathwalk = null;

        sortedEnemies = enemyListScript.GenerateAliveList(enemyList);
        int length = sortedEnemies.Length;
        // Three passes. First, a bubble sort by pathNodeOrder, ascending. Second, adjacent enemies
        // with equal pathNodeOrder are ordered by pathGridOrder. Third, enemies in the same cell
        // are ordered by relHealth, lowest first. Example: node orders 5,3,5 with grid orders
        // 2,_,1 become 3, then 5 at grid 1, then 5 at grid 2.
        if (length > 1)
        {
            int n = length;
            bool swapped = true;
            while (swapped)
            {
                n = n - 1;
                swapped = false;
                for (i = 0; i < n; i++)
                {
                    if (MazeGenerator.pathNodeOrder[sortedEnemies[i].gridIndex] > MazeGenerator.pathNodeOrder[sortedEnemies[i + 1].gridIndex])
                    {
                        dummyPathwalk = sortedEnemies[i];
                        sortedEnemies[i] = sortedEnemies[i + 1];
                        sortedEnemies[i + 1] = dummyPathwalk;
                        swapped = true;
                    }
                }
            }
            // Only neighbours with equal node order are compared; the first pass has already
            // grouped equal values next to each other, so this sorts within each group.
            n = length;
            swapped = true;
            while (swapped)
            {
                n = n - 1;
                swapped = false;
                for (i = 0; i < n; i++)
                {
                    if (MazeGenerator.pathNodeOrder[sortedEnemies[i].gridIndex] == MazeGenerator.pathNodeOrder[sortedEnemies[i + 1].gridIndex])
                    {
                        if (MazeGenerator.pathGridOrder[sortedEnemies[i].gridIndex] > MazeGenerator.pathGridOrder[sortedEnemies[i + 1].gridIndex])
                        {
                            dummyPathwalk = sortedEnemies[i];
                            sortedEnemies[i] = sortedEnemies[i + 1];
                            sortedEnemies[i + 1] = dummyPathwalk;
                            swapped = true;
                        }
                    }
                }
            }
            // Swaps stay inside a group of equal node and grid order, and those groups are
            // contiguous after the earlier passes. Each position i ends up holding the lowest
            // relHealth among its group members at or after i.
            for (i = 0; i < (length - 1); i++)
            {
                for (j = i + 1; j < length; j++)
                {
                    if ((MazeGenerator.pathNodeOrder[sortedEnemies[j].gridIndex] == MazeGenerator.pathNodeOrder[sortedEnemies[i].gridIndex])
                        && (MazeGenerator.pathGridOrder[sortedEnemies[j].gridIndex] == MazeGenerator.pathGridOrder[sortedEnemies[i].gridIndex]))
                    {
                        if (!(sortedEnemies[i].relHealth <= sortedEnemies[j].relHealth))
                        {
                            dummyPathwalk = sortedEnemies[i];
                            sortedEnemies[i] = sortedEnemies[j];
                            sortedEnemies[j] = dummyPathwalk;
                        }
                    }
                }
            }
        }
        // In manual mode the new ranking is stored but no loop restarts; the bumped index retires
        // the previous AutoControl.
        if (!(fpsControls))
        {
            autoControlIndex += 1;
            StartCoroutine(AutoControl(autoControlIndex));
        }
    }


    public virtual System.Collections.IEnumerator AutoControl(int callIndex)
    {
        while (!(fpsControls) && callIndex == autoControlIndex)
        {
            // An empty list, a destroyed first entry or a dead first entry each just wait one
            // fixed-update step and check again.
            if (sortedEnemies.Length > 0)
            {
                if (sortedEnemies[0])
                {
                    if ((sortedEnemies[0].objectAlive))
                    {
                        if (!(attacking))
                        {
                            yield return StartCoroutine(HomingAttack());
                            continue;
                        }
                    }
                    yield return new UnityEngine.WaitForFixedUpdate();
                    continue;
                }
                yield return new UnityEngine.WaitForFixedUpdate();
                continue;
            }
            yield return new UnityEngine.WaitForFixedUpdate();
        }
    }


    public virtual System.Collections.IEnumerator HomingAttack()
    {
        attacking = true;

        // Enemies may have died since UpdateTargets, so the alive count is taken again. It is at
        // least 1 here, because AutoControl checked entry 0.
        int numAliveEnemies = 0;
        for (int i = 0, count = (sortedEnemies.Length); i < count; i++)
        {
            if (sortedEnemies[i] && (sortedEnemies[i]).objectAlive)
            {
                numAliveEnemies += 1;
            }
        }

        // The direction is flattened to the ground plane, so only yaw matters for the shot angle.
        UnityEngine.Vector3 localDir = sortedEnemies[0].transform.position - transform.position;
        localDir.y = 0;
        float shotAngle;

        // The angle from forward is snapped to a multiple of angleDelta and signed by the side (x)
        // of the enemy. Example with 6 missiles: localDir (1,0,1) is 45 degrees, 45/60 rounds to
        // 1, giving 60. With 4 missiles it is measured from the forward-right diagonal and offset
        // by 45: (-1,0,1) is 90 from it, giving -90 + 45 = -45.
        switch (numMissiles)
        {
            case 2:
                shotAngle = UnityEngine.Vector3.Angle(UnityEngine.Vector3.forward, localDir);
                shotAngle = UnityEngine.Mathf.Round(shotAngle / angleDelta);
                shotAngle *= (UnityEngine.Mathf.Sign(localDir.x) * angleDelta);
                break;
            case 4:
                shotAngle = UnityEngine.Vector3.Angle(UnityEngine.Vector3.forward + UnityEngine.Vector3.right, localDir);
                shotAngle = UnityEngine.Mathf.Round(shotAngle / angleDelta);
                shotAngle *= (UnityEngine.Mathf.Sign(localDir.x) * angleDelta);
                shotAngle += 45.0f;
                break;
            case 6:
                shotAngle = UnityEngine.Vector3.Angle(UnityEngine.Vector3.forward, localDir);
                shotAngle = UnityEngine.Mathf.Round(shotAngle / angleDelta);
                shotAngle *= UnityEngine.Mathf.Sign(localDir.x) * angleDelta;
                break;
            default:
                shotAngle = UnityEngine.Vector3.Angle(UnityEngine.Vector3.forward, localDir);
                shotAngle = UnityEngine.Mathf.Round(shotAngle / angleDelta);
                shotAngle *= UnityEngine.Mathf.Sign(localDir.x) * angleDelta;
                break;
        }

        UnityEngine.Vector3 enemyVelDir = sortedEnemies[0].transform.TransformDirection(UnityEngine.Vector3.forward);
        // The sign of the cross product's y tells which way the enemy is heading relative to the
        // tower, and picks the direction in which successive missiles step around the ring.
        float clock = (UnityEngine.Vector3.Cross(localDir, enemyVelDir)).y;
        clock = (UnityEngine.Mathf.Sign(clock));

        // Missiles are shared out with the remainder going to the earliest alive entries: 6
        // missiles over 4 enemies gives 2,2,1,1.
        int missilesPerEnemy = (int)UnityEngine.Mathf.Floor((float)numMissiles / (float)numAliveEnemies);
        int missileRemainder = numMissiles % numAliveEnemies;
        int numThisEnemy;

        for (int i = 0, count = (sortedEnemies.Length); i < count; i++)
        {
            if (sortedEnemies[i] && (sortedEnemies[i]).objectAlive)
            {
                numThisEnemy = missilesPerEnemy;
                if (missileRemainder > 0)
                {
                    numThisEnemy += 1;
                    missileRemainder -= 1;
                }
                for (int j = 0; j < numThisEnemy; j++)
                {
                    UnityEngine.GameObject instMissile = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(missile, instPosition, UnityEngine.Quaternion.identity);
                    missileScript instControl = (missileScript)instMissile.GetComponent(typeof(missileScript));
                    instControl.Initialize(sortedEnemies[i], attackNumber);
                    instControl.thisTransform.Rotate(shotAngle * UnityEngine.Vector3.up);
                    instControl.thisTransform.Rotate(initialAngle * UnityEngine.Vector3.right);
                    instControl.thisTransform.Translate(UnityEngine.Vector3.forward * initialDistance);
                    // The angle keeps stepping across enemies, so the whole volley forms one ring.
                    shotAngle -= (clock) * angleDelta;
                }
            }
        }
        towerAudio.Play();
        // The wait is Damage.attackInterval for this attackNumber, passed through
        // RenteRa.RandomPause before WaitForShotTime uses it.
        yield return StartCoroutine(WaitForShotTime(RenteRa.RandomPause(Damage.attackInterval[attackNumber])));
        attacking = false;
    }

    public virtual System.Collections.IEnumerator WaitForShotTime(float duration)
    {
        // deltaTime is added once per fixed-update step, so duration is in seconds, and a zero or
        // negative duration ends at once.
        float timer = 0;
        while (timer < duration)
        {
            timer += UnityEngine.Time.deltaTime;
            yield return new UnityEngine.WaitForFixedUpdate();
        }
    }

    public virtual System.Collections.IEnumerator ManualAttack()
    {
        attacking = true;
        // Aims from the view direction using the same snapping as the 6-missile case. Every
        // missile goes to manualTarget, stepping by angleDelta with no clock sign.
        UnityEngine.Vector3 localDir = fpsTransform.TransformDirection(UnityEngine.Vector3.forward);
        float shotAngle = UnityEngine.Vector3.Angle(UnityEngine.Vector3.forward, localDir);
        shotAngle = UnityEngine.Mathf.Round(shotAngle / angleDelta);
        shotAngle *= (UnityEngine.Mathf.Sign(localDir.x) * angleDelta);
        for (int i = 0; i < numMissiles; i++)
        {
            UnityEngine.GameObject instMissile = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(missile, instPosition, UnityEngine.Quaternion.identity);
            missileScript instControl = (missileScript)instMissile.GetComponent(typeof(missileScript));
            instControl.Initialize(manualTarget, attackNumber);
            instControl.thisTransform.Rotate(shotAngle * UnityEngine.Vector3.up);
            instControl.thisTransform.Rotate(initialAngle * UnityEngine.Vector3.right);
            instControl.thisTransform.Translate(UnityEngine.Vector3.forward * initialDistance);
            shotAngle -= angleDelta;
        }
        towerAudio.Play();

        // The charge indicator refills over the same unrandomised interval that the tower waits.
        angleIndicatorScript.ai.StartCoroutine(angleIndicatorScript.ai.UpdateCharge(Damage.attackInterval[attackNumber]));
        yield return StartCoroutine(WaitForShotTime(Damage.attackInterval[attackNumber]));
        attacking = false;
    }

    public override System.Collections.IEnumerator SellTower(bool upgrade)
    {
        // The grid cell is freed before the object is destroyed; the empty enumerator makes the
        // coroutine finish at once.
        sceneControllerScript.gridAvailable[gridIndex] = true;
        sceneControllerScript.SellSound(upgrade, transform.position, attackNumber);
        UnityEngine.Object.Destroy(gameObject);
        return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
    }

    public override void EnterFirstPersonView()
    {
        // Full charge on entry, so a shot is shown as ready.
        angleIndicatorScript.chargeLevel = 1.0f;
        bool foundTarget = false;
        // Aims at the first ranked enemy if it is alive, otherwise at enemyListScript.lastEnemy if
        // alive, otherwise at the maze start marker.
        if (sortedEnemies.Length > 0 && sortedEnemies[0])
        {
            if (((sortedEnemies[0]).objectAlive))
            {
                towerInfo.AimUsingPrediction(fpsTransform, sortedEnemies[0], sceneControllerScript.transitionTime);
                foundTarget = true;
            }
        }
        if (!(foundTarget))
        {
            if (enemyListScript.lastEnemy)
            {
                if (((enemyListScript.lastEnemy).objectAlive))
                {
                    towerInfo.AimUsingPrediction(fpsTransform, enemyListScript.lastEnemy, sceneControllerScript.transitionTime);
                    foundTarget = true;
                }
            }
            if (!(foundTarget))
            {
                fpsTransform.LookAt(sceneControllerScript.mazeInfo.startMarkerTransform);
            }
        }
    }


    public override void Main()
    {
    }
}
