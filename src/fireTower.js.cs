/*
 * A tower that turns its gun toward enemies and burns every live one inside a narrow horizontal
 * cone, with a first-person mode that lobs fireballs instead. UpdateTargets picks the nearest live
 * enemy, and AutoControl then starts either LockOnTarget, which aims and starts FireWhenReady, or
 * Idle, which turns the gun toward the maze start and waits. FireWhenReady fades the flame in
 * through FireEffects and then repeats Shot while the target lives. Most coroutines carry a call
 * index copied from a counter field; incrementing that counter makes running copies exit at their
 * next check, so each restart bumps the counter and then starts a new copy. MouseLook switches
 * between the automatic chain and the manual chain of ManualControl, ClickToExit and
 * AimerPosition, and the shared attacking flag keeps shots from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class fireTowerScript : basicTowerScript
{
	/// <summary>
	/// Chance per target hit, compared with Random.value in Shot; at 0.1 about one hit in ten
	/// spawns the critical object instead of dealing ordinary damage.
	/// </summary>
	public float instantKillProb = 0.1f;

	/// <summary>
	/// Multiplier on the damage matrix entry, passed to the critical object.
	/// </summary>
	public int instantKillRatio = 100;

	/// <summary>
	/// Half-width in degrees of the horizontal firing cone; a target 20 or more degrees off the
	/// gun's flattened forward is skipped.
	/// </summary>
	public float coneHalfAngle = 20f;

	public float tiltAngle;

	public float forwardLook = 1f;

	/// <summary>
	/// Fade speed in intensity units per real second, so at 1 a full fade takes one second;
	/// FireWhenReady also starts the fade 1/fireFadeRate seconds before the turn ends.
	/// </summary>
	public float fireFadeRate = 1f;

	/// <summary>
	/// Copied into currentRestDelay only after Start's first frame, so an Idle started during Start
	/// gets RandomPause(0).
	/// </summary>
	public float restDelay = 5f;

	public float shakeVelocity = 0.3f;

	public float shakeTime = 0.3f;

	public float fireForce = 10f;

	public float explosionRadius = 3f;

	public float explosionDepth;

	/// <summary>
	/// Manual cooldown in multiples of this tower's attack interval; 10 with an interval of 0.5
	/// gives 5 seconds.
	/// </summary>
	public float relManualInterval = 10f;

	public float initialVelocity = 10f;

	public float elevAngle = 10f;

	public Transform gun;

	public Transform ghost;

	public Light fireLight;

	public ParticleEmitter fireEmitter;

	public ParticleEmitter pilotEmitter;

	public bool isUpgrade;

	public accelLookScript accelLookInstance;

	public GameObject fireCritObject;

	public GameObject fireManualObject;

	public Transform aimTransform;

	public Renderer aimRenderer;

	public GameObject aimCollider;

	public GameObject towerSourceObject;

	public AudioClip towerSourceClip;

	public float towerSourcePitch = 1f;

	public scrollingTextureScript aimScrollControl;

	/// <summary>
	/// Nearest live target chosen by UpdateTargets, or null when none is in range.
	/// </summary>
	private Pathwalk lastEnemy;

	private float lightIntensity;

	private Pathwalk[] targetsInRange;

	private bool fpsControls;

	/// <summary>
	/// lastEnemy from before the latest UpdateTargets; AutoControl compares the two to avoid
	/// restarting aim on an unchanged target.
	/// </summary>
	private Pathwalk previousTarget;

	/// <summary>
	/// Generation counters for the coroutine families; see how AutoControl and MouseLook bump them
	/// before restarting.
	/// </summary>
	private int fireWhenReadyIndex;

	private int lockOnTargetIndex;

	private int idleIndex;

	private int fireEffectsIndex;

	private int manualControlIndex;

	private float fireVolume;

	/// <summary>
	/// Shared 0 to 1 flame level, so a fade-out can pick up where an interrupted fade-in stopped;
	/// it may overshoot and is clamped when applied.
	/// </summary>
	private float fireIntensity;

	private float currentRestDelay;

	/// <summary>
	/// Pitch applied while aiming automatically; ReturnTiltAngle eases it back after manual
	/// control.
	/// </summary>
	private float currentTiltAngle;

	/// <summary>
	/// True while a Shot or ManualShot cooldown runs; both loops test it so no new shot starts
	/// early.
	/// </summary>
	private bool attacking;

	private AudioSource towerAudio;

	private bool fireEffects;

	private float manualInterval;

	/// <summary>
	/// World launch velocity, recomputed each frame by AimerPosition and handed to each manual
	/// fireball.
	/// </summary>
	private Vector3 velocityVec;

	private float maxAlpha;

	private Material aimMaterial;

	private Color aimColor;

	private int aimerPositionIndex;

	private Transform aimColliderTransform;

	private Vector3 localVelVec;

	/// <summary>
	/// Angular speeds in radians per second: the turn time is PI times the fraction of 180 degrees
	/// divided by one of these.
	/// </summary>
	public static float minIdleAngVel = 1f;

	public static float minAttackAngVel = 2f;

	public static float maxAngVel = 4.5f;

	public static float relAngVel = 1.5f;

	public static float aimerOffset = 0.2f;

	public virtual IEnumerator Start()
	{
		// Caches the authored light intensity and volume as the full-strength values, then
		// silences both until FireEffects fades them in.
		enemyList = new UnityScript.Lang.Array();
		lightIntensity = fireLight.intensity;
		towerAudio = audio;
		fireVolume = towerAudio.volume;
		towerAudio.volume = 0f;
		fireLight.intensity = 0f;
		fireLight.enabled = false;
		fireEmitter.emit = false;
		pilotEmitter.emit = true;
		fireIntensity = 0f;
		fireEffects = false;
		fpsControls = false;
		currentTiltAngle = tiltAngle;
		if (isUpgrade)
		{
			// An upgrade starts at the rotation SellTower saved, so the new gun does not jump.
			gun.localRotation = upgradeButtonScript.lastLocalRotation;
		}
		fireWhenReadyIndex = 0;
		lockOnTargetIndex = 0;
		idleIndex = 0;
		fireEffectsIndex = 0;
		manualControlIndex = 0;
		attacking = false;
		currentRestDelay = 0f;
		manualInterval = relManualInterval * Damage.attackInterval[attackNumber];
		// Clones the shared aim material so fading this tower's marker does not alter other
		// renderers using the shared one; SellTower destroys the clone.
		aimMaterial = (Material)UnityEngine.Object.Instantiate(aimRenderer.sharedMaterial);
		aimRenderer.material = aimMaterial;
		aimRenderer.enabled = false;
		aimScrollControl.theMaterial = aimMaterial;
		aimScrollControl.enabled = false;
		// The authored tint alpha becomes maxAlpha, the marker's full opacity for SetTransparency,
		// and the marker starts hidden.
		aimColor = aimMaterial.GetColor("_TintColor");
		maxAlpha = aimColor.a;
		aimColor.a = 0f;
		aimMaterial.SetColor("_TintColor", aimColor);
		aimColliderTransform = aimCollider.transform;
		aimColliderTransform.parent = base.transform;
		aimCollider.active = false;
		aimerPositionIndex = 0;
		// Unit launch direction in the local y-z plane raised by elevAngle; 10 degrees gives about
		// (0, 0.174, 0.985).
		localVelVec = new Vector3(0f, Mathf.Sin(Mathf.Deg2Rad * elevAngle), Mathf.Cos(Mathf.Deg2Rad * elevAngle));
		UpdateTargets();
		yield return null;
		currentRestDelay = restDelay;
	}

	/// <summary>
	/// With attackOrLook true it aims at lastEnemy with prediction and starts FireWhenReady; false
	/// only watches enemyListScript.lastEnemy and returns to Idle when that target is gone. It
	/// computes a turn time, eases the gun over it, then tracks until the target dies or a newer
	/// call bumps lockOnTargetIndex.
	/// </summary>
	public virtual IEnumerator LockOnTarget(bool attackOrLook, int callIndex)
	{
		float rotationTime = default(float);
		float curMinAngVel = default(float);
		float curForwardLook = default(float);
		Pathwalk theTarget = null;
		if (attackOrLook)
		{
			theTarget = lastEnemy;
			curMinAngVel = minAttackAngVel;
			curForwardLook = forwardLook;
		}
		else
		{
			theTarget = enemyListScript.lastEnemy;
			curMinAngVel = minIdleAngVel;
			curForwardLook = 0f;
		}
		if (theTarget)
		{
			if (theTarget.objectAlive)
			{
				Vector3 targetDir = theTarget.thisTransform.position - gun.position;
				float targetDistance = targetDir.magnitude;
				// A zero distance sets rotationTime to -1, which skips the easing loop and goes
				// straight to tracking; FireWhenReady then waits zero seconds.
				if (!(targetDistance <= float.Epsilon))
				{
					if (attackOrLook)
					{
						towerInfo.AimUsingPrediction(ghost, theTarget, forwardLook);
					}
					else
					{
						ghost.LookAt(theTarget.thisTransform);
					}
					// ghost is a scratch transform holding the desired rotation; the gun eases
					// toward it.
					ghost.eulerAngles = new Vector3(tiltAngle, ghost.eulerAngles.y, 0f);
					// Fraction of a half turn separating the gun from the desired aim before
					// easing, so a 90 degree gap gives 0.5.
					float relAngle = RenteRa.EaseOut(RenteRa.oneOverOneEighty * Quaternion.Angle(gun.localRotation, ghost.localRotation));
					float targetAngVel = theTarget.currentSpeed / targetDistance;
					// The tower turns 1.5 times the target's angular speed, clamped; a target at
					// speed 2 and distance 4 gives 0.5, and 0.75 is raised to the minimum of 2
					// when attacking.
					float towerAngVel = Mathf.Clamp(relAngVel * targetAngVel, curMinAngVel, maxAngVel);
					Vector3 localTargetVel = gun.InverseTransformDirection(theTarget.WorldVelocity());
					// With the target's velocity along the gun's forward the speeds add; otherwise
					// alpha decides between chasing at the speed difference and going the long way
					// round at the sum.
					if (!(localTargetVel.z <= 0f))
					{
						rotationTime = Mathf.PI * relAngle / (targetAngVel + towerAngVel);
					}
					else
					{
						float alpha = (towerAngVel - targetAngVel) / towerAngVel;
						// With tower 2 and target 0.5, alpha is 0.75: a relAngle under 0.75 uses
						// PI*relAngle/1.5, a larger one PI*(2-relAngle)/2.5.
						rotationTime = ((!(alpha <= relAngle)) ? (Mathf.PI * relAngle / (towerAngVel - targetAngVel)) : (Mathf.PI * (2f - relAngle) / (towerAngVel + targetAngVel)));
					}
				}
				else
				{
					rotationTime = -1f;
				}
				if (attackOrLook)
				{
					// Passing the turn time lets the flame fade in before the gun arrives.
					StartCoroutine_Auto(FireWhenReady(rotationTime, fireWhenReadyIndex));
				}
				float timer = 0f;
				while (!(timer >= rotationTime) && !fpsControls && callIndex == lockOnTargetIndex)
				{
					if (theTarget)
					{
						if (!theTarget.objectAlive)
						{
							if (!attackOrLook)
							{
								StartCoroutine_Auto(Idle(true, idleIndex));
							}
							yield break;
						}
						timer += Time.deltaTime;
						float t = Mathf.InverseLerp(0f, rotationTime, timer);
						// The look-ahead shrinks from forwardLook plus rotationTime toward
						// forwardLook as t reaches 1, aiming where the target will be when the
						// turn ends.
						towerInfo.AimUsingPrediction(ghost, theTarget, curForwardLook + rotationTime * RenteRa.EaseIn(1f - t));
						ghost.eulerAngles = new Vector3(currentTiltAngle, ghost.eulerAngles.y, 0f);
						// Lerps from the current rotation with a growing factor, so at t of 1 the
						// gun lands exactly on ghost.
						gun.localRotation = Quaternion.Lerp(gun.localRotation, ghost.localRotation, RenteRa.EasyEase(t));
						yield return new WaitForFixedUpdate();
						continue;
					}
					if (!attackOrLook)
					{
						StartCoroutine_Auto(Idle(true, idleIndex));
					}
					yield break;
				}
				if (attackOrLook)
				{
					// Attack tracking re-aims the gun directly with prediction each physics step;
					// a lost target just ends it, leaving the next choice to UpdateTargets.
					while (!fpsControls && callIndex == lockOnTargetIndex)
					{
						if (theTarget)
						{
							if (!theTarget.objectAlive)
							{
								yield break;
							}
							towerInfo.AimUsingPrediction(gun, theTarget, forwardLook);
							gun.eulerAngles = new Vector3(currentTiltAngle, gun.eulerAngles.y, 0f);
							yield return new WaitForFixedUpdate();
							continue;
						}
						yield break;
					}
					yield break;
				}
				// Look tracking follows the target without prediction and falls back to Idle when
				// it is lost.
				while (!fpsControls && callIndex == lockOnTargetIndex)
				{
					if (theTarget)
					{
						if (!theTarget.objectAlive)
						{
							StartCoroutine_Auto(Idle(true, idleIndex));
							yield break;
						}
						gun.LookAt(theTarget.thisTransform);
						gun.eulerAngles = new Vector3(currentTiltAngle, gun.eulerAngles.y, 0f);
						yield return new WaitForFixedUpdate();
						continue;
					}
					StartCoroutine_Auto(Idle(true, idleIndex));
					yield break;
				}
				yield break;
			}
			if (!attackOrLook)
			{
				StartCoroutine_Auto(Idle(true, idleIndex));
			}
			yield break;
		}
		if (!attackOrLook)
		{
			StartCoroutine_Auto(Idle(true, idleIndex));
		}
	}

	public virtual IEnumerator FireWhenReady(float rotTime, int callIndex)
	{
		// Waits rotTime minus the fade time, floored at zero; rotTime 1.5 at rate 1 waits 0.5
		// seconds so the fade ends as the aim arrives.
		yield return new WaitForSeconds(Mathf.Max(0f, rotTime - 1f / fireFadeRate));
		if (!fpsControls && callIndex == fireWhenReadyIndex)
		{
			// Waiting on FireEffects holds the first Shot until the fade-in has run.
			yield return StartCoroutine_Auto(FireEffects(true));
		}
		while (!fpsControls && callIndex == fireWhenReadyIndex)
		{
			if (lastEnemy)
			{
				if (lastEnemy.objectAlive && !attacking)
				{
					yield return StartCoroutine_Auto(Shot());
				}
				else
				{
					yield return new WaitForFixedUpdate();
				}
			}
			else
			{
				yield return new WaitForFixedUpdate();
			}
		}
	}

	public override void MouseLook(bool state)
	{
		// Returning on an unchanged state keeps counters from being bumped and coroutines from
		// being started twice.
		if (fpsControls == state)
		{
			return;
		}
		fpsControls = state;
		pilotEmitter.emit = !state;
		accelLookInstance.MouseLook(state);
		manualControlIndex++;
		if (state)
		{
			// Bumping the automatic counters stops LockOnTarget, FireWhenReady and Idle before
			// manual control starts.
			lockOnTargetIndex++;
			fireWhenReadyIndex++;
			idleIndex++;
			StartCoroutine_Auto(FireEffects(false));
			StartCoroutine_Auto(ClickToExit(manualControlIndex));
			StartCoroutine_Auto(ManualControl(manualControlIndex));
		}
		else
		{
			StartCoroutine_Auto(ReturnTiltAngle(gun.eulerAngles.x, manualControlIndex));
			// Passing false forces a fresh LockOnTarget even for the same target, or an Idle with
			// no pause.
			AutoControl(false);
		}
	}

	public virtual IEnumerator ReturnTiltAngle(float startAngle, int callIndex)
	{
		// eulerAngles.x lies in 0 to 360; anything above 270 is taken as negative, so 350 becomes
		// -10 and the tilt eases the short way.
		if (!(startAngle <= 270f))
		{
			startAngle -= 360f;
		}
		float relAngle = RenteRa.oneOverOneEighty * Mathf.Abs(startAngle - tiltAngle);
		float rotationTime = Mathf.PI * RenteRa.EaseOut(relAngle) / minAttackAngVel;
		float timer = 0f;
		while (!(timer >= rotationTime) && callIndex == manualControlIndex)
		{
			// Real time and a per-frame yield keep this running while paused; the gun is written
			// directly only when paused, since otherwise the aiming coroutines apply
			// currentTiltAngle.
			timer += gameControllerScript.realTimeDelta;
			float t = Mathf.InverseLerp(0f, rotationTime, timer);
			currentTiltAngle = Mathf.Lerp(startAngle, tiltAngle, RenteRa.EasyEase(t));
			if (gameControllerScript.gamePaused)
			{
				gun.eulerAngles = new Vector3(currentTiltAngle, gun.eulerAngles.y, 0f);
			}
			yield return null;
		}
	}

	public virtual IEnumerator ManualControl(int callIndex)
	{
		angleIndicatorScript.ai.StartOscillateCharge();
		while (fpsControls && callIndex == manualControlIndex)
		{
			if (Input.GetButton("Fire1"))
			{
				// A held button fires repeatedly, but the press frame is skipped when
				// accelLookScript.exit is set, leaving that click to ClickToExit.
				if (!Input.GetButtonDown("Fire1") || !accelLookScript.exit)
				{
					if (!attacking && !gameControllerScript.gamePaused)
					{
						// Waiting on ManualShot blocks the loop for the whole cooldown.
						yield return StartCoroutine_Auto(ManualShot());
						continue;
					}
				}
			}
			yield return null;
		}
	}

	public virtual IEnumerator ManualShot()
	{
		attacking = true;
		angleIndicatorScript.ai.StartCoroutine_Auto(angleIndicatorScript.ai.UpdateCharge(manualInterval));
		// The fireball starts at the first-person camera position with the velocity AimerPosition
		// last computed.
		GameObject instObject = (GameObject)UnityEngine.Object.Instantiate(fireManualObject, fpsTransform.position, Quaternion.identity);
		Fireball instFireball = (Fireball)instObject.GetComponent(typeof(Fireball));
		instFireball.StartCoroutine_Auto(instFireball.Initialize(relManualInterval, attackNumber, 1f / fireFadeRate, velocityVec));
		gameControllerScript.PlayOneShotDestroy(towerSourceClip, sceneControllerScript.GetVolumeFromPitch(towerSourcePitch), towerSourcePitch, towerSourceObject, 2);
		CameraShake.cs.StartCoroutine_Auto(CameraShake.cs.ShakeCamera(fpsTransform.position, shakeTime, shakeVelocity));
		yield return StartCoroutine_Auto(WaitForShotTime(manualInterval));
		attacking = false;
	}

	public virtual IEnumerator WaitForShotTime(float duration)
	{
		float timer = 0f;
		while (timer < duration)
		{
			// After WaitForFixedUpdate, Unity's deltaTime reads the fixed step, so this counts
			// game time and stalls while timeScale is zero.
			timer += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
	}

	public virtual IEnumerator ClickToExit(int callIndex)
	{
		// The aim collider exists only for the length of a manual session.
		aimCollider.active = true;
		while (fpsControls && callIndex == manualControlIndex)
		{
			if (Input.GetButtonDown("Fire1") && accelLookScript.exit)
			{
				sceneControllerScript.sc.StartCoroutine_Auto(sceneControllerScript.sc.ExitFirstPersonView());
			}
			yield return null;
		}
		aimCollider.active = false;
	}

	public virtual IEnumerator AimerPosition()
	{
		// A new call cancels any running copy; SetShader also bumps this counter to stop the loop.
		aimerPositionIndex++;
		int callIndex = aimerPositionIndex;
		while (callIndex == aimerPositionIndex)
		{
			velocityVec = initialVelocity * fpsTransform.TransformDirection(localVelVec);
			float grav = -2f * Physics.gravity.y;
			float v = 2f * velocityVec.y;
			// Time to fall to height zero: with a vertical speed of 0 from height 5 under gravity
			// 9.81 it is about 1.01 seconds, and the marker goes at the horizontal landing point.
			float tof = (v + Mathf.Sqrt(v * v + 4f * grav * fpsTransform.position.y)) / grav;
			aimTransform.position = fpsTransform.position + tof * velocityVec;
			Vector3 aimPosition = aimTransform.position;
			// The marker is lifted to a fixed height above the ground plane.
			aimPosition.y = aimerOffset;
			aimTransform.position = aimPosition;
			if (!gameControllerScript.gamePaused)
			{
				aimColliderTransform.position = aimTransform.position;
			}
			yield return null;
		}
	}

	public override void SetTransparency(float t, float tFPS, bool theFPSTower)
	{
		float alpha = default(float);
		// The first-person tower uses its own alpha, so it can fade differently from the rest.
		if (theFPSTower)
		{
			alpha = tFPS;
		}
		else
		{
			alpha = t;
		}
		int i = 0;
		int count = towerMaterials.Length;
		while (i < count)
		{
			Color color = towerMaterials[i].color;
			color.a = alpha;
			towerMaterials[i].color = color;
			i++;
		}
		if (aimMaterial)
		{
			// The aim marker fades inversely to the tower: at alpha = 0 it shows at full maxAlpha, at
			// alpha = 1 it is hidden.
			aimColor.a = maxAlpha * RenteRa.EaseIn(1f - alpha);
			aimMaterial.SetColor("_TintColor", aimColor);
		}
	}

	public override void SetShader(bool fadeOut)
	{
		// Returning on an unchanged state keeps the prefix from being added twice or stripped from
		// a name without it.
		if (transparencyState == fadeOut)
		{
			return;
		}
		transparencyState = fadeOut;
		int i = 0;
		int count = towerMaterials.Length;
		while (i < count)
		{
			string shaderName = towerMaterials[i].shader.name;
			if (fadeOut)
			{
				towerMaterials[i].shader = Shader.Find("Transparent/" + shaderName);
			}
			else
			{
				// Strips the 12 characters of "Transparent/" added above, so materials must
				// currently carry that prefix.
				towerMaterials[i].shader = Shader.Find(shaderName.Substring(12));
			}
			i++;
		}
		// Only the tower whose grid index matches sceneControllerScript.indexG shows the aim
		// marker.
		if (gridIndex != sceneControllerScript.indexG)
		{
			return;
		}
		aimRenderer.enabled = transparencyState;
		aimScrollControl.enabled = transparencyState;
		if (!transparencyState)
		{
			// Hiding the marker also ends the running AimerPosition loop.
			aimerPositionIndex++;
		}
	}

	public virtual IEnumerator FireEffects(bool state)
	{
		float t = default(float);
		if (fireEffects == state)
		{
			// A request for the current state returns at once; otherwise the counter lets a later
			// call interrupt this fade midway.
			yield break;
		}
		fireEffects = state;
		fireEffectsIndex++;
		int callIndex = fireEffectsIndex;
		if (state)
		{
			towerAudio.Play();
			fireEmitter.emit = true;
			fireLight.enabled = true;
			while (fireIntensity < 1f && callIndex == fireEffectsIndex)
			{
				// Real time drives the fade, so at rate 1 and 60 frames per second it takes about
				// 60 frames.
				fireIntensity += fireFadeRate * gameControllerScript.realTimeDelta;
				t = Mathf.Clamp01(fireIntensity);
				fireLight.intensity = lightIntensity * t;
				towerAudio.volume = fireVolume * t;
				yield return null;
			}
		}
		else
		{
			while (fireIntensity > 0f && callIndex == fireEffectsIndex)
			{
				fireIntensity -= fireFadeRate * gameControllerScript.realTimeDelta;
				t = Mathf.Clamp01(fireIntensity);
				fireLight.intensity = lightIntensity * t;
				towerAudio.volume = fireVolume * t;
				yield return null;
			}
			// Emitter, light and audio are shut off only if no newer fade took over.
			if (callIndex == fireEffectsIndex)
			{
				fireEmitter.emit = false;
				fireLight.enabled = false;
				towerAudio.Stop();
			}
		}
	}

	public virtual IEnumerator Idle(bool delay, int callIndex)
	{
		if (delay)
		{
			// The random pause is based on currentRestDelay, which is zero until Start's first
			// frame has passed.
			yield return new WaitForSeconds(RenteRa.RandomPause(currentRestDelay));
		}
		if (fpsControls || callIndex != idleIndex)
		{
			yield break;
		}
		if (enemyListScript.lastEnemy)
		{
			if (enemyListScript.lastEnemy.objectAlive)
			{
				// A live enemy hands control to LockOnTarget in look mode.
				StartCoroutine_Auto(LockOnTarget(false, lockOnTargetIndex));
				yield break;
			}
		}
		// With no live enemy the gun turns toward the maze start marker at idle speed.
		ghost.LookAt(sceneControllerScript.mazeInfo.startMarkerTransform.position);
		ghost.eulerAngles = new Vector3(tiltAngle, ghost.eulerAngles.y, 0f);
		float relAngle = RenteRa.oneOverOneEighty * Quaternion.Angle(gun.localRotation, ghost.localRotation);
		float rotationTime = Mathf.PI * RenteRa.EaseOut(relAngle) / minIdleAngVel;
		float timer = 0f;
		while (!(timer >= rotationTime) && !fpsControls && callIndex == idleIndex)
		{
			timer += Time.deltaTime;
			float t = Mathf.InverseLerp(0f, rotationTime, timer);
			gun.localRotation = Quaternion.Lerp(gun.localRotation, ghost.localRotation, RenteRa.EasyEase(t));
			ghost.eulerAngles = new Vector3(currentTiltAngle, ghost.eulerAngles.y, 0f);
			yield return new WaitForFixedUpdate();
		}
		// Waits until a live enemy appears, then restarts Idle without a delay, which hands over to
		// LockOnTarget.
		while ((enemyListScript.lastEnemy == null || !enemyListScript.lastEnemy.objectAlive) && !fpsControls && callIndex == idleIndex)
		{
			yield return new WaitForFixedUpdate();
		}
		if (!fpsControls && callIndex == idleIndex)
		{
			StartCoroutine_Auto(Idle(false, idleIndex));
		}
	}

	public virtual IEnumerator Shot()
	{
		// Takes the array reference once, so a new array from UpdateTargets during this pass is
		// not seen; every live target in the cone is hit, not only lastEnemy.
		Pathwalk[] targets = targetsInRange;
		int targetCount = targets.Length;
		int index = 0;
		while (index < targetCount)
		{
			if (targets[index] && targets[index].objectAlive)
			{
				Vector3 targetDir = targets[index].thisTransform.position - gun.position;
				targetDir.y = 0f;
				Vector3 gunDir = gun.TransformDirection(Vector3.forward);
				gunDir.y = 0f;
				float targetAngle = Vector3.Angle(gunDir, targetDir);
				if (!(targetAngle >= coneHalfAngle))
				{
					attacking = true;
					// One row per enemy damage number, one column per tower: 4 towers, damage
					// number 2 and attack number 1 give index 9.
					int damageIndex = sceneControllerScript.numTowers * targets[index].damageNumber + attackNumber;
					if (!(UnityEngine.Random.value >= instantKillProb))
					{
						GameObject instObj = (GameObject)UnityEngine.Object.Instantiate(fireCritObject, targets[index].thisTransform.position, Quaternion.identity);
						fireCriticalScript instCritFire = (fireCriticalScript)instObj.GetComponent(typeof(fireCriticalScript));
						instCritFire.Initialize(targets[index], instantKillRatio * Damage.damageMatrix[damageIndex]);
					}
					else
					{
						targets[index].ApplyDamage(Damage.damageMatrix[damageIndex], fireForce, gun.position, explosionRadius, explosionDepth);
					}
				}
			}
			index++;
		}
		// Only a hit starts the cooldown; a miss yields one physics step so FireWhenReady's loop
		// cannot spin within a frame.
		if (attacking)
		{
			float timer = 0f;
			while (timer < Damage.attackInterval[attackNumber])
			{
				timer += Time.deltaTime;
				yield return new WaitForFixedUpdate();
			}
			attacking = false;
		}
		else
		{
			yield return new WaitForFixedUpdate();
		}
	}

	public override void UpdateTargets()
	{
		previousTarget = lastEnemy;
		targetsInRange = enemyListScript.GenerateAliveList(enemyList);
		int targetCount = targetsInRange.Length;
		if (targetCount == 0)
		{
			lastEnemy = null;
		}
		else if (targetCount == 1)
		{
			lastEnemy = targetsInRange[0];
		}
		else
		{
			// Squared distances skip the square root; the strict comparison keeps the earlier of
			// two equally near targets.
			float minSqrDistance = 1000000f;
			float sqrDistance = default(float);
			int i = 0;
			while (i < targetCount)
			{
				sqrDistance = (targetsInRange[i].thisTransform.position - gun.position).sqrMagnitude;
				if (!(sqrDistance >= minSqrDistance))
				{
					minSqrDistance = sqrDistance;
					lastEnemy = targetsInRange[i];
				}
				i++;
			}
		}
		// During manual control the list still updates, but aiming is left alone.
		if (!fpsControls)
		{
			AutoControl(true);
		}
	}

	public virtual void AutoControl(bool delay)
	{
		// No target fades the flame, stops aiming and sends the tower to Idle.
		if (lastEnemy == null)
		{
			StartCoroutine_Auto(FireEffects(false));
			lockOnTargetIndex++;
			fireWhenReadyIndex++;
			idleIndex++;
			StartCoroutine_Auto(Idle(delay, idleIndex));
		}
		else if (!(lastEnemy == previousTarget) || !delay)
		{
			StartCoroutine_Auto(FireEffects(false));
			lockOnTargetIndex++;
			fireWhenReadyIndex++;
			idleIndex++;
			StartCoroutine_Auto(LockOnTarget(true, lockOnTargetIndex));
		}
	}

	public override IEnumerator SellTower(bool upgrade)
	{
		// Stops the automatic coroutines, then waits until the fade-out has switched the light
		// off.
		lockOnTargetIndex++;
		fireWhenReadyIndex++;
		idleIndex++;
		StartCoroutine_Auto(FireEffects(false));
		while (fireLight.enabled)
		{
			yield return null;
		}
		// Saved for an upgrade's Start to reuse, followed by freeing the grid slot.
		upgradeButtonScript.lastLocalRotation = gun.localRotation;
		sceneControllerScript.gridAvailable[gridIndex] = true;
		sceneControllerScript.SellSound(upgrade, base.transform.position, attackNumber);
		// The cloned material is destroyed explicitly along with the object.
		UnityEngine.Object.Destroy(aimMaterial);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public override void EnterFirstPersonView()
	{
		// Starts with a full charge and begins placing the aim marker.
		angleIndicatorScript.chargeLevel = 1f;
		pilotEmitter.emit = false;
		StartCoroutine_Auto(AimerPosition());
	}

	public override void Main()
	{
	}
}
