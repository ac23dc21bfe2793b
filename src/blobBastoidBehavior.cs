/*
 * Runs the death of an enemy that splits into offspring. Initialize caches the damage particle
 * emitter and hides it. When offspring are configured, it also calls the Pathwalk's HalveAmounts.
 * DamageEffects scales emission with lost health. DestroyedEffects fades the three materials to
 * transparent over fadeTime, detaches the emitter, and keeps running true until freeze and flash
 * end. AfterDestroyedEvent spawns the offspring near the death point, with each step corrected
 * against nearby walls. The offspring split the base credit and inherit direction, path position,
 * freeze and poison.
 */
using UnityEngine;
using System.Collections;

public class blobBastoidBehavior : MonoBehaviour
{
	public GameObject spawnObject;
	public float halfAmount=.5f;
	public float killEmission=100.0f;
	public int numOffspring=2;
	public LayerMask wallMask;

	[HideInInspector]
	public bool running=false;

	private Pathwalk p;
	private ParticleEmitter damageEmitter;
	private float damageMaxEmission;
	private float renBaseShine;

	public virtual void Initialize()
	{
		p=(Pathwalk) GetComponent(typeof(Pathwalk));
		damageEmitter=(ParticleEmitter) p.instGraphicsObj.GetComponentInChildren(typeof(ParticleEmitter));
		damageMaxEmission=damageEmitter.maxEmission;
		damageEmitter.emit=true;
		damageEmitter.gameObject.active=false;
		// At full health, factor is 0, so both emission bounds become zero and the burst emits
		// nothing.
		DamageEffects(1.0f);
		if(spawnObject && numOffspring>0)
			p.HalveAmounts(halfAmount);
		running=false;
	}
	
	public virtual void ActivateDamageEffects(bool state)
	{
		damageEmitter.gameObject.active=state;
		p.StartCoroutine_Auto(p.FadeInLight(p.childLight.intensity));
	}

	public virtual void DamageEffects(float relHealth)
	{
		// For relHealth 0.25, factor is 0.75. Both emission bounds drop to 75% of the cached
		// maximum, and one burst of 75 particles is emitted with the default killEmission.
		float factor=Mathf.Clamp01(1-relHealth);
		damageEmitter.minEmission=damageMaxEmission*factor;
		damageEmitter.maxEmission=damageMaxEmission*factor;
		damageEmitter.Emit(Mathf.RoundToInt(factor*killEmission));
	}

	public virtual IEnumerator DestroyedEffects(float exForce, Vector3 exOrigin, float exRadius, float exDepth)
	{
		running=true;
		// A transparent shader is needed so the alpha fade below becomes visible.
		Shader transShader=Shader.Find("Transparent/Specular");
		p.currentMaterial.shader=transShader;
		p.currentOriginalMaterial.shader=transShader;
		p.currentFreezeMaterial.shader=transShader;
		
		float timer=0;
		while(timer<p.fadeTime)
		{
			timer+=Time.deltaTime;
			// InverseLerp(fadeTime,0,timer) runs from 1 down to 0 as timer grows.
			float alpha=RenteRa.EasyEase(Mathf.InverseLerp(p.fadeTime,0,timer));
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
		((ParticleAnimator)damageEmitter.GetComponent(typeof(ParticleAnimator))).autodestruct=true;
		damageEmitter.transform.parent=null;
		damageEmitter.emit=false;
		// running stays true until freeze and flash end. CleanUp checks running to decide whether
		// to hide things.
		while(p.freezeInfo.frozen || p.flashing)
			yield return null;
		running=false;
	}

	public virtual void AfterDestroyedEvent(Vector3 pos, Quaternion rot)
	{
		if (spawnObject && numOffspring>0)
		{
			// Base credit is split evenly, so 10 over 2 offspring gives 5 each.
			float newBaseCredit=p.GetBaseCredit()/numOffspring;
			Vector3 size=spawnEffectScript.EffectSize(spawnObject);
			// preps
			var normalList=new UnityScript.Lang.Array();
			var pointList=new UnityScript.Lang.Array();
			var dirList=new UnityScript.Lang.Array();

			// Walls within 0.5 of the death point are collected into parallel lists of collider,
			// vector to the nearest point, and unit direction. These feed CorrectedStep.
			Collider[] colliderArray=Physics.OverlapSphere(pos+Pathwalk.colliderOffset,.5f,wallMask.value);
			foreach(Collider col in colliderArray)
			{
				if (col.CompareTag("pathWall"))
				{
					normalList.Add(col);
					var dirVec=col.ClosestPointOnBounds(pos+Pathwalk.colliderOffset)-Pathwalk.colliderOffset-pos;
					pointList.Add(dirVec);
					Vector3 dirUnit=dirVec.normalized;
					dirList.Add(dirUnit);
				}
			}

			for(int i=0; i<numOffspring; i++)
			{
				// This is a random ground-plane offset no longer than one fixed step of movement
				// at moveSpeed.
				Vector2 step2D=UnityEngine.Random.insideUnitCircle*Time.fixedDeltaTime*p.moveSpeed;
				Vector3 correctedStep=Pathwalk.CorrectedStep(new Vector3(step2D.x,0,step2D.y),pos,normalList,pointList,dirList);
					
				// An offspring is only spawned when the corrected step is non-zero, so fewer than
				// numOffspring may appear.
				if (correctedStep!=Vector3.zero)
				{	
					GameObject newEnemy=(GameObject) UnityEngine.Object.Instantiate(spawnObject, pos+correctedStep, rot);
					Pathwalk pw=((Pathwalk)newEnemy.GetComponent(typeof(Pathwalk)));
					pw.StartCoroutine_Auto(pw.Initialize(p.GetDir(), p.pathDir, p.moveIndex, p.gridIndex, p.GetBaseHP(), newBaseCredit, size, true));
					if (p.freezeInfo.frozen)
					{
						// Offspring continue the parent's freeze from its current timer instead of
						// restarting it.
						pw.StartCoroutine_Auto(pw.Freeze(p.freezeInfo.frac, p.freezeInfo.inTime, p.freezeInfo.outTime, p.freezeInfo.timer, p.freezeInfo.freezeT));
					}
					if (p.poisonInfo.poisoned)
					{
						pw.StartCoroutine_Auto(pw.Poison(p.poisonInfo.poisonTime, p.poisonInfo.interval, p.poisonInfo.damage, p.poisonInfo.poisonMat, p.poisonInfo.timer));
					}
				}
			}
		}
	}

	public virtual void CleanUp()
	{
		// Renderers and damage effects are hidden here only when no destruction sequence is
		// running.
		if(!running)
		{
			foreach(Renderer ren in p.instRenderers)
				ren.enabled=false;
			ActivateDamageEffects(false);
		}
	}
	 
	public virtual void GetBaseProperty(Material mat)
	{
		// This value must be cached before SetBaseProperty, which lerps from it.
		renBaseShine=mat.GetFloat("_Shininess");
	}
	
	public virtual void SetBaseProperty(Material mat, float t)
	{
		// t=0 restores the base shininess, and t=1 gives relFlashShininess times the base.
		float newShine=Mathf.Lerp(renBaseShine, Pathwalk.relFlashShininess*renBaseShine, t);
		mat.SetFloat("_Shininess",newShine);
	}
}
