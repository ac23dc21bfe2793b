/*
 * Drives a first-person overlay made of GUITextures: a vertical angle marker, a charge bar with an
 * exit-charge alternative, and a lock-on crosshair that follows a target. Public methods start
 * coroutines that write shared fields (chargeLevel, attackChargeOsc, exitChargeOsc, lockOpacity),
 * and the Set*Color methods turn those fields into alpha, bar height and crosshair tint. Each
 * coroutine raises its own counter when it starts and keeps that value, so a newer run of the same
 * kind makes the older one stop at its next check. Awake must run first because it caches the
 * charge transform and derives the flashing constants.
 */
using System;
using UnityEngine;

[Serializable]
public class angleIndicatorScript : MonoBehaviour
{
	public float maxY;

	public float minY;

	public float maxOpacity;

	public float chargeOutTime;

	public float lockFadeInRate;

	public float lockFadeOutRate;

	public float flashingOmega;

	public Transform indTransform;

	public GUITexture indTex;

	public Transform crosshairTransform;

	public GUITexture crosshairTexture;

	public GUITexture exitChargeTexture;

	public GUITexture chargeTexture;

	public GUITexture frameTex;

	public float maxChargePos;

	public float maxChargeYScale;

	/// <summary>
	/// Set in Awake to the instance that woke most recently, so other code can reach it without a
	/// reference.
	/// </summary>
	public static angleIndicatorScript ai;

	/// <summary>
	/// Written by UpdateCharge and clamped to 0..1, then read by SetAttackChargeColor for both the
	/// bar's alpha and its height.
	/// </summary>
	public static float chargeLevel;

	public static float xCritical = 0.63625f;

	/// <summary>
	/// Generation counters: a coroutine whose kept value no longer matches its counter has been
	/// replaced and leaves its loop.
	/// </summary>
	private int updateChargeIndex;

	private int oscillateAttackChargeIndex;

	private int oscillateExitChargeIndex;

	private float linearVelocity;

	private Pathwalk targetWalk;

	private bool lockedOn;

	private int trackTargetIndex;

	private int fadeLockIndex;

	private float attackChargeOsc;

	private float exitChargeOsc;

	private float lockOpacity;

	private float flashingAmplitude;

	private Transform chargeTransform;

	/// <summary>
	/// Per-frame copy of RenteRa.interpolationStart taken inside UpdateCharge, used for bar size
	/// while the alpha reads the live static.
	/// </summary>
	private bool currentInterpolationStart;

	public angleIndicatorScript()
	{
		this.maxY = 0.4f;
		this.minY = 0.2f;
		this.maxOpacity = 0.42f;
		this.chargeOutTime = 0.2f;
		this.lockFadeInRate = 2f;
		this.lockFadeOutRate = 1f;
		this.flashingOmega = 10f;
		this.maxChargePos = 0.55f;
		this.maxChargeYScale = 0.12f;
	}

	public virtual void Awake()
	{
		angleIndicatorScript.ai = this;
		// With maxOpacity 0.42 this is 0.08 / 0.42 ≈ 0.19, so a flash factor of 1.19 brings the
		// peak alpha to 0.42 × 1.19 ≈ 0.5.
		this.flashingAmplitude = (0.5f - this.maxOpacity) / this.maxOpacity;
		// About 1.21 per second, so returning from the largest offset of 0.19 takes about 0.157 s,
		// a quarter of the sine period 2π / 10.
		this.linearVelocity = 2f * this.flashingAmplitude * this.flashingOmega / 3.1415927f;
		this.updateChargeIndex = 0;
		this.oscillateAttackChargeIndex = 0;
		this.oscillateExitChargeIndex = 0;
		this.trackTargetIndex = 0;
		this.fadeLockIndex = 0;
		this.chargeTransform = this.chargeTexture.transform;
		this.SetTextureOpacity(0f);
		// The overlay starts hidden, and OnEnable resets the lock state each time it is shown
		// again.
		this.gameObject.SetActiveRecursively(false);
	}

	public virtual void OnEnable()
	{
		this.lockOpacity = 0;
		this.lockedOn = false;
		this.targetWalk = null;
		this.EnableLockOn(false);
	}

	public virtual void LateUpdate()
	{
		if (!sceneControllerScript.fpsView)
		{
			return;
		}
		this.exitChargeTexture.enabled = accelLookScript.exit;
		this.chargeTexture.enabled = !accelLookScript.exit;
		// Mathf.Lerp clamps relAngle to 0..1, so a relAngle of 0.5 puts the marker at y 0.3.
		float indicatorY = Mathf.Lerp(this.minY, this.maxY, accelLookScript.relAngle);
		Vector3 position = this.indTransform.position;
		position.y = indicatorY;
		this.indTransform.position = position;
	}

