using UnityEngine;
using System.Collections;

[System.Serializable]

public class ballisticSiloScript : transparencyControl
{
/// <summary>
/// The arc centre drops below the midpoint by this fraction of the distance between the arc's ends.
/// </summary>
public static float relArcDepth = 0.25f;
public float initialDistance = 0.5f;
public static int siloHUDIndex = 4;

public GameObject missile;
public float openingSpeed = 1;
public float closingSpeed = 1;
public float relPreLaunchDelay = 0.12f;
public float relOpenDelay = 0.29f;
public float relPostLaunchDelay = 0.59f;
public float camTransitionTime = 1;
public Transform fpsAssembly;
public Transform fpsAssemblyMarker;

public AudioClip openingSound;
public AudioClip closingSound;

public static ballisticMissileScript fpsMisControl;
public accelLookScript accelLookInstance;

public static UnityScript.Lang.Array currentMissileList = new UnityScript.Lang.Array();

Animation openingAnim;
bool launchSuccessful;
ballisticMissileScript currFpsMisControl;
bool waitingInFpsMode;
int manualControlIndex;
bool transitionComplete;
bool positioningAssembly;
float openingAnimLength;
float closingAnimLength;
float netInterval;
AudioSource towerAudio;

// The transform component.
Transform thisTransform;

////////////////////////////////////////////////////////////
// This routine initializes the tower and starts the routine
// for launching the missile.
////////////////////////////////////////////////////////////
public virtual void Start()
{
	// Set the local variables from the global values.
	thisTransform = transform;
	towerAudio = audio;
	// Initialize the new tower animation.
	openingAnim = (Animation)GetComponentInChildren(typeof(Animation));
	// Calculate the timing values for the animation and the main routine.
	float clipLength = openingAnim.clip.length;
	// A higher speed plays the same clip in proportionally less time. A 2-second clip at speed 2
	// takes 1 second.
	openingAnimLength = clipLength / openingSpeed;
	closingAnimLength = clipLength / closingSpeed;
	// netInterval is the time left in one attack cycle after opening and closing. The pre-launch,
	// open and post-launch fractions scale it, and their defaults of 0.12, 0.29 and 0.59 sum to 1.
	// For example, an interval of 5 with 1-second animations gives netInterval 3.
	netInterval = Damage.attackInterval[attackNumber] - openingAnimLength - closingAnimLength;

	// Set the animation state.
	openingAnim.Play();
	// Play() binds the clip, then every state is disabled so the door stays at its sampled pose
	// until AnimationControl enables it.
	foreach(AnimationState state in openingAnim)	// Clamping forever
		state.enabled = false;

	// Initialize the state variables.
	launchSuccessful = false;
	waitingInFpsMode = false;
	transitionComplete = false;
	positioningAssembly = false;
	manualControlIndex = 0;
	
	// Start the routine.
	StartCoroutine(LaunchMissiles());
}

////////////////////////////////////////////////////////////
// This is the routine that controls the animation.
////////////////////////////////////////////////////////////
public virtual IEnumerator AnimationControl(float animSpeed, float animLength)
{
	// Declare the local variables.
	float endNormalizedTime;

	// Set the animation back on.
	foreach (AnimationState state in openingAnim)
	{
		state.enabled = true;
		// A negative speed plays the clip backwards, which is how the same clip closes the door.
		state.speed = animSpeed;
	}
	// Time out the animation.
	float timer = 0;
	while(timer < animLength)
	{
		timer += Time.deltaTime;
		yield return new WaitForFixedUpdate();	// Clamping while
	}
	// Now set the final position to clamp the animation.
	if (animSpeed > 0)
		endNormalizedTime = 1;
	else
		endNormalizedTime = 0;
	// Forcing the end time and sampling before disabling pins the door fully open or fully closed,
	// whatever frame the timer stopped on.
	foreach (AnimationState state in openingAnim)
		state.normalizedTime = endNormalizedTime;
	openingAnim.Sample();
	foreach (AnimationState state in openingAnim)
		state.enabled = false;
}

////////////////////////////////////////////////////////////
// This routine launches the missile on a continual basis.
////////////////////////////////////////////////////////////
public virtual IEnumerator LaunchMissiles()
{
	// Declare the local variables.
	GameObject missileObject;

	float timer = 0;
	float endTime;
	while(true)
	{
		// While there is no live enemy, the loop only idles for one physics step, so no door cycle
		// starts.
		if(	enemyListScript.lastEnemy == null )		yield return new WaitForFixedUpdate();
		else if(	! enemyListScript.lastEnemy.objectAlive )		yield return new WaitForFixedUpdate();
		else
		{
			// Wait before initiation.
			timer = 0;
			endTime = RenteRa.RandomPause(relPreLaunchDelay*netInterval);
			while(timer < endTime)
			{
				timer += Time.deltaTime;
				yield return new WaitForFixedUpdate();
			}
			// Make sure the enemy is still there and start the animation.
			if (enemyListScript.lastEnemy && enemyListScript.lastEnemy.objectAlive)
			{
				// Start the sound and open the door.
				towerAudio.clip = openingSound;
				towerAudio.Play();
				yield return StartCoroutine(AnimationControl(openingSpeed, openingAnimLength));
	
				// Now launch the missile.
				if (enemyListScript.lastEnemy && enemyListScript.lastEnemy.objectAlive)
				{
					// Set the variables after firing.
					launchSuccessful = true;
					
					// Launch the missile.
					missileObject = (GameObject)Instantiate(missile, thisTransform.position, Quaternion.identity);
					currFpsMisControl = (ballisticMissileScript)missileObject.GetComponent(typeof(ballisticMissileScript));
					currFpsMisControl.InitializeMissile();
					// The silo spawns the missile with identity rotation. Pitching it by -90
					// degrees about the x axis points its forward axis up, and the translate then
					// moves it out of the tube along that axis.
					currFpsMisControl.thisTransform.Rotate(-90*Vector3.right);
					currFpsMisControl.thisTransform.Translate(initialDistance*Vector3.forward);
					currentMissileList.Add(currFpsMisControl);
					// Set the shader and transparency of the missile.
					currFpsMisControl.Initialize();
					currFpsMisControl.SetShader(transparencyState);
					// Transparency is only copied once the first-person transition has finished,
					// so it matches the tower's current fade.
					if( sceneControllerScript.fpsView )
					if( sceneControllerScript.fpsTransitionComplete )
						currFpsMisControl.SetTransparency(sceneControllerScript.towerTransparency, 0, waitingInFpsMode);

					// Now check for active fps mode.
					if (waitingInFpsMode)
					{
						waitingInFpsMode = false;
						fpsMisControl = currFpsMisControl;
						currFpsMisControl = null;
						StartCoroutine(FpsTrackMissile(sceneControllerScript.fpsViewIndex));
					}
				}
				
				// Close the door.
				timer = 0;
				endTime = RenteRa.RandomPause(relOpenDelay*netInterval);
				while(timer < endTime)
				{
					timer += Time.deltaTime;
					yield return new WaitForFixedUpdate();
				}
				towerAudio.clip = closingSound;
				towerAudio.Play();
				yield return StartCoroutine(AnimationControl(-closingSpeed, closingAnimLength));
	
				// Wait the time post-launch.
				if (launchSuccessful)
				{
					launchSuccessful = false;
					timer = 0;
					endTime = RenteRa.RandomPause(relPostLaunchDelay*netInterval);
					while(timer < endTime)
					{
						timer += Time.deltaTime;
						yield return new WaitForFixedUpdate();
					}
				}
			}
		} // else
	} // while
}

////////////////////////////////////////////////////////////
// This routine sells the tower and shows the sell effect.
////////////////////////////////////////////////////////////
public override IEnumerator SellTower( bool upgrade )
{
	// Do the standard sell process.
	// First remove the missile
	if( currFpsMisControl != null )
	if( launchSuccessful )
		currFpsMisControl.DestroyMissile(false);
	// The grid cell is freed before the object is destroyed.
	sceneControllerScript.gridAvailable[gridIndex] = true;
	sceneControllerScript.SellSound(upgrade, transform.position, attackNumber);
	Destroy(gameObject);
	// Selling finishes immediately, so an empty enumerator is returned.
	return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
}

////////////////////////////////////////////////////////////
// This function enters the first person view.
////////////////////////////////////////////////////////////
public override void EnterFirstPersonView()
{
	// Turn off the max aim indicator.
	if(sceneControllerScript.sc)
		sceneControllerScript.sc.SetTowerMaxAimerOpacity(0);

	// If there is a valid enemy then aim at it.
	bool aimCompleted = false;
	if(	enemyListScript.lastEnemy != null )
	if(	enemyListScript.lastEnemy.objectAlive )
	{
		towerInfo.AimUsingPrediction(fpsTransform, enemyListScript.lastEnemy, sceneControllerScript.transitionTime);
		aimCompleted = true;
	}
	// Otherwise aim the tower in the general direction of the start marker.
	if(! aimCompleted)
		fpsTransform.LookAt(sceneControllerScript.mazeInfo.startMarkerTransform);
	// Re-enter the FPV.
	ReEnteringFPV();
}

////////////////////////////////////////////////////////////
// This function routes the call to re-initialize the FPV.
////////////////////////////////////////////////////////////
public override void ReEnteringFPV()
{
	StartCoroutine(EnterFirstPersonViewRoutine(sceneControllerScript.fpsViewIndex));
}

////////////////////////////////////////////////////////////
// This function enters the first person view.
////////////////////////////////////////////////////////////
public virtual IEnumerator EnterFirstPersonViewRoutine(int callIndex)
{
	// If there is a missile.
	if( currFpsMisControl != null )
	{
		// Now assign the missile and prep for transition.
		fpsMisControl = currFpsMisControl;
		currFpsMisControl = null;
		// A missile that has already finished its launch is not followed. Instead the tower waits
		// in first-person mode for the next launch.
		if( fpsMisControl.launchComplete )
		{
			fpsMisControl = null;
			waitingInFpsMode = true;
		}
		else
			StartCoroutine(FpsTrackMissile(sceneControllerScript.fpsViewIndex));
	}
	else
		waitingInFpsMode = true;
	
	// Now wait to assign the mouse control.
	while( (positioningAssembly || !transitionComplete)
		 && callIndex == sceneControllerScript.fpsViewIndex)
		yield return null;
	// Now set the mouse control.
	if( callIndex == sceneControllerScript.fpsViewIndex)
		accelLookInstance.MouseLook(true);
}

////////////////////////////////////////////////////////////
// This routine controls the FPS tracking.
////////////////////////////////////////////////////////////
public virtual IEnumerator FpsTrackMissile(int callIndex)
{
	// Declare the local variables.
	bool missileBelowMarker = true;
	
	// Start the charge indicator the moment you walk out.
	if( fpsMisControl != null )
		fpsMisControl.StartCoroutine( fpsMisControl.FadeCharge(true) );
	
	// First wait until the missile comes into view.
	while( missileBelowMarker
		&& fpsMisControl != null
		&& callIndex == sceneControllerScript.fpsViewIndex )
		if( fpsMisControl.cameraMarker.position.y >= fpsAssemblyMarker.position.y )
			missileBelowMarker = false;
		else
			yield return null;
	// Now start tracking the missile if it hasn't exploded.
	if( fpsMisControl != null && callIndex == sceneControllerScript.fpsViewIndex )
	{
		fpsMisControl.fpsTransform = fpsTransform;
		fpsMisControl.EnterFirstPersonView();
	}
	
	// Wait until the tower transition is complete.
	while( positioningAssembly && fpsMisControl != null && callIndex == sceneControllerScript.fpsViewIndex )
		yield return null;
	
	// Now lock the fps assembly to the missile fpsTransform.position.
	while( fpsMisControl != null && callIndex == sceneControllerScript.fpsViewIndex )
	{
		// Each frame the assembly is snapped to the missile's camera marker. The loop ends when
		// fpsMisControl is cleared, for example in MouseLook(false).
		fpsAssembly.position = fpsMisControl.cameraMarker.position;
		yield return null; // Clamping while
	}
}

////////////////////////////////////////////////////////////
// This function transitions between a fps and free-aim tower.
////////////////////////////////////////////////////////////
public override void MouseLook(bool enterOrExit)
{
	// Set the transition process.
	transitionComplete = enterOrExit;
	// Incrementing the index makes any running ClickToExit loop stop on its next check.
	manualControlIndex++;
	
	// Now start the mouse control.
	if (enterOrExit)
	{
		// Start the routine.
		StartCoroutine(ClickToExit(manualControlIndex));
	}
	else
	{
		// Disable the mouse control.
		accelLookInstance.MouseLook(false);
		// Turn off the FPS mode.
		waitingInFpsMode = false;
		if( fpsMisControl )
			fpsMisControl.ExitFirstPersonView();
		fpsMisControl = null;
		// If the assembly is not moving, then reset the assembly.
		if(! positioningAssembly)
			StartCoroutine(ResetFPSAssembly());
		// The parallel tracking loop will terminate itself.
	}
}

////////////////////////////////////////////////////////////
// This routine moves the fps assembly back along an arc.
////////////////////////////////////////////////////////////
public virtual IEnumerator ResetFPSAssembly()
{
	// Declare the local variables.
	float t;
	
	// Start the transition tracking.
	positioningAssembly = true;
	// Save the initial position and ending positions of the assembly.
	Vector3 initPosition = fpsAssembly.position;
	float arcDiameter = Vector3.Distance(initPosition, fpsAssemblyMarker.position);
	// Calculate the time needed without direct collision.
	float resetTime = camTransitionTime*Mathf.Sqrt(0.5f*Mathf.PI*arcDiameter);
	float timer = 0;
	while( timer < resetTime )
	{
		// This uses the game controller's real-time delta rather than Time.deltaTime, so the glide
		// still advances when the game timescale changes.
		timer += gameControllerScript.realTimeDelta;
		t = RenteRa.EasyEase(Mathf.InverseLerp(0, resetTime, timer));
		// While the missile is above the marker, the end point follows the moving camera marker.
		// Once it is below, or has been cleared, the assembly returns to the fixed marker instead.
		if( fpsMisControl != null )
			if( fpsMisControl.cameraMarker.position.y >= fpsAssemblyMarker.position.y )
				fpsAssembly.position = SlerpAssemblyPosition(
					initPosition, fpsMisControl.cameraMarker.position, arcDiameter, t );
			else
				fpsAssembly.position = SlerpAssemblyPosition(
					initPosition, fpsAssemblyMarker.position, arcDiameter, t );
		else
			fpsAssembly.position = SlerpAssemblyPosition(
				initPosition, fpsAssemblyMarker.position, arcDiameter, t );
		yield return null; // Clamping while
	}
	// Cleared only after the loop, so the waits in the view routines hold until the glide has
	// finished.
	positioningAssembly = false;
}

////////////////////////////////////////////////////////////
// This routine calculates the slerp transition to the plane.
////////////////////////////////////////////////////////////
public virtual Vector3 SlerpAssemblyPosition(
	Vector3 startPos, Vector3 endPos, float arcDiameter, float t)
{
	// Calculate the vector relative to the center.
	Vector3 center = (startPos+endPos)*0.5f;
	// Dropping the centre below the chord by a quarter of the distance makes the slerp swing the
	// assembly along an arc instead of the straight line between the two points. For a 4-unit
	// distance, the centre sits 1 unit below the midpoint.
	center.y -= relArcDepth*arcDiameter;
	Vector3 relStart = startPos - center;
	Vector3 relEnd = endPos - center;
	// Now calculate the position of the vehicle.
	return Vector3.Slerp(relStart, relEnd, t) + center;
}

////////////////////////////////////////////////////////////
// This routine allows the user to exit the fps mode for mortal targeting.
////////////////////////////////////////////////////////////
public virtual IEnumerator ClickToExit(int callIndex)
{
	// This loop ends when first-person view is left or MouseLook is called again.
	while( sceneControllerScript.fpsView && callIndex == manualControlIndex )
	{
		if(	Input.GetButtonDown("Fire1") )
			sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.ExitFirstPersonView());
		yield return null; // Clamping while
	}
}

