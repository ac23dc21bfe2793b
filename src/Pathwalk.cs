/*
 * Drives one maze enemy that walks a path, takes damage and status effects, and removes itself
 * when killed or when it leaks out. Initialize sets up per-instance copies of the graphics,
 * collider, materials, health bar and poison particles, then enables movement. Each FixedUpdate
 * averages the direction sum in currentDir and weightSum, turns toward it, moves, corrects the
 * step against the three parallel wall lists, and then clears all of them for the next step.
 * Damage, explosion, poison, freeze and flash change health, speed and material; each coroutine
 * keeps a call-index counter so that a newer call makes older runs stop. Death by damage and
 * leaking at an end marker both go through Destroyed, which pays credit and starts CleanUp to
 * destroy the copies later.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using Object=UnityEngine.Object;
using Array=UnityScript.Lang.Array;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class Pathwalk : MonoBehaviour
{
	/// <summary>
	/// Units per second along local forward; it also scales animation speed, light fade-in time
	/// and, through AdjustedHP, starting hit points.
	/// </summary>
	public float moveSpeed = 5f;

	public float relRotationSpeed = 1f;

	/// <summary>
	/// Animation state speed is this times freezeRelSpeed times moveSpeed, e.g. 0.5 * 1 * 5 = 2.5.
	/// </summary>
	public float animToSpeedRatio = 0.5f;

	public float difficulty = 1f;

	/// <summary>
	/// Amount passed to EnemyLeak when this enemy finishes its end-marker approach alive.
	/// </summary>
	public int leakValue = 1;

	/// <summary>
	/// When true the graphics are parented here and rotate with the body; when false only their
	/// position is copied each step.
	/// </summary>
	public bool turning = true;

	public bool scattered = true;

	public float spacing = 1f;

	public int numberBastoids = 20;

	public float groupSpacing;

	/// <summary>
	/// Initialize forces the spawn height to this value.
	/// </summary>
	public float verticalOffset;

	public Material originalMaterial;

	public Material freezeMaterial;

	public Color freezeColor;

	public bool freezable = true;

	public GameObject poisonObject;

	public float poisonTransitionTime = 0.3f;

	public int damageNumber;

	public float fadeTime = 3f;

	public GameObject graphics;

	public GameObject bastoidCollider;

	public Light childLight;

	public AudioClip startSound;

	public AudioClip killSound;

	public float killPitch = 1f;

	/// <summary>
	/// Component looked up by this string; its methods and its running property are reached by name
	/// at runtime, so they are not checked at compile time.
	/// </summary>
	public string bastoidBehaviorType = "mechBastoidBehavior";

	[HideInInspector]
	public bool objectAlive;

	[HideInInspector]
	public GameObject instGraphicsObj;

	[HideInInspector]
	public Renderer[] instRenderers;

	/// <summary>
	/// Passed to Destroyed as afterDestroyed when damage kills this enemy.
	/// </summary>
	[HideInInspector]
	public bool afterEvent;

	[HideInInspector]
	public Transform graphicsTransform;

	[HideInInspector]
	public bool flashing;

	/// <summary>
	/// 1 at normal speed; Freeze lerps it between its frac argument and 1.
	/// </summary>
	[HideInInspector]
	public float freezeRelSpeed;

	[HideInInspector]
	public Transform thisTransform;

	[HideInInspector]
	public freezeInformation freezeInfo;

	[HideInInspector]
	public Material currentMaterial;

	[HideInInspector]
	public Material currentOriginalMaterial;

	[HideInInspector]
	public Material currentFreezeMaterial;

	/// <summary>
	/// Sum of the directions added during one fixed step; weightSum counts them, and FixedUpdate
	/// divides by it.
	/// </summary>
	[HideInInspector]
	public Vector3 currentDir;

	/// <summary>
	/// Parallel to wallPointList and wallUnitList: entry i of each describes the same wall for
	/// CorrectedStep.
	/// </summary>
	[HideInInspector]
	public Array wallList;

	[HideInInspector]
	public Array wallPointList;

	[HideInInspector]
	public Array wallUnitList;

	[HideInInspector]
	public float weightSum;

	[HideInInspector]
	public float currentSpeed;

	[HideInInspector]
	public Healthbar healthbar;

	[HideInInspector]
	public Vector3 effectSize;

	[HideInInspector]
	public poisonInformation poisonInfo;

	[HideInInspector]
	public object bastoidBehavior;

	[HideInInspector]
	public Vector3 pathDir;

	[HideInInspector]
	public int moveIndex;

	[HideInInspector]
	public int gridIndex;

	[HideInInspector]
	public float relHealth;

	private Transform currentEndMarker;

	private bool fadingLight;

	private Vector3 moveVelocity;

	private float originalHitPoints;

	private Color originalLightColor;

	private ParticleEmitter poisonEmitter;

	private ParticleRenderer poisonRenderer;

	private Material poisonMaterial;

	private Animation instAnimation;

	/// <summary>
	/// Call counters: each newer call raises one, and a coroutine whose saved copy no longer
	/// matches stops.
	/// </summary>
	private int freezeRoutineIndex;

	private int changePoisonColorIndex;

	private int flashColorIndex;

	private int endMarkerEnteredIndex;

	/// <summary>
	/// Flash amount from 0 to 1, raised and lowered by FlashColor and eased in LateUpdate.
	/// </summary>
	private float flashT;

	private Vector3 previousDir;

	private spawnEffectScript instEffect;

	private bool allowMovement;

	private int gameHitPoints;

	private int gameCredit;

	private float baseHitPoints;

	private float baseCredit;

	private Vector3 healthBarAutoAdjust;

	private Pathwalk thisPathwalk;

	/// <summary>
	/// Wall bounds are tested at positions raised by this offset; Destroyed moves the body up by
	/// twice this.
	/// </summary>
	public static Vector3 colliderOffset = 100f * Vector3.up;

	public static float flashUpRate = 20f;

	public static float maxFlashDownRate = 10f;

	public static float minFlashDownRate = 1f;

	public static float relFlashShininess = 0.1f;

	public static float minSpeedFactor = 0.1f;

	/// <summary>
	/// Distance the probe point is pushed along a wall's unit vector before the bounds test.
	/// </summary>
	public static float wallMargin = 0.05f;

	/// <summary>
	/// Slightly larger than wallMargin, so a corrected step ends just short of the distance that
	/// triggers the test.
	/// </summary>
	public static float wallSafetyMargin = 0.055f;

	public static float spacingPower = 0.5f;

	public static float spawnFadeInLength = 0.7f;

	public static int priorityAudio = 64;

	/// <summary>
	/// Order matters: the three material copies exist before the behavior's Initialize and before
	/// renderers get currentMaterial, and originalHitPoints is set before the health bar, since it
	/// later divides relHealth.
	/// </summary>
	public virtual System.Collections.IEnumerator Initialize(Vector3 dir, Vector3 pDir, int mInd, int gInd, float bhp, float bc, Vector3 es, bool yieldAlive)
	{
		objectAlive = true;
		allowMovement = false;
		thisTransform = transform;
		Vector3 position = thisTransform.position;
		position.y = verticalOffset;
		thisTransform.position = position;
		thisPathwalk = this;
		previousDir = dir;
		pathDir = pDir;
		moveIndex = mInd;
		gridIndex = gInd;
		baseHitPoints = bhp;
		baseCredit = bc;
		effectSize = es;
		relHealth = 1f;
		healthBarAutoAdjust = 0.5f * es;
		bastoidBehavior = GetComponent(bastoidBehaviorType);
		afterEvent = true;
		fadingLight = false;
		freezeInfo = new freezeInformation();
		freezeInfo.frozen = false;
		// freezeT of 1 gives the original colours in UpdateFreezeColor, and 0 gives the full
		// freeze look.
		freezeInfo.freezeT = 1f;
		freezeRelSpeed = 1f;
		flashing = false;
		instGraphicsObj = UnityEngine.Object.Instantiate(graphics, thisTransform.position, thisTransform.rotation) as GameObject;
		graphicsTransform = instGraphicsObj.transform;
		if (turning)
		{
			graphicsTransform.parent = thisTransform;
			graphicsTransform.localPosition = Vector3.zero;
		}
		if (bastoidCollider == null)
		{
			// Uses the shared default collider prefab when none is assigned.
			bastoidCollider = sceneControllerScript.sc.bastoidCollider;
		}
		GameObject instCollider = UnityEngine.Object.Instantiate(bastoidCollider, thisTransform.position, thisTransform.rotation) as GameObject;
		instCollider.transform.parent = thisTransform;
		avoidanceBehavior instAvoidScript = (avoidanceBehavior)instCollider.GetComponent(typeof(avoidanceBehavior));
		instAvoidScript.p = this;
		// Copies keep the shared assets untouched; the freeze lerp writes only into
		// currentMaterial and keeps both ends unchanged.
		currentMaterial = UnityEngine.Object.Instantiate(originalMaterial) as Material;
		currentOriginalMaterial = UnityEngine.Object.Instantiate(originalMaterial) as Material;
		currentFreezeMaterial = UnityEngine.Object.Instantiate(freezeMaterial) as Material;
		UnityRuntimeServices.Invoke(bastoidBehavior, "Initialize", new object[0], typeof(MonoBehaviour));
		// E.g. base 10, spacing 1, speed 5, difficulty 1: speed factor exp(-4) = 0.0183 and
		// spacing factor 1, so about 0.18 goes to the rounding call.
		int intOrigHP = RenteRa.GameRounding(AdjustedHP(baseHitPoints, spacing, moveSpeed, difficulty));
		UpdateAmounts(intOrigHP, RenteRa.GameRounding(baseCredit));
		originalHitPoints = intOrigHP;
		Array jsInstRenderers = (Array)instGraphicsObj.GetComponentsInChildren(typeof(Renderer));
		instRenderers = (Renderer[])jsInstRenderers.ToBuiltin(typeof(Renderer));
		foreach (Renderer renderer in instRenderers)
		{
			renderer.material = currentMaterial;
		}
		UnityRuntimeServices.Invoke(bastoidBehavior, "ActivateDamageEffects", new object[1] { true }, typeof(MonoBehaviour));
		flashT = 0f;
		instAnimation = (Animation)instGraphicsObj.GetComponentInChildren(typeof(Animation));
		originalLightColor = childLight.color;
		GameObject instObj = UnityEngine.Object.Instantiate(sceneControllerScript.sc.healthObject, Vector3.zero, Quaternion.identity) as GameObject;
		healthbar = (Healthbar)instObj.GetComponent(typeof(Healthbar));
		healthbar.Initialize(originalHitPoints);
		instObj = UnityEngine.Object.Instantiate(poisonObject, Vector3.zero, Quaternion.identity) as GameObject;
		Transform instPartTransform = instObj.transform;
		instPartTransform.parent = thisTransform;
		instPartTransform.localPosition = Vector3.zero;
		instPartTransform.localRotation = Quaternion.identity;
		poisonEmitter = (ParticleEmitter)instObj.GetComponent(typeof(ParticleEmitter));
		poisonEmitter.emit = false;
		poisonRenderer = (ParticleRenderer)instObj.GetComponent(typeof(ParticleRenderer));
		// A private copy lets ChangePoisonColor recolour only this enemy's particles.
		poisonMaterial = UnityEngine.Object.Instantiate(poisonRenderer.sharedMaterial) as Material;
		poisonRenderer.material = poisonMaterial;
		poisonInfo = new poisonInformation();
		poisonInfo.poisoned = false;
		poisonInfo.damage = 0;
		freezeRoutineIndex = 0;
		changePoisonColorIndex = 0;
		flashColorIndex = 0;
		endMarkerEnteredIndex = 0;
		currentDir = Vector3.zero;
		weightSum = 0f;
		wallList = new Array();
		wallPointList = new Array();
		wallUnitList = new Array();
		// With yieldAlive, movement stays off until one fixed step has passed.
		if (yieldAlive)
		{
			yield return new WaitForFixedUpdate();
		}
		allowMovement = true;
	}

	public virtual void Start()
	{
		// Stops the animation, then enables every state and samples it, so the graphics show the
		// pose for the current speed.
		UpdateAnimation(false);
		SetAnimationSpeed();
		if (instAnimation)
		{
			foreach (AnimationState state in instAnimation)
			{
				state.enabled = true;
			}
			instAnimation.Sample();
		}
		UnityRuntimeServices.Invoke(bastoidBehavior, "GetBaseProperty", new object[1] { currentMaterial }, typeof(MonoBehaviour));
		// A child killed at birth by an inherited poison tick must not be killed (and paid) again.
		if (objectAlive) ApplyDamage(0, 0f, Vector3.zero, 0f, 0f);
	}

	public virtual void FixedUpdate()
	{
		if (!allowMovement || !objectAlive)
		{
			return;
		}
		// Whatever this call adds to currentDir, weightSum or the wall lists counts in this step
		// only.
		MazeGenerator.mg.UpdatePathInfo(thisPathwalk);
		currentDir += pathDir;
		weightSum += 1f;
		currentDir /= weightSum;
		// Maps the dot product from -1..1 to 0..1; a heading fully opposite a unit pathDir moves
		// at minSpeedFactor, so 0.1 of full speed.
		float alignment = 0.5f * (1f + Vector3.Dot(currentDir, pathDir));
		currentSpeed = freezeRelSpeed * moveSpeed * Mathf.Lerp(minSpeedFactor, 1f, alignment);
		if (currentDir != previousDir)
		{
			float angleFraction = RenteRa.oneOverOneEighty * Vector3.Angle(currentDir, previousDir);
			// The turn fraction grows with speed and shrinks with the angle, so wide turns take
			// more steps; Vector3.Lerp clamps it at 1, which also covers a zero angle.
			float t = currentSpeed * Time.deltaTime / angleFraction;
			Vector3 newDir = Vector3.Lerp(previousDir, currentDir, t);
			thisTransform.rotation = Quaternion.LookRotation(newDir);
			previousDir = newDir;
		}
		else
		{
			previousDir = currentDir;
		}
		// Motion is along local forward, so the rotation set above decides the heading.
		moveVelocity = currentSpeed * Vector3.forward;
		Vector3 step = Time.deltaTime * thisTransform.TransformDirection(moveVelocity);
		thisTransform.Translate(CorrectedStep(step, thisTransform.position, wallList, wallPointList, wallUnitList), Space.World);
		if (!turning)
		{
			graphicsTransform.position = thisTransform.position;
		}
		// Resets the accumulators so the next step starts empty.
		currentDir = Vector3.zero;
		weightSum = 0f;
		wallList.Clear();
		wallPointList.Clear();
		wallUnitList.Clear();
	}

	/// <summary>
	/// The first pass takes the first wall whose bounds hold the raised, margin-pushed end point
	/// and replaces the step; the second pass tests the new step against every wall and cancels
	/// movement if it still hits one. E.g. wall unit (1,0,0), wall point zero, step (0.1,0,0.05):
	/// the result is (0.1,0,0.05) - (0.055 + 0.1)(1,0,0) = (-0.055,0,0.05).
	/// </summary>
	public static Vector3 CorrectedStep(Vector3 step, Vector3 pos, Array walls, Array wallPoints, Array wallUnits)
	{
		Vector3 result = step;
		bool corrected = false;
		Vector3 checkPos = pos + step + colliderOffset;
		int index = 0;
		foreach (Collider wall in walls)
		{
			Vector3 wallUnit = (Vector3)wallUnits[index];
			if (wall.bounds.Contains(checkPos + wallMargin * wallUnit))
			{
				result = (Vector3)RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.InvokeBinaryOperator("op_Addition", step, wallPoints[index]), (object)((wallSafetyMargin + Vector3.Dot(wallUnit, step)) * wallUnit));
				corrected = true;
				break;
			}
			index++;
		}
		if (corrected)
		{
			checkPos = pos + result + colliderOffset;
			index = 0;
			foreach (Collider wall in walls)
			{
				if (wall.bounds.Contains((Vector3)RuntimeServices.InvokeBinaryOperator("op_Addition", checkPos, RuntimeServices.InvokeBinaryOperator("op_Multiply", wallMargin, wallUnits[index]))))
				{
					result = Vector3.zero;
					Debug.Log((object)RuntimeServices.op_Addition("oh, no! the corrected step goes into wall ", wall.name));
					break;
				}
				index++;
			}
		}
		return result;
	}

	/// <summary>
	/// Overrides the material after the frame's updates: freeze colour while frozen, then the eased
	/// flash amount.
	/// </summary>
	public virtual void LateUpdate()
	{
		if (freezeInfo.frozen)
		{
			UpdateFreezeColor();
		}
		if (flashing)
		{
			UnityRuntimeServices.Invoke(bastoidBehavior, "SetBaseProperty", new object[2]
			{
				currentMaterial,
				RenteRa.EaseOut(flashT)
			}, typeof(MonoBehaviour));
		}
	}

	/// <summary>
	/// The offset adds the squared local components of camera-up weighted by half the effect size,
	/// e.g. camera-up along local y gives half the y size, so the bar sits above the body from any
	/// view.
	/// </summary>
	public virtual void UpdateHealthBarPosition(Vector3 cameraUnitVecUp, Camera theCamera)
	{
		if (thisTransform && healthbar)
		{
			Vector3 localUp = thisTransform.InverseTransformDirection(cameraUnitVecUp);
			Vector3 localUpSquared = Vector3.Scale(localUp, localUp);
			float offset = Vector3.Dot(localUpSquared, healthBarAutoAdjust);
			Vector3 position = thisTransform.position + offset * cameraUnitVecUp;
			Vector3 viewportPoint = theCamera.WorldToViewportPoint(position);
			healthbar.TrackPosition(viewportPoint);
			if (healthbar.indicator.enabled)
			{
				healthbar.IndicatorPosition(theCamera.WorldToViewportPoint(thisTransform.position));
			}
		}
	}

	/// <summary>
	/// Eased freezeT blends the body material and the light colour from the freeze look (0) to the
	/// original (1).
	/// </summary>
	public virtual void UpdateFreezeColor()
	{
		float t = RenteRa.EaseIn(freezeInfo.freezeT);
		currentMaterial.Lerp(currentFreezeMaterial, currentOriginalMaterial, t);
		UnityRuntimeServices.Invoke(bastoidBehavior, "GetBaseProperty", new object[1] { currentMaterial }, typeof(MonoBehaviour));
		childLight.color = Color.Lerp(freezeColor, originalLightColor, t);
	}

	/// <summary>
	/// Estimates the time to reach the marker at the current speed, waits that long in fixed steps,
	/// then leaks: no credit, no kill sound. If an effect already exists, timeRemaining stays 0 and
	/// the leak happens at once; leaving the marker or a new entry raises the index and cancels the
	/// wait.
	/// </summary>
	public virtual System.Collections.IEnumerator EndMarkerEntered(Transform endMarker)
	{
		endMarkerEnteredIndex++;
		int callIndex = endMarkerEnteredIndex;
		currentEndMarker = endMarker;
		float timeRemaining = default(float);
		if (instEffect == null && sceneControllerScript.sc)
		{
			GameObject effectObj = UnityEngine.Object.Instantiate(sceneControllerScript.sc.spawnOutObject, thisTransform.position, thisTransform.rotation) as GameObject;
			instEffect = (spawnEffectScript)effectObj.GetComponent(typeof(spawnEffectScript));
			Vector3 endVector = endMarker.position - thisTransform.position;
			timeRemaining = endVector.magnitude / currentSpeed;
			if (instEffect)
			{
				instEffect.StartCoroutine_Auto(instEffect.LeakEffectIntro(this, timeRemaining));
			}
		}
		float timer = 0f;
		while (!(timer >= timeRemaining))
		{
			if (callIndex != endMarkerEnteredIndex)
			{
				yield break;
			}
			timer += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
		if (callIndex != endMarkerEnteredIndex || !objectAlive)
		{
			yield break;
		}
		if (instEffect)
		{
			instEffect.StartCoroutine_Auto(instEffect.LeakEffectOutro(WorldVelocity(), effectSize));
			instEffect = null;
		}
		Destroyed(0, false, false);
		if (sceneControllerScript.sc)
		{
			sceneControllerScript.sc.EnemyLeak(leakValue);
		}
	}

	public virtual void EndMarkerExited(Transform endMarker)
	{
		// Only leaving the marker that started the pending wait cancels it.
		if (endMarker == currentEndMarker)
		{
			endMarkerEnteredIndex++;
		}
	}

	public virtual Vector3 WorldVelocity()
	{
		return thisTransform.TransformDirection(moveVelocity);
	}

	/// <summary>
	/// Scales only the base values; gameHitPoints and gameCredit stay until UpdateAmounts.
	/// </summary>
	public virtual void HalveAmounts(float halfAmount)
	{
		baseHitPoints *= halfAmount;
		baseCredit *= halfAmount;
	}

	public virtual void UpdateAmounts(int hp, int cr)
	{
		gameHitPoints = hp;
		gameCredit = cr;
	}

	public virtual float GetBaseHP()
	{
		return baseHitPoints;
	}

	public virtual float GetBaseCredit()
	{
		return baseCredit;
	}

	public virtual Vector3 GetDir()
	{
		return previousDir;
	}

	/// <summary>
	/// E.g. 100 of 100 hit points and 30 damage leaves 70, relHealth 0.7 and a flash of 0.3. Below
	/// 1 hit point the enemy dies and its credit is paid.
	/// </summary>
	public virtual void ApplyDamage(int damage, float eForce, Vector3 eOrigin, float eRadius, float eDepth)
	{
		gameHitPoints -= damage;
		if (gameHitPoints < 1)
		{
			sceneControllerScript.reachedEndOfMaze = false;
			UnityRuntimeServices.Invoke(bastoidBehavior, "DamageEffects", new object[1] { 0f }, typeof(MonoBehaviour));
			UnityRuntimeServices.Invoke(bastoidBehavior, "DestroyedEffects", new object[4] { eForce, eOrigin, eRadius, eDepth }, typeof(MonoBehaviour));
			Destroyed(gameCredit, afterEvent, true);
			return;
		}
		relHealth = (float)gameHitPoints / originalHitPoints;
		healthbar.UpdateHealth(gameHitPoints, relHealth);
		UnityRuntimeServices.Invoke(bastoidBehavior, "DamageEffects", new object[1] { relHealth }, typeof(MonoBehaviour));
		if (damage != 0)
		{
			// The flash size is the damage share of starting hit points; Mathf.Lerp clamps shares
			// above 1.
			StartCoroutine_Auto(FlashColor((float)damage / originalHitPoints));
		}
	}

	/// <summary>
	/// Rises at flashUpRate (about 0.05 s to reach 1), then falls at 10 per second for tiny hits
	/// down to 1 per second for a full-health hit; a newer call continues from the current flashT.
	/// </summary>
	public virtual System.Collections.IEnumerator FlashColor(float relDamage)
	{
		int callIndex;
		flashing = true;
		flashColorIndex++;
		callIndex = flashColorIndex;
		while (!(flashT >= 1f))
		{
			if (callIndex != flashColorIndex)
			{
				yield break;
			}
			flashT += flashUpRate * Time.deltaTime;
			yield return null;
		}
		float curRate = Mathf.Lerp(maxFlashDownRate, minFlashDownRate, relDamage);
		while (!(flashT <= 0f))
		{
			if (callIndex != flashColorIndex)
			{
				yield break;
			}
			flashT -= curRate * Time.deltaTime;
			yield return null;
		}
		if (callIndex == flashColorIndex)
		{
			flashT = 0f;
			flashing = false;
		}
	}

	public virtual void Explosion(int damage, float xForce, Vector3 xOrigin, float xRadius, float xDepth)
	{
		// Quadratic falloff: radius 4, distance 2 gives (16 - 4) / 16 = 0.75, so 40 damage becomes
		// 30; any hit inside the radius does at least 1, and none at or beyond it.
		float sqrDistance = (thisTransform.position - xOrigin).sqrMagnitude;
		float sqrRadius = xRadius * xRadius;
		float falloff = sqrRadius - sqrDistance;
		if (!(falloff <= 0f))
		{
			falloff /= sqrRadius;
			ApplyDamage(Mathf.Max(1, Mathf.RoundToInt(falloff * (float)damage)), xForce, xOrigin, xRadius, xDepth);
		}
	}

	/// <summary>
	/// Over inTime freezeT eases from startT down to 0, then over outTime back up to 1; speed
	/// follows Mathf.Lerp(frac, 1, freezeT), so frac 0.2 means 20% speed at the deepest point.
	/// startTime lets a freeze resume partway, and a newer call ends this one.
	/// </summary>
	public virtual System.Collections.IEnumerator Freeze(float frac, float inTime, float outTime, float startTime, float startT)
	{
		if (freezable)
		{
			freezeInfo.frozen = true;
			freezeRoutineIndex++;
			int callIndex = freezeRoutineIndex;
			freezeInfo.frac = frac;
			freezeInfo.inTime = inTime;
			freezeInfo.outTime = outTime;
			freezeInfo.timer = startTime;
			float totalTime = inTime + outTime;
			while (!(freezeInfo.timer >= totalTime))
			{
				if (callIndex != freezeRoutineIndex)
				{
					yield break;
				}
				freezeInfo.timer = freezeInfo.timer + Time.deltaTime;
				if (!(freezeInfo.timer >= inTime))
				{
					freezeInfo.freezeT = startT * RenteRa.EasyEase(Mathf.InverseLerp(inTime, 0f, freezeInfo.timer));
				}
				else
				{
					freezeInfo.freezeT = RenteRa.EasyEase(Mathf.InverseLerp(inTime, totalTime, freezeInfo.timer));
				}
				if (objectAlive)
				{
					freezeRelSpeed = Mathf.Lerp(frac, 1f, freezeInfo.freezeT);
					SetAnimationSpeed();
				}
				yield return new WaitForFixedUpdate();
			}
			// Only the latest call clears the frozen state and restores the colours.
			if (callIndex == freezeRoutineIndex)
			{
				freezeInfo.frozen = false;
				UpdateFreezeColor();
			}
		}
	}

	public virtual void UpdateAnimation(bool state)
	{
		if (instAnimation)
		{
			if (state)
			{
				instAnimation.Play();
			}
			else
			{
				instAnimation.Stop();
			}
		}
	}

	public virtual void SetAnimationSpeed()
	{
		if (instAnimation)
		{
			foreach (AnimationState state in instAnimation)
			{
				state.speed = animToSpeedRatio * freezeRelSpeed * moveSpeed;
			}
		}
	}

	/// <summary>
	/// A repeat call only updates the shared timing, so the loop that is already running picks up
	/// the new duration and interval; a new damage value also starts a colour change. E.g. duration
	/// 3, interval 1, timer 0 ticks at 0, 1 and 2 seconds.
	/// </summary>
	public virtual System.Collections.IEnumerator Poison(float duration, float interval, int damage, Material mat, float timer)
	{
		if (poisonInfo.damage != damage)
		{
			poisonInfo.damage = damage;
			changePoisonColorIndex++;
			StartCoroutine_Auto(ChangePoisonColor(mat, changePoisonColorIndex));
		}
		poisonInfo.timer = timer;
		poisonInfo.poisonTime = duration;
		poisonInfo.interval = interval;
		poisonInfo.poisonMat = mat;
		if (!poisonInfo.poisoned)
		{
			poisonInfo.poisoned = true;
			poisonEmitter.emit = true;
			while (!(poisonInfo.timer >= poisonInfo.poisonTime) && objectAlive)
			{
				ApplyDamage(poisonInfo.damage, 0f, thisTransform.position, 0f, 0f);
				float intervalTimer = 0f;
				while (intervalTimer < poisonInfo.interval)
				{
					intervalTimer += Time.deltaTime;
					yield return new WaitForFixedUpdate();
				}
				// The timer advances by the interval, not by measured time.
				poisonInfo.timer = poisonInfo.timer + poisonInfo.interval;
			}
			if (objectAlive)
			{
				poisonInfo.poisoned = false;
				poisonEmitter.emit = false;
			}
		}
	}

	/// <summary>
	/// Each frame lerps from the material's current state toward newMat, so the blend compounds; a
	/// newer change or Destroyed stops it by raising the index.
	/// </summary>
	public virtual System.Collections.IEnumerator ChangePoisonColor(Material newMat, int callIndex)
	{
		float timer = 0f;
		while (!(timer >= poisonTransitionTime) && callIndex == changePoisonColorIndex)
		{
			timer += Time.deltaTime;
			float t = Mathf.InverseLerp(0f, poisonTransitionTime, timer);
			poisonMaterial.Lerp(poisonMaterial, newMat, t);
			yield return null;
		}
	}

	/// <summary>
	/// objectAlive is cleared first so running coroutines stop acting; the light moves to the
	/// graphics to fade there, and the saved position goes to the credit and after-event calls
	/// after the body moves away.
	/// </summary>
	public virtual void Destroyed(int credit, bool afterDestroyed, bool playKillSound)
	{
		objectAlive = false;
		changePoisonColorIndex++;
		childLight.transform.parent = graphicsTransform;
		StartCoroutine_Auto(FadeOutLight(childLight.intensity));
		if (playKillSound && killSound)
		{
			sceneControllerScript.PlayAudioClip(killSound, thisTransform.position, sceneControllerScript.GetVolumeFromPitch(killPitch), killPitch, gameControllerScript.maxAudioDistance, priorityAudio);
		}
		if (turning)
		{
			graphicsTransform.parent = null;
		}
		Vector3 position = thisTransform.position;
		thisTransform.position = thisTransform.position + 2f * colliderOffset;
		sceneControllerScript.sc.StartCoroutine_Auto(sceneControllerScript.sc.AdjustCredit(credit, position, true, false));
		if (afterDestroyed)
		{
			UnityRuntimeServices.Invoke(bastoidBehavior, "AfterDestroyedEvent", new object[2] { position, thisTransform.rotation }, typeof(MonoBehaviour));
		}
		StartCoroutine_Auto(CleanUp());
	}

	/// <summary>
	/// If the behavior is not running, freeze and flash end at once; otherwise they may continue
	/// while this waits for the light fade and the behavior, plus two fixed steps, before
	/// destroying the copies and objects.
	/// </summary>
	public virtual System.Collections.IEnumerator CleanUp()
	{
		healthbar.CleanUp();
		healthbar = null;
		UnityRuntimeServices.Invoke(bastoidBehavior, "CleanUp", new object[0], typeof(MonoBehaviour));
		if (!RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(bastoidBehavior, "running")))
		{
			freezeRoutineIndex++;
			freezeInfo.frozen = false;
			flashColorIndex++;
			flashing = false;
		}
		poisonEmitter.emit = false;
		while (fadingLight || RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(bastoidBehavior, "running")))
		{
			yield return null;
		}
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		Object.Destroy(currentMaterial);
		Object.Destroy(currentOriginalMaterial);
		Object.Destroy(currentFreezeMaterial);
		Object.Destroy(poisonMaterial);
		Object.Destroy(instGraphicsObj);
		Object.Destroy(gameObject);
	}

	/// <summary>
	/// Eases intensity from its starting value to zero over fadeTime; fadingLight holds CleanUp
	/// until it ends.
	/// </summary>
	public virtual System.Collections.IEnumerator FadeOutLight(float currentIntensity)
	{
		fadingLight = true;
		float timer = 0f;
		while (timer < fadeTime)
		{
			timer += Time.deltaTime;
			float t = Mathf.InverseLerp(fadeTime, 0f, timer);
			childLight.intensity = currentIntensity * RenteRa.EaseIn(t);
			yield return null;
		}
		fadingLight = false;
	}

	public virtual System.Collections.IEnumerator FadeInLight(float currentIntensity)
	{
		// Faster enemies fade in sooner, e.g. 0.7 / 5 = 0.14 s; it stops early if the enemy dies.
		float duration = spawnFadeInLength / moveSpeed;
		float timer = 0f;
		while (!(timer >= duration) && objectAlive)
		{
			timer += Time.deltaTime;
			childLight.intensity = currentIntensity * Mathf.InverseLerp(0f, duration, timer);
			yield return null;
		}
	}

	/// <summary>
	/// Both factors equal 1 at an input of 1. Speed 2 gives exp(-1) = 0.37 and 0.5 gives 2; spacing
	/// 4 gives 0.5 ln 4 + 1 = 1.69 and 0.25 gives 0.5. Inputs at or below float.Epsilon use 1.
	/// </summary>
	public static float AdjustedHP(float @base, float d, float v, float relDifficulty)
	{
		float speedFactor;
		float spacingFactor;
		if (v > 1f)
		{
			speedFactor = Mathf.Exp(1f - v);
		}
		else if (v > float.Epsilon)
		{
			speedFactor = 1f / v;
		}
		else
		{
			speedFactor = 1f;
		}
		if (d > 1f)
		{
			spacingFactor = spacingPower * Mathf.Log(d) + 1f;
		}
		else if (d > float.Epsilon)
		{
			spacingFactor = Mathf.Pow(d, spacingPower);
		}
		else
		{
			spacingFactor = 1f;
		}
		return relDifficulty * @base * spacingFactor * speedFactor;
	}

	public virtual int NumberOfBastoids(bool random)
	{
		int count = numberBastoids;
		if (random)
		{
			// Random spread is up to half the count either way, e.g. 20 gives 10 to 30; the result
			// is at least 1.
			count += Mathf.RoundToInt(UnityEngine.Random.Range(-0.5f, 0.5f) * (float)count);
		}
		return Mathf.Max(1, count);
	}

	public virtual void ShowIndicator(bool state)
	{
		if (healthbar)
		{
			healthbar.StartCoroutine_Auto(healthbar.ShowIndicator(state));
		}
	}

	public virtual void Main()
	{
	}
}
