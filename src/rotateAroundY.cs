using UnityEngine;

[System.Serializable]
public class rotateAroundY : MonoBehaviour
{
	public float rotationSpeed = 1f;
	
	/// <summary>
	/// Static, so every instance shares one angle and all display objects turn in step; speed adds
	/// up each frame across instances.
	/// </summary>
	public static float rotationY = 0;		//will rotate only on Y
	
	private Quaternion originalRotationY;	//original rotation to be rotated around Y (y offset)
	
	private Transform thisTransform;
	
	//try to get this component, will eliminate looking this up every frame (performance)
	public virtual void Awake()
	{
	 thisTransform = transform;
	 originalRotationY = thisTransform.localRotation;
	}
	
	public virtual void Start()
	{
		//set automatic rotation action
		IncrementRotation();
		
	}

	//simply restores the orientation	of an object, preventing accumulated down drift since no rotation decreases
	public virtual void OnEnable()
	{
		//reset previous rotation to simply y value (no accumulation)
		if(thisTransform)
			IncrementRotation();
	}
	
	//increment rotation
	public virtual void Update()
	{
		
		rotationY += rotationSpeed * gameControllerScript.realTimeDelta;
		// Keeps the angle within 0..360 so it cannot grow without bound.
		rotationY = Mathf.Repeat(rotationY, 360);
		
        IncrementRotation();		
	}
	
	public virtual void IncrementRotation()
	{
		thisTransform.localRotation = originalRotationY * Quaternion.AngleAxis(rotationY, Vector3.up);
	}

}
