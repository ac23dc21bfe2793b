/*
 * Animates and runs an electric link between towers. Initialize starts Cycleframes, which shows
 * one line renderer at a time, and SetUpgradeLevel picks tints, widths and end points from two
 * attack numbers. UpdateTargets rebuilds the alive target list and then either starts the
 * FireWhenReady and FlickerLight loops or calls StopAction. fireWhenReadyIndex works as a
 * generation counter, so loops begun under an older value exit. AdjustAlpha fades currentAlpha,
 * which LateUpdate applies each frame.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

public class electricity : basicTowerScript
{
	public float explosionDepth;
	
	//Animated linerenderers
	public float frameTime = 0.0833333f/*12fps*/, alphaFadeRate = 2.0f;
	public float attackAlpha = 0.35f, idleAlpha = 0.3f;
	public ParticleEmitter sparksEmitter;
	public Transform sparksTransform;
	
	//sparks animator
	public ParticleAnimator sparksAnimator;
	public Light sparkLight;
	public float flickerInterval = 1.0f/4.0f/*4 color changes a second*/;
	
	public AudioClip appearSound;
	public LineRenderer[] lineRenderers;
	public Color minTintA = new Color(0.4f, 0.4f, 0.4f, 1.0f);
	public Color maxTintA = new Color(0.6f, 0.6f, 0.6f, 1.0f);
	public Color minTintB = new Color(0.55f, 0.8f, 0.69f, 1.0f);
	public Color maxTintB = new Color(0.64f, 1.0f, 0.84f, 1.0f);
	public Color minTintC = new Color(0.74f, 0.5f, 0.77f, 1.0f);
	public Color maxTintC = new Color(0.96f, 0.55f, 1.0f, 1.0f);
	public Vector3 positionA = new Vector3(0, 0, 0.5f);
	public Vector3 positionB = new Vector3(0, 0, 0.5f);
	public Vector3 positionC = new Vector3(0, 0, 0.5f);
	public float widthA = 1, widthB = 1, widthC = 1;
	
	//Start and end values
	[HideInInspector] public Array elecTowerList;
	private int attackNumStart, attackNumEnd;
	private Color minTintStart, maxTintStart, minTintEnd, maxTintEnd;
	
	private Pathwalk[] targetsInRange;
	private bool attacking = false;
	private Transform thisTransform;
	private int fireWhenReadyIndex = 0, frame, numberOfFrames;
	private AudioSource towerAudio;
	
	//Alpha stuff
	private int adjustAlphaIndex;
	private float currentAlpha;
	
	private bool elecActive;
	private bool adjustingAlpha;
	
	//light intensity stuff
	private float maxIntensity, intensityFactor;
	
	private float audioPitch;
	
	public virtual void Initialize(float towerSourcePitch)
	{
		enemyList = new Array();
		thisTransform = transform;
		
		//setup target lines 
		currentAlpha = 0;
		adjustAlphaIndex = 0;
		fireWhenReadyIndex = 0;
		numberOfFrames = lineRenderers.Length;
		// A random starting frame keeps towers out of step with each other; Cycleframes then
		// enables the renderers one at a time.
		frame = Random.Range(0, numberOfFrames);
		for(int i = 0; i < numberOfFrames; i++)
			lineRenderers[i].enabled = false;
		
		//sparks stuff
		intensityFactor = sparkLight.intensity;
		// FlickerLight picks intensities from 0 to twice the light's starting intensity, and
		// StopAction restores half of that. For example, a starting intensity of 1.5 gives a range
		// of 0 to 3 and a rest value of 1.5.
		maxIntensity = 2.0f*intensityFactor;
		
		attacking = false;
		
		audioPitch = towerSourcePitch;
		towerAudio = audio;
		towerAudio.pitch = audioPitch;
		gameControllerScript.PlayOneShotDestroy(appearSound, sceneControllerScript.GetVolumeFromPitch(audioPitch), audioPitch, gameObject, 2);
		
		elecActive = true;
		StartCoroutine(Cycleframes());
		UpdateTargets();
	}
	
	public virtual void SetUpgradeLevel(int startNum, int endNum)
	{
		attackNumStart = startNum;
		attackNumEnd = endNum;
		
		//Set strating values (and maybe some static stuff)
		float widthStart;
		Vector3 lineOrigin;
		// Unknown attack numbers fall back to the A values, here and for the end values below.
		if(startNum == Damage.electricA)
		{
			minTintStart = minTintA;
			maxTintStart = maxTintA;
			widthStart = widthA;
			lineOrigin = positionA;
		}
		else if(startNum == Damage.electricB)
		{
			minTintStart = minTintB;
			maxTintStart = maxTintB;
			widthStart = widthB;
			lineOrigin = positionB;
		}
		else if(startNum == Damage.electricC)
		{
			minTintStart = minTintC;
			maxTintStart = maxTintC;
			widthStart = widthC;
			lineOrigin = positionC;
		}
		else
		{
			minTintStart = minTintA;
			maxTintStart = maxTintA;
			widthStart = widthA;
			lineOrigin = positionA;
		}
		// Negating z puts the origin opposite the end point, so with both z values at 0.5 the line
		// runs from z -0.5 to z 0.5.
		lineOrigin.z = lineOrigin.z*(-1);
		
		//Set Ending values
		float widthEnd;
		Vector3 lineEnd;
		if(endNum == Damage.electricA)
		{
			minTintEnd = minTintA;
			maxTintEnd = maxTintA;
			widthEnd = widthA;
			lineEnd = positionA;
		}
		else if(endNum == Damage.electricB)
		{
			minTintEnd = minTintB;
			maxTintEnd = maxTintB;
			widthEnd = widthB;
			lineEnd = positionB;
		}
		else if(endNum == Damage.electricC)
		{
			minTintEnd = minTintC;
			maxTintEnd = maxTintC;
			widthEnd = widthC;
			lineEnd = positionC;
		}
		else
		{
			minTintEnd = minTintA;
			maxTintEnd = maxTintA;
			widthEnd = widthA;
			lineEnd = positionA;
		}
		
		foreach(LineRenderer lr in lineRenderers)
		{
			lr.SetWidth(widthStart,widthEnd);
			lr.SetPosition(0,lineOrigin);
			lr.SetPosition(1,lineEnd);
		}
		
		//sparks
		Color sparkColor = Color.Lerp(maxTintStart, maxTintEnd, 0.5f);
		sparkLight.color = sparkColor;
		Color[] colors = sparksAnimator.colorAnimation;
		int nCol = colors.Length, c;
		for(c = 0 ; c < nCol ; c++)
		{
			// Each key is the spark colour scaled by RenteRa.EaseOut of a value that falls from 1
			// toward 0.5; with 4 keys the inputs are 1, 0.875, 0.75 and 0.625. The key's own alpha
			// is kept.
			Color next = RenteRa.EaseOut( 1.0f-( 0.5f * (float)c / (float) nCol ) )*( sparkColor ) ;			
			next.a = colors[c].a;
			colors[c] = next;
		}
		sparksAnimator.colorAnimation = colors;
	}
	
	public virtual void Activate(bool state)
	{		
		elecActive = state;
		
		if(state)
			UpdateTargets();
		else
			StopAction(0.0f);
	}
	
	/// <summary>
	/// This needs at least one renderer, because frame is taken modulo numberOfFrames. With 3
	/// renderers the order is 0, 1, 2, 0.
	/// </summary>
	public virtual IEnumerator Cycleframes()
	{
		while(true)
		{
			lineRenderers[frame].enabled = false;
			frame++;
			frame %= numberOfFrames;
			lineRenderers[frame].enabled = true;
			yield return new WaitForSeconds(frameTime);
		}
	}
	
	/// <summary>
	/// Each call takes a new adjustAlphaIndex and loops only while that index is the latest. A
	/// newer fade therefore takes over mid-way, and only the newest fade clears adjustingAlpha. At
	/// alphaFadeRate 2, fading from 0 to 0.35 takes about 0.175 seconds of realTimeDelta.
	/// </summary>
	public virtual IEnumerator AdjustAlpha(float targetAlpha)
	{
		adjustingAlpha = true;		
		adjustAlphaIndex++;
		int callIndex = adjustAlphaIndex;
		
		//set color
		float alpha = currentAlpha;
		
		if(currentAlpha < targetAlpha)
			while (alpha < targetAlpha && callIndex == adjustAlphaIndex)
			{
				alpha += alphaFadeRate * gameControllerScript.realTimeDelta;
				currentAlpha = Mathf.Clamp(alpha, 0.0f, targetAlpha);
				yield return null;
			}
		else
			while (alpha > targetAlpha && callIndex == adjustAlphaIndex)
			{
				alpha -= alphaFadeRate * gameControllerScript.realTimeDelta;
				currentAlpha = Mathf.Clamp(alpha, targetAlpha, 1.0f);
				yield return null;
			}
		
		if(callIndex == adjustAlphaIndex)
			adjustingAlpha = false;
	}
	
	public virtual void LateUpdate()
	{
		//set attack color
		Color cStart = Color.Lerp(minTintStart, maxTintStart, sceneControllerScript.colorLerpParameter);
		Color cEnd = Color.Lerp(minTintEnd, maxTintEnd, sceneControllerScript.colorLerpParameter);
		cStart.a = currentAlpha;
		cEnd.a = cStart.a;
		// Only the enabled renderer is coloured; both ends share currentAlpha and the
		// colorLerpParameter from sceneControllerScript.
		lineRenderers[frame].SetColors(cStart, cEnd);
		
		sparkLight.intensity = intensityFactor;
	}
	
	//Coroutine for firing options
	public virtual IEnumerator FireWhenReady(int callIndex)
	{
		Vector3 targetLocalPos, targetPos;
		float avePositionZ;
		int numBastoids;
		
		// Each pass damages every living target, moves the sparks, then waits. A stop during the
		// wait ends the loop before another volley.
		while(callIndex == fireWhenReadyIndex)
		{
			if(!towerAudio.isPlaying)
			{
				towerAudio.loop = true;
				towerAudio.Play();
			}
			avePositionZ = 0;
			numBastoids = 0;
			// Null and dead entries are skipped, because targets can die between UpdateTargets
			// calls.
			foreach(Pathwalk p in targetsInRange) if(p && p.objectAlive)
			{
				targetPos = p.thisTransform.position;
				targetLocalPos = thisTransform.InverseTransformPoint(targetPos);
				
				// damageMatrix holds numTowers entries per damage number, so numTowers 6,
				// damageNumber 2 and attackNumStart 3 give index 15. The damage is the midpoint of
				// the start and end values, passed both truncated and as a float.
				int damageIndex = sceneControllerScript.numTowers*p.damageNumber;
				float damStart = Damage.damageMatrix[damageIndex+attackNumStart];
				float damEnd = Damage.damageMatrix[damageIndex+attackNumEnd];
				
				float damage = Mathf.Lerp(damStart, damEnd, 0.5f);
				p.ApplyDamage((int) damage, damage, thisTransform.position,0,explosionDepth);
				
				avePositionZ += targetLocalPos.z;
				numBastoids++;
			}
			
			// The sparks move to the mean local z of the targets hit; with no targets they stay
			// where they are.
			if(numBastoids != 0)
			{
				avePositionZ /= (float) numBastoids;
				Vector3 sparkPos = sparksTransform.localPosition;
				sparkPos.z = avePositionZ;
				sparksTransform.localPosition = sparkPos;
			}
			
			// The wait is the midpoint of the two attack intervals, counted in FixedUpdate steps.
			float delay = Mathf.Lerp(Damage.attackInterval[attackNumStart],Damage.attackInterval[attackNumEnd],0.5f);
			float timer = 0;
			while(timer < delay)
			{
				timer += Time.deltaTime;
				yield return new WaitForFixedUpdate();
			}
		}
	}
	
	public virtual IEnumerator FlickerLight(int callIndex)
	{
		while(callIndex == fireWhenReadyIndex)
		{
			intensityFactor = Random.Range(0.0f,maxIntensity);
			yield return new WaitForSeconds(RenteRa.RandomPause(flickerInterval));
		}
	}
	
	public virtual void StopAction(float alpha)
	{
		// Incrementing ends both attack loops, and turning off looping lets the current clip
		// finish.
		fireWhenReadyIndex++;
		intensityFactor = 0.5f*maxIntensity;
		sparksEmitter.emit = false;
		attacking = false;
		towerAudio.loop = false;
		
		StartCoroutine(AdjustAlpha(alpha));
	}
	
	public override void UpdateTargets()
	{
		if(elecActive)
		{
			targetsInRange = enemyListScript.GenerateAliveList(enemyList);
			
			// No targets fades the link to idleAlpha. While attacking, only targetsInRange is
			// replaced, and FireWhenReady reads the new array on its next pass.
			if(targetsInRange.Length == 0)
				StopAction(idleAlpha);
			else if(!attacking)
			{
				attacking = true;
				fireWhenReadyIndex++;
				StartCoroutine(FireWhenReady(fireWhenReadyIndex));
				StartCoroutine(FlickerLight(fireWhenReadyIndex));
				sparksEmitter.emit = true;
				
				StartCoroutine(AdjustAlpha(attackAlpha));
			}
		}
	}
	
	public virtual IEnumerator RemoveTower(elecTowerScript soldTower)
	{
		// Other towers drop this link first, then the fade started by Activate(false) is awaited
		// before destruction.
		foreach(elecTowerScript elecTower in elecTowerList) if(elecTower != soldTower)
		{
			elecTower.RemoveElectricity(this);
		}
		
		Activate(false);
		
		while(adjustingAlpha)
			yield return null;
		
		Destroy(gameObject);
	}
}
