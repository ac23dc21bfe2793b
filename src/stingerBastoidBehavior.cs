/*
 * Drives the damage and destruction visuals of an object that also carries a Pathwalk component.
 * Initialize must run first: it caches the Pathwalk, the graphics object's Rigidbody and every
 * child ParticleEmitter with its starting maxEmission, then switches the emitters off.
 * DamageEffects scales those stored emission rates from relative health. The DestroyedEffects
 * coroutine hands the graphics body to physics, spins and pushes it while fading material alpha
 * and emission, then releases the emitters. The running flag covers that coroutine, and CleanUp
 * does nothing while it is set.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class stingerBastoidBehavior : MonoBehaviour{

			
	public float forwardForce;
	public float totalTorque;
	/// <summary>
	/// The side and spiral values bound random y and z parts added to a fixed -1 x axis before
	/// normalizing, so only their ratio to that axis matters; totalTorque sets the final size.
	/// </summary>
	public float relSideTorque;
	public float relSpiralTorque;
	/// <summary>
	/// Fraction of the torque vector applied once as an impulse at destruction, before the per-step
	/// torque.
	/// </summary>
	public float relBoostTorque;
	
	[HideInInspector] public bool running;
	
	private Pathwalk p;
	
	private Rigidbody graphicsRigidbody;
	private UnityScript.Lang.Array emitterList;
	/// <summary>
	/// Parallel to emitterList in the same order; DamageEffects relies on the indices matching.
	/// </summary>
	private UnityScript.Lang.Array maxEmissionList;
	
	private Vector3 boostVec;
	/// <summary>
	/// Set by GetBaseProperty and used by SetBaseProperty as the unflashed shininess.
	/// </summary>
	private float renBaseShine;
	
	/// <summary>
	/// Defaults only; serialized inspector values can override them.
	/// </summary>
	public stingerBastoidBehavior(){
		totalTorque = 1.0f;
		relSideTorque = 1.0f;
		relSpiralTorque = 1.0f;
		relBoostTorque = 0.25f;
	}

	
	public virtual void Initialize(){
		
		p = (Pathwalk) this.GetComponent(typeof(Pathwalk));
		graphicsRigidbody = (Rigidbody) p.instGraphicsObj.GetComponent(typeof(Rigidbody));
		
		emitterList = new UnityScript.Lang.Array(
			(System.Array) p.instGraphicsObj.GetComponentsInChildren(typeof(ParticleEmitter)));
		maxEmissionList = new UnityScript.Lang.Array();
		ParticleEmitter pe;
		foreach(Object entry in emitterList){
			pe = (ParticleEmitter) entry;
			// The original rate is recorded before the emitter is disabled, so it survives the
			// later scaling.
			maxEmissionList.Add(pe.maxEmission);
			pe.gameObject.active = false;
		}
		
		// Starts the emitters at their full-health rate.
		DamageEffects(1.0f);
		
		running = false;

	}
	
	public virtual void ActivateDamageEffects(bool state){
		ParticleEmitter pe;
		foreach(Object entry in emitterList){
			pe = (ParticleEmitter) entry;
			pe.gameObject.active = state;
		}
		// Started on p, so the light coroutine belongs to the Pathwalk component, not to this one.
		p.StartCoroutine_Auto(p.FadeInLight(p.childLight.intensity));
	}
	
	
	public virtual void DamageEffects(float relHealth){
		// The eased value grows with missing health, for example relHealth 0.25 gives
		// EaseIn(0.75), and it scales each stored maximum rather than the current one, so repeated
		// calls do not compound.
		float mult = RenteRa.EaseIn(1.0f-relHealth);
		
		int i = 0;
		ParticleEmitter pe;
		foreach(Object entry in emitterList){
			pe = (ParticleEmitter) entry;
			pe.maxEmission = (float) maxEmissionList[i] * mult;
			i++;
		}
	}

	
	public virtual IEnumerator DestroyedEffects(float exForce, Vector3 exOrigin, 
		float exRadius, float exDepth){
		
		running = true;
		
		// set up rigidbody
		p.instGraphicsObj.collider.isTrigger = false;
		// Non-kinematic and seeded with the path velocity, so the body carries on from its current
		// motion under physics.
		graphicsRigidbody.isKinematic = false;
		graphicsRigidbody.velocity = p.WorldVelocity();
		
		
		// set up torque vector
		Vector3 torqueVec;
		// Example: with both relative torques at 1 and random draws 0.5 and -0.5, (-1, 0.5, -0.5)
		// normalizes to about (-0.82, 0.41, -0.41) before scaling by totalTorque.
		torqueVec = new Vector3(-1.0f, 0, 0);
		torqueVec += Random.Range(-relSideTorque, relSideTorque) * 
			new Vector3(0, 1.0f, 0);
		torqueVec += Random.Range(-relSpiralTorque, relSpiralTorque) * 
			new Vector3(0, 0, 1.0f);
		torqueVec.Normalize();
		torqueVec *= totalTorque;
		graphicsRigidbody.AddRelativeTorque(relBoostTorque * torqueVec, ForceMode.Impulse);
		
		
		// Switched to a transparent shader so the alpha writes below become visible.
		Shader transShader = Shader.Find("Transparent/Specular");
		p.currentMaterial.shader = transShader;
		p.currentOriginalMaterial.shader = transShader;
		p.currentFreezeMaterial.shader = transShader;
		
		float timer = 0;
		float linT;
		float t;
		Color tempColor;
		while(timer < p.fadeTime){
			// InverseLerp from fadeTime down to 0 makes linT fall from 1 at the start to 0 at
			// fadeTime.
			linT = Mathf.InverseLerp(p.fadeTime, 0, timer);
			t = RenteRa.EasyEase(RenteRa.EaseOut(linT));
			
			// Passing 1 - t makes DamageEffects ease t itself, so emission follows the same curve
			// as alpha.
			DamageEffects(1.0f - t);
			
			tempColor = p.currentMaterial.color;
			tempColor.a = t;
			p.currentMaterial.color = tempColor;
			
			tempColor = p.currentOriginalMaterial.color;
			tempColor.a = t;
			p.currentOriginalMaterial.color = tempColor;
			
			tempColor = p.currentFreezeMaterial.color;
			tempColor.a = t;
			p.currentFreezeMaterial.color = tempColor;
			
			
			graphicsRigidbody.AddRelativeForce(forwardForce * new Vector3(0,0,1), 
				ForceMode.Force);
			
			graphicsRigidbody.AddRelativeTorque(torqueVec, 
				ForceMode.Force);
			
			timer += Time.deltaTime;
			// Resuming after each physics step applies force and torque once per step.
			yield return new WaitForFixedUpdate();
		}
		
		ParticleEmitter pe;
		
		// Emitters are unparented and stopped, with autodestruct set so each removes itself once
		// its particles are gone.
		foreach(Object entry in emitterList){
			pe = (ParticleEmitter) entry;
			((ParticleAnimator) pe.GetComponent(typeof(ParticleAnimator))).autodestruct = true;
			pe.transform.parent = null;
			pe.emit = false;
		}
		
		while(p.freezeInfo.frozen || p.flashing) yield return null;
		
		running = false;
	}
	
	
	public virtual void AfterDestroyedEvent(Vector3 pos, Quaternion rot){
		
	}
	
	
	/// <summary>
	/// Only when no destruction is running are renderers hidden and emitters switched off.
	/// </summary>
	public virtual void CleanUp(){
		if(!running){
			foreach(Renderer rend in p.instRenderers) rend.enabled = false;
			ActivateDamageEffects(false);
			
		}
	}
	
	public virtual void GetBaseProperty(Material mat){
		renBaseShine = mat.GetFloat("_Shininess");
	}
	
	public virtual void SetBaseProperty(Material mat, float t){
		// t = 0 gives the base shininess and t = 1 the base times Pathwalk.relFlashShininess; with
		// a base of 0.1 and a factor of 2, t = 0.5 gives 0.15.
		float shine = Mathf.Lerp(renBaseShine, Pathwalk.relFlashShininess*renBaseShine, t);
		mat.SetFloat("_Shininess", shine);
	}
	
	public virtual void Main(){
		
	}
}
