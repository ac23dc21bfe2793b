/*
 * Steers a freezing missile toward the fixed point targetPos, and damages and freezes the first
 * enemy it touches. Start spawns the graphics as a child and runs three coroutines that share the
 * alive and seeking flags. Launch fades the light in, SeekTarget turns and moves the missile each
 * physics step, and DistanceCheck stops the turning near the target. A hit, a tower other than
 * towerCollider, or the lifeTime timeout clears alive. SeekTarget then hides the mesh, removes the
 * collider, fades the light over the trail's time and destroys the object once its sound ends.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Object = UnityEngine.Object;

[Serializable]
public class fpsMissileScript : MonoBehaviour
{
    public float finalVelocity;

    public float relRotationSpeed;

    public float rotPow;

    public float accel;

    public float launchTime;

    public float explosionForce;

    public float explosionRadius;

    public float explosionDepth;

    public float freezeFrac;

    public float freezeTime;

    public float defrostTime;

    public float lifeTime;

    /// <summary>
    /// Squared distance, so the default 0.04 stops steering within 0.2 units of targetPos.
    /// </summary>
    public float minDistanceSqr;

    public GameObject missileGraphics;

    public GameObject coldSparks;

    public Vector3 targetPos;

    /// <summary>
    /// The launching tower's own collider, which OnTriggerEnter skips so touching it does not end
    /// the flight.
    /// </summary>
    public Collider towerCollider;

    [HideInInspector]
    public int attackNumber;

    private float originalIntensity;

    private Transform thisTransform;

    /// <summary>
    /// Cleared by OnTriggerEnter or by Start after lifeTime; SeekTarget checks it once per loop, so
    /// teardown begins at its next iteration.
    /// </summary>
    private bool alive;

    /// <summary>
    /// Cleared by DistanceCheck; from then on SeekTarget keeps moving the missile forward but no
    /// longer turns it.
    /// </summary>
    private bool seeking;

    public fpsMissileScript()
    {
        finalVelocity = 4f;
        relRotationSpeed = 0.5f;
        rotPow = 4f;
        accel = 2f;
        launchTime = 0.5f;
        explosionForce = 10f;
        explosionRadius = 1f;
        explosionDepth = 1f;
        freezeFrac = 0.5f;
        freezeTime = 2f;
        defrostTime = 1f;
        lifeTime = 10f;
        minDistanceSqr = 0.04f;
    }

    public virtual System.Collections.IEnumerator Start()
    {
        thisTransform = transform;
        // The configured intensity is saved before zeroing so that Launch and the teardown fade
        // can scale to it.
        originalIntensity = light.intensity;
        light.intensity = 0;
        alive = true;
        seeking = true;
        GameObject instMis = (GameObject)Object.Instantiate(missileGraphics, Vector3.zero, Quaternion.identity);
        Transform instMisTransform = instMis.transform;
        instMisTransform.parent = thisTransform;
        instMisTransform.localPosition = Vector3.zero;
        instMisTransform.localRotation = Quaternion.identity;
        StartCoroutine_Auto(Launch());
        StartCoroutine_Auto(SeekTarget());
        StartCoroutine_Auto(DistanceCheck());
        // Start's own coroutine only acts as the timeout: after lifeTime seconds it clears alive,
        // ending the flight if nothing was hit.
        yield return new WaitForSeconds(lifeTime);
        alive = false;
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        // Any tower-tagged collider except the launching one ends the flight with sparks but no
        // damage.
        if (other.CompareTag("tower") && other != towerCollider)
        {
            Object.Instantiate(coldSparks, thisTransform.position, thisTransform.rotation);
            alive = false;
            return;
        }
        else
        {
            Pathwalk enemy = (Pathwalk)other.GetComponent(typeof(Pathwalk));
            if (enemy)
            {
                Object.Instantiate(coldSparks, thisTransform.position, thisTransform.rotation);
                // The index is numTowers * damageNumber + attackNumber, so rows are enemy damage
                // types and columns are attack types. For example, 3 towers, damageNumber 2 and
                // attackNumber 1 give index 7.
                int damageIndex = sceneControllerScript.numTowers * enemy.damageNumber + attackNumber;
                enemy.ApplyDamage(Damage.damageMatrix[damageIndex], explosionForce, thisTransform.position, explosionRadius, explosionDepth);
                enemy.StartCoroutine_Auto(enemy.Freeze(freezeFrac, freezeTime, defrostTime, 0, enemy.freezeInfo.freezeT));
                audio.Play();
                alive = false;
                return;
            }
            else
            {
                // Colliders that are neither another tower nor carry a Pathwalk are ignored, and
                // the missile flies on.
                return;
            }
        }
    }

    public virtual System.Collections.IEnumerator Launch()
    {
        float timer = default(float);
        timer = 0f;
        while (timer < launchTime)
        {
            timer += Time.deltaTime;
            // InverseLerp clamps to 0..1, so with launchTime 0.5 the light is at half intensity
            // after 0.25 s and at full from 0.5 s on.
            light.intensity = originalIntensity * Mathf.InverseLerp(0, launchTime, timer);
            yield return null;
        }
        yield break;
    }

    public virtual System.Collections.IEnumerator SeekTarget()
    {
        float speedFactor = default(float);
        float timer = default(float);
        speedFactor = 0f;
        while (alive)
        {
            if (seeking)
                RotateObject(relRotationSpeed * Mathf.Pow(speedFactor, rotPow) * finalVelocity);
            thisTransform.Translate(speedFactor * finalVelocity * Time.deltaTime * Vector3.forward);
            yield return new WaitForFixedUpdate();
            // With accel 2, speedFactor climbs from 0 to its clamp of 1 in 0.5 s of accumulated
            // time.
            speedFactor += Time.deltaTime * accel;
            speedFactor = Mathf.Clamp(speedFactor, 0, 1f);
        }
        MeshRenderer ren = (MeshRenderer)GetComponentInChildren(typeof(MeshRenderer));
        ren.enabled = false;
        // The trail's time is read from the child TrailRenderer so the light fades over the same
        // span.
        float trailTime = RuntimeServices.UnboxSingle(UnityRuntimeServices.GetProperty(GetComponentInChildren(typeof(TrailRenderer)), "time"));
        // Removing the collider stops further OnTriggerEnter calls while the trail and sound play
        // out.
        Object.Destroy((Object)RuntimeServices.Coerce(collider, typeof(UnityEngine.Object)));
        timer = 0f;
        while (timer < trailTime)
        {
            timer += Time.deltaTime;
            light.intensity = originalIntensity * Mathf.InverseLerp(trailTime, 0, timer);
            yield return null;
        }
        // Destruction waits for the hit sound, because destroying the object would also stop its
        // AudioSource.
        while (audio.isPlaying)
            yield return null;
        Object.Destroy(gameObject);
    }

    public virtual System.Collections.IEnumerator DistanceCheck()
    {
        float distanceSqr = default(float);
        while (seeking)
        {
            distanceSqr = (thisTransform.position - targetPos).sqrMagnitude;
            // A distance below minDistanceSqr clears seeking, which also ends this loop, so no
            // further checks run.
            if (!(distanceSqr >= minDistanceSqr))
                seeking = false;
            yield return new WaitForFixedUpdate();
        }
    }

    public virtual void RotateObject(float rotationSpeed)
    {
        Vector3 refVec = default(Vector3);
        refVec = targetPos - thisTransform.position;
        // Near-zero offsets are skipped because LookRotation needs a non-zero direction.
        if (!(refVec.sqrMagnitude >= 0.001f))
            return;
        // Lerp clamps its factor to 0..1, so a rotationSpeed * deltaTime of 1 or more snaps
        // straight to the target direction.
        thisTransform.rotation = Quaternion.Lerp(thisTransform.rotation, Quaternion.LookRotation(refVec), rotationSpeed * Time.deltaTime);
    }

    public virtual void Main()
    {
    }
}
