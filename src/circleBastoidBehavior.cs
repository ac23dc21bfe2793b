/*
 * Drives a ring-shaped enemy's light and its death sequence. Damage moves the light's base range
 * and intensity toward the max values. Damage also raises the flicker's amplitude and frequency.
 * While the object is alive, ActivateDamageEffects applies these every frame and scales intensity
 * by a spawn fade-in. DestroyedEffects shrinks the circleParts transforms one after another and
 * shrinks the light range. Meanwhile the body glides to a stop. running is cleared once every part
 * has finished and freeze and flash have ended.
 */
using UnityEngine;
using System.Collections;

public class circleBastoidBehavior : MonoBehaviour
{
	public float maxLightRange;
	public float maxLightIntensity;
	public float maxOscillationFreq=10f;
	public float relLightOscillation=.2f;
	public float fadeRelTime=.5f;
	public float fadeRelInterval=.5f;
	public float deceleration=1.0f;

	[HideInInspector]
	public bool running=false;

	private Pathwalk p;
	private circleParts cp;
	private float initLightIntensity;
	private float initLightRange;
	private bool[] threadRunning;
	private float timeInterval;
	private float fadeDelta;
	private float absLightIntensity;
	private float absLightRange;
	private float alpha;
	private float renBaseShine;
	private float lightFadeInFactor;

	public virtual void Initialize()
	{
		p=(Pathwalk) GetComponent(typeof(Pathwalk));
		cp=(circleParts) p.instGraphicsObj.GetComponent(typeof(circleParts));
		initLightRange=p.childLight.range;
		initLightIntensity=p.childLight.intensity;
		absLightRange=initLightRange;
		absLightIntensity=initLightIntensity;
		// Sets the stagger between parts. For example, 0.5*2/4 gives 0.25 s, so the fourth part
		// starts 0.75 s in.
		timeInterval=fadeRelInterval*p.fadeTime/cp.partsList.Length;
		// Each part shrinks over fadeDelta, which is 1 s with the defaults and fadeTime 2.
		fadeDelta=fadeRelTime*p.fadeTime;
		DamageEffects(1.0f);
		running=false;
	}

	public virtual IEnumerator ActivateDamageEffects(bool state)
	{
		StartCoroutine_Auto(FadeInLightOnSpawn());

		float omega=2*maxOscillationFreq*Mathf.PI;
		while(p.objectAlive)
		{
			// At full health alpha is 0, so factor stays 1 and the light is steady. At zero health
			// the light swings ±relLightOscillation at maxOscillationFreq, scaled by
			// freezeRelSpeed.
			float factor=1+alpha*relLightOscillation*Mathf.Sin(omega*alpha*p.freezeRelSpeed*Time.time);
			p.childLight.range=absLightRange*factor;
			// lightFadeInFactor stays 0 until FadeInLightOnSpawn raises it, so the light starts
			// dark.
			p.childLight.intensity=absLightIntensity*lightFadeInFactor*factor;
			yield return null;
		}
	}

	public virtual IEnumerator FadeInLightOnSpawn()
	{
		// The duration is the time needed to travel spawnFadeInLength at moveSpeed.
		float fadeInDuration=Pathwalk.spawnFadeInLength/p.moveSpeed;
		float fadeInTimer=0;
		while(fadeInTimer<fadeInDuration && p.objectAlive)
		{
			fadeInTimer+=Time.deltaTime;
			lightFadeInFactor=Mathf.InverseLerp(0,fadeInDuration,fadeInTimer);
			yield return null;
		}
	}

	public virtual void DamageEffects(float relHealth)
	{
		// relHealth 1 gives the initial values and 0 gives the max values. For example, 0.5 gives
		// the midpoint.
		absLightRange=Mathf.Lerp(maxLightRange, initLightRange, relHealth);
		absLightIntensity=Mathf.Lerp(maxLightIntensity, initLightIntensity, relHealth);
		alpha=Mathf.Clamp01(1-relHealth);
	}

	public virtual IEnumerator DestroyedEffects(float exForce, Vector3 exOrigin, float exRadius, float exDepth)
	{
		running=true;
		// There is one busy flag per part, indexed the same as partsList.
		threadRunning=new bool[cp.partsList.Length];
		int i=0;
		float timer=0;
		foreach(Transform trans in cp.partsList)
		{	
			StartCoroutine_Auto(ShrinkTransform(trans, trans.localScale, timer, i));
			timer+=timeInterval;
			i++;
		}
		StartCoroutine_Auto(ShrinkLightRange(p.childLight.range));
		Vector3 lastMoveVel=p.WorldVelocity();
		float moveSpeed=p.moveSpeed;
		float factor=1;
		// factor falls by deceleration each second, so with the default 1 the glide and the speed
		// fade out over about one second.
		while(factor>0)
		{
			p.graphicsTransform.Translate(factor*lastMoveVel*Time.deltaTime,Space.World);
			p.moveSpeed=factor*moveSpeed;
			p.SetAnimationSpeed();
			factor-=deceleration*Time.deltaTime;
			yield return null;
		}
		bool checkDone;
		// Each ShrinkTransform sets its flag before its first yield, so the flags are already true
		// when this check begins.
		do
		{
			checkDone=true;
			foreach(bool done in threadRunning)
				if(done)
					checkDone=false;
			yield return null;
		} while (!checkDone);
		while(p.freezeInfo.frozen || p.flashing)
			yield return null;
		running=false;
	}

	public virtual IEnumerator ShrinkLightRange(float startRange)
	{
		float timer=0;
		while(timer<p.fadeTime)
		{
			timer+=Time.deltaTime;
			float alpha=Mathf.InverseLerp(0,p.fadeTime,timer);
			p.childLight.range=Mathf.Lerp(startRange,0,alpha);
			yield return null;
		}
	}

	public virtual IEnumerator ShrinkTransform(Transform trans, Vector3 origLocalScale, float delay, int i)
	{	
		threadRunning[i]=true;
		// The delay is what staggers the parts one after another.
		yield return new WaitForSeconds(delay);
		
		float timer=0;
		while(timer<fadeDelta)
		{
			timer+=Time.deltaTime;
			// Scale eases from full size down to zero over fadeDelta.
			float alpha=RenteRa.EaseOut(Mathf.InverseLerp(fadeDelta,0,timer));
			trans.localScale=origLocalScale*alpha;
			yield return null;
		}
		
		Renderer ren=(Renderer)trans.GetComponent(typeof(Renderer));
		ren.enabled=false;
		// Clearing this flag releases the wait loop in DestroyedEffects.
		threadRunning[i]=false;
	}

	public virtual void AfterDestroyedEvent(Vector3 pos, Quaternion rot)
	{
	}
	
	public virtual void CleanUp()
	{
		if(!running)
		{
			foreach(Renderer ren in p.instRenderers)
				ren.enabled=false;
			// The restarted loop only runs while p.objectAlive is true.
			StartCoroutine_Auto(ActivateDamageEffects(false));
		}
	}
	
	public virtual void GetBaseProperty(Material mat)
	{
		renBaseShine=mat.GetFloat("_Shininess");
	}
	
	/// <summary>
	/// Interpolates from the cached base shininess toward relFlashShininess times it.
	/// </summary>
	public virtual void SetBaseProperty(Material mat, float t)
	{
		float newShine=Mathf.Lerp(renBaseShine, Pathwalk.relFlashShininess*renBaseShine, t);
		mat.SetFloat("_Shininess",newShine);
	}
}
