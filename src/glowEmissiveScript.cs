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
	private Material[] vlMaterial;

	/// <summary>
	/// Reading materials gives this object its own copies, which OnDestroy destroys.
	/// </summary>
	public virtual void Awake() => vlMaterial = renderer.materials;

	public virtual void LateUpdate()
	{
		// Every glowing material follows the same scene-wide lerp parameter, so they stay in step.
		Color value = Color.Lerp(startColor, endColor, sceneControllerScript.colorLerpParameter);
		vlMaterial[materialIndex].SetColor("_Emission", value);
	}

	public virtual void OnDestroy()
	{
		Material[] array = vlMaterial;
		for (int i = 0; i < array.Length; i++)
		{
			Material material = array[i];
			Destroy(material);
		}
	}

	public virtual void Main()
	{
	}
}
