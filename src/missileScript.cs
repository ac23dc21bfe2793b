/*
 * Homing missile aimed at a moving Pathwalk target, steering toward a lead point where the target
 * is predicted to be. Initialize must be called before Start, because Start parents the graphics
 * to the thisTransform that Initialize sets. Start fades the light in through Launch and runs
 * SeekTarget, which steers via RotateWithPrediction each physics step. Steering continues until
 * OnTriggerEnter hits the target and clears theTarget, or until the target stops being alive. The
 * missile then drops its collider, fades its light over trailTime and destroys itself after its
 * sound ends.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Object = UnityEngine.Object;

[Serializable]
public class missileScript : MonoBehaviour
{
    public float finalVelocity;

    public float relRotationSpeed;

    public float rotPow;

    public float accel;

    public float launchTime;

    public float explosionForce;

    public float explosionDepth;

    public float freezeFrac;

    public float freezeTime;

    public float defrostTime;

    public GameObject missileGraphics;

    public GameObject coldSparks;

    public float trailTime;

    [HideInInspector]
    public Transform thisTransform;

    /// <summary>
    /// Set only through Initialize; combined with the enemy's damageNumber, it selects the
    /// Damage.damageMatrix entry.
    /// </summary>
    private int attackNumber;

    /// <summary>
    /// Cleared on a hit, which ends SeekTarget's loop and makes later triggers ignore the target.
    /// </summary>
    private Pathwalk theTarget;

    private float originalIntensity;

    private Light thisLight;

    private AudioSource thisAudio;

    public missileScript()
    {
        finalVelocity = 4f;
        relRotationSpeed = 0.5f;
        rotPow = 4f;
        accel = 1f;
        launchTime = 0.5f;
        explosionForce = 10f;
        explosionDepth = 1f;
        freezeFrac = 0.5f;
        freezeTime = 2f;
        defrostTime = 1f;
        trailTime = 1f;
    }

    public virtual void Initialize(Pathwalk newTarget, int newAttackNumber)
    {
        theTarget = newTarget;
        attackNumber = newAttackNumber;
        thisTransform = transform;
    }

    public virtual void Start()
    {
        thisAudio = audio;
        thisLight = light;
        originalIntensity = thisLight.intensity;
        thisLight.intensity = 0f;
        GameObject graphics = (GameObject)Object.Instantiate(missileGraphics, Vector3.zero, Quaternion.identity);
        Transform graphicsTransform = graphics.transform;
        graphicsTransform.parent = thisTransform;
        graphicsTransform.localPosition = Vector3.zero;
        graphicsTransform.localRotation = Quaternion.identity;
        StartCoroutine_Auto(Launch());
        StartCoroutine_Auto(SeekTarget());
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        // Only the current, living target's collider counts; other enemies and towers pass
        // through.
        if (theTarget != null && theTarget.objectAlive && RuntimeServices.EqualityOperator(other, theTarget.collider))
        {
            Object.Instantiate(coldSparks, thisTransform.position, thisTransform.rotation);
            theTarget.StartCoroutine_Auto(theTarget.Freeze(freezeFrac, freezeTime, defrostTime, 0, theTarget.freezeInfo.freezeT));
            int damageIndex = sceneControllerScript.numTowers * theTarget.damageNumber + attackNumber;
            theTarget.ApplyDamage(Damage.damageMatrix[damageIndex], explosionForce, thisTransform.position, 0, explosionDepth);
            theTarget = null;
            // The implicit bool check skips the sound when no AudioSource is present.
            if (thisAudio)
                thisAudio.Play();
        }
    }

    public virtual System.Collections.IEnumerator Launch()
    {
        float timer = default(float);
        timer = 0f;
        while (timer < launchTime)
        {
            timer += Time.deltaTime;
            thisLight.intensity = originalIntensity * Mathf.InverseLerp(0f, launchTime, timer);
            yield return null;
        }
        yield break;
    }

    public virtual System.Collections.IEnumerator SeekTarget()
    {
        float speedFactor = default(float);
        float timer = default(float);
        bool alive = default(bool);
        alive = true;
        speedFactor = 0f;
        // If the target stops being alive, alive is cleared and the loop ends without yielding.
        // With no target from the start, the loop never runs and teardown begins immediately.
        while (theTarget != null && alive != false)
            if (theTarget.objectAlive)
            {
                RotateWithPrediction(relRotationSpeed * Mathf.Pow(speedFactor, rotPow) * finalVelocity);
                thisTransform.Translate(speedFactor * finalVelocity * Time.deltaTime * Vector3.forward);
                yield return new WaitForFixedUpdate();
                speedFactor += Time.deltaTime * accel;
                // With accel 1, speedFactor reaches full speed after 1 s of accumulated time.
                speedFactor = Mathf.Clamp01(speedFactor);
            }
            else
                alive = false;
        // Removing the collider stops further hits while the light fades and the sound finishes.
        Object.Destroy((Object)RuntimeServices.Coerce(collider, typeof(UnityEngine.Object)));
        timer = 0f;
        while (timer < trailTime)
        {
            timer += Time.deltaTime;
            thisLight.intensity = originalIntensity * Mathf.InverseLerp(trailTime, 0, timer);
            yield return null;
        }
        // The object is destroyed only after the sound ends, since destroying it would cut the
        // sound off.
        while (thisAudio && thisAudio.isPlaying)
            yield return null;
        Object.Destroy((Object)gameObject);
    }

    public virtual void RotateWithPrediction(float rotationSpeed)
    {
        Vector3 refVec = default(Vector3);
        Vector3 targetVelocity = default(Vector3);
        float discriminant = default(float);
        float denom = default(float);
        float linearCoeff = default(float);
        float constCoeff = default(float);
        Vector3 targetedDirection = default(Vector3);
        // Lead solution: for intercept time t, |refVec + v t| equals finalVelocity * t, with
        // currentSpeed used as the target's speed. Dividing that quadratic by currentSpeed² −
        // finalVelocity² gives t² + linearCoeff t + constCoeff = 0. The full finalVelocity is
        // used, not the current ramped speed.
        refVec = theTarget.thisTransform.position - thisTransform.position;
        targetedDirection = refVec;
        // The quadratic is solved only when the missile is faster than the target. That makes
        // denom and constCoeff negative, so the root taken is positive; otherwise the missile aims
        // straight at the target.
        if (!(finalVelocity <= theTarget.currentSpeed))
        {
            denom = 1f / (theTarget.currentSpeed * theTarget.currentSpeed - finalVelocity * finalVelocity);
            targetVelocity = theTarget.WorldVelocity();
            linearCoeff = 2f * denom * Vector3.Dot(refVec, targetVelocity);
            constCoeff = denom * refVec.sqrMagnitude;
            discriminant = linearCoeff * linearCoeff - 4 * constCoeff;
            if (!(discriminant <= 0))
                targetedDirection += 0.5f * (Mathf.Sqrt(discriminant) - linearCoeff) * targetVelocity;
        }
        // Near-zero directions are skipped because LookRotation needs a non-zero vector.
        if (!(targetedDirection.sqrMagnitude >= 0.001f))
            return;
        thisTransform.rotation = Quaternion.Lerp(thisTransform.rotation, Quaternion.LookRotation(targetedDirection), rotationSpeed * Time.deltaTime);
    }

    public virtual void Main()
    {
    }
}
