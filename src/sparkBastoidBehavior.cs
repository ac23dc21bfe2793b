/*
 * Drives particle and tint effects for a Pathwalk enemy. Initialize must run first, since it fills
 * emitterList and picks the emitter that DamageEffects throttles by health. DestroyedEffects
 * glides the wreck to a stop, detaches the emitters and holds running true until their particles
 * are gone, which keeps CleanUp from disabling them.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class sparkBastoidBehavior : MonoBehaviour {
	public static Color flashColor = new Color(0.08f, 0.08f, 0.08f, 0.5f);
	
	public float deceleration = 1f;
	public float emitMinThreshold = 0.6f;
	
	private Pathwalk p;
	private echoParts ep;

	private float damageMaxEmission;
	
	private bool threadRunning;
	[HideInInspector] public bool running;
	
	private ParticleEmitter emitter;
	private Color renBaseColor;
	
	public virtual void Initialize() {
		p = (Pathwalk)GetComponent(typeof(Pathwalk));
		// If several child emitters carry the enemy tag, the last one found is used, and its
		// starting maxEmission becomes the ceiling for damage scaling.
		emitterList = p.instGraphicsObj.GetComponentsInChildren(typeof(ParticleEmitter));
		
		foreach (ParticleEmitter pe in emitterList) {
			if (pe.CompareTag("enemy")) {
				emitter = pe;
			}
		}
		
		damageMaxEmission = emitter.maxEmission;
		DamageEffects(1f);
		running = false;
	}
	
	Component[] emitterList;	
	public virtual void ActivateDamageEffects(bool state) {		
		foreach(ParticleEmitter pe in emitterList) pe.gameObject.active = state;		
		p.StartCoroutine(p.FadeInLight(p.childLight.intensity));
	}
	
	public virtual void DamageEffects(float relHealth) {
		// The curve input grows as health falls below emitMinThreshold: relHealth 0.3 with a
		// threshold of 0.6 gives 1 - 0.5 = 0.5.
		float emitCurve = RenteRa.EaseIn(1f - relHealth / emitMinThreshold);
		emitter.minEmission = damageMaxEmission * emitCurve;	
		emitter.maxEmission = damageMaxEmission * emitCurve;
	}
	
	public virtual IEnumerator DestroyedEffects(float exForce, Vector3 exOrigin, float exRadius, float exDepth) {
		running = true;
		
		Vector3 lastMoveVel = p.WorldVelocity();
		float lastMoveSpeed = p.moveSpeed;
		
		float factor = 1f;
		// factor drops by deceleration per second, so with the default of 1 the glide lasts about
		// one second.
		while (factor > 0) {
			p.graphicsTransform.Translate(factor * lastMoveVel * Time.deltaTime, Space.World);
			p.moveSpeed = factor * lastMoveSpeed;
			factor -= deceleration * Time.deltaTime;
			yield return null;
		}		
		
		foreach (ParticleEmitter pe in emitterList) {
			((ParticleAnimator)pe.GetComponent(typeof(ParticleAnimator))).autodestruct = true;
			pe.transform.parent = null;
			pe.emit = false;
		}

		bool particlesRemaining = true;
		// particlesRemaining starts true, so the count is taken at least once. Emitters that have
		// already been destroyed are skipped by the null test.
		while (p.freezeInfo.frozen || p.flashing || particlesRemaining) {
			int total = 0;
			foreach (ParticleEmitter pe in emitterList) if (pe) total += pe.particleCount;
			particlesRemaining = total > 0;
			yield return null;
		}
		
		running = false; 
	}
	
	public virtual void AfterDestroyedEvent (Vector3 pos, Quaternion rot) {

	}

	public virtual void CleanUp() {
		if (!running) ActivateDamageEffects(false);
	}
	
	public virtual void GetBaseProperty(Material mat) {
		renBaseColor = mat.GetColor("_TintColor");
	}

	public virtual void SetBaseProperty(Material mat, float t) {
		Color setColor = Color.Lerp (renBaseColor, flashColor, t);
		mat.SetColor("_TintColor", setColor);
	}	
}
