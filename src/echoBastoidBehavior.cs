/*
 * Runs an enemy whose fragments scatter on death. Initialize spawns a spark emitter on the
 * echoParts sphere and keeps it and the fragments inactive. Damage raises spark emission as health
 * drops. DestroyedEffects makes the materials transparent and shows the fragments using the body
 * material. It then glides the body to rest while TornadoEffect runs over fadeTime: fragments move
 * outward, the sphere drifts, the graphics spin, and alpha fades. running is cleared only after
 * the tornado, freeze and flash all end.
 */
using UnityEngine;
using System.Collections;

public class echoBastoidBehavior : MonoBehaviour
{
	public float partVelocity=1.0f;
	public float rotationFreq=10.0f;
	public float deceleration=1.0f;
	public GameObject sparkObject;

	[HideInInspector]
	public bool running=false;

	private Pathwalk p;
	private echoParts ep;
	private UnityScript.Lang.Array fragmentRenderers;
	private float sparkMaxEmission;
	private bool threadRunning;
	private ParticleEmitter emitter;
	private float renBaseShine;

	public virtual void Initialize()
	{
		p=(Pathwalk) GetComponent(typeof(Pathwalk));
		ep=((echoParts)p.instGraphicsObj.GetComponent(typeof(echoParts)));

		GameObject emitObject=(GameObject)UnityEngine.Object.Instantiate(sparkObject,transform.position,transform.rotation);
		// The emitter is parented to the sphere so the sparks follow it as it drifts.
		emitObject.transform.parent=ep.sphere;
		emitter=(ParticleEmitter)emitObject.GetComponent(typeof(ParticleEmitter));
		sparkMaxEmission=emitter.maxEmission;
		emitObject.active=false;

		foreach (Renderer ren in ep.partsRendererList)
		{
			ren.enabled=false;
			ren.gameObject.active=false;
		}
		DamageEffects(1.0f);
		running=false;
	}

	public virtual void ActivateDamageEffects(bool state)
	{
		emitter.gameObject.active=state;
		foreach(Renderer ren in ep.partsRendererList)
			ren.gameObject.active=state;
		p.StartCoroutine_Auto(p.FadeInLight(p.childLight.intensity));
	}
	
	public virtual void DamageEffects(float relHealth)
	{
		float factor=RenteRa.EaseIn(1.0f-relHealth);
		emitter.minEmission=sparkMaxEmission*factor;
		// Setting both bounds to the same value fixes the emission rate rather than leaving it
		// random between them.
		emitter.maxEmission=sparkMaxEmission*factor;
	}
	
	public virtual IEnumerator DestroyedEffects(float exForce, Vector3 exOrigin, float exRadius, float exDepth)
	{
		running=true;
		Shader transShader=Shader.Find("Transparent/Specular");
		p.currentMaterial.shader=transShader;
		p.currentOriginalMaterial.shader=transShader;
		p.currentFreezeMaterial.shader=transShader;
		foreach(Renderer ren in ep.partsRendererList)
		{
			ren.enabled=true;
			// Fragments share the body material so the alpha fade also applies to them.
			ren.material=p.currentMaterial;
		}
		emitter.emit=false;

		StartCoroutine_Auto(TornadoEffect());
		Vector3 lastMoveVel=p.WorldVelocity();
		float factor=1;
		p.freezeRelSpeed=0;
		p.SetAnimationSpeed();
		while(factor>0)
		{
			p.graphicsTransform.Translate(factor*lastMoveVel*Time.deltaTime,Space.World);
			// With the default deceleration of 1, the glide slows linearly and stops after about
			// one second.
			factor-=deceleration*Time.deltaTime;
			yield return null;
		}
		// TornadoEffect sets threadRunning before its first yield, so it is already true when this
		// wait starts.
		while(threadRunning)
			yield return null;
		while (p.freezeInfo.frozen || p.flashing)
			yield return null;
		running=false;
	}
	
	public virtual IEnumerator TornadoEffect()
	{
		threadRunning=true;
		Vector3 randomUnitVec=UnityEngine.Random.onUnitSphere;
		Vector3 randomRotVec=UnityEngine.Random.onUnitSphere;
		float timer=0;
		while(timer<p.fadeTime)
		{
			timer+=Time.deltaTime;
			float increment=partVelocity*Time.deltaTime;
			int i=0;
			foreach(Transform trans in ep.partsList)
			{
				// partsList and partsDirectionList are indexed in parallel. Each fragment moves
				// along its local forward axis, and a negative entry moves it backward.
				trans.Translate(ep.partsDirectionList[i]*increment*Vector3.forward);
				i++;
			}
			ep.sphere.Translate(increment*randomUnitVec);
			// Rotates by Euler angles of rotationFreq per second along a random unit vector that
			// is fixed for the whole effect.
			p.graphicsTransform.Rotate(rotationFreq*Time.deltaTime*randomRotVec);

			float alpha=RenteRa.EaseOut(Mathf.InverseLerp(p.fadeTime,0,timer));
			Color col=p.currentMaterial.color;
			col.a=alpha;
			p.currentMaterial.color=col;
			col=p.currentOriginalMaterial.color;
			col.a=alpha;
			p.currentOriginalMaterial.color=col;
			col=p.currentFreezeMaterial.color;
			col.a=alpha;
			p.currentFreezeMaterial.color=col;
			yield return null;
		}
		foreach (Renderer ren in ep.partsRendererList)
			ren.enabled=false;
		threadRunning=false;
	}

	public virtual void AfterDestroyedEvent(Vector3 pos, Quaternion rot)
	{
	}

	public virtual void CleanUp()
	{
		// Renderers are hidden even while a destruction sequence runs; only the damage effects
		// wait on running.
		foreach(Renderer ren in p.instRenderers)
			ren.enabled=false;
		if(!running)
			ActivateDamageEffects(false);
	}

	public virtual void GetBaseProperty(Material mat)
	{
		// This value must be cached before SetBaseProperty, which lerps from it.
		renBaseShine=mat.GetFloat("_Shininess");
	}
	
	public virtual void SetBaseProperty(Material mat, float t)
	{
		float newShine=Mathf.Lerp(renBaseShine, Pathwalk.relFlashShininess*renBaseShine, t);
		mat.SetFloat("_Shininess",newShine);
	}
}
