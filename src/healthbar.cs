/*
 * Draws a screen-space health bar with a number label and a separate fading indicator for one
 * tracked object. Initialize must run first: it sizes the bar from the maximum hit points, caches
 * the transform and creates the indicator instance that the other methods use. Each frame,
 * TrackPosition places the bar and hides or shows it. UpdateHealth sets the bar's width, colour
 * and text. ShowIndicator fades the indicator in and out. CleanUp destroys both objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class Healthbar:MonoBehaviour
{
	public GUITexture healthBar;

	public GUITexture bkgBar;

	public GUIText textInd;

	public GUIText[] textOutline;

	public GameObject indicatorObject;

	[HideInInspector]
	public GUITexture indicator;

	/// <summary>
	/// Display mode shared by every bar: 0 hides it, 1 shows the bar, 2 shows the bar and the
	/// number.
	/// </summary>
	public static int showing;

	public static Color originalBarColor = Color.green;

	public static Color damagedBarColor = Color.red;

	public static float relWidth = 7.5f;

	private Transform thisTransform;

	private bool visible;

	private int originalWidth;

	private float maxOpacity;

	private int showIndicatorIndex;

	private Transform indicatorTransform;

	private GameObject indicatorInstObject;

	private float indicatorAlpha;

	public virtual void Initialize(float hitPoints)
	{
		// The bar width grows with the logarithm of the maximum hit points, for example 100 hit
		// points gives 7.5 × 2 = 15 pixels.
		this.originalWidth = Mathf.RoundToInt(Healthbar.relWidth * Mathf.Log10(hitPoints));
		Rect barInset = this.healthBar.pixelInset;
		// Centres the bar on the tracked point; with width 15 this gives xMin −8, and the
		// background is one pixel wider on each side (xMin −9, width 17).
		barInset.xMin = 0 - Mathf.RoundToInt(0.5f * this.originalWidth);
		this.healthBar.pixelInset = barInset;
		Rect bkgInset = this.bkgBar.pixelInset;
		bkgInset.xMin = this.healthBar.pixelInset.xMin - 1;
		this.bkgBar.pixelInset = bkgInset;
		bkgInset = this.bkgBar.pixelInset;
		bkgInset.width = this.originalWidth + 2;
		this.bkgBar.pixelInset = bkgInset;
		this.thisTransform = this.transform;
		this.indicatorInstObject = (GameObject)UnityEngine.Object.Instantiate(this.indicatorObject, Vector3.zero, Quaternion.identity);
		this.indicatorTransform = this.indicatorInstObject.transform;
		this.indicator = this.indicatorInstObject.guiTexture;
		for (int i = 0; i < this.textOutline.Length; i++)
		{
			this.textOutline[i].material = menuControllerScript.outlineMaterial;
		}
		// ToggleHealth does nothing while not visible, so visible is forced true for this call to
		// hide the bar, then reset.
		this.visible = true;
		this.ToggleHealth(0);
		this.visible = false;
		// The prefab's own alpha is the ceiling that the eased fade scales to.
		this.maxOpacity = this.indicator.color.a;
		this.indicatorAlpha = 0f;
		this.UpdateIndicator();
		this.indicator.enabled = false;
		this.showIndicatorIndex = 0;
	}

	/// <summary>
	/// Has no effect while the bar is off-screen; the current mode is applied when TrackPosition
	/// makes it visible again.
	/// </summary>
	public virtual void ToggleHealth(int index)
	{
		if (this.visible)
		{
			switch (index)
			{
			case 0:
				this.healthBar.enabled = false;
				this.bkgBar.enabled = false;
				this.ShowTextInd(false);
				break;
			case 1:
				this.healthBar.enabled = true;
				this.bkgBar.enabled = true;
				this.ShowTextInd(false);
				break;
			case 2:
				this.healthBar.enabled = true;
				this.bkgBar.enabled = true;
				this.ShowTextInd(true);
				break;
			default:
				this.healthBar.enabled = false;
				this.bkgBar.enabled = false;
				this.ShowTextInd(false);
				break;
			}
		}
	}

	public virtual void ShowTextInd(bool state)
	{
		this.textInd.enabled = state;
		for (int i = 0; i < this.textOutline.Length; i++)
		{
			this.textOutline[i].enabled = state;
		}
	}

	public virtual void TrackPosition(Vector3 pos)
	{
		// A position with z of zero or less hides the bar. Entering the positive range re-applies
		// the shared display mode once.
		if (!(pos.z <= 0f))
		{
			this.thisTransform.position = pos;
			if (!this.visible)
			{
				this.visible = true;
				this.ToggleHealth(Healthbar.showing);
			}
		}
		else if (this.visible)
		{
			this.ToggleHealth(0);
			this.visible = false;
		}
	}

	public virtual void UpdateHealth(int hp, float relHealth)
	{
		// At least one pixel always remains, for example relHealth 0.5 with width 15 gives 8, and
		// 0 gives 1.
		int barWidth = Mathf.Clamp(Mathf.RoundToInt(relHealth * this.originalWidth), 1, this.originalWidth);
		Rect inset = this.healthBar.pixelInset;
		inset.width = barWidth;
		this.healthBar.pixelInset = inset;
		this.healthBar.color = Color.Lerp(Healthbar.damagedBarColor, Healthbar.originalBarColor, relHealth);
		// Groups thousands with separators, for example 12345 becomes "12,345".
		string text = hp.ToString("#,##0");
		this.textInd.text = text;
		for (int i = 0; i < this.textOutline.Length; i++)
		{
			this.textOutline[i].text = text;
		}
	}

	public virtual IEnumerator ShowIndicator(bool state)
	{
		// Each call takes a new generation number, and an older running call stops its loops once
		// the number changes, so only the latest call drives the alpha.
		this.showIndicatorIndex++;
		int callIndex = this.showIndicatorIndex;
		if (state)
		{
			this.indicator.enabled = true;
			// Fades in using real time, holds full opacity while fpsView stays true, then starts
			// its own fade-out if it is still the latest call.
			while (!(this.indicatorAlpha >= sceneControllerScript.maxHUDOpacity) && callIndex == this.showIndicatorIndex && sceneControllerScript.fpsView)
			{
				this.indicatorAlpha += sceneControllerScript.pauseHUDFadeRate * gameControllerScript.realTimeDelta;
				this.UpdateIndicator();
				yield return null;
			}
			while (callIndex == this.showIndicatorIndex && sceneControllerScript.fpsView)
			{
				this.indicatorAlpha = sceneControllerScript.maxHUDOpacity;
				this.UpdateIndicator();
				yield return null;
			}
			if (callIndex == this.showIndicatorIndex)
			{
				this.StartCoroutine_Auto(this.ShowIndicator(false));
			}
		}
		else
		{
			while (!(this.indicatorAlpha <= 0f) && callIndex == this.showIndicatorIndex)
			{
				this.indicatorAlpha -= sceneControllerScript.pauseHUDFadeRate * gameControllerScript.realTimeDelta;
				this.UpdateIndicator();
				yield return null;
			}
			if (callIndex == this.showIndicatorIndex)
			{
				this.indicatorAlpha = 0f;
				this.indicator.enabled = false;
			}
		}
	}

	public virtual void UpdateIndicator()
	{
		// indicatorAlpha is eased and then scaled by the captured maximum opacity.
		float alpha = RenteRa.EasyEase(this.indicatorAlpha) * this.maxOpacity;
		Color color = this.indicator.color;
		color.a = alpha;
		this.indicator.color = color;
	}

	public virtual void IndicatorPosition(Vector3 pos)
	{
		this.indicatorTransform.position = pos;
	}

	public virtual void CleanUp()
	{
		// The indicator is a separate instance, so it is destroyed along with the bar.
		UnityEngine.Object.Destroy(this.indicatorInstObject);
		UnityEngine.Object.Destroy(this.gameObject);
	}

	public virtual void Main()
	{
	}
}
