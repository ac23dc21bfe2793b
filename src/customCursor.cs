/*
 * Moves this GUITexture to follow the mouse each frame and shows it while the static
 * showCursorCustom flag, which Start sets, is true.
 */
using UnityEngine;

[System.Serializable]
public class customCursor : MonoBehaviour {
	private Transform thisTransform;
	private GUITexture thisGuiTexture;
	public static bool showCursorCustom;
	
	public virtual void Awake() {
		thisTransform = transform;
		thisGuiTexture = guiTexture;
	}
	public virtual void Start() {
		showCursorCustom = true;
	}
	
	public virtual void Update() {
		// Mouse pixels are divided by screen size to give 0 to 1 coordinates, so x 480 on a
		// 960-wide screen gives 0.5.
		float mouseX = Input.mousePosition.x/Screen.width;
		float mouseY = Input.mousePosition.y/Screen.height;
		thisTransform.localPosition = new Vector3(mouseX, mouseY);
		thisGuiTexture.enabled = showCursorCustom;
	}
	
}
