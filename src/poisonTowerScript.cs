/*
 * Runs a poison tower that plays a "puff" animation and starts a poison coroutine on each live
 * enemy in its local list, either on its own or while the player aims in first person. Automatic
 * and manual loops are stopped by generation counters: MouseLook and UpdateTargets bump
 * autoControlIndex or manualControlIndex, and each loop exits once its captured index no longer
 * matches. Attack sets both attacking and puffing. puffing clears when the animation ends, and
 * attacking clears only when AttackInterval finishes. SellTower waits for an unfinished puff
 * before destroying the tower.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class poisonTowerScript : basicTowerScript
{
	public float poisonTime = 3.0f;
	public float poisonDelay = 0.2f;

	public float animRelTime = 0.5f;
	public float crossFadeTime = 0.1f;

	public Animation anim;

	public GameObject poison;

	public accelLookScript accelLookInstance;

	public Transform xAxis;
	public Transform xAxisMarker;

	private Pathwalk[] localEnemies;

	private bool	fpsControls;
	
	private bool	puffing;
	
	private Material poisonMaterial;

	private int manualControlIndex;
	private int autoControlIndex;

	private bool	attacking;

	/// <summary>
	/// Captured once in Start, so every poison effect spawns at the tower's starting position.
	/// </summary>
	private Vector3 instPosition;

	private float attackAnimLength;

	private int attackIntervalIndex;
	
	public virtual void Start()
	{
		enemyList = new UnityScript.Lang.Array();

		fpsControls = false;
		puffing  = false;
		attacking = false;

		instPosition = transform.position;

		poisonMaterial = poison.GetComponent<ParticleRenderer>().sharedMaterial;

		autoControlIndex = 0;
		manualControlIndex = 0;
		attackIntervalIndex = 0;

		anim["idle"].wrapMode = WrapMode.Loop;
		anim["idle"].layer = 0;

		anim["puff"].wrapMode = WrapMode.Once;
		anim["puff"].layer = 0;

		// Cached puff length that Attack splits into wind-up and recovery and AttackInterval
		// counts toward the pause.
		attackAnimLength = anim["puff"].length;

		anim.Play("idle");

		// Fills localEnemies before any loop reads it and starts the first automatic loop.
		UpdateTargets();
	}
	
	public override void MouseLook(bool state)
	{
		if (fpsControls != state)
		{
			fpsControls = state;
			accelLookInstance.MouseLook(state);

			// Bumping both counters on every real state change ends whichever loops were running,
			// so only the ones started below survive.
			manualControlIndex++;
			autoControlIndex++;
			
			if (state)
			{
				StartCoroutine(ClickToExit(manualControlIndex));
				StartCoroutine(ManualControl(manualControlIndex));
			}
			else
			{
				StartCoroutine(AutoControl(autoControlIndex));
			}
		}
	}

	public virtual IEnumerator AutoControl(int callIndex)
	{
		// Waiting one fixed step first lets a loop whose index was superseded in the same frame
		// exit without attacking.
		yield return new WaitForFixedUpdate();

		while (!fpsControls && callIndex == autoControlIndex)
		{
			if (localEnemies.Length > 0 && !attacking && !puffing)
			{
				// The interval is awaited here, so the automatic loop cannot fire again until
				// attacking has been cleared.
				yield return StartCoroutine(Attack());

				yield return StartCoroutine(AttackInterval());
			}
			else
			{
				yield return new WaitForFixedUpdate();
			}
		}	
	}

	public virtual IEnumerator AttackInterval()
	{
		// Bumping attackIntervalIndex stops any earlier interval, so only the newest one clears
		// attacking.
		attackIntervalIndex++;
		int callIndex = attackIntervalIndex;

		// Starting the timer at the animation length counts the puff toward the pause: with a 1 s
		// puff and a 3 s interval, about 2 s more is waited.
		float timer = attackAnimLength;
		float endTime = RenteRa.RandomPause(Damage.attackInterval[attackNumber]);

		while (timer < endTime && callIndex == attackIntervalIndex)
		{
			timer += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}

		if (callIndex == attackIntervalIndex)
		{
			attacking = false;
		}
	}
	
	public virtual IEnumerator ManualControl(int callIndex)
	{
		angleIndicatorScript.ai.StartOscillateCharge();
		
		while (fpsControls && callIndex == manualControlIndex)
		{
			if (Input.GetButton("Fire1"))
			{
				// A held button fires, except on the press frame while accelLookScript.exit is
				// set; that press is left to ClickToExit.
				if (!Input.GetButtonDown("Fire1") || !accelLookScript.exit)
				{
					if (!gameControllerScript.gamePaused && !puffing)
					{
						angleIndicatorScript.ai.StartCoroutine(angleIndicatorScript.ai.UpdateCharge(attackAnimLength));
						yield return StartCoroutine(Attack());
						// Not awaited, so in manual mode the next puff may start as soon as
						// puffing clears.
						StartCoroutine(AttackInterval());
						// Skips the yield below because Attack has already spent frames.
						continue;
					}
				}
			}
			yield return null;
		}
	}
	
	public virtual IEnumerator ClickToExit(int callIndex)
	{
		while (fpsControls && callIndex == manualControlIndex)
		{
			if (Input.GetButtonDown("Fire1") && accelLookScript.exit)
			{
				sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.ExitFirstPersonView());
			}
			yield return null;
		}
	}

	public virtual IEnumerator Attack()
	{
		attacking = true;
		puffing = true;
		anim.CrossFade("puff", crossFadeTime);
		
		float timer = 0;
		// With animRelTime 0.5 the cloud appears halfway through the puff; the remaining fraction
		// is waited after damage is applied.
		float endTime = attackAnimLength * animRelTime;

		while (timer < endTime)
		{
			timer += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}

		Instantiate(poison, instPosition, Quaternion.identity);

		//Poison enemies
		for (var i = 0; i < localEnemies.Length; i++)
		{
			if (localEnemies[i] && localEnemies[i].objectAlive)
			{
				// Index into a flat table with numTowers entries per enemy damage type: numTowers
				// 5, damageNumber 2, attackNumber 1 gives 11.
				var damageIndex = sceneControllerScript.numTowers * localEnemies[i].damageNumber + attackNumber;	
	
				// Total damage spread across poison steps: 0.2 * 30 / 3 rounds to 2, while a table
				// value of 7 rounds to 0 and Mathf.Max raises it to 1.
				var effectiveDamage = Mathf.RoundToInt(poisonDelay * Damage.damageMatrix[ damageIndex ] / poisonTime);
	
				localEnemies[i].StartCoroutine
				(
					localEnemies[i].Poison
					(
						poisonTime,
						poisonDelay,
						Mathf.Max(1, effectiveDamage),
						poisonMaterial,
						0f
					)
				);
			}
		}

		timer = 0;
		endTime = attackAnimLength * (1.0f - animRelTime);

		while (timer < endTime)
		{
			timer += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}

		anim.Play("idle");
		puffing = false;
	}
	
	public override void UpdateTargets()
	{
		// Rebuilds the local target list from the inherited enemyList.
		localEnemies = enemyListScript.GenerateAliveList(enemyList);

		if (!fpsControls)
		{
			// Bumping the counter ends the running automatic loop, so only one stays active.
			autoControlIndex++;
			StartCoroutine(AutoControl(autoControlIndex));
		}
	}
	
	public override IEnumerator SellTower(bool upgrade)
	{
		// Pausing ends the wait early, so a tower sold while paused is destroyed mid-puff.
		while (puffing && !gameControllerScript.gamePaused)
		{
			yield return new WaitForFixedUpdate();
		}

		sceneControllerScript.gridAvailable[gridIndex] = true;

		sceneControllerScript.SellSound(upgrade, transform.position, attackNumber);
		
		Destroy(gameObject);
	}

	public virtual IEnumerator AxesTrackAnimation()
	{
		// Keeps the axis and the first-person camera on the animated marker until the transition
		// has completed and first-person view is off.
		while (!sceneControllerScript.fpsTransitionComplete || sceneControllerScript.fpsView)
		{
			xAxis.position = xAxisMarker.position;
			fpsTransform.position = xAxisMarker.position;
			
			yield return null;
		}
	}
	
	public override void EnterFirstPersonView()
	{
		// Aims at the first local enemy if it is alive, otherwise at enemyListScript.lastEnemy,
		// and otherwise at the maze start marker.
		angleIndicatorScript.chargeLevel = 1.0f;

		StartCoroutine(AxesTrackAnimation());
		
		var aimFound = false;

		if (localEnemies.Length > 0 && localEnemies[0] && localEnemies[0].objectAlive)
		{
			towerInfo.AimUsingPrediction
			(
				fpsTransform,
				localEnemies[0],
				sceneControllerScript.transitionTime
			);
			aimFound = true;
		}

		if (!aimFound)
		{
			if (enemyListScript.lastEnemy && enemyListScript.lastEnemy.objectAlive)
			{
				towerInfo.AimUsingPrediction
				(
					fpsTransform,
					enemyListScript.lastEnemy,
					sceneControllerScript.transitionTime
				);
				aimFound = true;
			}
			if (!aimFound)
			{
				fpsTransform.LookAt(sceneControllerScript.mazeInfo.startMarkerTransform);
			}
		}
	}
}
