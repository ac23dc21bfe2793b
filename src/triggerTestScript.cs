/*
 * Logs each OnTriggerStay call with a running total. Unity calls it every physics step while
 * another collider stays inside this trigger.
 */
using System;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class triggerTestScript : MonoBehaviour
{
    private int numCalls;
    
    public  void Awake()
    {
        numCalls = 0;
    }
    
    public  void OnTriggerStay(Collider other)
    {
        numCalls++;
        Debug.Log((((((((((other.name + " entered the trigger of ") + gameObject.name) + ". ") + gameObject.name) + " has been triggered ") + numCalls) + " times in total."))));
    }
    public virtual void Main()
    {
    }
}
