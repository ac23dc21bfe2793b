using UnityEngine;

public class sellButtonScript : MonoBehaviour {

	static public bool canBuild;	//flag for toggled state of the sell button command
	
	/// <summary>
	/// Sell is always available; canBuild here is not read by CanPerformAction.
	/// </summary>
	public virtual void OnEnable () {
		canBuild = true;	//sets active state for using sell button once its active
	}
	
	public virtual void PerformAction () {	//call the function from the Controller Script (i.e., successful button hit)
		sceneControllerScript.SellTower ();
	}
	
	public virtual bool CanPerformAction () {	//button accessor -- is this button able to be pressed or not?
		return true;	//always able to access sell tower button at any time
	}
	
	public virtual void Select (bool state) {	//no effect on world by enabeling the Sell option
		
	} 

}
