/*
 * Builds the static price and damage tables for the towers from one list of per-step upgrade
 * costs. Awake stores the component in damage so that BuildArray can use its upgrades array
 * instead of the built-in costs. BuildArray must run before towerCost, attackInterval or
 * damageMatrix are read. GetUpgradeLevel maps a tower index to how far it sits along its upgrade
 * chain.
 */
using UnityEngine;

[System.Serializable]
public class Damage : MonoBehaviour
{
	public int[] upgrades;
	public bool useDefault = true;	
	public static Damage damage;

	public static int[] towerCost;
	public static int[] upgradeCost;

	public static int[] damageMatrix;
	public static float[] attackInterval;

	public static float vul = 4.0f;
	public static float relVulCold = 2.0f;
	public static float res = 0.1f;
	public static float costPow = 0.96f;
	
	public static int electricA = 16;
	public static int electricB = 17;
	public static int electricC = 18;

	public virtual void Awake ()
	{
		damage = this;
	}
	
	public static void BuildArray ()
	{
		UnityScript.Lang.Array usc;
		// Custom costs are used only when a component exists, its array length equals numTowers
		// and useDefault is off; otherwise the built-in list applies.
		if ((damage) && (damage.upgrades.Length == sceneControllerScript.numTowers) && (!damage.useDefault))
			{
				upgradeCost = damage.upgrades;
			}
		else
				{
				usc = new UnityScript.Lang.Array(5, 60, 600, 6000,
													  10, 100, 1000, 
													  35, 350, 3500,
													  50, 500, 5000,   
													  20, 200, 2000, 
													  25, 250, 2500);
				upgradeCost = (int[])usc.ToBuiltin(typeof(int));
			}
		// Each towerCost is the running sum of upgrade costs within its chain (indices 0-3, 4-6,
		// 7-9, 10-12, 13-15, 16-18); with the default list, towerCost[2] is 600 + 60 + 5 = 665.
		towerCost = new int[19];
				
			towerCost[0] = upgradeCost[0];
			towerCost[1] = upgradeCost[1] + towerCost[0];
			towerCost[2] = upgradeCost[2] + towerCost[1];
			towerCost[3] = upgradeCost[3] + towerCost[2];
			towerCost[4] = upgradeCost[4];
			towerCost[5] = upgradeCost[5] + towerCost[4];
			towerCost[6] = upgradeCost[6] + towerCost[5];
			towerCost[7] = upgradeCost[7];
			towerCost[8] = upgradeCost[8] + towerCost[7];
			towerCost[9] = upgradeCost[9] + towerCost[8];
			towerCost[10] = upgradeCost[10];
			towerCost[11] = upgradeCost[11] + towerCost[10];
			towerCost[12] = upgradeCost[12] + towerCost[11];
			towerCost[13] = upgradeCost[13];
			towerCost[14] = upgradeCost[14] + towerCost[13];
			towerCost[15] = upgradeCost[15] + towerCost[14];
			towerCost[16] = upgradeCost[16];
			towerCost[17] = upgradeCost[17] + towerCost[16];
			towerCost[18] = upgradeCost[18] + towerCost[17];

		usc = new UnityScript.Lang.Array(1, 1, 1, 1,   
							 8, 8, 8,
							 1.99f, 1.99f, 1.99f,
							 5, 5, 5,
							 2, 2, 2,
							 .333f, .333f, .333f); //Bases of tower charge times		
		float[] chargeBase = (float[])usc.ToBuiltin(typeof(float));
		
		usc = new UnityScript.Lang.Array(1, 1, 1, 1,
							 3, 3, 3,
							 .2f, .2f, .2f,
							 8, 8, 8,
							 5, 5, 5,
							 .2f, .2f, .2f);
		attackInterval = (float[])usc.ToBuiltin(typeof(float));

		
		usc = new UnityScript.Lang.Array();
			int i = 0;
			for (; i < sceneControllerScript.numTowers; i++)
			{
				// Base damage grows with the tower's cost above towerCost[0], raised to costPow,
				// then scaled by attackInterval over chargeBase; for tower 0 the power term is 0,
				// giving (5 + 0) * 1 / 1 = 5 before GameRounding.
				float rawDmg = (towerCost[0] + Mathf.Pow(towerCost[i]-towerCost[0], costPow))* attackInterval[i] / chargeBase[i];
				usc.Add(RenteRa.GameRounding(rawDmg));
			}
			
			// damageMatrix ends up as seven blocks of numTowers entries: first the base damages,
			// then six blocks that multiply each base by vul, coldVul or res for that tower.
			// usc[i] reads only the base block, because i stays below numTowers.
			float coldVul = relVulCold * vul;
			float[] mult;
			
			mult = new float[] {res, res, res, res, res, res, res,
							 vul, vul, vul,
							 res, res, res, res, res, res, res, res, res};
			for (i = 0; i < sceneControllerScript.numTowers; i++)
				usc.Add(RenteRa.GameRounding(System.Convert.ToSingle(usc[i]) * mult[i]));
			
			mult = new float[] {res, res, res, res,
							 coldVul, coldVul, coldVul,
							 res, res, res, res, res, res, res, res, res, res, res, res};
			for (i = 0; i < sceneControllerScript.numTowers; i++)
				usc.Add(RenteRa.GameRounding(System.Convert.ToSingle(usc[i]) * mult[i]));
			
			mult = new float[] {res, res, res, res, res, res, res, res, res, res,
							 vul, vul, vul,
							 res, res, res, res, res, res};
			for (i = 0; i < sceneControllerScript.numTowers; i++)
				usc.Add(RenteRa.GameRounding(System.Convert.ToSingle(usc[i]) * mult[i]));
			
			mult = new float[] {res, res, res, res, res, res, res, res, res, res, res, res, res, res, res, res,
							 vul, vul, vul};
			for (i = 0; i < sceneControllerScript.numTowers; i++)
				usc.Add(RenteRa.GameRounding(System.Convert.ToSingle(usc[i]) * mult[i]));
			
			mult = new float[] {res, res, res, res, res, res, res, res, res, res, res, res, res,
							 vul, vul, vul,
							 res, res, res};
			for (i = 0; i < sceneControllerScript.numTowers; i++)
				usc.Add(RenteRa.GameRounding(System.Convert.ToSingle(usc[i]) * mult[i]));
			
			// In this last block towers 0-3 get vul, so tower 0's base of 5 becomes 5 * 4 = 20
			// before rounding, while every other tower is cut to a tenth.
			mult = new float[] {vul, vul, vul, vul,
							 res, res, res, res, res, res, res, res, res, res, res, res, res, res, res};
			for (i = 0; i < sceneControllerScript.numTowers; i++)
				usc.Add(RenteRa.GameRounding(System.Convert.ToSingle(usc[i]) * mult[i]));
			
			damageMatrix = (int[]) usc.ToBuiltin(typeof(int));		
	}
	
	/// <summary>
	/// The chain starts (0, 4, 7, 10, 13, 16) and any other value fall to the default of 0; for
	/// example, 6 is two upgrades past 4 and returns 2.
	/// </summary>
	public static int GetUpgradeLevel (int attackNum)
	{
		//levels += 1 per class of upgrade. level 1 tower -> 1 upgraded, etc.
		switch (attackNum)
		{
			case 1:
			case 5:
			case 8:
			case 11:
			case 14:
			case 17:
				return 1;
			case 2:
			case 6:
			case 9:
			case 12:
			case 15:
			case 18:
				return 2;
			case 3:
				return 3;
			default:
				return 0;
		}
	}
}
