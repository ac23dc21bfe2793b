/*
 * Spawn and leak visual effects run as coroutines. Each one clones its renderer's material so that
 * fading alpha affects only this instance, animates position, scale and opacity every frame, then
 * destroys the clone and its own object. ActivateEffect also publishes its progress to
 * mazeGraphicsScript.spawnLevel, and EffectSize turns an object's collider into the size these
 * effects scale to.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class spawnEffectScript : MonoBehaviour {
	public static float spawnEffectFactor = 1f;
	public float effectTime = 0.4f;
	public float effectOutTime = 0.2f;
	public float stretch = 3f;
	public float maxOpacity = 0.7f;
	
	public Transform thisTransform;
	public Renderer thisRenderer;

	public virtual IEnumerator ActivateEffect (float spawnTime, Vector3 effectSize, float moveSpeed) {
		float linT;

		Material thisMaterial = (Material)Instantiate(thisRenderer.sharedMaterial);
		thisRenderer.material = thisMaterial;

		// The shortened time stays in the field, so LeakEffectOutro later uses it too.
		effectTime = Mathf.Min(effectTime, spawnTime);
		// Starting behind by half the stretched distance lets the effect catch up. The speed
		// factor below runs from stretch - 1 down to 1 (2 down to 1 with stretch 3) and averages
		// stretch / 2, so the effect ends at its starting point while moving at moveSpeed.
		thisTransform.Translate(-0.5f * stretch * moveSpeed * effectTime * Vector3.forward);
		
		var timer = 0f;
		
		while (timer < effectTime) {
			timer += Time.deltaTime;
			linT = Mathf.InverseLerp(0f, effectTime, timer);
			thisTransform.Translate(moveSpeed * ((2f - stretch) * linT + stretch - 1f) * Time.deltaTime * Vector3.forward);			
			thisTransform.localScale = RenteRa.EaseIn(linT) * effectSize;
			Color fadeColor = thisMaterial.color;
			fadeColor.a = RenteRa.EaseIn(linT) * maxOpacity;
			thisMaterial.color = fadeColor;
			mazeGraphicsScript.spawnLevel = linT;
			yield return null;
		}
		
		// The fade-out counts down from wherever the first loop overshot, so it takes about
		// effectTime and leaves spawnLevel at 0.
		while (timer > 0f) {
			timer -= Time.deltaTime;
			linT = Mathf.InverseLerp(0f, effectTime, timer);
			Color fadeColor = thisMaterial.color;
			fadeColor.a = RenteRa.EaseOut(linT) * maxOpacity;
			thisMaterial.color = fadeColor;
			mazeGraphicsScript.spawnLevel = linT;
			yield return null;
		}
		
		Destroy(thisMaterial);
		Destroy(gameObject);
	}
	
	public virtual IEnumerator TrackTransform(Pathwalk toTrack) {
		while (thisTransform && toTrack.objectAlive) {
			thisTransform.position = toTrack.thisTransform.position;
			thisTransform.rotation = toTrack.thisTransform.rotation;
			yield return null;
		}
	}

	public virtual IEnumerator LeakEffectIntro(Pathwalk toTrack, float remainingTime) {
		float linT;
		float timer;
		
		StartCoroutine(TrackTransform(toTrack));
		
		thisTransform.localScale = toTrack.effectSize;
		Material thisMaterial = (Material)Instantiate(thisRenderer.sharedMaterial);
		thisRenderer.sharedMaterial = thisMaterial;
		
		if (remainingTime > 0f) {
			timer = 0f;
			while (timer < remainingTime && toTrack.objectAlive) {
				timer += Time.deltaTime;
				linT = Mathf.InverseLerp(0f, remainingTime, timer);
				Color fadeColor = thisMaterial.color;
				fadeColor.a = RenteRa.EaseIn(linT) * maxOpacity;
				thisMaterial.color = fadeColor;
				yield return null;
			}
			
			// Rescales the elapsed fade-in time onto the fade-out length: dying at 0.4 s of a 0.8
			// s intro with effectOutTime 0.2 leaves 0.1 s of fade-out.
			timer *= effectOutTime / remainingTime; //account for remaining time
		} else {
			timer = effectOutTime;
			Color fullColor = thisMaterial.color;
			fullColor.a = maxOpacity;
			thisMaterial.color = fullColor;			
		}
						
		while (toTrack.objectAlive) yield return null;

		// The clamp absorbs frame overshoot from the fade-in loop.
		timer = Mathf.Clamp(timer, 0f, effectOutTime);
		while (timer > 0f) {
			timer -= Time.deltaTime;
			linT = Mathf.InverseLerp(0f, effectOutTime, timer);
			Color fadeColor = thisMaterial.color;
			fadeColor.a = RenteRa.EaseIn(linT) * maxOpacity;
			thisMaterial.color = fadeColor;
			yield return null;
		}

		Destroy(thisMaterial);
		Destroy(gameObject);

	}
	
	public virtual IEnumerator LeakEffectOutro(Vector3 worldVel, Vector3 effectSize) {
		Vector3 startPos = thisTransform.position;
		Vector3 endPos = startPos + 0.5f * stretch * effectTime * worldVel;
		var timer = 0f;
		
		while (timer < effectOutTime) {
			timer += Time.deltaTime;
			var linT = Mathf.InverseLerp(0f, effectOutTime, timer);
			thisTransform.position = Vector3.Lerp(startPos, endPos, linT);
			thisTransform.localScale = (1f - RenteRa.EaseOut(linT)) * effectSize;
			yield return null;
		}
	}
	
	public static Vector3 EffectSize (GameObject obj) {
		// Throws ArgumentException unless obj's collider is a sphere, capsule or box. A sphere of
		// radius 0.5 on a scale of 2 gives 2 on each axis when spawnEffectFactor is 1.
		return spawnEffectFactor * Vector3.Scale(EffectiveBounds(obj.collider),obj.transform.localScale);
	}

	private static Vector3 EffectiveBounds (Collider col) {
		if (col is SphereCollider) return EffectiveBounds((SphereCollider)col);
		if (col is CapsuleCollider) return EffectiveBounds((CapsuleCollider)col);
		if (col is BoxCollider) return EffectiveBounds((BoxCollider)col);
		throw new System.ArgumentException("Unsupported collider type", "col");
	}

	public static Vector3 EffectiveBounds (SphereCollider col) {
		return 2f * col.radius * Vector3.one;
	}

	public static Vector3 EffectiveBounds (CapsuleCollider col) {
		return new Vector3(2f * col.radius, col.height, 2f * col.radius);
	}

	public static Vector3 EffectiveBounds (BoxCollider col) {
		return 1.207107f * col.size;
	}
}
