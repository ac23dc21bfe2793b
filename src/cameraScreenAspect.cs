/*
 * Fits a camera's viewport rectangle into a viewport rectangle supplied at enable time. The
 * camera's rect is set, and the pixel rectangle is stored for callers.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class cameraScreenAspect : MonoBehaviour
{
	public Rect originalCameraRect;
	
	[HideInInspector]
	public Rect currentRect;
	
	[HideInInspector]
	public Rect currentPixRect;

	public virtual void OnEnable()
	{
		// The viewport is read from gameControllerScript.newRect each time the component is
		// enabled.
		SetAspectRatio(gameControllerScript.newRect);
	}
	
	public virtual void SetAspectRatio(Rect viewPort)
	{
		currentRect = CalculateNewRect(originalCameraRect, viewPort);
		if (camera)
			camera.rect = currentRect;
		// Multiplies the normalized rectangle by the screen size to give currentPixRect in pixels.
		currentPixRect = new Rect(Screen.width * currentRect.x, Screen.height * currentRect.y, Screen.width * currentRect.width, Screen.height * currentRect.height);
	}

	public static Rect CalculateNewRect(Rect oldRect, Rect newRect)
	{
		Rect updatedRect;
		updatedRect = new Rect(0, 0, 1, 1);
		// A viewport narrower than it is tall squeezes the original rectangle only horizontally
		// into the viewport's span. Otherwise only the vertical part is squeezed, and a square
		// viewport takes that path. For example, an original rect (0,0,0.5,1) in a viewport
		// (0.1,0,0.8,1) gives x=0.1 and width=0.4.
		if (!(newRect.width >= newRect.height))
		{
			updatedRect.x = newRect.x + oldRect.x * newRect.width;
			updatedRect.y = oldRect.y;
			updatedRect.width = oldRect.width * newRect.width;
			updatedRect.height = oldRect.height;
		}
		else
		{
			updatedRect.x = oldRect.x;
			updatedRect.y = newRect.y + oldRect.y * newRect.height;
			updatedRect.width = oldRect.width;
			updatedRect.height = oldRect.height * newRect.height;
		}
		return updatedRect;
	}
	
	public virtual void Main()
	{
	}
}
