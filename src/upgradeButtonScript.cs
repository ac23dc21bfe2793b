using UnityEngine;

public class upgradeButtonScript : MonoBehaviour {

	static public bool canBuild;
	
	static public Quaternion lastLocalRotation;
	
	private int upgradeCost;	//cost to upgrade towers and its displayed number in the button
	
	public virtual void OnEnable () {
		// The cast yields null for an empty square, which is handled below.
		towerInfo towerInformation = (towerInfo)sceneControllerScript.gridTower[sceneControllerScript.indexG];	//the tower script at the selected grid location
		
		if (towerInformation)	//if there is a tower there:
			canBuild = towerInformation.canUpgrade;	//each tower has a flag property if it can be upgraded or not
		else 
			canBuild = false;	//no tower there, so nothing to upgrade
			
		if (canBuild)	//only some structures can be upgraded:
			upgradeCost = Damage.upgradeCost[towerInformation.attackNumber + 1];	//cost of the next upgrade, looked up by the attack number + 1
		else 
			upgradeCost = 1000000;	//a cost out of the player's reach
	}
	
	public virtual void PerformAction () { //build
		// Passes the cost computed when the menu opened, so the charge matches the check in
		// CanPerformAction.
		sceneControllerScript.UpgradeTower(upgradeCost);	//send to the function to upgrade towers from the Controller Script (send the current upgrade cost so it knows how much to reduce the available funds)	
	}
	
	public virtual bool CanPerformAction () {	//checks if the tower can be upgraded & has sufficient funds to do so
		bool returnVal = canBuild;	//flag set in OnEnable
		if (returnVal)	//if the tower can be upgraded, do:
			returnVal = sceneControllerScript.credit >= upgradeCost;	//check if the player's current total value of fund credit is greater than or equal to the upgrade cost
		return returnVal;
	}
	
	public virtual void Select (bool state) {	//no visual effect for being able to upgrade a tower
		
	}
}
