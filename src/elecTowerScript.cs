/*
 * Runs an electric tower that links itself to neighbouring towers and can be fired by hand in
 * first person, plus a static ranking of enemies along the path. Start spawns one link per partner
 * and registers it with both towers, and selling notifies each link before the tower is destroyed.
 * MouseLook starts ClickToExit, which raycasts for manualTarget, and ManualControl, which runs
 * ManualAttack while the button is held; both stop when manualControlIndex changes.
 * enemyListScript recomputes the shared lastEnemy on every trigger change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Object=UnityEngine.Object;

[System.Serializable]
public class elecTowerScript : transparencyControl {
	public float explosionForce = 20;
	public float explosionDepth;

	public float electricityYOffset = 0.2f;
	public GameObject electricityPrefab;
	[HideInInspector]
	public UnityScript.Lang.Array electricityList;

	/// <summary>
	/// Used twice: multiplied by the level's attack interval to give manualInterval, and multiplied
	/// into manual damage, so a longer manual cooldown also gives a larger hit.
	/// </summary>
	public float relManualInterval = 10;
	public float relManualDamage = 0.5f;
	public float shakeVelocity = 0.2f;
	public float shakeTime = 0.2f;

	public GameObject[] towerColliders;
	public accelLookScript accelLookInstance;

	public Transform audioTransform;
	public AudioClip towerSourceClip;
	public float towerSourcePitch = 1f;

	public LayerMask rayMask;
	public GameObject sparks;
	public GameObject trail;

	[HideInInspector]
	public Transform thisTransform;
	bool fpsControls;
	/// <summary>
	/// Raised on every real MouseLook state change; each ClickToExit and ManualControl loop keeps
	/// its starting value and stops once the two differ, so stale loops end even if first person is
	/// re-entered at once.
	/// </summary>
	int manualControlIndex;
	Pathwalk manualTarget;
	RaycastHit manualHit;
	bool manualHitFound;
	bool attacking;
	float manualInterval;
	GameObject towerSourceObject;

	public virtual void Start()
	{
		thisTransform = transform;
		towerSourceObject = fpsTransform.gameObject;

		manualControlIndex = 0;
		attacking = false;
		manualHitFound = false;
		// Example: relManualInterval 10 and an attack interval of 0.5 for this level give a 5
		// second manual cooldown.
		manualInterval = relManualInterval*Damage.attackInterval[attackNumber];
		electricityList = new UnityScript.Lang.Array();

		foreach (elecTowerScript elecTowerInstance in elecButtonScript.NeighborhoodPartners) {
			// The link sits halfway between the two towers, lifted by electricityYOffset: towers
			// at (0,0,0) and (4,0,0) with offset 0.2 put it at (2,0.2,0), facing the partner.
			Vector3 position = 0.5f*(elecTowerInstance.thisTransform.position + thisTransform.position)
				+ electricityYOffset*Vector3.up;
			Quaternion rotation = Quaternion.LookRotation(elecTowerInstance.thisTransform.position - thisTransform.position);
			GameObject go = (GameObject) Instantiate(electricityPrefab, position, rotation);
			electricity thisElectricity = (electricity) go.GetComponent(typeof(electricity));
			thisElectricity.elecTowerList = new UnityScript.Lang.Array(new object[] {this, elecTowerInstance});
			elecTowerInstance.electricityList.Add(thisElectricity);
			electricityList.Add(thisElectricity);
			thisElectricity.SetUpgradeLevel(attackNumber, elecTowerInstance.attackNumber);
			// The link's pitch is the mean of both towers' pitches, e.g. 1 and 1.5 give 1.25.
			thisElectricity.Initialize(0.5f*(towerSourcePitch + elecTowerInstance.towerSourcePitch));
		}
	}

	public override IEnumerator SellTower(bool upgrade)
	{
		foreach (electricity thisElectricity in electricityList) {
			thisElectricity.StartCoroutine(thisElectricity.RemoveTower(this));
		}
		sceneControllerScript.gridAvailable[gridIndex] = true;
		sceneControllerScript.SellSound(upgrade, transform.position, attackNumber);
		Destroy(gameObject);
		// This method is not an iterator, so all the work above runs at call time, and the empty
		// enumerator ends at once for callers that run it as a coroutine.
		return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
	}

	public virtual void RemoveElectricity(electricity removedElec)
	{
		int index = 0;
		foreach (electricity thisElectricity in electricityList) {
			if (thisElectricity == removedElec) {
				electricityList.RemoveAt(index);
				break;
			}
			index++;
		}
	}

	public virtual IEnumerator ManualControl(int callIndex)
	{
		angleIndicatorScript.ai.StartOscillateCharge();

		// Ends when first person is left or when MouseLook has raised manualControlIndex since
		// this loop started.
		while (fpsControls && callIndex == manualControlIndex) {
			if (Input.GetButton("Fire1")) {
				// On the frame the button is first pressed, no attack fires while
				// accelLookScript.exit is set, because ClickToExit treats that press as the exit
				// click.
				if (!Input.GetButtonDown("Fire1") || !accelLookScript.exit) {
					if (manualHitFound && !attacking && !gameControllerScript.gamePaused) {
						yield return StartCoroutine(ManualAttack());
						// The awaited attack has already spent its cooldown frames, so the loop
						// rechecks at once instead of waiting another frame.
						continue;
					}
				}
			}
			yield return null;
		}
	}

	public virtual IEnumerator ManualAttack()
	{
		attacking = true; // blocks multiple manualAttack coroutine instances

		angleIndicatorScript.ai.StartCoroutine(angleIndicatorScript.ai.UpdateCharge(manualInterval));
		CameraShake.cs.StartCoroutine(CameraShake.cs.ShakeCamera(fpsTransform.position, shakeTime, shakeVelocity));
		audioTransform.position = fpsTransform.position + fpsTransform.TransformDirection(Vector3.forward);
		Instantiate(trail, audioTransform.position, fpsTransform.rotation);
		gameControllerScript.PlayOneShotDestroy(towerSourceClip, sceneControllerScript.GetVolumeFromPitch(towerSourcePitch),
			towerSourcePitch, towerSourceObject, 2);
		towerInfo.PerfectSparks(sparks, manualHit);

		// calculate damage
		if (manualTarget && manualTarget.objectAlive) {
			Vector3 forwardUnitVector = fpsTransform.TransformDirection(Vector3.forward);
			// damageMatrix is read as rows of numTowers entries per enemy damageNumber: with 4
			// towers, damageNumber 2 and attackNumber 1 the index is 9.
			int damageIndex = sceneControllerScript.numTowers*manualTarget.damageNumber + attackNumber;
			// Scaled damage is rounded and floored at 1: a matrix value of 3 gives 0.5*10*3 = 15,
			// while 0.06 gives 0.3, which rounds to 0 and becomes 1.
			int effectiveDamage = Mathf.Max(1, Mathf.RoundToInt(relManualDamage*relManualInterval*Damage.damageMatrix[damageIndex]));
			manualTarget.ApplyDamage(effectiveDamage, explosionForce,
				manualTarget.thisTransform.position - forwardUnitVector, 0f, explosionDepth);
		}

		float timer = 0;
		while (timer < manualInterval) {
			timer += Time.deltaTime;
			yield return new WaitForFixedUpdate(); // must wait one frame otherwise it goes into an infinite loop
		}
		attacking = false; // allows for next manualAttack
	}

	/// <summary>
	/// First person view for selected tower. 
	/// </summary>
	public override void MouseLook(bool state)
	{
		// Repeated calls with the current state do nothing, so the coroutines are started only on
		// a real switch into first person.
		if (fpsControls != state) {
			fpsControls = state;
			accelLookInstance.MouseLook(state);
			manualControlIndex++;
			if (state) {
				StartCoroutine(ClickToExit(manualControlIndex));
				StartCoroutine(ManualControl(manualControlIndex));
			}
		}
	}

	/// <summary>
	/// Raycasts from first person perspective looking for an enemy. If there is an enemy there, it selects it as a
	/// target and displays that in the angle indicator. If there is no enemy, no enemy is displayed. If the player
	/// clicks, the game exits first person view.
	/// </summary>
	public virtual IEnumerator ClickToExit(int callIndex)
	{
		// Needs at least one tower collider; every collider is moved to layer 2 for the view and
		// afterwards all are restored to the layer read from the first one.
		int originalLayer = towerColliders[0].layer;
		foreach (GameObject towerCollider in towerColliders) {
			towerCollider.layer = 2; // set to ignore raycast
		}

		while (fpsControls && callIndex == manualControlIndex) {
			manualHitFound = Physics.Raycast(sceneControllerScript.CameraRay(), out manualHit, 100f, rayMask.value);
			if (manualHitFound) {
				if (manualHit.collider.CompareTag("enemy")) {
					manualTarget = (Pathwalk) manualHit.collider.GetComponent(typeof(Pathwalk));
					// An enemy that is hit but no longer alive is treated like a miss and clears
					// the lock.
					if (manualTarget.objectAlive) {
						angleIndicatorScript.ai.LockOnTarget(manualTarget);
					} else {
						manualTarget = null;
						angleIndicatorScript.ai.LockLost();
					}
				} else {
					manualTarget = null;
					angleIndicatorScript.ai.LockLost();
				}
			} else {
				manualTarget = null;
				angleIndicatorScript.ai.LockLost();
			}
			// A fresh click exits only when accelLookScript.exit is set; ManualControl skips its
			// attack under the same condition, so one click never both exits and fires.
			if (Input.GetButtonDown("Fire1") && accelLookScript.exit) {
				sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.ExitFirstPersonView());
			}
			yield return null;
		}
		manualTarget = null;
		angleIndicatorScript.ai.LockLost();

		foreach (GameObject towerCollider in towerColliders) {
			towerCollider.layer = originalLayer;
		}
	}

	/// <summary>
	/// Places the view target at the highest priority enemy in tower's range. If there is no enemy, looks at the
	/// start marker.
	/// </summary>
	public override void EnterFirstPersonView()
	{
		// attempt to use prediction
		bool validTarget = false;
		// Uses the shared lastEnemy and predicts its position over the transition time; with no
		// live enemy it faces the maze start marker.
		if (enemyListScript.lastEnemy && enemyListScript.lastEnemy.objectAlive) {
			towerInfo.AimUsingPrediction(fpsTransform, enemyListScript.lastEnemy, sceneControllerScript.transitionTime);
			validTarget = true;
		}
		if (!validTarget)
			fpsTransform.LookAt(sceneControllerScript.mazeInfo.startMarkerTransform);
	}

	public virtual void Main()
	{
	}
}

[Serializable]
public class enemyListScript : MonoBehaviour {
	/// <summary>
	/// All fields are static, so every enemyListScript instance shares one list and one ranked
	/// target, and Awake resets them.
	/// </summary>
	public static Pathwalk lastEnemy;
	public static UnityScript.Lang.Array enemyList;
	public static int aliveEnemyCount;
	public static Pathwalk[] aliveList;

	public enemyListScript()
	{
	}

	public virtual void Awake()
	{
		lastEnemy = null;
		enemyList = new UnityScript.Lang.Array();
		aliveEnemyCount = 0;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		Pathwalk pathwalk = null;
		if (other.CompareTag("enemy")) {
			pathwalk = (Pathwalk) other.GetComponent(typeof(Pathwalk));
			if (pathwalk) {
				foreach (Pathwalk p in enemyList) {
					if (p == pathwalk) return;
				}
				enemyList.Add(pathwalk);
				UpdateTargets();
			}
		}
	}

	public virtual void OnTriggerExit(Collider other)
	{
		Pathwalk pathwalk = null;
		if (other.CompareTag("enemy")) {
			pathwalk = (Pathwalk) other.GetComponent(typeof(Pathwalk));
			if (pathwalk) RemoveTarget(pathwalk);
		}
	}

	public virtual void RemoveTarget(Pathwalk target)
	{
		int index = 0;
		foreach (Pathwalk p in enemyList) {
			if (p == target) {
				enemyList.RemoveAt(index);
				UpdateTargets();
				break;
			}
			index++;
		}
	}

	public static void UpdateTargets()
	{
		Pathwalk temp = null;
		int i;

		// reconstruct enemy array to remove deleted enemies
		aliveList = GenerateAliveList(enemyList);
		// Destroyed or dead entries are filtered out on each update rather than removed from
		// enemyList.
		aliveEnemyCount = aliveList.Length;

		// determined which enemy is the furthest along
		if (aliveEnemyCount == 0) {
			lastEnemy = null;
			return;
		} else if (aliveEnemyCount == 1) {
			lastEnemy = aliveList[0];
			return;
		}
		int j = aliveEnemyCount; // optimization for bubble sort

		// sort from least nodeOrder to greatest nodeOrder
		bool swapped = true;
		while (swapped) {
			j -= 1;
			swapped = false;
			for (i = 0; i < j; i++) {
				// The first bubble sort orders by pathNodeOrder ascending and swaps only on
				// strictly greater, so equal keys keep their order.
				if (MazeGenerator.pathNodeOrder[aliveList[i].gridIndex] > MazeGenerator.pathNodeOrder[aliveList[i + 1].gridIndex]) { // swap objects
					temp = aliveList[i];
					aliveList[i] = aliveList[i + 1];
					aliveList[i + 1] = temp;
					swapped = true;
				}
			}
		}
		// sort from least gridOrder to greatest gridOrder, within the same nodeOrder
		j = aliveEnemyCount;
		swapped = true;
		while (swapped) {
			j -= 1;
			swapped = false;
			for (i = 0; i < j; i++) {
				// This pass swaps neighbours only when their node order is equal, so the node
				// ordering survives. Example: node orders [3,1,1] with grid orders [0,5,2] end as
				// nodes [1,1,3] with grids [2,5,0].
				if (MazeGenerator.pathNodeOrder[aliveList[i].gridIndex] ==
				    MazeGenerator.pathNodeOrder[aliveList[i + 1].gridIndex] &&
				    MazeGenerator.pathGridOrder[aliveList[i].gridIndex] >
				    MazeGenerator.pathGridOrder[aliveList[i + 1].gridIndex]) { // swap objects
					temp = aliveList[i];
					aliveList[i] = aliveList[i + 1];
					aliveList[i + 1] = temp;
					swapped = true;
				}
			}
		}
		// generate "short" list, all the pathwalk objects with that nodeOrder and gridOrder
		Pathwalk[] shortList = GenerateShortList(aliveList);
		// pick the enemy with the highest relHealth
		float maxRelHealth = -1f;
		// Among the front group the highest relHealth wins; the strict comparison keeps the
		// earlier entry on ties, and starting at -1 lets a relHealth of 0 still be chosen.
		foreach (Pathwalk p in shortList) {
			if (p.relHealth > maxRelHealth) {
				maxRelHealth = p.relHealth;
				lastEnemy = p;
			}
		}
	}

	public static Pathwalk[] GenerateAliveList(UnityScript.Lang.Array workList)
	{
		var outList = new UnityScript.Lang.Array();
		foreach (Pathwalk p in workList) {
			if (p && p.objectAlive) outList.Add(p);
		}
		return (Pathwalk[]) outList.ToBuiltin(typeof(Pathwalk));
	}

	public static Pathwalk[] GenerateShortList(Pathwalk[] workList)
	{
		var shortList = new UnityScript.Lang.Array();
		// Requires a non-empty, already sorted list; it is only called with two or more entries.
		int curNodeOrder = MazeGenerator.pathNodeOrder[workList[0].gridIndex];
		int curGridOrder = MazeGenerator.pathGridOrder[workList[0].gridIndex];
		foreach (Pathwalk p in workList) {
			if (MazeGenerator.pathNodeOrder[p.gridIndex] == curNodeOrder && MazeGenerator.pathGridOrder[p.gridIndex] == curGridOrder) {
				shortList.Add(p);
			} else {
				// Stops at the first different position, relying on the sort to keep equal
				// positions together at the front.
				break;
			}
		}
		return (Pathwalk[]) shortList.ToBuiltin(typeof(Pathwalk)) ;
	}

	public virtual void Main()
	{
	}
}
