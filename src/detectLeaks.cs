/*
 * While continuousUpdate is on or L is held, counts loaded textures, meshes, game objects,
 * components and materials, and OnGUI lists the latest counts. Start runs as an endless coroutine
 * that spreads the scans over frames.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class detectLeaks : MonoBehaviour {
	public bool continuousUpdate;
	private int[] countList;
	
	public virtual IEnumerator Start () {
		countList = new int[7];
		// 0 == AudioClip
		// 1 == Texture
		// 2 == RenderTexture
		// 3 == Mesh
		// 4 == GameObject
		// 5 == Component
		// 6 == Material
		
		while (true) {
			// Each scan is followed by a yield, so one full pass spans five frames plus the
			// closing yield. Counts keep their last values between passes.
			if (continuousUpdate || Input.GetKey("l")) {
				countList[1] = Object.FindObjectsOfType(typeof(Texture)).Length;
				yield return null;
				countList[3] = Object.FindObjectsOfType(typeof(Mesh)).Length;
				yield return null;
				countList[4] = Object.FindObjectsOfType(typeof(GameObject)).Length;
				yield return null;
				countList[5] = Object.FindObjectsOfType(typeof(Component)).Length;
				yield return null;
				countList[6] = Object.FindObjectsOfType(typeof(Material)).Length;
			}
			
			yield return null;
		}
	}
	
	public virtual void OnGUI() {
		if (continuousUpdate || Input.GetKey("l")) {
			// Labels show the most recent pass, which may be a few frames old.
			GUILayout.Label("Textures " + countList[1]);
			GUILayout.Label("Meshes " + countList[3]);
			GUILayout.Label("GameObjects " + countList[4]);
			GUILayout.Label("Components " + countList[5]);
			GUILayout.Label("Materials " + countList[6]);
		}
	}
}
