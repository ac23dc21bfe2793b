/*
 * Runs an on-screen countdown shown by two GUIText labels, a static one and a flashing one whose
 * colour pulses. ResetCounter sets the remaining time, the CountDown coroutine lowers it every
 * frame and calls StartWave on menuControllerScript.mc when it reaches zero, and StopCountDown
 * cancels it. Cancelling works through generation counters: each start or stop increments
 * countDownIndex or fadeIndex, and a running coroutine quits once the index it captured no longer
 * matches. ZoomCounter scales and fades the labels in or out, and Awake needs at least one entry
 * in textTransforms.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Countdown : MonoBehaviour {

	/// <summary>
	/// Static reference set in Awake; with several instances, the last one to wake is kept.
	/// </summary>
	public static Countdown cd;

	/// <summary>
	/// Countdown seconds removed per second of Time.deltaTime, so 2 halves the duration.
	/// </summary>
	public float countSpeed = 1;
	/// <summary>
	/// Alpha change per unit of realTimeDelta; with 3, a full fade from 0 to 1 takes about a third
	/// of a unit.
	/// </summary>
	public float fadeRate = 3;
	public float zoomRate = 6;

	public Vector3 textStartScale = Vector3.one;
	public Vector3 textEndScale = Vector3.zero;

	public GUIText staticText;
	public GUIText flashingText;

	public Transform[] textTransforms;
	public Color mainColor = Color.white;

	public static Color hiColor = Color.white;
	public static Color loColor = Color.gray;

	/// <summary>
	/// Generation counters compared against each coroutine's captured callIndex.
	/// </summary>
	private int countDownIndex;
	private int fadeIndex;
	private float countTimer;
	private Vector3 textSmallScale;
	
	public void Awake () {
		cd = this;
		
		countDownIndex = 0;
		fadeIndex = 0;
		
		// Resting scale that ZoomCounter lerps toward and away from.
		textSmallScale = textTransforms[0].localScale;
		
		// initialize countdown off-screen
		SetTextScale(textStartScale);
		EnableText(false);
	}
	
	public IEnumerator CountDown () {
		int callIndex;
		
		StaticTextColor(menuButtonScript.deselectedColor);
		StartCoroutine_Auto(FadeFlashingText(true));
		// Taking a new generation stops any earlier CountDown loop at its next check.
		countDownIndex += 1;
		callIndex = countDownIndex;
		
		// If ResetCounter was never called, countTimer is 0, the loop is skipped and the wave
		// starts at once.
		while (countTimer > 0 && callIndex == countDownIndex) {
			countTimer -= countSpeed * Time.deltaTime;

			UpdateCountInd(countTimer, staticText, flashingText);
			FlashingTextColor(countTimer, mainColor, flashingText);
			
			yield return null;
		}
		
		// Only a countdown that was not superseded or stopped starts the wave.
		if (callIndex == countDownIndex && menuControllerScript.mc)
			menuControllerScript.mc.StartWave();
	}
	
	public void StopCountDown () {
		StaticTextColor(menuButtonScript.disabledColor);
		// Raises the generation without starting a new loop, so a running CountDown exits without
		// starting the wave.
		countDownIndex += 1;
		StartCoroutine_Auto(FadeFlashingText(false));
	}
	
	public IEnumerator FadeFlashingText (bool state) {
		int callIndex;
		float alpha;
		
		fadeIndex += 1;
		callIndex = fadeIndex;

		// Starts from the current alpha, so reversing a fade partway continues from where it was.
		alpha = flashingText.material.color.a;
		
		if (state) {
			while (alpha < 1 && callIndex == fadeIndex) {
				alpha += fadeRate * gameControllerScript.realTimeDelta;
				Color fadeColor = flashingText.material.color;
				fadeColor.a = Mathf.Clamp01(alpha);
				flashingText.material.color = fadeColor;
				yield return null;
			}
		}
		else {
			while (alpha > 0 && callIndex == fadeIndex) {
				alpha -= fadeRate * gameControllerScript.realTimeDelta;
				Color fadeColor = flashingText.material.color;
				fadeColor.a = Mathf.Clamp01(alpha);
				flashingText.material.color = fadeColor;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Zooming in goes from textStartScale to textSmallScale while fading both labels in; zooming
	/// out lerps between textEndScale and textSmallScale with weight EaseOut(1-timer) and fades
	/// only the static label.
	/// </summary>
	public IEnumerator ZoomCounter (bool inOrOut) {
		float t;
		
		if (inOrOut) {
			StaticTextColor(menuButtonScript.deselectedColor);
			FlashingTextColor(0, mainColor, flashingText);
			EnableText(true);
		}
		
		float timer = 0;
		
		// Timer can pass 1 on the last frame; Vector3.Lerp and Clamp01 clamp the weight to 0..1.
		while (timer < 1) {
			timer += zoomRate * gameControllerScript.realTimeDelta;
			
			if (inOrOut) {
				t = RenteRa.EaseOut(timer);
				SetTextScale(Vector3.Lerp(textStartScale, textSmallScale, t));
			}
			else {
				t = RenteRa.EaseOut(1-timer);
				SetTextScale(Vector3.Lerp(textEndScale, textSmallScale, t));
			}
			
			Color staticColor = staticText.material.color;
			staticColor.a = Mathf.Clamp01(t);
			staticText.material.color = staticColor;

			if (inOrOut) {
				Color flashingColor = flashingText.material.color;
				flashingColor.a = Mathf.Clamp01(t);
				flashingText.material.color = flashingColor;
			}
			
			yield return null;
		}
		
		// Labels are hidden only after the zoom-out finishes.
		if(!inOrOut)
			EnableText(false);
	}
	
	public void SetTextScale (Vector3 scale) {
		foreach (Transform aTransform in textTransforms)
			aTransform.localScale = scale;
	}
	
	public void EnableText (bool state) {
		staticText.enabled = state;
		flashingText.enabled = state;
	}
	
	public void ResetCounter (float maxTime) {
		countTimer = maxTime;
		// Refreshes the labels immediately so the new time shows before CountDown runs.
		UpdateCountInd(countTimer, staticText, flashingText);
	}
	
	/// <summary>
	/// For example, 2.3 shows "3", 0.2 shows "1" and 0 shows "0".
	/// </summary>
	public static void UpdateCountInd (float theTime, GUIText staticLabel, GUIText flashingLabel) {
	// Update text for each second that passes

		// round the time up to the nearest second
		var sTime = Mathf.CeilToInt(theTime).ToString();
		
		// update both countdown texts (static and flashing)
		staticLabel.text = sTime;
		flashingLabel.text = sTime;
	}
	
	public void StaticTextColor (Color currentColor) {
		staticText.material.color = currentColor*mainColor;
	}
	
	/// <summary>
	/// PingPong(2*theTime, 1) repeats once per second of countdown: theTime 0.25 gives 0.5, 0.5
	/// gives 1 and 0.75 gives 0.5.
	/// </summary>
	public static void FlashingTextColor (float theTime, Color theMainColor, GUIText theText) {
		// lerp between high and low colors based on time (ping pongs between 0 and 1)
		var currentColor = Color.Lerp(hiColor, loColor, RenteRa.EasyEase(Mathf.PingPong(2*theTime, 1)));
		// modify main color with current color
		theText.material.color = currentColor*theMainColor;
	}

}
