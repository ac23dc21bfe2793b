/*
 * Shows five lines of info text, each held in a pair of GUIText slots that crossfade from the old
 * string to the new one. The Display methods fill slots 0-4 by starting one DisplayInfo coroutine
 * per slot. DisplayInfo moves the current text into fieldOut, writes the new text into fieldIn and
 * blends the two materials over fadeTime. Awake stores the instance in tt, and UpdateGeneralLogo
 * works with Update through the per-frame updateStatus latch.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class typewriterText : MonoBehaviour
{
	public float fadeTime = 0.25f;
 
	public GUIText[] fieldIn;
	public GUIText[] fieldOut;

	public Material[] fieldInMaterial;
	public Material[] fieldOutMaterial;

	public static typewriterText tt;
	
	public static int maxNameLength = 15;

	public rotateAroundY logoControl;
	public Renderer logoRenderer;
		
	public Light[] logoLights;

	public Transform nameTransformIn;
	public Transform nameTransformOut;

	int[] displayInfoIndex;
	bool updateStatus;

	float charWidth;

	public Color towerColor;
	public Color bastoidColor;
	public Color genTitleColor;
	public Color genTextColor;
	public Color genDescColor;
 
	public virtual void Awake() {
		tt = this;
		updateStatus = false;
		displayInfoIndex = new int[5];
		for (int i = 0; i < 5; i++)
			displayInfoIndex[i] = 0;
		charWidth = 0.5f / maxNameLength;
	}
	
	public virtual void DisplayWaveInfo (string eName, string eHP, string eCredit, string eSpeed, string description)
	{
		AdjustTitleSize(eName.Length);
		
		StartCoroutine(DisplayInfo (0, eName, Color.white));
		StartCoroutine(DisplayInfo (1, "HP: " + eHP, bastoidColor));
		StartCoroutine(DisplayInfo (2, "Value: " + currencyScript.currSymbol + eCredit, bastoidColor));
		StartCoroutine(DisplayInfo (3, "Speed: " + eSpeed, bastoidColor));
		StartCoroutine(DisplayInfo (4, description, Color.white));
	}
	
	public virtual void DisplayTowerInfo (string tName, string tCost, string tDamage, string tSpeed, string description)
	{
		AdjustTitleSize(tName.Length);

		StartCoroutine(DisplayInfo (0, tName, Color.white));
		StartCoroutine(DisplayInfo (1, "Cost: " + currencyScript.currSymbol + tCost, towerColor));
		StartCoroutine(DisplayInfo (2, "Damage: " + tDamage, towerColor));
		StartCoroutine(DisplayInfo (3, "Rate: " + tSpeed, towerColor));		
		StartCoroutine(DisplayInfo (4, description, Color.white));
	}
	
	public virtual void DisplayGeneralInfo (string title, string damage, string description)
	{
		AdjustTitleSize(0);
		
		StartCoroutine(DisplayInfo (0, title, genTitleColor));
		StartCoroutine(DisplayInfo (1, string.Empty, Color.white));
		StartCoroutine(DisplayInfo (2, damage, genTextColor));
		StartCoroutine(DisplayInfo (3, string.Empty, Color.white));
		StartCoroutine(DisplayInfo (4, description, genDescColor));
	}
	
	public virtual void Update()
	{
		updateStatus = false;
	}
	
	public virtual void UpdateGeneralLogo (bool state)
	{
		// Once a call turns the logo on in a frame, later calls in that frame are ignored until
		// Update clears the latch; a request to turn it off does not latch, so a later request to
		// turn it on still wins.
		if (!updateStatus)
		{
			updateStatus = state;
			if (logoControl)
				logoControl.enabled = state;
			if (logoRenderer)
				logoRenderer.enabled = state;
			foreach (Light logolight in logoLights)
				if (logolight)
					logolight.enabled = state;
		}
	}

	public virtual void AdjustTitleSize (int numChar)
	{
		Vector3 inScale = nameTransformIn.localScale;
		Vector3 outScale = nameTransformOut.localScale;
		// The outgoing title first takes the current incoming width, so the old text keeps its
		// size while it fades out.
		outScale.x = inScale.x;
		nameTransformOut.localScale = outScale;
		// Titles of up to 15 characters keep a scale of 1; a 21-character title gets 1 - 6 * 0.5 /
		// 15 = 0.8.
		float newLength = 1.0f - (Mathf.Max(0, numChar - maxNameLength) * charWidth);
		Vector3 tempScale = nameTransformIn.localScale;
		tempScale.x = newLength;
		nameTransformIn.localScale = tempScale; 
	}
	
	public virtual IEnumerator DisplayInfo (int n, string fieldText, Color fieldColor)
	{
		// Unchanged text starts no fade, so repeating a display call leaves that slot as it is.
		if (fieldIn[n].text != fieldText)
		{
			// The per-slot counter lets a newer call end an older fade still running on the same
			// slot, because the older loop sees that its callIndex no longer matches.
			displayInfoIndex[n]++;
			int callIndex = displayInfoIndex[n];
			
			fieldOut[n].text = fieldIn[n].text;
			fieldIn[n].text = fieldText;
			
			float lastAlpha = fieldInMaterial[n].color.a;

			Color startColor = fieldOutMaterial[n].color;
			
			float timer = 0;
			while ((timer < fadeTime) && (callIndex == displayInfoIndex[n]))
			{
				timer += gameControllerScript.realTimeDelta;
				float t = Mathf.InverseLerp(0, fadeTime, timer);
				
				Color fontColor = Color.Lerp(startColor, fieldColor, t);
				
				fontColor.a = t;
				fieldInMaterial[n].color = fontColor;
				
				fontColor.a = lastAlpha*(1-t);
				fieldOutMaterial[n].color = fontColor;
				
				yield return null;
			}
		}
	}
}
