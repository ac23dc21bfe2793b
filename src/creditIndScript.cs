/*
 * Shows a floating signed credit amount at a world position that rises, fades and then destroys
 * itself after fadeTime seconds. Start builds the text and gives the main text and every outline
 * their own material copies, so alpha changes stay local to this indicator. LateUpdate advances
 * the timer and either tears everything down or calls AdjustIndicator, which projects the position
 * to the viewport each frame, hides the label while it is behind the camera, and sets height and
 * alpha from the normalized time.
 */
using System;
using UnityEngine;

[Serializable]
public class creditIndScript : MonoBehaviour
{
	public float fadeTime = 1f;

	[HideInInspector]
	public Vector3 worldPosition;

	[HideInInspector]
	public int creditAmount;

	public GUIText thisText;

	public GUIText[] thisOutline;

	public Transform thisTransform;

	public Material positiveMaterial;

	public Material negativeMaterial;

	public Material outlineMaterial;

	public float vertDistance = 0.1f;

	public float vertOffset = 0.5f;

	[HideInInspector]
	public bool ignorePause;

	private bool isVisible;

	private float timer;

	private Material instMaterial;

	private Material instOutline;

	public virtual void Start()
	{
		string text = null;
		isVisible = true;
		// Zero falls into the else branch, so it shows as "0" with the negative material; 5 gives
		// "+5", while -3 already carries its sign through ToString.
		if (creditAmount > 0)
		{
			text = "+" + creditAmount;
			instMaterial = (Material)UnityEngine.Object.Instantiate(positiveMaterial);
		}
		else
		{
			text = creditAmount.ToString();
			instMaterial = (Material)UnityEngine.Object.Instantiate(negativeMaterial);
		}
		thisText.material = instMaterial;
		thisText.text = text;
		instOutline = (Material)UnityEngine.Object.Instantiate(outlineMaterial);
		for (int i = 0; i < thisOutline.Length; i++)
		{
			GUIText outline = thisOutline[i];
			outline.material = instOutline;
			outline.text = text;
		}
		// Lifts the start point by vertOffset world units above the given position.
		worldPosition += vertOffset * Vector3.up;
		timer = 0f;
	}

	public virtual void LateUpdate()
	{
		if (ignorePause)
		{
			timer += gameControllerScript.realTimeDelta;
		}
		else
		{
			timer += Time.deltaTime;
		}
		// The material copies are separate objects from the GameObject, so they are destroyed
		// explicitly along with it.
		if (timer >= fadeTime)
		{
			UnityEngine.Object.Destroy(instOutline);
			UnityEngine.Object.Destroy(instMaterial);
			UnityEngine.Object.Destroy(gameObject);
		}
		else
		{
			AdjustIndicator();
		}
	}

	public virtual void AdjustIndicator()
	{
		Vector3 v = sceneControllerScript.mainCamera.WorldToViewportPoint(worldPosition);
		// Only a positive z is in front of the camera; otherwise the label is hidden once and
		// positioning is skipped.
		if (v.z > 0f)
		{
			if (!isVisible)
			{
				isVisible = true;
				thisText.enabled = true;
				for (int i = 0; i < thisOutline.Length; i++)
				{
					GUIText outline = thisOutline[i];
					outline.enabled = true;
				}
			}
			// With fadeTime 1 and timer 0.25, t is 0.25; the rise is added in viewport units, so
			// vertDistance 0.1 is a tenth of screen height scaled by EaseOut(t).
			float t = Mathf.InverseLerp(0f, fadeTime, timer);
			v.y += RenteRa.EaseOut(t) * vertDistance;
			thisTransform.position = v;
			float a = Mathf.Clamp01(RenteRa.Envelope(t));
			Color color = instMaterial.color;
			color.a = a;
			instMaterial.color = color;
			Color outlineColor = instOutline.color;
			outlineColor.a = a;
			instOutline.color = outlineColor;
		}
		else if (isVisible)
		{
			isVisible = false;
			thisText.enabled = false;
			foreach (GUIText outline in thisOutline)
			{
				outline.enabled = false;
			}
		}
	}
}
