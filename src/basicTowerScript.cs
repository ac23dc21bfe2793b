/*
 * Tracks the enemies inside a tower's trigger volume: colliders tagged enemy that carry a Pathwalk
 * are added once on entry and removed on exit, and each change calls UpdateTargets, which here
 * only logs. The first person, look and sell overrides do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Object=UnityEngine.Object;

[System.Serializable]
public class basicTowerScript : transparencyControl {
	protected UnityScript.Lang.Array enemyList;

	public basicTowerScript()
	{
	}

	public override void UpdateTargets()
	{
		Debug.Log("basicTowerScript: UpdateTargets");
	}

	public override void EnterFirstPersonView()
	{
	}

	public override void MouseLook(bool state)
	{
	}

	public override IEnumerator SellTower(bool upgrade)
	{
		yield break;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("enemy")) {
			var pathwalk = other.GetComponent<Pathwalk>();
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
		if (other.CompareTag("enemy")) {
			var pathwalk = other.GetComponent<Pathwalk>();
			if (pathwalk) RemoveTarget(pathwalk);
		}
	}

	public virtual void RemoveTarget(Pathwalk target)
	{
		int index = 0;
		foreach (Pathwalk p in enemyList) {
			if (p == target) {
				// Only the first match is removed, and the break ends the scan as soon as the list
				// has changed.
				enemyList.RemoveAt(index);
				UpdateTargets();
				break;
			}
			index++;
		}
	}

	public virtual void Main()
	{
	}
}
