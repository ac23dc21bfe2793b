/*
 * Manages screen resolution and fullscreen mode through static state. pixelRes is the applied
 * resolution, while nextPixelRes and nextFullScreen are pending choices. Initialize seeds the
 * pending values from the current ones. IncrementResolution and ToggleFullScreen change the
 * pending values, and SetWindowRes applies them. Resolution lists are sorted from tallest to
 * shortest. In windowed mode they are reduced to one entry per height, and the width is derived
 * from windowAspect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ScreenMethods : MonoBehaviour
{
	public static Resolution pixelRes;

	public static Resolution nextPixelRes;

	public static bool nextFullScreen;

	public static float inverseNativeHeight = 1f / 768f;

	public static float windowAspect = 0.8f;

	public static int desktopHeight;

	/// <summary>
	/// Holds the most recently awakened instance, so that static callers have an object that can
	/// run coroutines.
	/// </summary>
	public static ScreenMethods sm;
	
	public virtual void Awake()
	{
		sm = this;
	}

    public virtual IEnumerator SetWindowRes()
    {
        pixelRes = nextPixelRes;
        // A window's width is 0.8 times its height, so a height of 1000 gives a width of 800.
        Screen.SetResolution(GetHorizontalResolution(), nextPixelRes.height, nextFullScreen);
        yield return null;
        // The code waits one frame before reading the desktop height and checking the choice. If
        // the correction changed the height, the coroutine applies itself again with the corrected
        // value.
        desktopHeight = Screen.currentResolution.height;
        if (ResolutionCorrection())
            yield return StartCoroutine_Auto(SetWindowRes());
    }
	
	public static void Initialize()
	{
		CopyPixelRes();
		nextFullScreen = Screen.fullScreen;
	}
	
	public static void UpdatePixelRes(int pxWidth, int pxHeight)
	{
		pixelRes.width = pxWidth;
		pixelRes.height = pxHeight;
	}
	
	public static void CopyPixelRes()
	{
		nextPixelRes = pixelRes;
	}

	public static int GetHorizontalResolution()
	{
		return (!nextFullScreen) ? Mathf.RoundToInt(windowAspect * nextPixelRes.height) : nextPixelRes.width;
	}

	public static bool ResolutionCorrection()
	{
		int height = nextPixelRes.height;
		if (!nextFullScreen)
		{
			Resolution[] sortedResolutions = GetAppropriateList();
			int index = GetClosestIndex(sortedResolutions);
			nextPixelRes = sortedResolutions[index];
		}

		// Returns true when snapping the window to the list changed the height. Fullscreen never
		// changes it.
		return !(height == nextPixelRes.height);
	}

	public static void IncrementResolution(int increment)
	{
		Resolution[] sortedResolutions = GetAppropriateList();
		int index = GetClosestIndex(sortedResolutions);
		// The list runs from tallest to shortest, so a positive increment moves toward larger
		// resolutions. For example, index 2 with increment 1 becomes index 1. The index is clamped
		// to the ends of the list.
		if (increment > 0)
				index = Mathf.Max(index - increment, 0);
		else if (increment < 0)
			index = Mathf.Min(index - increment, sortedResolutions.Length - 1);
		nextPixelRes = sortedResolutions[index];
	}

	public static void ToggleFullScreen()
	{
		nextFullScreen = !nextFullScreen;
	}

	public static Resolution[] GetSortedResolutions()
	{
		int pass;
		int i;
		Resolution temp;
		Resolution[] resolutions = Screen.resolutions;

		int count = resolutions.Length;
		// Bubble sort by height, tallest first.
		for(pass = 1; pass < count; pass++)
		{
			for(i = 0; i < (count - pass); i++)
			{
				if(resolutions[i].height < resolutions[i+1].height)
				{
					temp = resolutions[i];
					resolutions[i] = resolutions[i+1];
					resolutions[i+1] = temp;
				}
			}
		}

		// A second bubble sort puts the widest first among equal heights. It only swaps neighbours
		// of equal height, so the height order is kept.
		for (pass = 1; pass < count; pass++)
		{
			for(i = 0; i < (count - pass); i++)
			{
				if ((resolutions[i].height == resolutions[i+1].height) && (resolutions[i].width < resolutions[i+1].width))
				{
					temp = resolutions[i];
					resolutions[i] = resolutions[i+1];
					resolutions[i+1] = temp;
				}
			}
		}

		UnityScript.Lang.Array resnew = new UnityScript.Lang.Array();
		resnew.Add(resolutions[0]);
		i = 0;
		// Equal entries are now adjacent, so comparing each one with the last kept entry removes
		// duplicates. The first entry matches itself and is not added twice.
		foreach (Resolution res in resolutions)
		{
			if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(res.width, UnityScript.Lang.UnityRuntimeServices.GetProperty(resnew[i], "width")) || !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(res.height, UnityScript.Lang.UnityRuntimeServices.GetProperty(resnew[i], "height")))
			{
				resnew.Add(res);
				i++;
			}
		}
		return (Resolution[]) resnew.ToBuiltin(typeof(Resolution));
		// sorted in two phases: first, list resolutions in order of height, then
		// in order of width.
	}
	
	// sortedResolutions takes only the first resolution it comes across that
	// has the proper height difference.
	public static Resolution[] GetAppropriateList()
	{
		Resolution[] newRes;
		Resolution[] sortedResolutions = GetSortedResolutions();
		if (nextFullScreen)
		{
			newRes = sortedResolutions;
		}
		else 
		{
            int maxHeight;
            // A windowed game can only use heights up to the desktop height. From fullscreen, the
            // large cap accepts the tallest entry first.
            if (Screen.fullScreen)
            {
                maxHeight = 1000000;
            }
            else
            {
                maxHeight = Screen.currentResolution.height + 1;
            }
			UnityScript.Lang.Array acceptableResolutions = new UnityScript.Lang.Array();
			int index = 0;
			int count = sortedResolutions.Length;
			while (index < count)
			{
				// The cap drops to each accepted height, so each height is kept once, with its
				// widest entry. For example, with heights 1080, 1080, 900, 720 and a desktop
				// height of 900, the list keeps 900 and 720.
				if (sortedResolutions[index].height < maxHeight)
				{
					maxHeight = sortedResolutions[index].height;
					acceptableResolutions.Add(sortedResolutions[index]);
				}
				index++;
			}
			newRes = (Resolution[]) acceptableResolutions.ToBuiltin(typeof(Resolution));
		}
		return newRes;
	}

	//applies a given set of sortedResolutions that you might want to in-/decrement
	public static int GetClosestIndex(Resolution[] sortedResolutions)
	{
		int diff;
		int closestHeight = 0;
		int closestWidth = 0;
		int minDiff;   

		minDiff = 1000000;
		// The first nearest height wins a tie, which is the taller one. In fullscreen the nearest
		// width is then chosen among entries of that height.
		foreach (Resolution res in sortedResolutions)
		{
			diff = Mathf.Abs(res.height - nextPixelRes.height);
			if (diff < minDiff)
			{
				minDiff = diff;
				closestHeight = res.height;
			}
		}
		if (nextFullScreen)
		{
			minDiff = 1000000;
			foreach (Resolution res in sortedResolutions)
				if (res.height == closestHeight)
				{
					diff = Mathf.Abs(res.width - nextPixelRes.width);
					if (diff < minDiff)
					{
						minDiff = diff;
						closestWidth = res.width;
					}	
				}
		}
		int index = 0;
		foreach (Resolution res in sortedResolutions)
		{
			if ((res.height == closestHeight) && 
			    (!nextFullScreen || (res.width == closestWidth))) break;
			    
			index++;
		}
		
		return index;
}
	
	public virtual void Main()
	{
	}
}
