/*
 * Holds per-maze settings edited in the Inspector, with defaults set in the constructor, plus
 * start-route data given later through Initialize. ChooseRandomRoute picks one start rotation code
 * at random, turns startMarkerTransform to match and returns the code. MazeValid reports whether
 * any start route and end point exist.
 */
using UnityEngine;

[System.Serializable]
public class mazeInfoScript : MonoBehaviour {
	public string mazeName;
	public float mazeDifficulty;
	
	// random waves
	public float randomDifficulty;
	public int initialCredit;
	public float waveSlope;
	public float waveNonlinear;
	public int numRandomWaves;
	public float towerSaleRatio;
	public float countdownTime;
	public waveScript[] waveList;
	public GameObject originalVictoryBox;
	[HideInInspector] public Transform startMarkerTransform;
	[HideInInspector] public int startIndex;
	
	private int numStartRoutes;
	private int numEndPoints;
	private int[] startRotationList;
	
	public static float easyDifficultyModeFactor = 0.666f;
	
	public mazeInfoScript() {
		mazeDifficulty = 1;
		randomDifficulty = 1;
		initialCredit = 15;
		waveSlope = 13;
		waveNonlinear = 1;
		numRandomWaves = 50;
		towerSaleRatio = 0.9f;
		countdownTime = 29.9f;
	}
	
	public virtual void Initialize(int[] rotList, int numEnds) {
		// The array is stored by reference, not copied.
		startRotationList = rotList;
		numStartRoutes = rotList.Length;
		numEndPoints = numEnds;
	}
	
	public virtual int ChooseRandomRoute() {
		// Integer Random.Range excludes the upper bound, so with three routes index is 0, 1 or 2.
		// At least one route is needed, which MazeValid reports, and startMarkerTransform must be
		// assigned.
		int index = Random.Range(0, numStartRoutes);
		startMarkerTransform.rotation = MazeGenerator.StartRotations(startRotationList[index]);
		return (startRotationList[index]);
	}
	
	// mazeInfo "valid" means at least one start route and one end point
	public virtual bool MazeValid() {
		return (numStartRoutes > 0 && numEndPoints > 0);
	}
}
