/*
 * Shows keyboard axis easing on screen. KeyboardRotate polls Horizontal and Vertical every frame,
 * starts one acceleration coroutine per press and bumps a counter on release. While either axis is
 * active, it writes dX, dY and the counters to two GUIText labels. Each coroutine measures its own
 * real-time frame delta, ramps its value toward the raw input within -1 to 1, then decays it and
 * clears its flag unless a newer press has taken over.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class rawInputScript : MonoBehaviour
{
    public GUIText horizText;
    
    public GUIText vertText;
    
    public float axisGravity = 1f;
    
    public float axisSensitivity = 1f;
    
    /// <summary>
    /// Generation counters; a coroutine runs only while its callIndex equals the current value.
    /// </summary>
    private int accelHorizIndex;
    
    private int accelVertIndex;
    
    private bool horizButtonDown;
    
    private bool vertButtonDown;
    
    private float dX;
    
    private float dY;
    
    private bool keyboardXRotation;
    
    private bool keyboardYRotation;
    
    public  void Start()
    {
        StartCoroutine(KeyboardRotate());
    }
    
    public IEnumerator KeyboardRotate()
    {
        accelHorizIndex = 0;
        accelVertIndex = 0;
        vertButtonDown = false;
        horizButtonDown = false;
        dX = 0;
        dY = 0;
        keyboardXRotation = false;
        keyboardYRotation = false;
        while (true)
        {
            // The horizButtonDown check stops a second down event from starting another coroutine
            // while the key is down.
            if (Input.GetButtonDown("Horizontal") && !horizButtonDown)
            {
                horizButtonDown = true;
                accelHorizIndex++;
                StartCoroutine(AccelerateHorizontalAxis(accelHorizIndex));
            }
            // Release increments the counter, which moves the running coroutine from its hold loop
            // to its decay loop.
            if (!(Input.GetButton("Horizontal")) && Input.GetButtonUp("Horizontal"))
            {
                horizButtonDown = false;
                accelHorizIndex++;
            }
            if (Input.GetButtonDown("Vertical") && !vertButtonDown)
            {
                vertButtonDown = true;
                accelVertIndex++;
                StartCoroutine(AccelerateVerticalAxis(accelVertIndex));
            }
            if (!(Input.GetButton("Vertical")) && Input.GetButtonUp("Vertical"))
            {
                vertButtonDown = false;
                accelVertIndex++;
            }
            // Labels refresh only while an axis is active, so they keep the last values shown
            // afterwards.
            if ((keyboardXRotation || keyboardYRotation))
            {
                horizText.text = (((("Horiz = " + dX.ToString("#,##0.0")) + " , count = ") + accelHorizIndex.ToString()));
                vertText.text = (((("Vert = " + dY.ToString("#,##0.0")) + " , count = ") + accelVertIndex.ToString()));
            }
            yield return null;
        }
    }
    
    public IEnumerator AccelerateHorizontalAxis(int callIndex)
    {
        float previousTime = 0f;
        float realTimeDelta = 0f;
        keyboardXRotation = true;
        while (callIndex == accelHorizIndex)
        {
            // The delta is measured across the yield in real time, so it is not affected by
            // Time.timeScale.
            previousTime = Time.realtimeSinceStartup;
            yield return null;
            realTimeDelta = (Time.realtimeSinceStartup - previousTime);
            float rawX = Input.GetAxisRaw("Horizontal");
            if ((Mathf.Approximately(rawX, 0)))
            {
                // With no input, dX moves toward zero at axisGravity per second; with the default
                // of 1 and a 0.5 s frame it loses 0.5.
                dX -= (Mathf.Sign(dX) * axisGravity * realTimeDelta);
            }
            else
            {
                dX += (rawX * axisSensitivity * realTimeDelta);
                dX = Mathf.Clamp(dX, -1F, 1F);
            }
        }
        // Matches the one increment made on release, so this coroutine stays current for its
        // decay.
        callIndex++;
        // With the default gravity of 1, a dX of 0.8 decays for 0.8 s.
        float timer = Mathf.Abs(dX) / axisGravity;
        while ((timer > float.Epsilon && callIndex == accelHorizIndex))
        {
            previousTime = Time.realtimeSinceStartup;
            yield return null;
            realTimeDelta = (Time.realtimeSinceStartup - previousTime);
            timer -= realTimeDelta;
            dX -= (Mathf.Sign(dX) * axisGravity * realTimeDelta);
        }
        // Only a coroutine not replaced by a newer press resets dX and the flag.
        if ((callIndex == accelHorizIndex))
        {
            dX = 0;
            keyboardXRotation = false;
        }
    }
    
    /// <summary>
    /// Same as AccelerateHorizontalAxis for dY, the Vertical input and accelVertIndex.
    /// </summary>
    public IEnumerator AccelerateVerticalAxis(int callIndex)
    {
        float previousTime = 0f;
        float realTimeDelta = 0f;
        keyboardYRotation = true;
        while (callIndex == accelVertIndex)
        {
            previousTime = Time.realtimeSinceStartup;
            yield return null;
            realTimeDelta = (Time.realtimeSinceStartup - previousTime);
            float rawY = Input.GetAxisRaw("Vertical");
            if ((Mathf.Approximately(rawY, 0)))
            {
                dY -= (Mathf.Sign(dY) * axisGravity * realTimeDelta);
            }
            else
            {
                dY += (rawY * axisSensitivity * realTimeDelta);
                dY = Mathf.Clamp(dY, -1F, 1F);
            }
        }
        callIndex++;
        float timer = Mathf.Abs(dY) / axisGravity;
        while ((timer > float.Epsilon && callIndex == accelVertIndex))
        {
            previousTime = Time.realtimeSinceStartup;
            yield return null;
            realTimeDelta = (Time.realtimeSinceStartup - previousTime);
            timer -= realTimeDelta;
            dY -= (Mathf.Sign(dY) * axisGravity * realTimeDelta);
        }
        if ((callIndex == accelVertIndex))
        {
            dY = 0;
            keyboardYRotation = false;
        }
    }
    public virtual void Main()
    {
    }
}
