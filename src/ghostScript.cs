/*
 * Fades a tower's ghost and range renderers in and out with a coroutine, then pulses them while
 * shown. Start gathers every material of the ghost renderers, gives all range renderers one copy
 * of the first range material, then hides everything. Each ShowHideRoutine call bumps routineIndex
 * so an older running routine stops at its next frame, and GraphicsColor turns fadeT into colors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ghostScript : MonoBehaviour
{
	public Renderer[] ghostRenderers;
	public Renderer[] rangeRenderers;
	public string colorType = "_Color";
	public float ghostMaxAlpha = 0.75f;
	public static float ghostFadeRate = 4f;
	public static float ghostPulsateRate = 5f;
	public static Color ghostColor = new Color(0.85f, 0.85f, 1f, 1f);
	public static float oscAmp = 0.08f;
	[HideInInspector] public Color instanceColor;

	private Transform thisTransform;
	private float fadeT;
	private int routineIndex;
	private Material rangeMaterial;
	private Material[] towerMaterials;
	private Color rangeColor = new Color(0.25f, 0.25f, 0.25f, 1f);
	private bool ghostActive;
	private bool rangeActive;

	public virtual void Awake() => thisTransform = transform;

	public virtual void Start()
	{
		int i;
		Material[] materials;
		int count;
		Renderer renderer = null;
		routineIndex = 0;
		ZeroFade();
		instanceColor = ghostColor;
		instanceColor.a = 0;
		UnityScript.Lang.Array materialList = new UnityScript.Lang.Array();
		foreach (var item in ghostRenderers)
		{
			renderer = ((Renderer)RuntimeServices.Coerce(item, typeof(Renderer)));
			i = 0;
			materials = renderer.materials;
			count = materials.Length;
			while (i < count)
			{
				materialList.Add(materials[i]);
				i++;
			}
		}
		towerMaterials = (Material[])materialList.ToBuiltin(typeof(Material));
		// A copy, so tinting it leaves the shared asset alone; the tint starts black to match a
		// fadeT of zero.
		rangeMaterial = (Material)Instantiate(rangeRenderers[0].sharedMaterial);
		rangeMaterial.SetColor("_TintColor", Color.black);
		IEnumerator enumerator = rangeRenderers.GetEnumerator();
		while (enumerator.MoveNext())
		{
			renderer = ((Renderer)RuntimeServices.Coerce(enumerator.Current, typeof(Renderer)));
			renderer.material = rangeMaterial;
		}
		SetGhostRangeActive(ghostAct: true, rangeAct: true);
		ShowRenderers(state: false);
	}

	public virtual void SetGhostRangeActive(bool ghostAct, bool rangeAct)
	{
		ghostActive = ghostAct;
		rangeActive = rangeAct;
	}

	public virtual void SetTransform(Vector3 pos, Quaternion rot)
	{
		// The ghost is always placed at height zero, whatever height the caller passes.
		pos.y = 0;
		thisTransform.position = pos;
		thisTransform.rotation = rot;
	}

	public virtual void ZeroFade() => fadeT = 0;

	public virtual IEnumerator ShowHideRoutine(bool state)
	{
		int callIndex;
		callIndex = default(int);
		// A later call raises routineIndex, so this call's loops see the mismatch and end, leaving
		// fadeT where it stopped for the newer routine to continue from.
		routineIndex++;
		callIndex = routineIndex;
		if (state)
		{
			ShowRenderers(state: true);
			while (fadeT < 1f && callIndex == routineIndex)
			{
				fadeT += ghostFadeRate * gameControllerScript.realTimeDelta;
				GraphicsColor();
				yield return null;
			}

			float timer = 0;
			while (callIndex == routineIndex)
			{
				timer += ghostPulsateRate * gameControllerScript.realTimeDelta;
				// fadeT swings between 1 and 1 - 2*oscAmp; with oscAmp 0.08 that is 0.84 to 1, so
				// alpha moves between 0.63 and 0.75.
				fadeT = 1f + oscAmp * (Mathf.Cos(timer) - 1f);
				GraphicsColor();
				yield return null;
			}
		}
		else
		{
			while (fadeT > 0 && callIndex == routineIndex)
			{
				fadeT -= ghostFadeRate * gameControllerScript.realTimeDelta;
				GraphicsColor();
				yield return null;
			}

			// Only a routine that is still current hides the renderers, so a show started during
			// the fade-out is not undone.
			if (callIndex == routineIndex)
			{
				fadeT = 0;
				ShowRenderers(state: false);
			}
		}
	}

	/// <summary>
	/// Stored at half strength; white becomes 0.5 grey at a fadeT of 1.
	/// </summary>
	public virtual void SetRangeColor(Color col) => rangeColor = 0.5f * col;

	public virtual void GraphicsColor()
	{
		// Mathf.Lerp clamps fadeT, so overshoot past 0 or 1 in the fade loops cannot push alpha
		// outside 0 to ghostMaxAlpha.
		instanceColor.a = Mathf.Lerp(0, ghostMaxAlpha, fadeT);
		foreach (var material in towerMaterials)
		{
			material.SetColor(colorType, instanceColor);
		}

		Color color = Color.Lerp(Color.black, rangeColor, fadeT);
		color.a = 0.5f;
		rangeMaterial.SetColor("_TintColor", color);
	}

	public virtual void ShowRenderers(bool state)
	{
		Renderer renderer = null;
		IEnumerator enumerator = ghostRenderers.GetEnumerator();
		while (enumerator.MoveNext())
		{
			renderer = ((Renderer)RuntimeServices.Coerce(enumerator.Current, typeof(Renderer)));
			// A renderer shows only when both its active flag and state are true.
			renderer.enabled = ghostActive && state;
		}

		IEnumerator enumerator2 = rangeRenderers.GetEnumerator();
		while (enumerator2.MoveNext())
		{
			renderer = ((Renderer)RuntimeServices.Coerce(enumerator2.Current, typeof(Renderer)));
			renderer.enabled = rangeActive && state;
		}
	}

	public virtual void Main()
	{
	}
}
