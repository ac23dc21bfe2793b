/*
 * Toggles a screenshot sequence with the C key and writes one PNG per frame into a new numbered
 * folder. Start finds the first free folder suffix. While recording, Update creates that folder
 * and fixes Time.captureFramerate. CaptureMovie runs once per recording until captureMovieIndex
 * moves past the value it took.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Boo.Lang.Runtime;

[System.Serializable]
public class captureScript : MonoBehaviour {
	public string folder = "/Users/sample-user/Pictures/capture/capture";
	public int captureRate = 10;
	
	private bool startEnd;
	private string realFolder;
	private int count;
	private int captureMovieIndex;
	
	public virtual void Start() {
		captureMovieIndex = 0;
		
		startEnd = false;
		realFolder = folder;
		
		// Skips existing numbered folders, so if folder1 and folder2 already exist, count ends at
		// 3.
		count = 1;
		while (Directory.Exists(folder + count)) {
			count = count + 1;
		}
	}

	public virtual void Update () {
		if (Input.GetKeyDown("c")) {
			startEnd = ! startEnd;
			
			if (startEnd) {
				realFolder = folder + count;
				Directory.CreateDirectory(realFolder);
				count = count + 1;
				
				// A fixed capture rate makes game time advance by 1/captureRate per frame, so 10
				// gives 0.1 s per saved image whatever the render speed.
				Time.captureFramerate = captureRate;
				StartCoroutine(CaptureMovie());
			}
			else {
				// Bumping the index ends the running CaptureMovie loop, because its callIndex no
				// longer matches.
				captureMovieIndex = captureMovieIndex + 1;
				Time.captureFramerate = 0;
			}
		}
	}
		
	public virtual IEnumerator CaptureMovie() {
		captureMovieIndex = captureMovieIndex + 1;
		int callIndex = captureMovieIndex;
		
		while (captureMovieIndex == callIndex) {
			// File names use the zero-padded frame count, so frame 37 becomes 0037.png.
			string fileName = realFolder + string.Format("/{0:D04}.png", Time.frameCount);
			
			Application.CaptureScreenshot(fileName);
			yield return null;
		}
	}
}