	public virtual System.Collections.IEnumerator UpdateCharge(float chargeTime)
	{
		// Raising this counter stops any running OscillateAttackCharge, which then eases the flash
		// factor back to 1.
		this.oscillateAttackChargeIndex++;
		this.updateChargeIndex++;
		int callIndex = this.updateChargeIndex;
		// Zero, negative or NaN durations fall back to one second.
		if (!(chargeTime >= float.Epsilon))
		{
			chargeTime = 1f;
		}
		// The middle breakpoint is capped at half the duration, so a 0.3 s charge uses 0.15
		// instead of chargeOutTime 0.2.
		float[] chargeCurve = RenteRa.PiecewiseParameters(0, 1f, Mathf.Min(this.chargeOutTime, 0.5f * chargeTime), 0, chargeTime, 1f);
		float timer = 0f;
		while (!(timer >= chargeTime) && callIndex == this.updateChargeIndex)
		{
			timer = timer + Time.deltaTime;
			angleIndicatorScript.chargeLevel = Mathf.Clamp01(RenteRa.InterpolatePiecewise(chargeCurve, timer));
			this.currentInterpolationStart = RenteRa.interpolationStart;
			yield return null;
		}
		// Only a run that was not superseded starts the flashing, under the counter value it
		// already raised at entry.
		if (callIndex == this.updateChargeIndex)
		{
			this.StartCoroutine_Auto(this.OscillateAttackCharge(this.oscillateAttackChargeIndex));
		}
	}

	public virtual void StartOscillateCharge()
	{
		// Exit and attack flashing use separate coroutines and separate counters, so both can run
		// at once.
		this.StartCoroutine_Auto(this.OscillateExitCharge());
		this.oscillateAttackChargeIndex++;
		this.StartCoroutine_Auto(this.OscillateAttackCharge(this.oscillateAttackChargeIndex));
	}

	public virtual System.Collections.IEnumerator OscillateExitCharge()
	{
		this.oscillateExitChargeIndex++;
		int callIndex = this.oscillateExitChargeIndex;
		float timer = 0f;
		while (sceneControllerScript.fpsView && callIndex == this.oscillateExitChargeIndex)
		{
			timer = timer + gameControllerScript.realTimeDelta;
			this.exitChargeOsc = 1f + this.flashingAmplitude * Mathf.Sin(this.flashingOmega * timer);
			yield return null;
		}
	}

	public virtual System.Collections.IEnumerator OscillateAttackCharge(int callIndex)
	{
		float timer = 0f;
		while (sceneControllerScript.fpsView && callIndex == this.oscillateAttackChargeIndex)
		{
			timer = timer + gameControllerScript.realTimeDelta;
			this.attackChargeOsc = 1f + this.flashingAmplitude * Mathf.Sin(this.flashingOmega * timer);
			yield return null;
		}
		// Once its run is cancelled or first-person view ends, the factor ramps linearly back
		// toward 1 from whichever side it stopped on.
		if (!(this.attackChargeOsc >= 1f))
		{
			while (this.attackChargeOsc < 1f)
			{
				this.attackChargeOsc = this.attackChargeOsc + this.linearVelocity * gameControllerScript.realTimeDelta;
				yield return null;
			}
		}
		else
		{
			while (this.attackChargeOsc > 1f)
			{
				this.attackChargeOsc = this.attackChargeOsc - this.linearVelocity * gameControllerScript.realTimeDelta;
				yield return null;
			}
		}
		// Removes the overshoot left by the last linear step.
		this.attackChargeOsc = 1f;
	}

	public virtual void SetTextureOpacity(float t)
	{
		Color frameColor = this.frameTex.color;
		frameColor.@a = t * this.maxOpacity;
		this.frameTex.color = frameColor;
		Color indColor = this.indTex.color;
		indColor.@a = t * this.maxOpacity;
		this.indTex.color = indColor;
		// The marker is shown only when fpsView and fpsTransitionComplete agree, either both true
		// or both false.
		this.indTex.enabled = sceneControllerScript.fpsView && sceneControllerScript.fpsTransitionComplete || !sceneControllerScript.fpsView && !sceneControllerScript.fpsTransitionComplete;
	}

	public virtual void SetTextureColor(Color col)
	{
		this.frameTex.color = col;
		this.indTex.color = col;
	}

