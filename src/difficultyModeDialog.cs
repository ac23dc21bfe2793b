/*
 * Draws a difficulty dialog with a one-column selection grid, running in the editor as well.
 * Choice and collapsed flag live in static fields, are loaded from preferences in OnEnable and
 * saved in OnDisable. OnGUI scales the layout from native pixels to the screen and shades the grid
 * when enableAll is false.
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class difficultyModeDialog : MonoBehaviour
{
	public GUISkin theSkin;

	public Color buttonColor;

	public GUIStyle bkgGuiStyle;

	public GUIStyle shadeGuiStyle;

	public Vector2 bkgSize = new Vector2(100f, 100f);

	public Vector2 shadeSize = new Vector2(100f, 100f);

	public Vector2 offsetPos;

	public Vector2 selectGrid;

	public Vector2 selGridOffset;

	public string messageTitle = "Difficulty";

	public string[] selectionStrings = new string[2] { "Easier", "Original" };

	public static int selectionGridInt;

	public static int collapsed;

	public static bool enableAll;

	public virtual void Awake()
	{
		// When no choice is stored, a first launch defaults to index 0 and other launches to 1.
		// OnDisable writes these values so the OnEnable that follows Awake reads them back instead
		// of GetInt's default 0.
		if (!PlayerPrefs.HasKey("difficultyMode"))
		{
			if (gameControllerScript.firstLaunch)
			{
				selectionGridInt = 0;
			}
			else
			{
				selectionGridInt = 1;
			}
			collapsed = 1;
			OnDisable();
		}
	}

	public virtual void OnEnable()
	{
		selectionGridInt = PlayerPrefs.GetInt("difficultyMode");
		collapsed = PlayerPrefs.GetInt("difficultyCollapsed");
	}

	public virtual void OnDisable()
	{
		PlayerPrefs.SetInt("difficultyMode", selectionGridInt);
		PlayerPrefs.SetInt("difficultyCollapsed", collapsed);
	}

	public virtual void OnGUI()
	{
		// The matrix moves the origin to the dialog centre and scales by screen height over native
		// height.
		Vector3 position = new Vector3((0.5f + offsetPos.x) * (float)Screen.width, (menuControllerScript.menuScreenCenter + offsetPos.y) * (float)Screen.height, 0f);
		Vector3 scale = (float)Screen.height * ScreenMethods.inverseNativeHeight * Vector3.one;
		GUI.matrix = Matrix4x4.TRS(position, Quaternion.identity, scale);
		GUI.skin = theSkin;
		// Negative half sizes centre the group on the origin; bkgSize 100 spans -50 to 50.
		GUI.BeginGroup(new Rect((0f - 0.5f) * bkgSize.x, (0f - 0.5f) * bkgSize.y, bkgSize.x, bkgSize.y));
		// Keeps the title box drawn as enabled even when the controls below are disabled.
		GUI.enabled = true;
		GUI.backgroundColor = Color.white;
		GUI.Box(new Rect(0f, 0f, bkgSize.x, bkgSize.y), messageTitle, bkgGuiStyle);
		GUI.enabled = enableAll;
		GUI.backgroundColor = buttonColor;
		// Centred within the background, e.g. bkgSize.x 100, selectGrid.x 60 and zero offset give
		// x = 20.
		selectionGridInt = GUI.SelectionGrid(new Rect(0.5f * (selGridOffset.x + bkgSize.x - selectGrid.x), 0.5f * (selGridOffset.y + bkgSize.y - selectGrid.y), selectGrid.x, selectGrid.y), selectionGridInt, selectionStrings, 1);
		GUI.backgroundColor = Color.white;
		if (!enableAll)
		{
			GUI.Box(new Rect(0.5f * (bkgSize.x - shadeSize.x), 0.5f * (bkgSize.y - shadeSize.y), shadeSize.x, shadeSize.y), string.Empty, shadeGuiStyle);
		}
		GUI.EndGroup();
	}
}
