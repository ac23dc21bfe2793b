/*
 * Drives a homing missile from silo launch to detonation. Start fades in the lights and audio
 * through Launch and starts the SeekTarget movement loop, then sets launchComplete once the
 * missile rises past launchHeight; triggers and steering take effect only after that. While
 * launched, the missile either follows the first-person camera or leads the most recent enemy.
 * Losing a target reverses acceleration and schedules SelfDestruct, and a new enemy cancels it.
 * DestroyMissile runs DestroyMissileRoutine once, which applies blast damage, fades out,
 * optionally returns the camera to the silo and destroys the object.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ballisticMissileScript : transparencyControl
{
    /// <summary>
    /// Top speed in units per second, reached when speedFactor is 1; the intercept prediction also
    /// uses it as the missile's speed.
    /// </summary>
    public float finalVelocity = 4.0f;
    public float relRotationSpeed = 0.5f;
    /// <summary>
    /// Exponent on speedFactor that keeps steering weak at low speed, e.g. speedFactor 0.5 with
    /// rotPow 4 gives a factor of 0.0625.
    /// </summary>
    public float rotPow = 4.0f;
    /// <summary>
    /// Change in speedFactor per second; with accel 1 the missile goes from rest to full speed in
    /// one second.
    /// </summary>
    public float accel = 1.0f;
    public float launchTime = 1.0f;
    /// <summary>
    /// World y the missile must reach before launchComplete is set.
    /// </summary>
    public float launchHeight = 1.0f;
    /// <summary>
    /// Fraction of the scene transition time to wait before the camera returns to the silo.
    /// </summary>
    public float relReturnDelay = 0.25f;
    public ParticleEmitter smokePartEmit;
    public ParticleEmitter firePartEmit;
    public GameObject shockwave;
    public GameObject explosion;
    public float explosionRadius = 2.0f;
    public float explosionDepth = 1.0f;
    public float fragmentForce = 50.0f;
    public float shakeVelocity = 12.0f;
    public float shakeTime = 1.5f;
    public GameObject destructExplosion;
    /// <summary>
    /// Fraction of shakeVelocity used for the launch shake.
    /// </summary>
    public float relLaunchShake = 0.10f;
    public Light headLight;
    public Light tailLight;
    public Transform cameraMarker;
    public Transform rotatingTransform;
    public float maxRotatingRate = 100.0f;
    public LayerMask explosionMask;
    public float chargeFadeRate = 2.0f;
    public AudioClip explosionSound;
    public float explosionRolloff = 0.5f;
    public float explosionPitch = 1.0f;
    public static int priorityAudio = 32;
    [HideInInspector] public bool launchComplete;
    [HideInInspector] public Transform thisTransform;
    /// <summary>
    /// Static, so it is shared by every missile: each FadeCharge call bumps it, and only the newest
    /// call among all missiles keeps running.
    /// </summary>
    public static int fadeChargeIndex;
    Pathwalk theTarget;
    float originalIntensity, headOrigIntensity, tailOrigIntensity;
    float origVolume;
    /// <summary>
    /// Runs from 0 to 1 and scales movement, spin, particle emission and steering strength.
    /// </summary>
    float speedFactor;
    /// <summary>
    /// +1 while accelerating toward a target, -1 while slowing down after losing one.
    /// </summary>
    float dir;
    float smokeMinEmission, smokeMaxEmission, fireMinEmission, fireMaxEmission;
    /// <summary>
    /// True while a SelfDestruct call is scheduled, so only one is queued at a time.
    /// </summary>
    bool destroyInvoked;
    /// <summary>
    /// Round at spawn; retargeting and the camera return happen only while the round is unchanged.
    /// </summary>
    int launchRound;
    bool fpsView;
    /// <summary>
    /// Keeps SeekTarget looping, and is cleared once so that destruction runs only one time.
    /// </summary>
    bool alive;
    int launchIndex, fpsViewIndex;
    /// <summary>
    /// DestroyMissileRoutine waits for both of these flags to clear before destroying the object.
    /// </summary>
    bool goingBackToSilo;
    bool fadingOutCharge;
    AudioSource towerAudio;


    public virtual void InitializeMissile()
    {
        // Start reads thisTransform, and it is assigned only here, so this must run first.
        thisTransform = transform;
    }

    /// <summary>
    /// Left empty and does not call the base Awake.
    /// </summary>
    public override void Awake()
    {
    }

    /// <summary>
    /// Lights and volume are zeroed after their originals are cached, so Launch(true) can fade them
    /// in from nothing.
    /// </summary>
    public virtual IEnumerator Start()
    {
        alive = true;
        launchIndex = 0;
        fpsView = false;
        smokeMaxEmission = smokePartEmit.maxEmission;
        smokeMinEmission = smokePartEmit.minEmission;
        fireMaxEmission = firePartEmit.maxEmission;
        fireMinEmission = firePartEmit.minEmission;
        headOrigIntensity = headLight.intensity;
        tailOrigIntensity = tailLight.intensity;
        headLight.intensity = 0;
        tailLight.intensity = 0;
        towerAudio = audio;
        origVolume = towerAudio.volume;
        towerAudio.volume = 0;
        speedFactor = 0;
        dir = 1.0f;
        theTarget = (enemyListScript.lastEnemy);
        destroyInvoked = false;
        launchComplete = false;
        goingBackToSilo = false;
        fadingOutCharge = false;
        launchRound = sceneControllerScript.currentRound;
        CameraShake.cs.StartCoroutine(CameraShake.cs.ShakeCamera(cameraMarker.position, launchTime, relLaunchShake * shakeVelocity));
        StartCoroutine(Launch(true));
        StartCoroutine(SeekTarget());

        // Positive while the missile is below launchHeight; if it starts above, launchComplete is
        // set at once.
        float currentDepth = launchHeight - thisTransform.position.y;

        while (currentDepth > 0)
        {
            currentDepth = launchHeight - thisTransform.position.y;
            yield return new WaitForFixedUpdate();
        }
        launchComplete = true;
    }

    /// <summary>
    /// Ignores everything until launch is complete so the missile can leave the silo. Enemies, the
    /// maze, and towers outside first-person view give a full explosion. Plane, boundary, and
    /// projectiles in first-person view give only the self-destruct effect.
    /// </summary>
    public virtual void OnTriggerEnter(Collider other)
    {
        if (launchComplete)
            if (other.CompareTag("enemy") || other.CompareTag("maze") || (!fpsView && other.CompareTag("tower")))
                DestroyMissile(true);
            else if (other.CompareTag("plane") || other.CompareTag("boundary") || (fpsView && other.CompareTag("projectile")))
                DestroyMissile(false);
    }

    /// <summary>
    /// Fades lights and audio in (true) or out (false) over launchTime. For out,
    /// InverseLerp(launchTime, 0, timer) runs from 1 to 0, e.g. timer 0.25 of 1 gives 0.75 before
    /// easing. Bumping launchIndex stops any earlier fade at its next frame, and clamping in
    /// InverseLerp makes the last step land exactly on the end value.
    /// </summary>
    public virtual IEnumerator Launch(bool inOrOut)
    {
        float timer, start, end;
        float intens;
        int callIndex;
        if (inOrOut)
        {
            start = 0;
            end = launchTime;
        }
        else
        {
            start = launchTime;
            end = 0;
        }
        launchIndex += 1;
        callIndex = launchIndex;
        timer = 0;
        while (timer < launchTime && callIndex == launchIndex)
        {
            timer += Time.deltaTime;
            intens = RenteRa.EaseIn(Mathf.InverseLerp(start, end, timer));
            headLight.intensity = headOrigIntensity * intens;
            tailLight.intensity = tailOrigIntensity * intens;
            towerAudio.volume = origVolume * intens;
            yield return null;
        }
    }

    /// <summary>
    /// Before launchComplete the missile only moves along its forward axis while it speeds up;
    /// steering starts after that.
    /// </summary>
    public virtual IEnumerator SeekTarget()
    {
        while (alive)
        {
            float powerFactor = Mathf.Pow(speedFactor, rotPow);
            if (launchComplete)
            {
                if (fpsView) //if in first person targeting
                {
                    thisTransform.rotation = Quaternion.Lerp(thisTransform.rotation, fpsTransform.rotation, powerFactor);
                    // Rebuilds the rotation from forward alone with the default up, which removes
                    // the roll picked up from the camera rotation.
                    thisTransform.rotation = Quaternion.LookRotation(thisTransform.TransformDirection(Vector3.forward));
                }

                else if (theTarget) //if missile has a target to track
                {
                    // if missile's target is alive
                    if (theTarget.objectAlive)
                        RotateWithPrediction(relRotationSpeed * powerFactor * finalVelocity);
                    else //assign another target
                        AssignNewTarget();
                }
                else //assign another target
                    AssignNewTarget();
            }
            rotatingTransform.Rotate(speedFactor * maxRotatingRate * Vector3.up * Time.deltaTime);
            thisTransform.Translate(speedFactor * finalVelocity * Time.deltaTime * Vector3.forward);
            smokePartEmit.maxEmission = Mathf.Lerp(smokeMinEmission, smokeMaxEmission, speedFactor);
            firePartEmit.maxEmission = Mathf.Lerp(fireMinEmission, fireMaxEmission, speedFactor);
            // For example, accel 1, a step of 0.02 and dir -1 take speedFactor from 0.5 to 0.48;
            // the clamp holds it between 0 and 1.
            speedFactor += Time.deltaTime * accel * dir;
            speedFactor = Mathf.Clamp01(speedFactor);
            yield return new WaitForFixedUpdate();
        }
    }

    public virtual void SelfDestruct()
    {
        DestroyMissile(false);
    }

    /// <summary>
    /// CancelInvoke drops a pending SelfDestruct so it cannot run again during the teardown.
    /// </summary>
    public virtual void DestroyMissile(bool targetHit)
    {
        if (alive)
        {
            alive = false;
            CancelInvoke();
            StartCoroutine(DestroyMissileRoutine(targetHit));
        }
    }

    /// <summary>
    /// While the game is paused, all effects are skipped and the object is destroyed at once.
    /// Otherwise the emitters are detached with autodestruct set, so their trails finish after the
    /// missile is gone.
    /// </summary>
    public virtual IEnumerator DestroyMissileRoutine(bool targetHit)
    {
        ballisticSiloScript.RemoveMissile(this);
        if (!gameControllerScript.gamePaused)
        {
            Destroy(collider);
            foreach (Renderer rend in towerRenderers)
                rend.enabled = false;
            smokePartEmit.GetComponent<ParticleAnimator>().autodestruct = true;
            smokePartEmit.emit = false;
            smokePartEmit.transform.parent = null;
            firePartEmit.GetComponent<ParticleAnimator>().autodestruct = true;
            firePartEmit.emit = false;
            firePartEmit.transform.parent = null;

            //this stuff happens only if the missile is destroyed upon hitting its target
            if (targetHit)
            {
                // Live enemies in the sphere take matrix damage, and other non-kinematic
                // rigidbodies get an impulse.
                Collider[] colliders = Physics.OverlapSphere(thisTransform.position, explosionRadius, explosionMask.value);
                foreach (Collider coll in colliders)
                    if (coll.CompareTag("enemy"))
                    {
                        Pathwalk walk = coll.GetComponent<Pathwalk>();
                        if (walk.objectAlive)
                        {
                            // Row is the enemy's damageNumber and the column is attackNumber, e.g.
                            // numTowers 5, damageNumber 2 and attackNumber 3 give index 13.
                            int damageIndex = (sceneControllerScript.numTowers * walk.damageNumber) + attackNumber;
                            walk.Explosion(Damage.damageMatrix[damageIndex], fragmentForce, thisTransform.position, explosionRadius, explosionDepth);
                        }
                    }
                    else if (coll.rigidbody && !coll.rigidbody.isKinematic)
                        coll.rigidbody.AddExplosionForce(mechBastoidBehavior.impulseModifier * fragmentForce, thisTransform.position, explosionRadius,
                                                         explosionDepth, ForceMode.Impulse);
                Instantiate(shockwave, thisTransform.position, Quaternion.identity);
                Instantiate(explosion, thisTransform.position, Quaternion.identity);
                // Plays the sound one unit ahead of the missile along its forward axis.
                Vector3 audioPosition = thisTransform.position + thisTransform.TransformDirection(Vector3.forward);
                sceneControllerScript.PlayAudioClip(explosionSound, audioPosition,
                    sceneControllerScript.GetVolumeFromPitch(explosionPitch), explosionPitch,
                    explosionRolloff, priorityAudio);
                CameraShake.cs.StartCoroutine(CameraShake.cs.ShakeCamera(cameraMarker.position, shakeTime, shakeVelocity));
            }
            else
                Instantiate(destructExplosion, thisTransform.position, Quaternion.identity);

            // Both coroutines set their flags before their first yield, so the wait below already
            // sees them.
            if (fpsView) //if in first person view and missile is destroyed
            {
                StartCoroutine(GoBackToSilo(sceneControllerScript.fpsViewIndex));
                StartCoroutine(FadeCharge(false));
            }
            yield return StartCoroutine(Launch(false));
            while (goingBackToSilo || fadingOutCharge)
                yield return null;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// After the delay, returns the camera only if first-person view, play, the round and the view
    /// index passed in are all unchanged.
    /// </summary>
    public virtual IEnumerator GoBackToSilo(int callIndex)
    {
        goingBackToSilo = true;
        yield return new WaitForSeconds(relReturnDelay * sceneControllerScript.transitionTime);
        if (sceneControllerScript.fpsView && sceneControllerScript.playing && launchRound == sceneControllerScript.currentRound &&
            callIndex == sceneControllerScript.fpsViewIndex)
        {
            sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.ExitFirstPersonView());
            sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.EnterFirstPersonView(-1));
        }
        goingBackToSilo = false;
    }

    /// <summary>
    /// Leads the target by solving |aim + V t| = finalVelocity t for the intercept time t. Dividing
    /// by currentSpeed² − finalVelocity² gives t² + v_t t + p_t = 0, and the code takes the root
    /// (√disc − v_t)/2. For example, aim (10,0,0), V (0,0,3), speeds 3 and 5 give t 2.5 and aim
    /// (10,0,7.5), of length 12.5 = 5·2.5.
    /// </summary>
    public virtual void RotateWithPrediction(float rotationSpeed)
    {
        Vector3 aimVector = theTarget.thisTransform.position - thisTransform.position;
        float discriminant, v_t, p_t;
        Vector3 targetNetVelocity;
        Vector3 aimDirection = aimVector;

        // this condition checks to see if the missile is faster than target, in which case the missile should always
        // be able to hit it, otherwise, the targeting algorithm breaks down, and the missile flies off into space ...

        if (theTarget.currentSpeed < finalVelocity) {
            // Negative because the target is slower, so p_t is negative and the discriminant
            // exceeds v_t², which keeps t positive.
            float targetSpeedDifferential = (theTarget.currentSpeed * theTarget.currentSpeed) - (finalVelocity * finalVelocity);
            float oneOverdT = 1.0f / targetSpeedDifferential;
            targetNetVelocity = theTarget.WorldVelocity();
            v_t = 2.0f * oneOverdT * Vector3.Dot(aimVector, targetNetVelocity);
            p_t = oneOverdT * aimVector.sqrMagnitude;
            discriminant = (v_t * v_t) - 4 * p_t;
            if (discriminant > 0)
                aimDirection += (0.5f * (Mathf.Sqrt(discriminant) - v_t) * targetNetVelocity);
        }	
        
        // LookRotation of a near-zero vector has no defined direction, so the turn is skipped.
        if (aimDirection.sqrMagnitude < 0.001f) return;
        // Turns a fraction rotationSpeed·deltaTime of the way per step; a target at or above
        // finalVelocity is aimed at directly.
        thisTransform.rotation = Quaternion.Lerp(thisTransform.rotation, Quaternion.LookRotation(aimDirection), rotationSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Takes lastEnemy only when it exists, is alive and belongs to the launch round; this restores
    /// acceleration and cancels a pending SelfDestruct. Otherwise the missile slows down and
    /// self-destructs.
    /// </summary>
    public virtual void AssignNewTarget()
    {
        if (enemyListScript.lastEnemy && launchRound == sceneControllerScript.currentRound)
            if (enemyListScript.lastEnemy.objectAlive)
            {
                theTarget = enemyListScript.lastEnemy;
                dir = 1.0f; //change direction of acceleration to a positive number
                if (destroyInvoked) //if destroy is invoked
                {
                    destroyInvoked = false;
                    CancelInvoke(); //cancel invokation of destroy
                }
            }
            else
                InvokeDestroyMissile();
        else
            InvokeDestroyMissile();
    }

    /// <summary>
    /// The delay equals the time to slow to rest, e.g. speedFactor 0.8 with accel 1 gives 0.8 s.
    /// SeekTarget keeps calling AssignNewTarget meanwhile, so a new enemy can still cancel it.
    /// </summary>
    public virtual void InvokeDestroyMissile()
    {
        dir = -1.0f; //change direction of acceleration to a negative number
        theTarget = null;
        if (!destroyInvoked)
        {
            destroyInvoked = true;
            float invokeTime = speedFactor / accel;
            Invoke("SelfDestruct", invokeTime);  //destroy ballistic missile if lost lock
        }
    }

    /// <summary>
    /// Ramps the aimer opacity from its current value toward 1 or 0 at chargeFadeRate per second,
    /// e.g. rate 2 from 1 reaches 0 in 0.5 s. The ramp stops early if the view is left or a newer
    /// call starts.
    /// </summary>
    public virtual IEnumerator FadeCharge(bool state)
    {
        fadeChargeIndex += 1;
        int callIndex = fadeChargeIndex;
        float t = sceneControllerScript.sc.GetTowerMaxAimerOpacity();
        if (state)
        {
            while (t < 1.0f && callIndex == fadeChargeIndex && sceneControllerScript.fpsView)
            {
                t += chargeFadeRate * Time.deltaTime;
                if (sceneControllerScript.sc)
                    sceneControllerScript.sc.SetTowerMaxAimerOpacity(Mathf.Clamp01(t));
                yield return null;
            }
        }
        else
        {
            fadingOutCharge = true;
            while (t > 0 && callIndex == fadeChargeIndex && sceneControllerScript.fpsView)
            {
                t -= chargeFadeRate * Time.deltaTime;
                if (sceneControllerScript.sc)
                    sceneControllerScript.sc.SetTowerMaxAimerOpacity(Mathf.Clamp01(t));
                yield return null;
            }
            fadingOutCharge = false;
        }
    }

    /// <summary>
    /// Switches SeekTarget to follow the camera and changes which triggers explode or fizzle.
    /// </summary>
    public override void EnterFirstPersonView()
    {
        fpsViewIndex = sceneControllerScript.fpsViewIndex;
        fpsView = true;
    }

    /// <summary>
    /// Returns SeekTarget to enemy tracking and restores the outside-view trigger rules.
    /// </summary>
    public virtual void ExitFirstPersonView()
    {
        fpsView = false;
    }

    public virtual void Main()
    {
    }
}
