/*
 * While continuousUpdate is on or L is held, the Start coroutine grabs all loaded materials each
 * frame. OnGUI prints the total and the names of up to numMaterials of them.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class detectMatLeaks : MonoBehaviour {
	public int numMaterials = 10;
	public bool continuousUpdate;
	private Material[] matList;
	private int matListLength;
	
	
	public virtual IEnumerator Start () {
		while (true) {
			if (continuousUpdate || Input.GetKey("l")) {
				matList = (Material[])Object.FindObjectsOfType(typeof(Material));
				matListLength = matList.Length;
			}
			yield return null;
		}
	}
	
	public virtual void OnGUI() {
		string matString = null;
		
		if (continuousUpdate || Input.GetKey("l")) {
			GUILayout.Label("Materials " + matListLength);
			// With 25 materials and numMaterials 10, ten names are shown. Before any scan
			// matListLength is 0, so the loop never touches the empty array.
			int limit = Mathf.Min(matListLength, numMaterials);
			for (int i=0; i<limit; i++) {
				// Destroyed materials test false and are shown as "--".
				if (matList[i])
					matString = matList[i].name;
				else
					matString = "--";
				GUILayout.Label(matString);
			}
		}
	}
}
