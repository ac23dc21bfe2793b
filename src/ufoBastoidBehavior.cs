/*
 * Shatters an object into its child Rigidbody fragments when it is destroyed, working alongside a
 * Pathwalk component. Initialize collects the fragments, gives a random subset copies of the smoke
 * and spark prefabs, hides them, and works out staggered fade timing. DestroyedEffects reveals the
 * fragments, starts one FadeOutFragment coroutine per fragment with growing delays, slows the
 * graphics transform to a stop, then polls threadRunning until every fragment has finished. Arrays
 * indexed by fragment (instFragments, fragmentRenderers, emitterList, threadRunning) share one
 * index i. The smoke and spark lists are indexed separately by emitIndex, which counts only
 * fragments that received emitters.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ufoBastoidBehavior : MonoBehaviour{
			
	public float upForce;
	public float torqueFactor;
	/// <summary>
	/// Share of p.fadeTime spread over the fragments' start delays; the remainder is each
	/// fragment's own fade length.
	/// </summary>
	public float fadeRelTime;
	public float deceleration;
	public float emitterProbability;
	/// <summary>
	/// Health ratio at which emission begins to rise in DamageEffects.
	/// </summary>
	public float emitMinThreshold;
	public GameObject smokeObject;
	public GameObject sparkObject;
	
	[HideInInspector] public bool running;
	
	private Pathwalk p;
	
	/// <summary>
	/// Chosen in Initialize from the material's properties and read by SetTransparency.
	/// </summary>
	private string fadeColorName;
	private float maxAlpha;
	private Renderer[] fragmentRenderers;
	
	private UnityScript.Lang.Array emitterList;
	private UnityScript.Lang.Array smokeEmitterList;
	private UnityScript.Lang.Array sparkEmitterList;
	/// <summary>
	/// Prefab rates shared by every copy, used as the full value when scaling.
	/// </summary>
	private float smokeMaxEmission;
	private float sparkMaxEmission;
	
	private Rigidbody[] instFragments;
	/// <summary>
	/// One flag per fragment, set and cleared by FadeOutFragment and polled by DestroyedEffects.
	/// </summary>
	private bool[] threadRunning;
	private float timeInterval;
	private float fadeDelta;
	private float renBaseShine;
	
	public ufoBastoidBehavior(){
		upForce = 1.0f;
		torqueFactor = 0.001f;
		fadeRelTime = 0.5f;
		deceleration = 1.0f;
		
		emitterProbability = 0.25f;
		emitMinThreshold = 0.6f;
	}

	
	public virtual void Initialize(){
		
		Transform fragT;
		GameObject emitObject;
		ParticleEmitter pe;
		
		
		p = (Pathwalk) this.GetComponent(typeof(Pathwalk));
		
		// Read from the prefabs before any copies are made.
		pe = (ParticleEmitter) smokeObject.GetComponent(typeof(ParticleEmitter));
		smokeMaxEmission = pe.maxEmission;
		pe = (ParticleEmitter) sparkObject.GetComponent(typeof(ParticleEmitter));
		sparkMaxEmission = pe.maxEmission;
		
		// set up fragments and times for fading them out
		
		UnityScript.Lang.Array tempFragments = new UnityScript.Lang.Array(
			(System.Array) p.instGraphicsObj.GetComponentsInChildren(typeof(Rigidbody)));
		
		// GetComponentsInChildren also returns a Rigidbody on the graphics object itself.
		instFragments = (Rigidbody[]) tempFragments.ToBuiltin(typeof(Rigidbody));
		
		
		// Example: fadeRelTime 0.5, fadeTime 2 and 4 fragments give delays 0, 0.25, 0.5 and 0.75,
		// and fadeDelta is 1, so the last fragment finishes at 1.75. The zero-length branch avoids
		// dividing by zero.
		if(instFragments.Length > 0) 
			timeInterval = fadeRelTime * p.fadeTime / instFragments.Length;
		else 
			timeInterval = 0;
		
		fadeDelta = (1-fadeRelTime) * p.fadeTime;
		
		
		// set up emitters
		
		UnityScript.Lang.Array rendererList = new UnityScript.Lang.Array();
		
		emitterList = new UnityScript.Lang.Array();
		
		smokeEmitterList = new UnityScript.Lang.Array();
		sparkEmitterList = new UnityScript.Lang.Array();
		
		foreach(Rigidbody fragment in instFragments){
			
			rendererList.Add((Renderer) fragment.GetComponentInChildren(typeof(Renderer)));
			
			fragT = fragment.transform;
			
			// Random.value lies in [0, 1], so a probability of 0.25 gives about one fragment in
			// four its emitters.
			if(emitterProbability > Random.value){
				
				emitterList.Add(true);
			
				emitObject = (GameObject) Object.Instantiate(smokeObject, 
					fragT.position, fragT.rotation);
				// Parented so the emitters follow the fragment and are hidden along with it below.
				emitObject.transform.parent = fragT;
				
				pe = (ParticleEmitter) emitObject.GetComponent(typeof(ParticleEmitter));
				smokeEmitterList.Add(pe);
				
				emitObject = (GameObject) Instantiate(sparkObject, 
					fragT.position, fragT.rotation);
				emitObject.transform.parent = fragT;
				
				pe = (ParticleEmitter) emitObject.GetComponent(typeof(ParticleEmitter));
				sparkEmitterList.Add(pe);
				
			}else{
				emitterList.Add(false);
			}
			
			// Fragments stay hidden until DestroyedEffects turns them back on.
			fragment.gameObject.SetActiveRecursively(false);
		}
		
		fragmentRenderers = (Renderer[]) rendererList.ToBuiltin(typeof(Renderer));
		
		DamageEffects(1.0f);
		// Materials with _Color fade from full alpha; otherwise _TintColor is used with a top
		// alpha of 0.5.
		if(p.currentMaterial.HasProperty("_Color")){
			fadeColorName = "_Color";
			maxAlpha = 1.0f;
		}else{
			fadeColorName = "_TintColor";
			maxAlpha = 0.5f;
		}
		
		running = false;
	}
	
	
	public virtual void ActivateDamageEffects(bool state){
		ParticleEmitter pe;
		foreach(Object tempPe in smokeEmitterList){
			pe = (ParticleEmitter) tempPe;
			pe.gameObject.active = state;
		}
		foreach(Object tempPe in sparkEmitterList){
			pe = (ParticleEmitter) tempPe;
			pe.gameObject.active = state;
		}
		p.StartCoroutine_Auto(p.FadeInLight(p.childLight.intensity));
	}
	
	public virtual void DamageEffects(float relHealth){
		// Health is measured against the threshold, for example with 0.6, relHealth 0.3 gives
		// EaseIn(0.5) and relHealth 0.6 gives EaseIn(0).
		float mult = RenteRa.EaseIn(1.0f-relHealth/emitMinThreshold);
		
		ParticleEmitter pe;
		foreach(Object tempPe in smokeEmitterList){
			pe = (ParticleEmitter) tempPe;
			pe.maxEmission = smokeMaxEmission * mult;
		}
		foreach(Object tempPe in sparkEmitterList){
			pe = (ParticleEmitter) tempPe;
			pe.maxEmission = sparkMaxEmission * mult;
		}
	}

	
	public virtual IEnumerator DestroyedEffects(float exForce, Vector3 exOrigin, float exRadius, float exDepth){
		
		int i;
		int emitIndex;
		float fragDelay;
		
		running = true;
		threadRunning = new bool[instFragments.Length];
		
		i = 0;
		emitIndex = 0;
		fragDelay = 0;
		
		// Only _Color materials are moved to the transparent shader; _TintColor materials are left
		// as they are.
		if(p.currentMaterial.HasProperty("_Color")){
			Shader transShader = Shader.Find("Transparent/Specular");
			p.currentMaterial.shader = transShader;
			p.currentOriginalMaterial.shader = transShader;
			p.currentFreezeMaterial.shader = transShader;
		}
		
		foreach(Rigidbody fragment in instFragments){
			fragment.gameObject.SetActiveRecursively(true);
			
			// emitIndex advances only here, matching the order in which Initialize filled the
			// smoke and spark lists.
			if((bool) emitterList[i]){
				StartCoroutine_Auto(FadeOutFragment(fragment, fragDelay, i, true, emitIndex));
				emitIndex++;
			}else{
				StartCoroutine_Auto(FadeOutFragment(fragment, fragDelay, i, false, 0));
			}
			
			i++;
			fragDelay += timeInterval;
		}
		
		Vector3 worldVelocity = p.WorldVelocity();
		
		// decelerate broken bastoid
		float moveSpeed = p.moveSpeed;
		float relSpeed = 1.0f;
		// relSpeed falls by deceleration per second, so a deceleration of 1 stops the body after
		// about one second; moveSpeed is scaled alongside it so the animation slows too.
		while(relSpeed > 0){
			p.graphicsTransform.Translate(relSpeed * worldVelocity*Time.deltaTime, 
				Space.World);
			p.moveSpeed = relSpeed * moveSpeed;
			p.SetAnimationSpeed();
			
			relSpeed -= deceleration*Time.deltaTime;
			yield return null;
		}
		
		// wait for all fragments to finish fading
		
		bool threadsDone;
		
		// Checked once a frame; the loop yields even on the pass that finds every flag clear.
		do{
			threadsDone = true;
			foreach(bool entry in threadRunning) if(entry) threadsDone = false;
			yield return null;
		}while(!threadsDone);
			
		while(p.freezeInfo.frozen || p.flashing) yield return null;
		
		running = false;
	}
	
	public virtual IEnumerator FadeOutFragment(Rigidbody fragment, float fragDelay, 
		int i, bool fadeEmit, int emitIndex){
		
		// fade out a single fragment of an exploded bastoid.
		// if the fragment should also have emitters, fade them out as well.
			
		float timer;
		Material fragmentMaterial;
		float t;
		
		// StartCoroutine runs to the first yield at once, so this flag is already set when
		// DestroyedEffects moves on.
		threadRunning[i] = true;
		
		// Each fragment gets its own material copy so its alpha can change alone; Initialize
		// filled fragmentRenderers in fragment order.
		fragmentMaterial = (Material) Object.Instantiate(p.currentMaterial);
		fragmentRenderers[i].material = fragmentMaterial;
		
		timer = 0;
		
		while(timer < fragDelay){
			// While waiting, the copy keeps following the shared material, for example during a
			// flash.
			fragmentMaterial.CopyPropertiesFromMaterial(p.currentMaterial);
			
			timer += Time.deltaTime;
			yield return null;
		}
		
		// Unparented so the translation in DestroyedEffects no longer moves it; the fragment needs
		// a ConstantForce component.
		fragment.transform.parent = null;
		fragment.isKinematic = false;
		fragment.constantForce.force = upForce * new Vector3(0,1.0f,0);
		fragment.constantForce.relativeTorque = torqueFactor * upForce 
			* Random.onUnitSphere;
		
		timer = 0;
		
		while(timer < fadeDelta){
			// Copying overwrites the alpha each frame, so transparency is applied again right
			// after.
			fragmentMaterial.CopyPropertiesFromMaterial(p.currentMaterial);
			
			timer += Time.deltaTime;
			
			t = RenteRa.EaseOut(Mathf.InverseLerp(fadeDelta, 0, timer));
			// Found by name via reflection, so the object in p.bastoidBehavior must have a public
			// SetTransparency method.
			p.bastoidBehavior.GetType().GetMethod("SetTransparency").Invoke(
				p.bastoidBehavior, new object[]{fragmentMaterial, t});
			if(fadeEmit){
				((ParticleEmitter) smokeEmitterList[emitIndex]).maxEmission = smokeMaxEmission * t;
				((ParticleEmitter) sparkEmitterList[emitIndex]).maxEmission = sparkMaxEmission * t;
			}
				
			yield return null;
		}
		
		// Emitters are detached before the fragment is destroyed so they outlive it, then remove
		// themselves through autodestruct.
		if(fadeEmit){
			ParticleEmitter smokePe = (ParticleEmitter) smokeEmitterList[emitIndex];
			((ParticleAnimator) smokePe.GetComponent(typeof(ParticleAnimator))).autodestruct = true;
			smokePe.transform.parent = null;
			smokePe.emit = false;
			
			ParticleEmitter sparkPe = (ParticleEmitter) sparkEmitterList[emitIndex];
			((ParticleAnimator) sparkPe.GetComponent(typeof(ParticleAnimator))).autodestruct = true;
			sparkPe.transform.parent = null;
			sparkPe.emit = false;
			
		}
		
		Object.Destroy(fragment.gameObject);
		// The instantiated copy is destroyed explicitly along with its fragment.
		Object.Destroy(fragmentMaterial);
		
		threadRunning[i] = false;
		
		
	}
	
	public virtual void AfterDestroyedEvent(Vector3 pos, Quaternion rot){
		
	}
	
	
	public virtual void CleanUp(){
		// Renderers are hidden in every case, but emitters are switched off only when no
		// destruction is running.
		foreach(Renderer rend in p.instRenderers) rend.enabled = false;
		if(!running) ActivateDamageEffects(false); 
	}
	
	public virtual void GetBaseProperty(Material mat){
		renBaseShine = mat.GetFloat("_Shininess");
	}
	
	public virtual void SetBaseProperty(Material mat, float t){
		float shine = Mathf.Lerp(renBaseShine, Pathwalk.relFlashShininess*renBaseShine, t);
		mat.SetFloat("_Shininess", shine);
	}
	
	public virtual void SetTransparency(Material mat, float t){
		Color tempColor = mat.GetColor(fadeColorName);
		// Example: with _TintColor, t = 0.5 gives alpha 0.25.
		tempColor.a = maxAlpha * t;
		mat.SetColor(fadeColorName, tempColor);
	}
	
	public virtual void Main(){
		
	}
}
