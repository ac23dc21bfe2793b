/*
 * Steers a walker away from walls and other enemies while their trigger colliders overlap its own.
 * Each overlap adds a weighted unit direction into its Pathwalk's currentDir and also adds the
 * weight to weightSum. Wall weight tops out at maxWallWeight and falls off with squared distance.
 * Enemy weight tops out at maxEnemyWeight. FixedUpdate empties the per-step list, so each enemy
 * counts once per physics step. End-marker enter and exit events are passed on to the Pathwalk.
 */
using UnityEngine;

public class avoidanceBehavior : MonoBehaviour
{
	public bool avoidOthers=true;

	[HideInInspector]
	public Pathwalk p;
	/// <summary>
	/// Holds the enemies already weighted since the last FixedUpdate. A repeated OnTriggerStay for
	/// the same collider then adds nothing more.
	/// </summary>
	private UnityScript.Lang.Array collidersThisFrame;
	private float thisRadius;

	static public float maxWallWeight=.3f;
	static public float maxEnemyWeight=3.0f;

	public virtual void Awake()
	{
		collidersThisFrame=new UnityScript.Lang.Array();

		object thisCol=collider;
		
		Boo.Lang.Runtime.RuntimeServices.SetProperty(thisCol, "center", (Vector3)UnityScript.Lang.UnityRuntimeServices.GetProperty(thisCol, "center")+Pathwalk.colliderOffset);
	
		// The EffectiveRadius overload is picked at run time from the collider's actual type.
		thisRadius=((float)UnityScript.Lang.UnityRuntimeServices.Invoke(typeof(avoidanceBehavior), "EffectiveRadius", new object[]{thisCol}, typeof(MonoBehaviour)));
	}

	static public float EffectiveRadius(SphereCollider col)
	{
		return col.radius;
	}
	
	static public float EffectiveRadius(CapsuleCollider col)
	{
		return col.radius;
	}
	
	static public float EffectiveRadius(BoxCollider col)
	{
		// Uses half the smaller horizontal side. For example, size x=2 and z=1 gives 0.5.
		return 0.5f*Mathf.Min(col.size.x,col.size.z);
	}

	public virtual void FixedUpdate()
	{
		collidersThisFrame.Clear();
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("endMarker"))
			p.StartCoroutine_Auto(p.EndMarkerEntered(other.transform) );
	}

	public virtual void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("endMarker"))
			p.EndMarkerExited(other.transform);
	}

	public virtual void OnTriggerStay(Collider other)
	{
		Vector3 dirVec;
		float weight;
		if(other.CompareTag("pathWall"))
		{
			p.wallList.Add(other);
			// dirVec points from the wall's nearest bounds point toward the walker and is
			// flattened to the ground plane. The negated vectors stored in the wall lists point
			// toward the wall.
			dirVec=p.thisTransform.position -other.ClosestPointOnBounds(p.thisTransform.position+Pathwalk.colliderOffset)
				+Pathwalk.colliderOffset;
			dirVec.y=0;
			p.wallPointList.Add(-dirVec);
			
			Vector3 dirUnit=dirVec.normalized;
			p.wallUnitList.Add(-dirUnit);
			// A zero direction means the walker sits on the bounds point, so it adds no weight.
			if(dirUnit!=Vector3.zero)
			{
				// With radius 1 and a wall 0.5 away, the weight is 0.3*(1-0.25)=0.225. At or
				// beyond the radius the weight is 0.
				weight=maxWallWeight*Mathf.Clamp01(1-dirVec.sqrMagnitude/(thisRadius*thisRadius));
				p.currentDir=p.currentDir+weight*dirUnit;
				p.weightSum+=weight;
			}
		}
		else if(other.CompareTag("enemy")&&avoidOthers)
		{	
			bool alreadyDone=false;
			foreach(Collider col in collidersThisFrame)
			{
				if(other==col)
					alreadyDone=true;
			}
			
			if(!alreadyDone)
			{
				
				collidersThisFrame.Add(other);
				dirVec=p.thisTransform.position-other.transform.position;
				dirVec.y=0;
				float mag=dirVec.magnitude;
				
				// Coincident positions are skipped because the division by mag below would blow
				// up.
				if (!Mathf.Approximately(mag,0))
				{
					float edgeGap=mag-((float)Boo.Lang.Runtime.RuntimeServices.Invoke(typeof(avoidanceBehavior), "EffectiveRadius", new object[]{other}));
					// edgeGap is the gap to the other's edge; it can be negative on overlap, and
					// the clamp then caps the weight at maxEnemyWeight.
					weight=maxEnemyWeight*Mathf.Clamp01(1-edgeGap*Mathf.Abs(edgeGap)/(thisRadius*thisRadius));
					// dirVec/mag is the unit vector pointing away from the other enemy.
					p.currentDir=p.currentDir+weight*dirVec/mag;
					p.weightSum+=weight;
				}
			}
		}
	}
}
