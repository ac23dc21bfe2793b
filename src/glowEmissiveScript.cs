/*
 * Drives one emissive color on this object's own materials from a scene-wide lerp parameter each
 * frame, and destroys those copies with the object.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class glowEmissiveScript : MonoBehaviour
{
	public int materialIndex;
	public Color startColor = Color.black;
	public Color endColor = Color.gray;
	private Material[] ownMaterials;

	/// <summary>
	/// Reading materials gives this object its own copies, which OnDestroy destroys.
	/// </summary>
	public virtual void Awake() => ownMaterials = renderer.materials;

	public virtual void LateUpdate()
	{
		// Color.Lerp clamps the parameter, so values outside 0 to 1 hold at startColor or
		// endColor.
		Color value = Color.Lerp(startColor, endColor, sceneControllerScript.colorLerpParameter);
		ownMaterials[materialIndex].SetColor("_Emission", value);
	}

	public virtual void OnDestroy()
	{
		for (int i = 0; i < ownMaterials.Length; i++)
		{
			Destroy(ownMaterials[i]);
		}
	}

	public virtual void Main()
	{
	}
}
