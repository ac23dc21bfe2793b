/*
 * Turns a walker into breakable fragments whose effects track its health and death. Initialize
 * gathers the rigidbodies under the Pathwalk graphics object, gives their trails one shared
 * material, attaches random smoke and spark emitters, then hides the fragments; it must run before
 * the other members, since it fills every list they iterate. DamageEffects scales emission as
 * health falls, and ActivateDamageEffects switches emitters and trails. On death the
 * DestroyedEffects coroutine frees the fragments with impulses, fades materials and trails over
 * the Pathwalk fade time, then detaches the emitters and destroys the fragments.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class mechBastoidBehavior : MonoBehaviour{
	public virtual void Initialize(){
		p = (Pathwalk)GetComponent(typeof(Pathwalk));
		ParticleEmitter emitter;
		// The prefab rates are kept as the full emission that DamageEffects later scales down.
		emitter = (ParticleEmitter)smokeObject.GetComponent(typeof(ParticleEmitter));
		smokeMaxEmission = emitter.maxEmission;
		emitter = (ParticleEmitter)sparkObject.GetComponent(typeof(ParticleEmitter));
		sparkMaxEmission = emitter.maxEmission;
		// Every Rigidbody under the graphics object becomes a fragment.
		Array fragmentArray = (Array)p.instGraphicsObj.GetComponentsInChildren(typeof(Rigidbody));
		instFragments = (Rigidbody[])fragmentArray.ToBuiltin(typeof(Rigidbody));
		smokeEmitterList = new Array();
		sparkEmitterList = new Array();
		Array instTrailList = new Array();
		Array instRendererList = new Array();
		Transform spawnTransform;
		GameObject emitterObj;
		// fragment instantiation
		bool firstTrail = true;
		foreach(Rigidbody instObject in instFragments){
			// trail render setting
			TrailRenderer instTrail;
			instTrail = (TrailRenderer)instObject.GetComponentInChildren(typeof(TrailRenderer));
			if(instTrail){
				instTrailList.Add(instTrail);
				// Only the first trail's material is copied; all trails share it, so a single
				// SetColor during the fade changes every trail at once.
				if(firstTrail){
					firstTrail = false;
					trailMaterial = (Material)Instantiate(instTrail.sharedMaterial);
					trailColor = trailMaterial.GetColor("_TintColor");
					}
				instTrail.material = trailMaterial;
				}
				
			// renderer setting
			Renderer instRenderer;
			instRenderer = (Renderer)instObject.GetComponentInChildren(typeof(Renderer));
			instRendererList.Add(instRenderer);

			// emitter setting
			spawnTransform = instObject.transform;
			// With the default 0.25, about one fragment in four gets a smoke and spark pair, so
			// both emitter lists grow together.
			if(emitterProbability > Random.value){
				// smoke emitter
				emitterObj = (GameObject)Instantiate(smokeObject,spawnTransform.position,spawnTransform.rotation);
				// Parenting keeps the emitter moving with its fragment until the fade ends.
				emitterObj.transform.parent = spawnTransform;
				emitter = (ParticleEmitter)emitterObj.GetComponent(typeof(ParticleEmitter));
				smokeEmitterList.Add(emitter);
				// spark emitter
				emitterObj = (GameObject)Instantiate(sparkObject,spawnTransform.position,spawnTransform.rotation);
				emitterObj.transform.parent = spawnTransform;
				emitter = (ParticleEmitter)emitterObj.GetComponent(typeof(ParticleEmitter));
				sparkEmitterList.Add(emitter);
				}

			// deactivate the instantiated gameObj
			instObject.gameObject.SetActiveRecursively(false);
			}
		trailRenderers = (TrailRenderer[])instTrailList.ToBuiltin(typeof(TrailRenderer));
		fragmentRenderers = (Renderer[])instRendererList.ToBuiltin(typeof(Renderer));

		// set the initial health of the container
		DamageEffects(1);

		// halve the amounts of callback object on side contact
		if(spawnObject){
			p.HalveAmounts(halfAmount);
			}

		// initialize alpha
		currentAlpha = 1;
		// Cleared here and set only while DestroyedEffects runs; CleanUp checks it.
		running = false;
	}
	public virtual void ActivateDamageEffects(bool state){
		foreach(ParticleEmitter emit in smokeEmitterList){
			emit.gameObject.active = state;
			}
		foreach(ParticleEmitter emit in sparkEmitterList){
			emit.gameObject.active = state;
			}
// comment this out if you don't want the trail renderers to be activated
		foreach(TrailRenderer trail in trailRenderers){
			trail.gameObject.active=state;
			}
		// The light fade starts from the current intensity whether state is true or false.
		p.StartCoroutine(p.FadeInLight(p.childLight.intensity));
	}
	public virtual void DamageEffects(float relHealth){
		// The argument is 1 - relHealth/emitMinThreshold: with the default 0.6, health 1 gives
		// about -0.67, health 0.6 gives 0 and health 0 gives 1; the eased value then multiplies
		// each stored maximum.
		float relT = RenteRa.EaseIn(1-relHealth/emitMinThreshold);
		foreach(ParticleEmitter emit in smokeEmitterList){
			emit.maxEmission = smokeMaxEmission * relT;
			}
		foreach(ParticleEmitter emit in sparkEmitterList){
			emit.maxEmission = sparkMaxEmission * relT;
			}
	}
	/// <summary>
	/// Regular friction and bounce are reached when freezeT is 1; a freezeT of 0 gives the ice
	/// values below.
	/// </summary>
	public static float regDynamicFriction = 0.5f;
	public static float regStaticFriction = 0.4f;
	public float minExplosionForce = 5;
	public float explosionRadius;
	public float explosionDepth = 1;
	public float torqueFactor = 0.001f;
	public float emitterProbability = 0.25f;
	public float emitMinThreshold = 0.6f;
	public float regBouncyness = 0.1f;
	/// <summary>
	/// Caps the weapon force at this multiple of minExplosionForce: 20 × 5 = 100 with the defaults.
	/// </summary>
	public static float relMaxExplosionForce = 20;
	public GameObject smokeObject;
	public GameObject sparkObject;
	public GameObject spawnObject;
	public float halfAmount = 0.5f;
	[HideInInspector]
	public bool running;
	public static float iceDynamicFriction;
	public static float iceStaticFriction;
	public static float iceBouncyness;
	/// <summary>
	/// Converts forces into impulses, so a clamped force of 100 pushes with 2.
	/// </summary>
	public static float impulseModifier = 0.02f;
	// protected variables
	protected float currentAlpha;
	// private variables
	private Pathwalk p;
	private Rigidbody[] instFragments;
	private Renderer[] fragmentRenderers;
	private TrailRenderer[] trailRenderers;
	private Array smokeEmitterList;
	private Array sparkEmitterList;
	private float smokeMaxEmission;
	private float sparkMaxEmission;
	private float renBaseShine;
	private Material trailMaterial;
	private Color trailColor;

	public virtual IEnumerator DestroyedEffects(float exForce,Vector3 exOrigin,float exRadius,float exDepth) {
		// Tells CleanUp to leave the emitters to this coroutine.
		running = true;
		// generate and initialize physic material
		PhysicMaterial theMaterial = new PhysicMaterial();
		// Minimum friction and maximum bounce let the shared material dominate whatever the
		// fragments hit.
		theMaterial.frictionCombine = PhysicMaterialCombine.Minimum;
		theMaterial.bounceCombine = PhysicMaterialCombine.Maximum;

		// accumulate velocity (it has to be an accumulated force instead)
		Vector3 curWorldVel = p.WorldVelocity();
		// With the defaults, a weapon force of 250 is clamped to 100.
		exForce = Mathf.Clamp(exForce,0,relMaxExplosionForce*minExplosionForce);
		// we use the same weapon force on the parts
		float externalForce = impulseModifier*exForce;
		float internalForce = impulseModifier*minExplosionForce;

		foreach(Rigidbody instFrag in instFragments){
			instFrag.gameObject.SetActiveRecursively(true);
			// Unparented so the fragments move on their own, starting from the walker's velocity,
			// then pushed from the walker's centre and from the weapon origin.
			instFrag.transform.parent = null;
			instFrag.collider.material = theMaterial;
			instFrag.velocity = curWorldVel;
			instFrag.AddExplosionForce(internalForce,p.thisTransform.position,explosionRadius,explosionDepth,ForceMode.Impulse);
			instFrag.AddExplosionForce(externalForce,exOrigin,exRadius,exDepth,ForceMode.Impulse);
			// Spin grows with the total force: (100 + 5) × 0.001 gives a magnitude of 0.105 about
			// a random axis.
			Vector3 torqueVec = torqueFactor*(exForce+minExplosionForce)*Random.onUnitSphere;
			instFrag.AddRelativeTorque(torqueVec,ForceMode.Impulse);
			}
			// calc alpha lerp
		if(p.currentMaterial.HasProperty("_Color")){
			// The transparent shader is needed for the alpha fade to show, and only materials with
			// _Color get it.
			Shader transShader = Shader.Find("Transparent/Specular");
			p.currentMaterial.shader = transShader;
			p.currentOriginalMaterial.shader = transShader;
			p.currentFreezeMaterial.shader = transShader;
			}
		foreach(Renderer fragmentRenderer in fragmentRenderers){
			// Fragments take the walker's current material so they fade with it.
			fragmentRenderer.material = p.currentMaterial;
			}
		float timer = 0;
		while(timer < p.fadeTime){
			timer += Time.deltaTime;
			// InverseLerp runs from 1 at timer 0 to 0 at fadeTime (0.5 halfway, before easing).
			currentAlpha = RenteRa.EasyEase(Mathf.InverseLerp(p.fadeTime,0,timer));
			// Passing 1 - alpha as health fades emission along with the fragments: alpha 1 gives
			// full emission, alpha 0 gives none.
			DamageEffects(1-currentAlpha);
			// Called by name on p.bastoidBehavior so a subclass override, such as the half-alpha
			// tint, applies to all three materials.
			UnityRuntimeServices.Invoke(p.bastoidBehavior,"SetTransparency",new object[]{p.currentMaterial,currentAlpha},typeof(MonoBehaviour));
			UnityRuntimeServices.Invoke(p.bastoidBehavior,"SetTransparency",new object[]{p.currentOriginalMaterial,currentAlpha},typeof(MonoBehaviour));
			UnityRuntimeServices.Invoke(p.bastoidBehavior,"SetTransparency",new object[]{p.currentFreezeMaterial,currentAlpha},typeof(MonoBehaviour));
			theMaterial.dynamicFriction = Mathf.Lerp(iceDynamicFriction,
				regDynamicFriction,
				p.freezeInfo.freezeT
				);
			theMaterial.staticFriction = Mathf.Lerp(iceStaticFriction,
				regStaticFriction,
				p.freezeInfo.freezeT
				);
			theMaterial.bounciness = Mathf.Lerp(iceBouncyness,
				regBouncyness,
				p.freezeInfo.freezeT
				);
			// fade out trailrenderers
			if(trailMaterial){
				// Trail alpha follows the fade at half strength, matching the tint-based
				// materials.
				trailColor.a = 0.5f * currentAlpha;
				trailMaterial.SetColor("_TintColor",trailColor);
				} 
			// Yields once per frame so the fade spans fadeTime.
			yield return null;
			}
		foreach(ParticleEmitter pe in smokeEmitterList){
			((ParticleAnimator)pe.GetComponent(typeof(ParticleAnimator))).autodestruct = true;
			// Detached and no longer emitting, with autodestruct set, the emitters outlive the
			// fragments and remove themselves once their particles die out.
			pe.transform.parent = null;
			pe.emit = false;
			}
		foreach(ParticleEmitter pe in sparkEmitterList){
			((ParticleAnimator)pe.GetComponent(typeof(ParticleAnimator))).autodestruct = true;
			pe.transform.parent = null;
			pe.emit = false;
			}

		foreach(Rigidbody instFrag in instFragments){
			Destroy(instFrag.gameObject);
			}
		// Both materials were created in this class, so they are destroyed here.
		Destroy(theMaterial);
		Destroy(trailMaterial);
		// waiting for the lights to finish and then stop emitting light
		while((p.freezeInfo.frozen) || p.flashing){
			yield return null;
			}
		// Cleared only after freezing and flashing have both ended.
		running = false;
	}
	public virtual void AfterDestroyedEvent(Vector3 pos,Quaternion rot){
		// generate debris callback if the spawn object is not null
		if(spawnObject){
			// The spawned object takes over the path, direction, HP and credit of this one.
			GameObject spawnO = (GameObject)Instantiate(spawnObject,pos,rot);
			Pathwalk spawnP = (Pathwalk)spawnO.GetComponent(typeof(Pathwalk));
			spawnP.StartCoroutine(spawnP.Initialize(p.GetDir(),p.pathDir,p.moveIndex,p.gridIndex,p.GetBaseHP(),p.GetBaseCredit(),spawnEffectScript.EffectSize(spawnObject),true));
			// so it can inherit the freeze fraction and wait for the freeze condition to stop
			if(p.freezeInfo.frozen){
				// Passing the freeze timer and fraction lets the new object resume the freeze
				// instead of restarting it.
				spawnP.StartCoroutine(spawnP.Freeze(p.freezeInfo.frac,p.freezeInfo.inTime,p.freezeInfo.outTime,p.freezeInfo.timer,p.freezeInfo.freezeT));
				}
			if(p.poisonInfo.poisoned){
				spawnP.StartCoroutine(spawnP.Poison(p.poisonInfo.poisonTime,p.poisonInfo.interval,p.poisonInfo.damage,p.poisonInfo.poisonMat,p.poisonInfo.timer));
				}
			}
	}
	public virtual void CleanUp(){
		// The walker's own renderers are hidden; fragments are handled separately.
		foreach(Renderer r in p.instRenderers){
			r.enabled = false;
			}
		// During DestroyedEffects the emitters are released there, so they are switched off here
		// only when it is not running.
		if(!running){
			ActivateDamageEffects(false);
			}
	}
	public virtual void GetBaseProperty(Material mat){
		renBaseShine = mat.GetFloat("_Shininess");
	}
	public virtual void SetBaseProperty(Material mat,float t){
		// At t 0 the base shine is unchanged; at t 1 it is multiplied by
		// Pathwalk.relFlashShininess.
		float flashShine = renBaseShine * Mathf.Lerp(1,Pathwalk.relFlashShininess,t);
		mat.SetFloat("_Shininess",flashShine);
	}
	public virtual void SetTransparency(Material mat,float t){
		Color col = mat.color;
		// Alpha is set directly to t, unlike the half-alpha tint of the elemental variants.
		col.a = t;
		mat.color = col;
	}
	public virtual void Main(){}
}
