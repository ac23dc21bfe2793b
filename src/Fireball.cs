/*
 * A projectile that, once Initialize runs as a coroutine, fades its light in, flies until CleanUp
 * clears the waiting flag, fades the light out and destroys itself, with a timed SelfDestruct as a
 * fallback. Each FixedUpdate casts a ray ahead along the velocity: enemies are damaged once each,
 * tracked in currentColliders, a maze hit explodes over a sphere, and a boundary hit leaves a
 * puff. CleanUp removes the rigidbody, which ends the hit checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class Fireball : MonoBehaviour
{
	public float relDamage = 1.0f;
	public GameObject puff;
	public GameObject explosion;
	public float explosionRadius = 1.0F;
	public float fragmentForce = 20.0F;
	public float explosionDepth = 1.0F;
	public LayerMask explosionMask;
	public GameObject fireCritObject;
	public GameObject fireEffectObject;
	
	private int theAttackNumber;
	
	public static float invokeDelay = 10.0f;

	public Transform thisTransform;
	public Rigidbody thisRigidbody;
	public Light thisLight;
	public ParticleEmitter[] emitters;
	public TrailRenderer trail;
	public LayerMask rayMask;

	private float theInterval;
	private bool waiting;
	private UnityScript.Lang.Array currentColliders;

	public IEnumerator Initialize( float relManualInterval, int attackNumber, float fadeTime, Vector3 initialVelocity )
	{
		float t;

		theAttackNumber = attackNumber;
		
		// Scales every hit's damage, e.g. relDamage 1 and relManualInterval 2 give 1.0.
		theInterval = 0.5f * relDamage * relManualInterval;
		
		thisRigidbody.velocity = initialVelocity;
		waiting = true;
		
		currentColliders = new UnityScript.Lang.Array();
		
		// Ends a fireball that never hits anything after invokeDelay seconds.
		Invoke("SelfDestruct",invokeDelay);
		
		float initialIntensity = thisLight.intensity;
		
		float timer = 0;
		while( timer < fadeTime )
		{
			timer += Time.deltaTime;
			// Rises from 0 to 1 over fadeTime; with fadeTime 0 the loop is skipped.
			t = Mathf.InverseLerp( 0, fadeTime, timer );
			thisLight.intensity = initialIntensity * t;
			yield return null;
		}

		// Holds here until CleanUp sets waiting to false.
		while( waiting )
		{
			yield return null;
		}
		
		timer = 0;
		while( timer < fadeTime )
		{
			timer += Time.deltaTime;
			// Reversed bounds make t fall from 1 to 0.
			t = Mathf.InverseLerp( fadeTime, 0, timer );
			thisLight.intensity = initialIntensity * t;
			yield return null;
		}

		SelfDestruct();
	}

	public void CleanUp( Vector3 impactPoint )
	{
		waiting = false;

		thisTransform.position = impactPoint;
		
		foreach( ParticleEmitter emitter in emitters )
		{
			RuntimeServices.SetProperty( emitter.GetComponent( typeof(ParticleAnimator) ), "autodestruct", true );
			// Detached so the particles and trail finish fading after the fireball object is
			// destroyed.
			emitter.transform.parent = null;
			emitter.emit = false;
		}

		trail.autodestruct = true;
		trail.transform.parent = null;
	
		// With the rigidbody gone, the check in FixedUpdate fails and no further hits are
		// processed.
		Destroy( thisRigidbody );
	}

	public void SelfDestruct()
	{
		Destroy( gameObject );
	}
	
	public void FixedUpdate()
	{
		if( thisRigidbody )
		{
			// Reaches 1.5 times the distance covered in one step so fast shots do not pass through
			// thin colliders, e.g. speed 20 and step 0.02 give 0.6.
			float rayDistance = 1.5f * Time.deltaTime * thisRigidbody.velocity.magnitude;
			RaycastHit[] hits = Physics.RaycastAll( thisTransform.position, thisRigidbody.velocity, rayDistance, rayMask.value );
			int count = hits.Length;
			for( int i = 0; i < count; i++ )
			{
				RaycastHit h = hits[i];
				if( RuntimeServices.ToBool( h.collider ) )
					if( RuntimeServices.ToBool( RuntimeServices.Invoke( h.collider,"CompareTag", new object[]{ "enemy" } ) ) )
					{
						bool found = false;
						// Linear search so an enemy crossed on several steps is damaged only once.
						foreach( Collider coll in currentColliders )
							if( RuntimeServices.EqualityOperator( coll, h.collider ) )
								found = true;
						
						if( !found )
						{
							currentColliders.Add( h.collider );

							Pathwalk walk = (Pathwalk)RuntimeServices.Coerce( UnityRuntimeServices.Invoke( h.collider, "GetComponent", new object[]{ typeof(Pathwalk) }, typeof(MonoBehaviour) ), typeof(Pathwalk) );
							if( walk.objectAlive )
							{
								float velmag = thisRigidbody.velocity.magnitude;
								// Guards the division that normalises the velocity.
								if( velmag > float.Epsilon )
								{
									Vector3 normdir = thisRigidbody.velocity / velmag;
									walk.ApplyDamage( EffectiveDamage( walk ), thisRigidbody.mass * velmag, walk.thisTransform.position - normdir, 0.0f, explosionDepth );
									Instantiate( fireEffectObject, walk.thisTransform.position, Quaternion.identity);
								}
							}
						}
					}
					else if( RuntimeServices.ToBool( RuntimeServices.Invoke( h.collider,"CompareTag", new object[]{ "maze" } ) ) && waiting )
					{
						// The sphere is centred above the hit point by aimerOffset.
						Collider[] colliders = Physics.OverlapSphere( h.point + fireTowerScript.aimerOffset * Vector3.up, explosionRadius, explosionMask.value );
						foreach( Collider coll in colliders )
							if( coll.CompareTag( "enemy" ) )
							{
								Pathwalk walk = (Pathwalk)coll.GetComponent(typeof(Pathwalk));
								if( walk.objectAlive )
								{
									int damage = EffectiveDamage( walk );
									walk.Explosion( damage, fragmentForce, h.point, explosionRadius, explosionDepth );
									GameObject instObj = (GameObject)Instantiate(fireCritObject,walk.thisTransform.position,Quaternion.identity);
									fireCriticalScript instCritFire = (fireCriticalScript)instObj.GetComponent(typeof(fireCriticalScript));
									instCritFire.Initialize( walk, damage );
								}
							}
							else if( RuntimeServices.ToBool( coll.rigidbody ) && (!coll.rigidbody.isKinematic ) )
							{
								coll.rigidbody.AddExplosionForce( mechBastoidBehavior.impulseModifier * fragmentForce, h.point, explosionRadius, explosionDepth, ForceMode.Impulse );					
							}
						
						Instantiate( explosion, h.point, Quaternion.identity );					
						CleanUp( h.point );
					}
					else if( RuntimeServices.ToBool( RuntimeServices.Invoke( h.collider,"CompareTag", new object[]{ "boundary" } ) ) && waiting )
					{
						Instantiate( puff, h.point, Quaternion.identity );					
						CleanUp( h.point );
					}
			}
		}
	}
	
	public int EffectiveDamage( Pathwalk walk )
	{
		// Indexes a flat table with rows of numTowers entries, e.g. 4 towers, damageNumber 2,
		// attack 1 give index 9.
		int damageIndex = sceneControllerScript.numTowers * walk.damageNumber + theAttackNumber;
		// Rounds the scaled entry, but never below 1, e.g. 0.4 times 3 gives 1.
		return Mathf.Max( 1, Mathf.RoundToInt( theInterval * Damage.damageMatrix[damageIndex] ) );	
	}
}
