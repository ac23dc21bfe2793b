/*
 * At start it can log the screen resolution lists from Screen and ScreenMethods, then passes the
 * current pixel size to ScreenMethods and initializes it. Each Fire1 press logs the current
 * resolution and the closest index ScreenMethods finds in its appropriate list.
 */
using System;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class resolutionTest : MonoBehaviour
{
    public bool logResolutions;
    
    public  void Start()
    {
        // The three lists are logged only when logResolutions is set in the inspector.
        if (logResolutions)
        {
            LogResolutions("unsorted resolutions", Screen.resolutions);
            LogResolutions("sorted resolutions", ScreenMethods.GetSortedResolutions());
            LogResolutions("appropriate resolutions", ScreenMethods.GetAppropriateList());
        }
        ScreenMethods.UpdatePixelRes(Screen.width, Screen.height);
        ScreenMethods.Initialize();
    }
    
    public  void Update()
    {
        if (Input.GetButtonDown("Fire1"))
        {
            Debug.Log((((("Current resolution: width = " + Screen.currentResolution.width) + ", height = ") + Screen.currentResolution.height)));
            Debug.Log(("Closest index = " + ScreenMethods.GetClosestIndex(ScreenMethods.GetAppropriateList())));
        }
    }
    
    public virtual  void LogResolutions(string message, Resolution[] curResolutions)
    {
        Debug.Log(message);
        Resolution res;
        // Logs one line per entry; an empty array logs only the heading.
        for (int i = 0; (i < curResolutions.Length); ++i)
        {
            res = curResolutions[i];
            Debug.Log((((((("width = " + res.width) + ", height = ") + res.height) + ", rate = ") + res.refreshRate)));
        }
    }
    public virtual void Main()
    {
    }
}
