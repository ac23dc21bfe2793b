/*
 * Draws a 200 by 200 box of test buttons that call Countdown.cd, also in the editor. Each frame it
 * also writes the unscaled real time since the last Update into
 * gameControllerScript.realTimeDelta.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class testCounter : MonoBehaviour
{
    public float countDownTime;
    
    public float hOffset;
    
    public float vOffset;
    
    private float previousTime;
    public testCounter()
    {
        // Default count length passed to ResetCounter.
        countDownTime = 9.9f;
    }
    
    public  void Start()
    {
        previousTime = Time.realtimeSinceStartup;
    }
    
    public  void Update()
    {
        gameControllerScript.realTimeDelta = (Time.realtimeSinceStartup - previousTime);
        previousTime = Time.realtimeSinceStartup;
    }
    
    public  void OnGUI()
    {
        // The box sits at the screen centre, shifted left by hOffset and up by vOffset; on 1280 by
        // 720 with zero offsets its corner is at 640, 360.
        GUI.BeginGroup(new Rect(((Screen.width / 2) - hOffset), ((Screen.height / 2) - vOffset), 200f, 200f));
        GUI.backgroundColor = Color.white;
        GUI.Box(new Rect(0f, 0f, 200f, 200f), string.Empty);
        if (GUI.Button(new Rect(55f, 30f, 90f, 25f), "Start Count"))
        {
            StartCoroutine(StartNewCount());
        }
        if (GUI.Button(new Rect(55f, 60f, 90f, 25f), "Pause"))
        {
            Countdown.cd.StopCountDown();
        }
        if (GUI.Button(new Rect(55f, 90f, 90f, 25f), "Continue"))
        {
            Countdown.cd.StartCoroutine(Countdown.cd.CountDown());
        }
        if (GUI.Button(new Rect(55f, 120f, 90f, 25f), "Start Wave"))
        {
            // StopCountDown runs before ZoomCounter(false) starts.
            Countdown.cd.StopCountDown();
            Countdown.cd.StartCoroutine(Countdown.cd.ZoomCounter(false));
        }
        GUI.EndGroup();
    }
    
    public IEnumerator StartNewCount()
    {
        Countdown.cd.ResetCounter(countDownTime);
        // Yielding the Coroutine suspends until ZoomCounter(true) finishes, so CountDown starts
        // only after it.
        yield return (Countdown.cd.StartCoroutine(Countdown.cd.ZoomCounter(true)));
        Countdown.cd.StartCoroutine(Countdown.cd.CountDown());
    }
    public virtual void Main()
    {
    }
}
