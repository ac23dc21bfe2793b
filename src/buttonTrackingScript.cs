using UnityEngine;

/// <summary>
/// Keeps a menu button at the screen position of trackingPoint, pushed onto the edge of a boundary
/// rect when the point falls outside it.
/// </summary>
public class buttonTrackingScript : MonoBehaviour {
	
	public Camera theCamera;	//reference to a camera object that is attached to a tower menu camera object
	
	public cameraScreenAspect theRect;	//reference to menu camera's cameraScreenAspect script, to determine dynamic size of the menu camera viewing window(?)
	
	[HideInInspector]
	public Vector3 trackingPoint;	//reference to the groundmark in the world, from sceneControllerScript.cs

	public Transform theMaxButton;	//reference to a button object, or any transform object, to compare to other transforms and determine their relative size(?)
	
	private Transform thisTransform;	//reference to this object's transform
	
	private Rect localBoundary;	//boundary area around the button (?)
	
	private Vector3 R;
	private Matrix4x4 M;
	private Vector3 rectCenter;
	
	private float slope;	//slope of the menu camera window
	
	public virtual void Awake () {
		thisTransform = transform;	//assigns this objects transform to thisTransform
	}
	
	public virtual void OnEnable () {
		
		float rectWidth = 0;	//width of the button's local boundary box
		float rectHeight = 0;	//height of the button's local boundary box
		
		// R and M map viewport coordinates 0..1 into the camera's sub-rect: a rect at x 0.5 with
		// width 0.5 maps viewport x 0.5 to 0.75.
		R = new Vector3 (theCamera.rect.xMin, theCamera.rect.yMin);	//lower left corner of the camera's viewport rect
		
		M = Matrix4x4.identity;	//clears matrix transformation
		//the matrix M scales viewport coordinates into the camera's viewport rect
		M[0, 0] = theCamera.rect.width;	//scales x coordinate
		M[1, 1] = theCamera.rect.height;	//scales y coordinate
				
		Rect theObjectBoundary = theRect.currentRect;	//dynamic boundary box around the menu camera window (based on size of window)
		theObjectBoundary.xMin = 0;	//assigns left value of the window to zero
		theObjectBoundary.width = 1;	//assigns width of window to 1
		rectCenter = new Vector3 (theObjectBoundary.xMin, theObjectBoundary.yMin) + .5f * new Vector3 (theObjectBoundary.width, theObjectBoundary.height);	//sets rectCenter to centroid of menu window
		
		// Shrinks the rect by the largest button's size so a clamped button stays fully inside the
		// window.
		rectWidth = theObjectBoundary.width - theMaxButton.localScale.x;	//width of window minus x value of button object transform
		rectHeight = theObjectBoundary.height - theMaxButton.localScale.y;	//height of window minus y value of button object transform
		
		localBoundary = new Rect (-.5f * rectWidth, -.5f * rectHeight, rectWidth, rectHeight);	//local boundary box around the button
		
		// rectWidth must be non-zero, so the window must be wider than theMaxButton.localScale.x.
		slope = rectHeight / rectWidth;	//slope = rise / run (height of boundary window / width of boundary window)
	}
	
	public virtual void LateUpdate () {	//runs after all Update calls of the frame
		Vector3 relPoint = R + M.MultiplyPoint3x4 (theCamera.WorldToViewportPoint (trackingPoint));	//sets relative point
		relPoint.z = 0;	//flattens the point onto the screen plane
		Vector3 tempPoint = relPoint - rectCenter - R;	//point relative to the center of the window
		
		if (!localBoundary.Contains (tempPoint)) {	//if the point falls outside of the boundary window
			
			Vector3 A = Vector3.zero;	//start corner of the boundary edge
			Vector3 B = Vector3.zero;	//direction of the boundary edge
			
			// The two diagonals of the boundary split the plane into four sectors; the sector
			// picks which edge, A plus a multiple of B, the point is clamped onto.
			if (tempPoint.y > tempPoint.x * slope) {	//above the diagonal of the boundary window
				if (tempPoint.y > -1 * tempPoint.x * slope) {	//its Y coordinate is greater than its X coordinate * -1 * slope
					A = new Vector3 (localBoundary.xMax, localBoundary.yMax);	//maximum boundary point after
					B = new Vector3 (localBoundary.xMin, localBoundary.yMax) - A;	//assigns B vector the minimum boundary minus A vector
				} else {
					A = new Vector3 (localBoundary.xMin, localBoundary.yMax);	//minimum boundary point before
					B = new Vector3 (localBoundary.xMin, localBoundary.yMin) - A;	//subtract minimum boundary point from maximum boundary point
				}
			} else {
				if (tempPoint.y > -1 * tempPoint.x * slope) {	//its Y coordinate is greater than its X coordinate * -1 * slope
					A = new Vector3 (localBoundary.xMax, localBoundary.yMin);	//minimum boundary point after
					B = new Vector3 (localBoundary.xMax, localBoundary.yMax) - A;	//subtract minimum boundary point from maximum boundary point
				} else {
					A = new Vector3 (localBoundary.xMin, localBoundary.yMin);	//minimum boundary point before
					B = new Vector3 (localBoundary.xMax, localBoundary.yMin) - A;	//subtract minimum boundary area from maximum boundary area
				}
			}
			
			// Scales the point along its ray from the centre until it meets the edge line, keeping
			// its direction from the centre.
			Vector3 crossA = Vector3.Cross (tempPoint, B);	//assigns cross product of temp point and B to crossA
			Vector3 crossB = Vector3.Cross (A, B);	//assigns cross (after) of A and B to crossB
			tempPoint *= Vector3.Dot (crossB, crossA);	//scales temp point by the dot product of the cross products
			// Divides by zero if tempPoint is parallel to the edge, which cannot happen for a
			// point in the matching sector.
			tempPoint /= crossA.sqrMagnitude;	//divided by the squared magnitude of crossA, placing the point on the boundary edge
			relPoint = tempPoint + rectCenter + R;	//sets the relative point as vector addition of tempPoint, rectCenter, and R
		}
		
		thisTransform.position = relPoint;	//moves the button to the tracked point
	}

}
