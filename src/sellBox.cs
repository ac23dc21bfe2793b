/*
 * On start, shows the sale price and ratio for the tower at the current grid index, or an error
 * message when that grid entry converts to false.
 */
using UnityEngine;

[System.Serializable]
public class sellBox : MonoBehaviour
{
	
	public virtual void Start()
	{
		//for viewing and animation
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(sceneControllerScript.gridTower[sceneControllerScript.indexG]))
		{
			// The sale ratio is rounded to a whole percent, so 0.75 becomes 75.
			int ratioP = Mathf.RoundToInt(sceneControllerScript.mazeInfo.towerSaleRatio * 100);	//100.0f percentage
			
			object tower = sceneControllerScript.gridTower[sceneControllerScript.indexG];
			System.Reflection.FieldInfo attackField = tower.GetType().GetField("attackNumber");
			// attackNumber is read as a field if one exists, otherwise as a property, then
			// converted to int to index the cost table.
			int attackNumber = System.Convert.ToInt32(attackField != null ? attackField.GetValue(tower) : tower.GetType().GetProperty("attackNumber").GetValue(tower, null));
			float sellTotal = Damage.towerCost[attackNumber] * sceneControllerScript.mazeInfo.towerSaleRatio;
			
			//send text messages
			string sellText = "Sell tower for " + currencyScript.currSymbol + RenteRa.GameRounding(sellTotal);
			string ratioText = "This is " + ratioP + "% of its total value";
			
			typewriterText.tt.DisplayGeneralInfo(sellText, ratioText, "");
		}
		else
			typewriterText.tt.DisplayGeneralInfo("Could not retrieve tower data", "" ,"");
			
	}
}
