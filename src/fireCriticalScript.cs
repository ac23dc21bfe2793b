/*
 * Follows one Pathwalk target and deals one delayed hit. Initialize sets walk and starts both
 * coroutines, and TrackTransform copies the target's pose each frame. ApplyDamage waits initDelay,
 * applies the damage, waits endDelay, stops the emitter and destroys the object once its particles
 * are gone.
 */
using UnityEngine;
using System.Collections;

public class fireCriticalScript : MonoBehaviour {
	
	public float initDelay = 0.5f, endDelay = 1.0f;
	public ParticleEmitter emitter;
	
	private Pathwalk walk = null;
	
	public void Initialize(Pathwalk toTrack, int damage)
	{
		walk = toTrack;
		
		StartCoroutine(ApplyDamage(damage));
		StartCoroutine(TrackTransform());
	}
	
	public IEnumerator TrackTransform()
	{
		Transform thisTransform = transform;
		while(thisTransform && walk.objectAlive)
		{
			thisTransform.position = walk.thisTransform.position;
			thisTransform.rotation = walk.thisTransform.rotation;
			yield return null;
		}
	}
	
	public IEnumerator ApplyDamage(int walkDamage)
	{
		float timer = 0;
		while(timer < initDelay && walk.objectAlive)
		{
			timer += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
		// A target that dies during the first wait takes no damage, but the cleanup still runs.
		if(walk.objectAlive)
			walk.ApplyDamage(walkDamage,0,walk.thisTransform.position,0,0);
		
		timer=0;
		while(timer < endDelay && walk.objectAlive)
		{
			timer += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
		
		emitter.emit = false;
		while(emitter.particleCount > 0)
			yield return null;
		Destroy(gameObject);
	}
}
