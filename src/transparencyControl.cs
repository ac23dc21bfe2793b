/*
 * Collects every material from towerRenderers into one array and fades the tower by changing those
 * materials' alpha. SetShader switches each material between a shader and its "Transparent/"
 * counterpart. Awake builds the array and leaves the tower opaque, and OnDestroy destroys the
 * collected materials.
 */
using UnityEngine;
using System.Collections;

// GENERIC 
[System.Serializable]
public class transparencyControl : towerInfo
{
	public Renderer[] towerRenderers;
	public int mainMaterialIndex;
	protected Material[] towerMaterials;
	
	protected bool transparencyState;

	public override void UpdateTargets()
	{
		Debug.Log("transparencyControl: UpdateTargets");
	}

	public override void EnterFirstPersonView()
	{
	}

	public override void MouseLook(bool state)
	{
	}
	
	public override IEnumerator SellTower(bool upgrade)
	{
		yield break;
	}

	public virtual void Awake()
	{
		Initialize();
		SetTransparency(1.0f, 0, false);
	}
	
	public virtual void Initialize()
	{
		transparencyState = false;

		var materialsList = new UnityScript.Lang.Array();
		
		foreach (var renderer in towerRenderers)
		{
			// Reading renderer.materials gives per-renderer instances, so fades affect only this
			// tower; OnDestroy releases them.
			for (var i = 0; i < renderer.materials.Length; i++)
			{
				materialsList.Add(renderer.materials[i]);
			}
		}

		towerMaterials = (Material[])materialsList.ToBuiltin(typeof(Material));
	}

	public virtual void OnDestroy()
	{
		if (towerRenderers.Length > 0)
		{
			for (var i = 0; i < towerMaterials.Length; i++)
			{
				if (towerMaterials[i])
				{
					Destroy(towerMaterials[i]);
				}
			}
		}
	}
	
	public override void SetShader(bool fadeOut)
	{	
		// The state check stops the prefix being added twice or stripped from a name that lacks
		// it.
		if (transparencyState != fadeOut)
		{
			transparencyState = fadeOut;
	
			string shaderName;
			
			for (var i = 0; i < towerMaterials.Length; i++)
			{
				if (towerMaterials[i])
				{
					shaderName = towerMaterials[i].shader.name;
					
					if (fadeOut)
					{
						towerMaterials[i].shader = Shader.Find("Transparent/" + shaderName);
					}
					else
					{
						// "Transparent/" is 12 characters, so "Transparent/Diffuse" becomes
						// "Diffuse" again.
						towerMaterials[i].shader = Shader.Find(shaderName.Substring(12));
					}
				}
			}
		}
	}

	public override void SetTransparency(float t, float tFPS, bool theFPSTower)
	{	
		float alpha;
				
		// REMINDER TO SET THE SHADER
		if (theFPSTower)
		{
			alpha = tFPS;
		}
		else
		{
			alpha = t;
		}
	
		// Null until Initialize runs, so calls made before Awake do nothing.
		if (towerMaterials != null)
		{		
			for (var i = 0; i < towerMaterials.Length; i++)
			{
				if (towerMaterials[i])
				{
					Color color = towerMaterials[i].color;
					color.a = alpha;
					towerMaterials[i].color = color;
				}
			}
		}
	}
}