////////////////////////////////////////////////////////////
// This function changes the material of the tower based on the fade
// command status.
////////////////////////////////////////////////////////////
public override void SetShader(bool fadeOut)
{
	// The guard keeps the prefix from being added twice; a repeated fade-out call would otherwise
	// look up a shader named with two prefixes.
	if( transparencyState != fadeOut )
	{
		transparencyState = fadeOut;
		string shaderName;
		foreach( Material mat in towerMaterials )
		{
			shaderName = mat.shader.name;
			if(fadeOut)
				mat.shader = Shader.Find("Transparent/"+shaderName);
			else
				mat.shader = Shader.Find(shaderName.Substring(12));
		}
	}
}

////////////////////////////////////////////////////////////
// This function sets the transparency based on the current transparency value.
////////////////////////////////////////////////////////////
public override void SetTransparency(float t, float tFPS, bool theFPSTower)
{
	// Apply the transparency to all the tower materials.
		foreach( Material mat in towerMaterials )
		{
			Color matColor = mat.color;
			matColor.a = t;
			mat.color = matColor;
		}
}

////////////////////////////////////////////////////////////
// This routine removes the specified missile from the list.
////////////////////////////////////////////////////////////
public static void RemoveMissile(ballisticMissileScript mis)
{
	int matchIndex = 0;
	ballisticMissileScript currentMis;
	// Only the first matching entry is removed. The loop breaks right after RemoveAt so that it
	// does not keep enumerating the list it just changed.
	foreach (object entry in currentMissileList)
	{
		currentMis = (ballisticMissileScript)entry;
		if( currentMis == mis )
		{
			currentMissileList.RemoveAt(matchIndex);
			break;
		}
		matchIndex++;
	}
}
}
