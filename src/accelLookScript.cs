/*
 * Drives a two-axis look rig from the mouse and from keyboard axes that ramp up and decay like
 * analog sticks. MouseLook turns the mode on or off. When on, it reparents this transform under
 * yAxisTransform, seeds rotationX and rotationY from the current angles and starts the
 * MouseControl loop. Each frame that loop watches the Horizontal and Vertical buttons, starts one
 * acceleration coroutine per press, and adds the eased keyboard values and the mouse deltas to the
 * rotations. SetRotation then clamps and applies them, and the static exit and relAngle carry the
 * pitch state out to other scripts.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class accelLookScript : MonoBehaviour
{
    public float relXSensitivity = 1f;
    
    public float relYSensitivity = 1f;
    
    public float minimumX = -360f;
    
    public float maximumX = 360f;
    
    public float minimumY = -60f;
    
    public float maximumY = 80f;
    
    public Transform parentTransform;
    
    public Transform xAxisTransform;
    
    public Transform yAxisTransform;
    
    /// <summary>
    /// Pitch in degrees above which MouseControl sets exit; it is also one of the values handed to
    /// RenteRa in Awake.
    /// </summary>
    public static float yExitThreshold = 45f;
    
    [HideInInspector] public float rotationX;
    
    [HideInInspector] public float rotationY;
    
    public static bool exit;
    
    /// <summary>
    /// Updated by SetRotation only while running, so it keeps its last value after
    /// MouseLook(false).
    /// </summary>
    public static float relAngle;
    
    public static float keyboardSensitivity = 30f;
    
    public static float axisGravity = 10f;
    
    public static float axisSensitivity = 20f;
    
    public static float sensitivity;
    
    public static float defaultSensitivity = 4f;
    
    private bool running;
    
    /// <summary>
    /// Generation counters for the keyboard coroutines: each press or release increments them, and
    /// a coroutine keeps running only while its own copy matches, so bumping the counter is how an
    /// older coroutine is stopped.
    /// </summary>
    private int accelHorizIndex;
    
    private int accelVertIndex;
    
    /// <summary>
    /// Eased keyboard values in the range -1 to 1, written by the acceleration coroutines and read
    /// by MouseControl.
    /// </summary>
    private float xAxis;
    
    private float yAxis;
    
    /// <summary>
    /// Set when an acceleration coroutine starts and cleared only when its decay finishes without
    /// being replaced; while either flag is set, MouseControl adds keyboard motion.
    /// </summary>
    private bool keyboardXRotation;
    
    private bool keyboardYRotation;
    
    private float[] parameters;
    
    private Transform thisTransform;
    
    public  void Awake()
    {
        thisTransform = transform;
        // Computed once, so later changes to minimumY, maximumY or yExitThreshold do not alter the
        // relAngle mapping until the next Awake.
        parameters = RenteRa.PiecewiseParameters(minimumY, 0, yExitThreshold, angleIndicatorScript.xCritical, maximumY, 1f);
    }
    
    public  void Start()
    {
        exit = false;
        running = false;
        accelHorizIndex = 0;
        accelVertIndex = 0;
        rotationX = 0;
        rotationY = 0;
        // With both rotations at zero this sets the axis transforms to their clamped zero angles;
        // relAngle is left alone because running is false.
        SetRotation();
    }
    
    public  void MouseLook(bool state)
    {
        // A call with the current state does nothing, so this method never starts a second
        // MouseControl.
        if (running != state)
        {
            running = state;
            if (state)
            {
                thisTransform.parent = yAxisTransform;
                thisTransform.localPosition = Vector3.zero;
                rotationX = thisTransform.localEulerAngles.y;
                // Unity reports pitch from 0 to 360, and both branches turn it into the negated
                // signed angle: x = 30 gives rotationY = -30, and x = 330 (that is, -30) gives 30.
                if (!(thisTransform.localEulerAngles.x >= 180f))
                {
                    rotationY = (- thisTransform.localEulerAngles.x);
                }
                else
                {
                    rotationY = (360f - thisTransform.localEulerAngles.x);
                }
                // Zeroed so the look comes only from the axis transforms and is not applied twice.
                thisTransform.localRotation = Quaternion.identity;
                SetRotation();
                StartCoroutine(MouseControl());
            }
            else
            {
                // MouseControl sees running as false after its next yield, leaves its loop and
                // clears exit.
                thisTransform.parent = parentTransform;
                rotationX = 0;
                rotationY = 0;
                SetRotation();
            }
        }
    }
    
    public IEnumerator MouseControl()
    {
        bool horizButtonDown = false;
        bool vertButtonDown = false;
        float previousTime = 0f;
        float realTimeDelta = 0f;
        float dX = 0f;
        float dY = 0f;
        xAxis = 0;
        yAxis = 0;
        keyboardXRotation = false;
        keyboardYRotation = false;
        // A key already held when control starts gets a coroutine with the current index, without
        // an increment.
        horizButtonDown = Input.GetButton("Horizontal");
        vertButtonDown = Input.GetButton("Vertical");
        if (horizButtonDown)
        {
            StartCoroutine(AccelerateHorizontalAxis(accelHorizIndex));
        }
        if (vertButtonDown)
        {
            StartCoroutine(AccelerateVerticalAxis(accelVertIndex));
        }
        exit = false;
        while (running)
        {
            // Release bumps the counter, which ends the hold loop of the running coroutine and
            // lets it decay. A new press bumps it again and starts a fresh coroutine, which also
            // halts an older one still decaying. For example, press gives 1, release gives 2 (the
            // coroutine raises its copy to 2 and decays), and a second press gives 3, which stops
            // the old decay wherever xAxis stood.
            if (horizButtonDown)
            {
                if (!(Input.GetButton("Horizontal")))
                {
                    horizButtonDown = false;
                    accelHorizIndex++;
                }
            }
            else
            {
                if (Input.GetButtonDown("Horizontal"))
                {
                    horizButtonDown = true;
                    accelHorizIndex++;
                    StartCoroutine(AccelerateHorizontalAxis(accelHorizIndex));
                }
            }
            if (vertButtonDown)
            {
                if (!(Input.GetButton("Vertical")))
                {
                    vertButtonDown = false;
                    accelVertIndex++;
                }
            }
            else
            {
                if (Input.GetButtonDown("Vertical"))
                {
                    vertButtonDown = true;
                    accelVertIndex++;
                    StartCoroutine(AccelerateVerticalAxis(accelVertIndex));
                }
            }
            // Keyboard motion is scaled by real elapsed time: xAxis 1 at 30 over 0.02 s gives dX
            // 0.6. The mouse deltas added after the yield are not time-scaled.
            if ((keyboardXRotation || keyboardYRotation))
            {
                dX = ((xAxis * keyboardSensitivity) * gameControllerScript.realTimeDelta);
                dY = ((yAxis * keyboardSensitivity) * gameControllerScript.realTimeDelta);
            }
            else
            {
                dX = 0;
                dY = 0;
            }
            yield return null;
            dX += Input.GetAxis("Mouse X");
            dY += Input.GetAxis("Mouse Y");
            rotationX += ((dX * relXSensitivity) * sensitivity);
            rotationY += ((dY * relYSensitivity) * sensitivity);
            SetRotation();
            // exit follows the pitch each frame; rotationY 50 against a threshold of 45 sets it.
            if (rotationY > yExitThreshold)
            {
                exit = true;
            }
            else
            {
                exit = false;
            }
        }
        exit = false;
    }
    
    /// <summary>
    /// Eases xAxis toward the raw Horizontal input while callIndex is current, then decays it after
    /// release. It ramps at axisSensitivity and decays at axisGravity, both per second of
    /// gameControllerScript.realTimeDelta.
    /// </summary>
    public IEnumerator AccelerateHorizontalAxis(int callIndex)
    {
        float rawX = 0f;
        float axisDelta = 0f;
        keyboardXRotation = true;
        while (callIndex == accelHorizIndex)
        {
            rawX = Input.GetAxisRaw("Horizontal");
            // With no input, xAxis steps toward zero only while it is more than one step away, so
            // it never crosses zero. At 0.02 s the step is 0.2.
            if ((Mathf.Approximately(rawX, 0)))
            {
                axisDelta = (axisGravity * gameControllerScript.realTimeDelta);
                if (!(Mathf.Abs(xAxis) <= Mathf.Abs(axisDelta)))
                {
                    xAxis -= (Mathf.Sign(xAxis) * axisDelta);
                }
            }
            else
            {
                // At 20 per second and 0.02 s frames the value goes 0.4, 0.8, then clamps at 1.
                xAxis += ((rawX * axisSensitivity) * gameControllerScript.realTimeDelta);
                xAxis = Mathf.Clamp(xAxis, -1f, 1f);
            }
            yield return null;
        }
        // Matches the single increment MouseControl makes on release, so this coroutine stays
        // current through its decay unless another press follows.
        callIndex++;
        // Decay lasts as long as gravity needs to reach zero, e.g. 1 / 10 = 0.1 s.
        float timer = (Mathf.Abs(xAxis) / axisGravity);
        while ((timer > 0 && callIndex == accelHorizIndex))
        {
            timer -= gameControllerScript.realTimeDelta;
            axisDelta = (axisGravity * gameControllerScript.realTimeDelta);
            if (!(Mathf.Abs(xAxis) <= Mathf.Abs(axisDelta)))
            {
                xAxis -= (Mathf.Sign(xAxis) * axisDelta);
            }
            yield return null;
        }
        // Only a coroutine that is still current resets; if a new press took over, the value and
        // flag belong to the new coroutine.
        if ((callIndex == accelHorizIndex))
        {
            xAxis = 0;
            keyboardXRotation = false;
        }
    }
    
    /// <summary>
    /// Same easing as AccelerateHorizontalAxis, applied to yAxis with the Vertical input and
    /// accelVertIndex.
    /// </summary>
    public IEnumerator AccelerateVerticalAxis(int callIndex)
    {
        float rawY = 0f;
        float axisDelta = 0f;
        keyboardYRotation = true;
        while (callIndex == accelVertIndex)
        {
            rawY = Input.GetAxisRaw("Vertical");
            if ((Mathf.Approximately(rawY, 0)))
            {
                axisDelta = (axisGravity * gameControllerScript.realTimeDelta);
                if (!(Mathf.Abs(yAxis) <= Mathf.Abs(axisDelta)))
                {
                    yAxis -= (Mathf.Sign(yAxis) * axisDelta);
                }
            }
            else
            {
                yAxis += ((rawY * axisSensitivity) * gameControllerScript.realTimeDelta);
                yAxis = Mathf.Clamp(yAxis, -1f, 1f);
            }
            yield return null;
        }
        callIndex++;
        float timer = (Mathf.Abs(yAxis) / axisGravity);
        while ((timer > 0 && callIndex == accelVertIndex))
        {
            timer -= gameControllerScript.realTimeDelta;
            axisDelta = (axisGravity * gameControllerScript.realTimeDelta);
            if (!(Mathf.Abs(yAxis) <= Mathf.Abs(axisDelta)))
            {
                yAxis -= (Mathf.Sign(yAxis) * axisDelta);
            }
            yield return null;
        }
        if ((callIndex == accelVertIndex))
        {
            yAxis = 0;
            keyboardYRotation = false;
        }
    }
    
    /// <summary>
    /// Writes the clamped values back into the fields, so they stay within their limits. Yaw turns
    /// xAxisTransform about up and pitch turns yAxisTransform about negative right.
    /// </summary>
    public  void SetRotation()
    {
        rotationX = ClampAngle(rotationX, minimumX, maximumX);
        xAxisTransform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
        rotationY = ClampAngle(rotationY, minimumY, maximumY);
        yAxisTransform.localRotation = Quaternion.AngleAxis(rotationY, (- Vector3.right));
        if (running)
        {
            relAngle = Mathf.Clamp01(RenteRa.InterpolatePiecewise(parameters, rotationY));
        }
    }
    
    /// <summary>
    /// Wraps by at most one turn and then clamps: 370 becomes 10 and -365 becomes -5, while 800
    /// becomes 440 and then clamps to aMax.
    /// </summary>
    public  float ClampAngle(float ang, float aMin, float aMax)
    {
        if (!(ang >= -360f))
        {
            ang += 360f;
        }
        if (!(ang <= 360f))
        {
            ang -= 360f;
        }
        return Mathf.Clamp(ang, aMin, aMax);
    }
    public virtual void Main()
    {
    }
}
