/*
 * Clicking flips the GUITexture alpha between a and 1.5 minus a, so 0.5 and 1.0 alternate.
 */
using UnityEngine;

[System.Serializable]
public class guiColorSwitch : MonoBehaviour {
	
	public virtual void OnMouseDown () {
		float alpha = 1.5f - guiTexture.color.a; 
		Color col = guiTexture.color;
		col.a = alpha;
		guiTexture.color = col;
	}
}
