/*
 * A click on this object's collider starts the cameraShake shake at this position. Each frame the
 * real time since the last Update goes into gameControllerScript.realTimeDelta.
 */
using System;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class testCameraShake : MonoBehaviour
{
    public CameraShake cameraShake;
    
    public float duration = 1f;
    
    public float shakeVelocity = 1f;
    
    private float previousTime;
    
    public  void Start()
    {
        // Seeds the timer so the first delta covers only the time since Start.
        previousTime = Time.realtimeSinceStartup;
    }
    
    public  void OnMouseDown()
    {
        cameraShake.StartCoroutine(cameraShake.ShakeCamera(transform.position, duration, shakeVelocity));
    }
    
    public  void Update()
    {
        gameControllerScript.realTimeDelta = (Time.realtimeSinceStartup - previousTime);
        previousTime = Time.realtimeSinceStartup;
    }
    public virtual void Main()
    {
    }
}