	public virtual void SetAttackChargeColor(Color col)
	{
		float alpha = col.@a * this.attackChargeOsc * this.maxOpacity;
		if (RenteRa.interpolationStart)
		{
			col.@a = angleIndicatorScript.chargeLevel * alpha;
		}
		else
		{
			col.@a = alpha;
		}
		this.chargeTexture.color = col;
		if (this.chargeTransform)
		{
			// While the cached flag is set, the bar is drawn at full height and position.
			if (this.currentInterpolationStart)
			{
				Vector3 localScale = this.chargeTransform.localScale;
				localScale.y = this.maxChargeYScale;
				this.chargeTransform.localScale = localScale;
				Vector3 localPosition = this.chargeTransform.localPosition;
				localPosition.y = this.maxChargePos;
				this.chargeTransform.localPosition = localPosition;
				return;
			}
			float barYScale = this.maxChargeYScale * RenteRa.EasyEase(angleIndicatorScript.chargeLevel);
			Vector3 barScale = this.chargeTransform.localScale;
			barScale.y = barYScale;
			this.chargeTransform.localScale = barScale;
			Vector3 barPosition = this.chargeTransform.localPosition;
			// Shifting by half the change in height keeps position minus half the height at 0.55 −
			// 0.06 = 0.49, so the bar grows from a fixed lower edge.
			barPosition.y = this.maxChargePos + 0.5f * (barYScale - this.maxChargeYScale);
			this.chargeTransform.localPosition = barPosition;
		}
	}

	public virtual void SetExitChargeColor(Color col)
	{
		col.@a = col.@a * this.exitChargeOsc * this.maxOpacity;
		this.exitChargeTexture.color = col;
	}

	public virtual void SetLockColor(Color col)
	{
		Color color = col * Color.gray;
		// Color.gray halves the RGB values and keeps alpha, which is then replaced by a value
		// scaled by the eased lockOpacity.
		color.@a = 2f * col.@a * RenteRa.EaseIn(this.lockOpacity) * this.maxOpacity;
		this.crosshairTexture.color = color;
	}

	public virtual void EnableLockOn(object state)
	{
		this.crosshairTexture.enabled = Boo.Lang.Runtime.RuntimeServices.UnboxBoolean(state);
	}

	public virtual void LockOnTarget(Pathwalk newTarget)
	{
		// Tracking restarts only for a different target, but the fade-in restarts on every call
		// and cancels any fade-out in progress.
		if (newTarget != this.targetWalk)
		{
			this.targetWalk = newTarget;
			this.StartCoroutine_Auto(this.TrackTarget());
		}
		this.StartCoroutine_Auto(this.FadeLock(true));
	}

	public virtual void LockLost()
	{
		// Without an active lock there is nothing to fade, so repeated losses do nothing.
		if (this.lockedOn)
		{
			this.StartCoroutine_Auto(this.FadeLock(false));
		}
	}

	public virtual System.Collections.IEnumerator FadeLock(object state)
	{
		this.fadeLockIndex++;
		int callIndex = this.fadeLockIndex;
		// Set before fading, so that LockLost can cancel a lock that is still fading in.
		this.lockedOn = Boo.Lang.Runtime.RuntimeServices.UnboxBoolean(state);
		if (this.lockedOn)
		{
			this.EnableLockOn(true);
			while (!(this.lockOpacity >= 1f) && callIndex == this.fadeLockIndex)
			{
				// Not clamped, so the value can end slightly above 1. At a rate of 2, a fade from
				// 0 takes about 0.5 s.
				this.lockOpacity = this.lockOpacity + this.lockFadeInRate * gameControllerScript.realTimeDelta;
				yield return null;
			}
		}
		else
		{
			while (!(this.lockOpacity <= 0f) && callIndex == this.fadeLockIndex)
			{
				// At a rate of 1, a full fade-out takes about 1 s, and the value may end slightly
				// below 0.
				this.lockOpacity = this.lockOpacity - this.lockFadeOutRate * gameControllerScript.realTimeDelta;
				yield return null;
			}
			// Only a fade-out that was not cancelled clears the target, which also ends
			// TrackTarget at its next check, and hides the crosshair.
			if (callIndex == this.fadeLockIndex)
			{
				this.targetWalk = null;
				this.EnableLockOn(false);
			}
		}
	}

	public virtual System.Collections.IEnumerator TrackTarget()
	{
		this.trackTargetIndex++;
		int callIndex = this.trackTargetIndex;
		while (this.targetWalk && callIndex == this.trackTargetIndex)
		{
			// A dead target is dropped, and the loop condition then ends tracking on the next
			// pass.
			if (!this.targetWalk.objectAlive)
			{
				this.targetWalk = null;
			}
			else
			{
				// Viewport coordinates run from 0 to 1 across the screen, the same space as
				// GUITexture positions.
				this.crosshairTransform.position = sceneControllerScript.mainCamera.WorldToViewportPoint(this.targetWalk.thisTransform.position);
			}
			yield return null;
		}
	}

	public virtual void Main()
	{
	}
}
