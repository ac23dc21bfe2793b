/*
 * Runs a tower-defence scene: it shows maze previews, loads a chosen maze, spawns enemy waves,
 * tracks lives and credit, and handles grid-cell picking, buy/sell/edit buttons, camera orbiting
 * and a first-person tower view. Shared state sits in static fields, with sc set to this instance
 * in Awake, so static methods such as BuildTower act on the selected cell indexG. Control cycles
 * from MazeInitialize, which tears down a game and shows the menu, to LoadMaze, which starts a
 * round, and back through EndGame. Many coroutines copy a counter on entry and quit once a newer
 * call bumps it.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class sceneControllerScript : MonoBehaviour
{
    public bool displayInfo = true;
    public static int numTowers = 19;
    public GameObject[] mazes;
    public GameObject[] mazeGraphics;
    public mazeInfoScript genericMaze;
    public int initialLives = 20;
    public float liteFadeTime = 0.2f;
    /// <summary>
    /// Share of a wave's credit (CreditDerivative) paid out through enemy kills; from the second
    /// wave on, WaveStart grants the rest up front. At 0.9 and a wave worth 14 credit, 12.6 is
    /// spread over the enemies and 1.4 rounds to 1 granted at the start.
    /// </summary>
    public static float creditSplitRatio = 0.9f;
    /// <summary>
    /// Seconds for the first-person camera transition, and also the base step for the staggered
    /// teardown delays in MazeInitialize and the post-wave pause in AfterRegularWave.
    /// </summary>
    public static float transitionTime = 0.7f;
    public static float pauseHUDFadeRate = 2f;
    public static float towerTransparency = 0.2f;
    /// <summary>
    /// Clarity passed to towers during the transition falls as 1 - rate*progress, so at 1.25 it
    /// reaches zero at 80% of the way.
    /// </summary>
    public static float towerFadeRate = 1.25f;
    public static float menuDelay = 0.3f;
    public static float buttonShowTime = 0.25f;
    /// <summary>
    /// HideButtons rescales buttonTimer by buttonHideTime/buttonShowTime so a hide starts from the
    /// same visual progress the show had reached.
    /// </summary>
    public static float buttonHideTime = 0.18f;
    public float sellButtonsOffset = 0.25f;
    public static float pathWidth = 0.75f;
    /// <summary>
    /// Credit change whose count-up lasts long enough for the credit sound to ramp to full volume;
    /// Start derives thisVolVelocity from it with the same log formula AdjustCredit uses for the
    /// count duration.
    /// </summary>
    public static int minCreditForSound = 43;
    /// <summary>
    /// Together with pitchAlpha, defines the line GetVolumeFromPitch follows: full volume at pitch
    /// pitchAlpha and volumeAlpha at pitch 1.
    /// </summary>
    public static float volumeAlpha = 0.7f;
    public static float pitchAlpha = 0.6f;
    public static float minVolFromPitch = 0.2f;
    public float creditsBoxDelay = 5.0f;
    public Transform minInButton;
    public Transform maxButton;
    public Transform minOutButton;
    public Collider ground;
    public LayerMask castMask;
    public Transform gmLiteTransform;
    public Renderer groundMarkRenderer;
    public Renderer groundMarkLiteRenderer;
    public ParticleEmitter groundMarkParticles;
    public Transform buttonParent;
    public GameObject buttonParentObject;
    public GameObject buyButtonObject;
    public GUITexture buyButtonGraphics;
    public buttonScript[] buyButtons;
    public GameObject buyButtonRelays;
    public GameObject sellButtonObject;
    public GUITexture sellButtonGraphics;
    public buttonScript[] sellButtons;
    public GameObject sellButtonRelays;
    public GameObject editButtonObject;
    public GUITexture editButtonGraphics;
    public buttonScript[] editButtons;
    public GameObject editButtonRelays;
    public Renderer editorGrid;
    public GUIText waveInd;
    public GUIText livesIndicator;
    public Transform originalCamMarker;
    public Transform displayBoxFrame;
    public GameObject editorDisplayBox;
    public GameObject buildDisplayBox;
    public GameObject editDisplayBox;
    public GameObject[] creditsDisplayBoxes;
    public GameObject hiscoreBox;
    public GameObject invalidMazeBox;
    public Light cursorLight;
    public Light cameraLight;
    /// <summary>
    /// Tower count over which the camera light decays by a factor of e in AdjustLevelLight.
    /// </summary>
    public float cameraLightFade = 60;
    public float glowRate = 1;
    public float slowTimeScale = 0.5f;
    public float creditIncrementDelay = 0.25f;
    public Transform cameraPivotX;
    public Transform cameraPivotY;
    public float minimumX = -360f;
    public float maximumX = 360f;
    public float minimumY = 10f;
    public float maximumY = 90f;
    public float relXSensitivity = 1.0f;
    public float relYSensitivity = 1.0f;
    public menuControllerScript menuController;
    /// <summary>
    /// Window after releasing a mouse drag in which a second press resets the camera pivot (see
    /// MouseRotate).
    /// </summary>
    public float doubleClickTime = 0.1f;
    /// <summary>
    /// Seconds per degree when ResetPivot swings the camera back; 90 degrees at 0.01 takes 0.9 s.
    /// </summary>
    public float inverseSpeed = 0.01f;
    public GameObject[] fpsHUDObjects;
    public float[] fpsHUDMaxOpacities;
    public Material fpsHUDMaterial;
    public float powerHUD = 4.0f;
    public float minHUDOpacity = 0.5f;
    public float minTowerHUDOpacity = 0.25f;
    public float relAnimHUD = 0.8f;
    public float lightAdjustRate = 1;
    public float lightFadeTime = 1;
    public float lightHeight = 1;
    /// <summary>
    /// In demo builds, reaching this wave number ends the game through EndDemo; unlimited mode also
    /// caps its shuffled list at one fewer wave.
    /// </summary>
    public int demoWaveNum = 3;
    public cameraScreenAspect topGUI;
    public cameraScreenAspect bottomGUI;
    public cameraScreenAspect tutorialGUI;
    public cameraScreenAspect editorMinGUI;
    public cameraScreenAspect editorMaxGUI;
    public ghostScript[] rangeIndicators;
    public AudioListener mainAudioListener;
    public GameObject sceneSourceObject;
    public float sceneSourceVolume = 0.9f;
    public AudioSource creditAudio;
    public AudioClip navigateSound;
    public AudioClip waveStartSound;
    public AudioClip lifeLostSound;
    public AudioClip gameOverSound;
    public AudioClip gameCompleteSound;
    public AudioClip buildSound;
    public AudioClip sellSound;
    public AudioClip upgradeSound;
    public AudioClip tvSound;
    public AudioClip tvExitSound;
    public float pitchIncrement = 0.2f;
    public float tvInitPitch = 1.4f;
    public GameObject bastoidCollider;
    public GameObject healthObject;
    public GameObject creditIndObject;
    public GameObject alarmObject;
    public GameObject spawnInObject;
    public GameObject spawnOutObject;
    public float spawnEffectFactor = 1.0f;
    /// <summary>
    /// MazeInitialize shows the license prompt only when licenseDialogCycleIndex is 0, and the
    /// index wraps at this count, so at 3 it appears on every third return to the menu in a demo.
    /// </summary>
    public int licenseDialogCycleCount = 3;
    public static Transform groundMarkTransform;

    public static Transform groundMarkHelperTransform;
    /// <summary>
    /// Per-cell flags sized by InitializeArrays to MazeGenerator.gridSize; gridOccupied marks a
    /// tower in the cell, and gridAvailable false blocks picking the cell while its tower is being
    /// sold or upgraded.
    /// </summary>
    public static bool[] gridOccupied;
    public static bool[] gridAvailable;
    public static bool gridCanBuild;
    /// <summary>
    /// Holds the tower component for each occupied cell, indexed like gridOccupied; its members are
    /// reached through late-bound runtime calls.
    /// </summary>
    public static UnityScript.Lang.Array gridTower;
    public static int lives = 0;
    public static int credit = 0;
    /// <summary>
    /// Value shown on the credit indicator; AdjustCredit eases it toward credit, so it lags credit
    /// while a change animates.
    /// </summary>
    public static int displayCredit = 0;
    /// <summary>
    /// -1 means no button is in use; any other value is a button index that LateUpdate maps to a
    /// display box and that MouseLocation treats as pinning the cursor to indexG.
    /// </summary>
    public static int selectedButton = 0;
    /// <summary>
    /// Set by WaveStart while it waits for the player to start the wave; clearing it releases that
    /// wait.
    /// </summary>
    public static bool startWave = false;
    public static int waveNum = 0;
    public static bool gridSelected = false;
    /// <summary>
    /// Grid cell that holds the current selection and the ground mark; -1 before any selection.
    /// </summary>
    public static int indexG = 0;
    public static float rotationParameter = 0;
    public static float colorLerpParameter = 0;
    public static sceneControllerScript sc;
    public static bool fpsView = false;
    public static int fpsViewIndex = 0;
    public static bool fpsTransitionComplete = true;
    public static bool playing = false;
    public static bool reachedEndOfMaze = false;
    /// <summary>
    /// Progress of the first-person transition in seconds, from 0 (orbit view) to transitionTime
    /// (at the tower); entering and exiting both resume from its current value.
    /// </summary>
    public static float fpsTimer = 0;
    public static mazeInfoScript mazeInfo;
    public static Camera mainCamera;
    public static Transform mainCameraTransform;
    /// <summary>
    /// Bumped by LoadMaze; wave coroutines carry the round they started in and stop when it no
    /// longer matches.
    /// </summary>
    public static int currentRound = 0;
    public static int currentMazeIndex = 0;
    /// <summary>
    /// Code of the box now shown: -3 forces the next AdjustDisplayBox call to rebuild, -2 default,
    /// -1 build or edit, 0-5 buy or edit buttons, 6-8 tower buttons, 10 plus the attack number for
    /// a tower, and 100 plus the button for a buy button's invalid box.
    /// </summary>
    public static int displayBoxIndex = 0;
    public static GameObject defaultDisplayBox;
    public static GameObject buttonDisplayBox;
    /// <summary>
    /// Pause fade factor from 0 to 1, driven by FadeHUDOnPause; UpdateHUDOpacity maps it to the
    /// range minHUDOpacity to 1.
    /// </summary>
    public static float maxHUDOpacity;
    public static bool cameraIsRotated = false;
    public static bool notTutorial = true;
    public static bool mazeEditor = false;
    public static bool showGrid = false;
    public static bool allowKeyboard = true;
    /// <summary>
    /// Slope and intercept computed in Awake for GetVolumeFromPitch.
    /// </summary>
    public static float volFromPitchA;
    public static float volFromPitchB;

    /// <summary>
    /// Stored as Lerp(minTowerHUDOpacity, 1, t) by SetTowerMaxAimerOpacity; GetTowerMaxAimerOpacity
    /// converts it back to t.
    /// </summary>
    float towerMaxAimerOpacity = 0f;
    /// <summary>
    /// Shared clock of the button show and hide animations, so either can take over from the other
    /// mid-way.
    /// </summary>
    float buttonTimer = 0f;
    float liteTimer = 0f;
    float originalMarkerAlpha;
    float originalMarkLiteAlpha;
    /// <summary>
    /// indexC is the cell under the cursor, -1 when off the board; lastIndex is the last cell that
    /// played a navigation sound or was a path or empty cell.
    /// </summary>
    int indexC = -1;
    int lastIndex = -1;
    GameObject currentDisplayBox;
    /// <summary>
    /// Boxes CreditsBoxRoutine rotates through while on the menu; rebuilt in MazeInitialize.
    /// </summary>
    UnityScript.Lang.Array currentCreditsDisplayBoxes;
    /// <summary>
    /// Cancellation counter for CreditsBoxRoutine; the other counters named ...Index below work the
    /// same way for their own coroutines.
    /// </summary>
    int boxRoutineIndex = 0;
    GameObject currentMaze;
    mazeGraphicsScript currentMazeGraphics;
    /// <summary>
    /// One preview graphics object per entry in mazeGraphics; after LoadMaze only the current one
    /// survives, and MazeInitialize re-creates the rest.
    /// </summary>
    mazeGraphicsScript[] instantiatedMazes;
    Transform camHolderTransform;
    float origCamLightIntensity;
    float originalCursorIntensity;
    float cursorTimer = 0f;
    bool animateButtonsIn = false;
    bool animateButtonsOut = false;
    buttonTrackingScript buttonTracking;
    float pivotYAngle;
    bool rotatingCamera = false;
    float rotationX;
    float rotationY;
    Transform ghostPivot;
    /// <summary>
    /// Fractional tower count that AdjustLevelLight moves smoothly and that the camera light dims
    /// with.
    /// </summary>
    float numTowersOnScreen = 0;
    Animation currentHUDAnimation;
    /// <summary>
    /// Sources paused by UserPause, played again and cleared on unpause.
    /// </summary>
    UnityScript.Lang.Array playingAudioList;
    /// <summary>
    /// 0-to-1 HUD fade set by TransitionCamera from transition progress.
    /// </summary>
    float fpsHUDOpacity = 0;
    int fadeHUDOnPauseIndex = 0;
    int updateHUDIndex = 0;
    int adjustCreditIndex = 0;
    float lightAdjustTime;
    bool adjustingLight = false;
    int accelHorizIndex = 0;
    int accelVertIndex = 0;
    /// <summary>
    /// Smoothed keyboard axes in [-1, 1], written by the Accelerate coroutines and read by
    /// KeyboardRotateCamera.
    /// </summary>
    float xAxis;
    float yAxis;
    bool keyboardXRotation = false;
    bool keyboardYRotation = false;
    bool bossWave = false;
    bool canMouseRotate;
    Renderer exitObjectRenderer;
    Color exitObjectColor;
    bool useAngleIndicator;
    bool gameComplete = false;
    bool gameOver = false;
    float lastMoveSpeed;
    int adjustDisplayBoxIndex = 0;
    ghostScript[] currentRangeIndicators;
    /// <summary>
    /// Index of the last filled slot in currentRangeIndicators, -1 for none; HideRangeIndicator
    /// loops up to it inclusive.
    /// </summary>
    int numRangeIndicators = -1;
    /// <summary>
    /// Sum of positive credit changes this game; WaveStart copies it into workingEarnedCredit, and
    /// MazeDifficulty compares that with the scheduled credit so a player holding more credit than
    /// scheduled meets tougher enemies.
    /// </summary>
    int totalCreditEarned;
    int workingEarnedCredit;
    Material markerMaterial;
    Material markerLiteMaterial;
    int fadeInLiteMarkIndex = 0;
    bool fadeLiteMarkState = false;
    Transform groundPosTransform;
    int fadeCursorLightIndex = 0;
    bool fadeCursorLightState = false;
    Transform clTransform;
    int rotateCameraIndex = 0;
    Color groundMarkColor;
    Color groundMarkLiteColor;
    /// <summary>
    /// Mode index passed to LoadMaze; -1 before any round.
    /// </summary>
    int playMode = -1;
    float currentMaxAimerOpacity;
    /// <summary>
    /// Set on each load from MazeGenerator.MazeLengthDifficulty and multiplied into unlimited-mode
    /// wave difficulty.
    /// </summary>
    float mazeLengthDifficultyFactor;
    /// <summary>
    /// Credit sound volume from the inspector; Start zeroes the source so AdjustCredit can ramp it
    /// up to this value at thisVolVelocity per second.
    /// </summary>
    float thisMaxVolume;
    float thisVolVelocity;
    /// <summary>
    /// True after a game has ended; CreditsBoxRoutine then keeps the current box for 2.5
    /// creditsBoxDelay before cycling.
    /// </summary>
    bool delayFirstCreditsBox = false;
    int licenseDialogCycleIndex = 0;
    
    public virtual void Awake()
    {
        // The instance is published first, since static methods below reach scene objects through
        // sc.
        sc = this;
        Damage.BuildArray();
        groundMarkTransform = groundMarkRenderer.transform.parent;
        // A copy of the shared material is assigned so alpha fades on the ground mark don't alter
        // the material asset that other renderers share.
        markerMaterial = (Material)Instantiate(groundMarkRenderer.sharedMaterial);
        groundMarkRenderer.material = markerMaterial;
        groundMarkColor = markerMaterial.GetColor("_TintColor");
        // Fades scale the alpha between 0 and this original value.
        originalMarkerAlpha = groundMarkColor.a;
        groundMarkRenderer.enabled = false;
        groundMarkParticles.emit = false;
        markerLiteMaterial = (Material)Instantiate(groundMarkLiteRenderer.sharedMaterial);
        groundMarkLiteRenderer.material = markerLiteMaterial;
        groundMarkLiteColor = markerLiteMaterial.GetColor("_TintColor");
        originalMarkLiteAlpha = groundMarkLiteColor.a;
        groundMarkLiteRenderer.enabled = false;
        fadeLiteMarkState = false;
        // Both helper transforms share the lite mark's parent, so setting a world position on one
        // yields maze-local coordinates through localPosition, as MouseLocation does for grid
        // indexing.
        GameObject helperObject = new GameObject("ground mark helper");
        groundMarkHelperTransform = helperObject.transform;
        groundMarkHelperTransform.parent = gmLiteTransform.parent;
        helperObject = new GameObject("ground mark position");
        groundPosTransform = helperObject.transform;
        groundPosTransform.parent = gmLiteTransform.parent;
        mainCamera = Camera.main;
        mainCameraTransform = mainCamera.transform;
        camHolderTransform = mainCameraTransform.parent;
        gameComplete = false;
        gameOver = false;
        playing = false;
        bossWave = false;
        startWave = false;
        buttonTimer = 0;
        liteTimer = 0;
        fadeInLiteMarkIndex = 0;
        cursorTimer = 0;
        fpsTimer = 0;
        fpsTransitionComplete = true;
        fpsView = false;
        fpsViewIndex = 0;
        adjustDisplayBoxIndex = 0;
        // Runs in Awake, ahead of Start, where InitializeArrays reads MazeGenerator.gridSize.
        MazeGenerator.Initialize(groundMarkTransform.localPosition);
        spawnEffectScript.spawnEffectFactor = this.spawnEffectFactor;
        // The component is looked up by type name; ShowButtons sets its trackingPoint to place the
        // button set.
        buttonTracking = (buttonTrackingScript)(this.buttonParent.GetComponent(System.Type.GetType("buttonTrackingScript")));
        buttonParentObject.active = false;
        buyButtonObject.SetActiveRecursively(false);
        buyButtonGraphics.enabled = false;
        sellButtonObject.SetActiveRecursively(false);
        sellButtonGraphics.enabled = false;
        animateButtonsIn = false;
        animateButtonsOut = false;
        origCamLightIntensity = cameraLight.intensity;
        originalCursorIntensity = cursorLight.intensity;
        // Cursor light starts dark; FadeCursorLight raises it back to originalCursorIntensity.
        cursorLight.intensity = 0;
        cursorLight.enabled = false;
        clTransform = cursorLight.transform;
        fadeCursorLightIndex = 0;
        fadeCursorLightState = false;
        instantiatedMazes = new mazeGraphicsScript[mazeGraphics.Length];
        numTowersOnScreen = 0;
        currentMazeIndex = -1;
        currentRound = 0;
        indexC = -1;
        indexG = -1;
        lastIndex = -1;
        rotatingCamera = false;
        cameraIsRotated = false;
        accelHorizIndex = 0;
        accelVertIndex = 0;
        // rotationX 180 is the neutral yaw SetRotation applies; pivotYAngle is negated because
        // SetRotation turns the Y pivot about -right. ResetPivot restores both values.
        rotationX = 180;
        pivotYAngle = -1 * cameraPivotY.localEulerAngles.x;
        rotationY = pivotYAngle;
        // The ghost records the initial pitch pivot pose, which ResetPivot slerps back to.
        GameObject ghostObject = new GameObject("cam ghost object");
        ghostPivot = ghostObject.transform;
        ghostPivot.position = cameraPivotY.position;
        ghostPivot.rotation = cameraPivotY.rotation;
        foreach (GameObject ob in fpsHUDObjects)
            ob.SetActiveRecursively(false);
        maxHUDOpacity = 1;
        fpsHUDOpacity = 0;
        fadeHUDOnPauseIndex = 0;
        updateHUDIndex = 0;
        adjustCreditIndex = 0;
        credit = 0;
        displayCredit = 0;
        // lightAdjustTime = 1/rate makes AdjustLevelLight change the tower count by amount overall
        // (amount*rate per second for 1/rate seconds); a non-positive rate falls back to one
        // second.
        if (lightAdjustRate > 0)
            lightAdjustTime = 1f / lightAdjustRate;
        else
            lightAdjustTime = 1f;
        // Sensitivity persists in PlayerPrefs; the default applies when none has been saved.
        accelLookScript.sensitivity = PlayerPrefs.GetFloat("sensitivity", accelLookScript.defaultSensitivity);
        playingAudioList = new UnityScript.Lang.Array();
        rotateCameraIndex = 0;
        boxRoutineIndex = 0;
        licenseDialogCycleIndex = 0;
        playMode = -1;
        // Four slots bound how many range indicators ShowRangeIndicator can fill at once.
        currentRangeIndicators = new ghostScript[4];
        numRangeIndicators = -1;
        allowKeyboard = true;
        notTutorial = true;
        // Coefficients of the line through (pitchAlpha, 1) and (1, volumeAlpha). With 0.7 and 0.6,
        // A = -0.3/0.4 = -0.75 and B = 0.58/0.4 = 1.45, so pitch 0.6 gives 1.0, pitch 1 gives 0.7
        // and pitch 2 gives -0.05 before clamping.
        volFromPitchA = (volumeAlpha - 1f)/(1f - pitchAlpha);
        volFromPitchB = (1 - volumeAlpha*pitchAlpha)/(1 - pitchAlpha);
    }
    
    public virtual void Start()
    {
        // EnemyLeak(0) only refreshes the lives text here, since playing is still false.
        lives = initialLives;
        EnemyLeak(0);
        waveInd.text = "0/0";
        thisMaxVolume = creditAudio.volume;
        creditAudio.volume = 0;
        // Default 43 credits at 0.25 delay gives log10(11.75) ≈ 1.07, so the volume climbs at
        // thisMaxVolume/1.07 per second and is full after about 1.07 s, the length of a 43-credit
        // count.
        thisVolVelocity = thisMaxVolume/Mathf.Log10(minCreditForSound*creditIncrementDelay + 1f);
        // A zero amount only refreshes the credit indicator.
        StartCoroutine(AdjustCredit(0, Vector3.zero, false, true));
        gameControllerScript.gc.AdjustVolume(gameControllerScript.audioVolume,mainAudioListener);
        SetRotation();
        // Grid arrays must exist before MazeInitialize, which reads them when tearing down later
        // games.
        InitializeArrays();
        StartCoroutine(MazeInitialize());
    }
    
    public virtual void Update()
    {
        // Sawtooth from 0 to 360 at glowRate cycles per scaled second; colorLerpParameter
        // ping-pongs 0 to 1 on gameControllerScript.realTimeElapsed instead of Time.time.
        rotationParameter=(360*Mathf.Repeat(glowRate*Time.time,1));
        colorLerpParameter = RenteRa.EasyEase(Mathf.PingPong(glowRate*gameControllerScript.realTimeElapsed,1f));
        if (playing)
        {
            if(fpsView)
            {
                // Clicking re-locks the cursor in first-person view if it was released.
                if(Input.GetButtonDown("Fire1") && !Screen.lockCursor)
                    Screen.lockCursor = true;
            }
            else if(fpsTransitionComplete && !rotatingCamera)
            {
                // Picking runs only in the orbit view, outside camera transitions and drags.
                MouseLocation();
                MouseSelect();
            }
            // Jump or Fire3 toggles first-person view: exit if in it; enter the hovered tower if
            // the orbit view is settled and the cell is occupied; if an exit transition is still
            // running, reverse it back into the tower at indexG.
            if((Input.GetButtonDown("Jump") || Input.GetButtonDown("Fire3")) && !rotatingCamera)
            {
               if(fpsView)
                    StartCoroutine(ExitFirstPersonView());
               else if(fpsTransitionComplete)
               {                                  
                   if(indexC!=-1 && gridOccupied[indexC])                                                
                       StartCoroutine(EnterFirstPersonView(indexC));
               }
               else
                   StartCoroutine(EnterFirstPersonView(indexG));
            }
        }
    }
    
    public virtual void LateUpdate()
    {
        // Health bars are turned toward the camera after all movement this frame.
        if (enemyListScript.aliveEnemyCount!=0)
        {
            Vector3 camUp = mainCameraTransform.TransformDirection(Vector3.up);
            foreach(Pathwalk ob in enemyListScript.aliveList)
                ob.UpdateHealthBarPosition(camUp, mainCamera);
        }
        // Picks a display box every frame; AdjustDisplayBox ignores a call whose code matches the
        // box already shown, so repeats cost nothing while the selection is unchanged.
        if(selectedButton==-1)
        {
            // Cursor off the board: a box set by ButtonDisplayBox takes precedence over the
            // default.
            if(indexC==-1)
            {
                if(buttonDisplayBox)
                    StartCoroutine(AdjustDisplayBox(-2, buttonDisplayBox));
                else
                    StartCoroutine(AdjustDisplayBox(-2, defaultDisplayBox));
            }
            else
            {
                if(indexC==indexG && gridSelected)
                {
                    // Tower cells use code 10 plus the tower's attack number so each tower type
                    // gets its own box.
                    if(gridOccupied[indexG])
                        StartCoroutine(AdjustDisplayBox(RuntimeServices.UnboxInt32(RuntimeServices.InvokeBinaryOperator("op_Addition",10,UnityRuntimeServices.GetProperty(gridTower[indexC],"attackNumber"))), (GameObject)RuntimeServices.Coerce(UnityRuntimeServices.GetProperty(gridTower[indexC],"displayBox"), typeof(GameObject))));
                    else if(mazeEditor)   
                        StartCoroutine(AdjustDisplayBox(-1, editDisplayBox));
                    else
                        StartCoroutine(AdjustDisplayBox(-1, buildDisplayBox));
                }
                else
                {
                    if(gridOccupied[indexC])
                        StartCoroutine(AdjustDisplayBox(RuntimeServices.UnboxInt32(RuntimeServices.InvokeBinaryOperator("op_Addition",10,UnityRuntimeServices.GetProperty(gridTower[indexC],"attackNumber"))), (GameObject)RuntimeServices.Coerce(UnityRuntimeServices.GetProperty(gridTower[indexC],"displayBox"), typeof(GameObject))));
                    else
                        StartCoroutine(AdjustDisplayBox(-2, defaultDisplayBox));
                }
            }
        }
        else if(mazeEditor)
        {
            // Editor buttons 0-4 show their normal box or, when the cell can't be built on, their
            // invalid box.
            if(selectedButton<5)
            {
                if(gridCanBuild)
                    StartCoroutine(AdjustDisplayBox(selectedButton, editButtons[selectedButton].displayBox));
                else
                    StartCoroutine(AdjustDisplayBox(selectedButton, editButtons[selectedButton].invalidBox));
            }
        }
        else
        {
            if(gridOccupied[indexG])
            {
                // Tower buttons 0-2 take boxes from the tower's ustBoxes and use codes 6-8, clear
                // of the buy codes 0-5.
                if(selectedButton<3)
                    StartCoroutine(AdjustDisplayBox(6+selectedButton, (GameObject)RuntimeServices.Coerce(RuntimeServices.GetSlice(gridTower[indexG],"ustBoxes",new object[] {selectedButton}), typeof(GameObject))));
            }
            else if(gridCanBuild)
            {
                if(selectedButton<6)
                    StartCoroutine(AdjustDisplayBox(selectedButton, buyButtons[selectedButton].displayBox));
            }
            else
            {
                // Invalid boxes are offset by 100 so a change of gridCanBuild alone triggers a
                // rebuild.
                if(selectedButton<6)
                    StartCoroutine(AdjustDisplayBox(100+selectedButton, buyButtons[selectedButton].invalidBox));
            }
        }
    }
    
    public virtual void InitializeArrays()
    {
        gridOccupied = new bool[MazeGenerator.gridSize];
        gridAvailable = new bool[MazeGenerator.gridSize];
        // All cells start empty and selectable.
        for (int i = 0; i < MazeGenerator.gridSize; i += 1)
        {
            gridOccupied[i] = false;
            gridAvailable[i] = true;
        }
        // Seeding from gridOccupied gives gridTower gridSize slots, which BuildTower and
        // UpgradeTowerRoutine fill with tower components.
        gridTower = new UnityScript.Lang.Array(gridOccupied);
    }
    
    public virtual IEnumerator MazeInitialize()
    {
        int i = 0;
        // A boss wave cut short by the end of the game leaves time slowed, so normal speed is
        // restored.
        if (bossWave)
        {
            bossWave = false;
            gameControllerScript.AdjustTimeScale(1.0f);
        }
        ShowEditorGrid(false);
        menuController.ShowEditorWindow(false);
        menuController.ShowTutorial(false);
        menuController.EnableStartButton(false);
        menuController.EnableMusicButtons(false);
        menuController.EnableCurrencyButton(false);
        menuController.EnableHealthAndPause(false);
        menuController.EnableMenuButton(false);
        menuController.EnableViewButton(false);
        // Bumping rotateCameraIndex stops KeyboardRotateCamera and any mouse-drag loop.
        rotateCameraIndex += 1;
        bool firstLaunch = true;
        // Teardown runs only after a game; on the first call currentMazeIndex is still -1 from
        // Awake.
        if (currentMazeIndex > -1)
        {
            if (!gameControllerScript.IsTrackPlaying(gameControllerScript.muteTrack))
                menuController.SelectTrack(gameControllerScript.muteTrack);
            float longestFadeTime = 0;
            float count = 0;
            // Each live enemy has its amounts zeroed and is run through ApplyDamage, staggered by
            // transitionTime/sqrt(count): 0.7, 0.49, 0.40 s at the default; afterwards the longest
            // fadeTime found is waited out.
            Pathwalk[] pws = (Pathwalk[])GameObject.FindObjectsOfType(typeof(Pathwalk));
            i = pws.Length-1;
            while(i>-1)
            {
                if (pws[i] && pws[i].objectAlive)
                {
                    if (pws[i].fadeTime > longestFadeTime)
                        longestFadeTime = pws[i].fadeTime;
                    pws[i].UpdateAmounts(0,0);
                    pws[i].afterEvent = false;
                    pws[i].ApplyDamage(0,0,pws[i].thisTransform.position,0,0);
                    count++;
                    yield return new WaitForSeconds(transitionTime/Mathf.Sqrt(count));
                }
                i--;
            }
            yield return new WaitForSeconds(longestFadeTime);
            // The camera pivot swings home before any result screen.
            yield return StartCoroutine(ResetPivot(false));
            if (gameControllerScript.mouseDoubleTime)
                menuController.ToggleTimeScale();
            if (gameOver)
            {
                gameOver = false;
                PlayOneShotScene(gameOverSound);
                yield return menuController.StartCoroutine(menuController.GameOverScreen());
            }
            else if (gameComplete)
            {
                gameComplete = false;
                if (gameControllerScript.demo)
                    yield return menuController.StartCoroutine(menuController.GameDemoCompleteScreen());
                else
                {
                    PlayOneShotScene(gameCompleteSound);
                    // Winning original mode on a maze not yet marked complete also swaps in the
                    // maze's victory box and clears firstLaunch, which later adds the default box
                    // to the credits rotation and delays the first swap.
                    if (playMode == menuControllerScript.originalModeIndex && !highScoreScript.mazeComplete[currentMazeIndex])
                    {
                        SwapDisplayBox(mazeInfo.originalVictoryBox);
                        firstLaunch = false;
                    }
                    yield return menuController.StartCoroutine(menuController.GameCompleteScreen());
                }
            }
            count = 0;
            // Towers are sold from the last cell down with delays of transitionTime/count (0.7,
            // 0.35, 0.23 s at the default), each taking one tower off the light dimming.
            i = MazeGenerator.gridSize-1;
            while(i>-1)
            {
                if (gridOccupied[i])
                {
                    count++;
                    yield return new WaitForSeconds(transitionTime/count);
                    UnityRuntimeServices.Invoke(gridTower[i],"SellTower", new object[] {false}, typeof(MonoBehaviour));
                    StartCoroutine(AdjustLevelLight(-1));
                }
                i--;
            }        
            yield return new WaitForSeconds(menuDelay);
            // The light intensity is reset outright only once adjustingLight has cleared.
            while(adjustingLight)
                yield return null;
            cameraLight.intensity = origCamLightIntensity;
            numTowersOnScreen = 0;
            // High scores are offered only after an unlimited-mode game on a valid maze, outside
            // the tutorial and editor.
            if (notTutorial && !mazeEditor && playMode==menuControllerScript.unlimitedModeIndex && mazeInfo && mazeInfo.MazeValid())
            {
                MazeGenerator.mazeSharedConfirm = false;
                // For the user maze, sharing is confirmed unless it was never shared and the game
                // ended by wave 1; the share dialog follows only on confirmation, when the maze
                // isn't actually shared yet and this isn't a demo.
                if (currentMazeIndex == MazeGenerator.userMazeIndex && !(!MazeGenerator.editorMazeShared && waveNum <= 1))
                {
                    yield return menuController.StartCoroutine(menuController.ConfirmMazeShared());
                    if (MazeGenerator.mazeSharedConfirm && !MazeGenerator.mazeSharedActual && !gameControllerScript.demo)
                        yield return menuController.StartCoroutine(menuController.ShareUserMaze());
                }
                // Built-in mazes get the hiscore dialog; the user maze only once confirmed and
                // actually shared.
                if (currentMazeIndex != MazeGenerator.userMazeIndex || (MazeGenerator.mazeSharedConfirm && MazeGenerator.mazeSharedActual))
                {
                    SwapDisplayBox(hiscoreBox);
                    yield return menuController.StartCoroutine(menuController.HiscoreDialog());
                    yield return new WaitForSeconds(menuControllerScript.menuTransitionTime);
                }
            }
            if (currentMaze)
            {
                // Destroy takes effect at the end of the frame, so one frame passes before
                // previews are built.
                Destroy(currentMaze);
                yield return null;
            }
        }
        gridSelected = false;
        canMouseRotate = false;
        selectedButton = -1;
        Healthbar.showing = 0;
        i = 0;
        // Re-creates preview graphics for every maze but the current one, whose graphics survived
        // LoadMaze; each new preview starts deselected and passes its last level material's color,
        // made opaque, to the matching menu's color scheme.
        foreach (GameObject m in mazeGraphics)
        {
            if (i==currentMazeIndex)
                instantiatedMazes[i] = currentMazeGraphics;
            else
            {
                GameObject imgGO = (GameObject)Instantiate(m, Vector3.zero, Quaternion.identity);
                mazeGraphicsScript img = (mazeGraphicsScript)imgGO.GetComponent(System.Type.GetType("mazeGraphicsScript"));
                img.Initialize(MazeGenerator.GetMazeData(i), MazeGenerator.editorMazeColor);
                img.StartCoroutine(img.Select(false));
                instantiatedMazes[i] = img;
                int matLength = img.levelMaterials.Length;
                if (matLength>0)
                {
                    Color thisColor = img.levelMaterials[matLength - 1].color;
                    thisColor.a=1.0f;
                    if (menuControllerScript.mc)
                        MazeGenerator.SetMazeColorScheme(MazeGenerator.NormalizeColor(thisColor), menuControllerScript.mc.mazeMenus[i], img.bkgMaterial);
                }
            }
            i++;
        }
        // The first call picks the normal maze and ends the load fade; later calls clear the game
        // controller's firstLaunch.
        if (currentMazeIndex == -1)
        {
            currentMazeIndex = MazeGenerator.normalMazeIndex;
            LevelLoadFade.FinishedLoading(true);
        }
        else
            gameControllerScript.firstLaunch = false;
        if (!menuControllerScript.muteMusic && !gameControllerScript.IsTrackPlaying(gameControllerScript.introTrack))
            menuController.SelectTrack(gameControllerScript.introTrack);
        Screen.showCursor = true;
        instantiatedMazes[currentMazeIndex].StartCoroutine(instantiatedMazes[currentMazeIndex].Select(true));
        currentCreditsDisplayBoxes = new UnityScript.Lang.Array(creditsDisplayBoxes);
        // After a game the default box joins the rotation and the first swap waits longer.
        if (!firstLaunch)
            currentCreditsDisplayBoxes.Add(defaultDisplayBox);
        delayFirstCreditsBox = !firstLaunch;
        menuController.ShowMazeSelectionMenu(true);
        // While a load fade or a dialog is due, menuFocus is held true, which MouseLocation treats
        // as off the board.
        if (LevelLoadFade.fading || (gameControllerScript.displayVersionDialog && !gameControllerScript.remindLater) || gameControllerScript.demo || gameControllerScript.firstLaunch)
        {
            menuControllerScript.menuFocus = true;
            menuController.UpdateOpenWindows(false);
            while(LevelLoadFade.fading)
                yield return null;
            if (gameControllerScript.displayVersionDialog && !gameControllerScript.remindLater)
            {
                // Volume dips around each dialog; raising it again here is skipped when a demo or
                // first-launch dialog follows.
                yield return new WaitForSeconds(menuDelay);
                if (gameControllerScript.gc)
                    gameControllerScript.gc.StartCoroutine(gameControllerScript.gc.FadeVolume(true, mainAudioListener));
                yield return menuController.StartCoroutine(menuController.EnableVersionDialog());
                if (!gameControllerScript.demo && !gameControllerScript.firstLaunch)
                {
                    yield return new WaitForSeconds(menuDelay);
                    if (gameControllerScript.gc)
                        gameControllerScript.gc.StartCoroutine(gameControllerScript.gc.FadeVolume(false, mainAudioListener));
                }
            }
            if (gameControllerScript.firstLaunch)
            {
                yield return new WaitForSeconds(menuDelay);
                if (gameControllerScript.gc)
                    gameControllerScript.gc.StartCoroutine(gameControllerScript.gc.FadeVolume(true, mainAudioListener));
                yield return menuController.StartCoroutine(menuController.TutorialDialog());
                yield return new WaitForSeconds(menuDelay);
                if (gameControllerScript.gc)
                    gameControllerScript.gc.StartCoroutine(gameControllerScript.gc.FadeVolume(false, mainAudioListener));
            }
            else if(gameControllerScript.demo)
            {
                // In demo builds the license prompt shows when the cycle index is 0; the index
                // then advances modulo licenseDialogCycleCount.
                if (licenseDialogCycleIndex==0)
                {
                    yield return new WaitForSeconds(menuDelay);
                    gameControllerScript.gc.StartCoroutine(gameControllerScript.gc.FadeVolume(true, mainAudioListener));
                    yield return menuController.StartCoroutine(menuController.EnableLicenseInput());
                    yield return new WaitForSeconds(menuDelay);
                    gameControllerScript.gc.StartCoroutine(gameControllerScript.gc.FadeVolume(false, mainAudioListener));
                }
                licenseDialogCycleIndex++;
                licenseDialogCycleIndex %= licenseDialogCycleCount;
            }
            menuControllerScript.menuFocus = false;
        }
        menuController.EnableMenuButton(true);
        menuController.EnableMusicButtons(true);
        menuController.EnableCurrencyButton(true);
        // A first launch goes straight into the tutorial maze instead of leaving the menu open.
        if (gameControllerScript.firstLaunch)
        {
            gameControllerScript.firstLaunch = false;
            MazeSelect(MazeGenerator.tutorialMazeIndex);
            menuController.LoadMaze();
        }
        else
            menuController.UpdateOpenWindows(true);
    }

    public static void SwapDisplayBox(GameObject newBox)
    {
        defaultDisplayBox = newBox;
        // LateUpdate never passes -3, so its next AdjustDisplayBox call differs and rebuilds with
        // the new box.
        displayBoxIndex = -3;
    }

    public static void ButtonDisplayBox(GameObject newBox)
    {
        // LateUpdate shows this box instead of the default only while the cursor is off the board.
        buttonDisplayBox = newBox;
        displayBoxIndex = -3;
    }

    public virtual void StopCreditsBoxRoutine(GameObject newBox)
    {
        // Bumping the counter makes a running CreditsBoxRoutine exit at its next check.
        boxRoutineIndex += 1;
        SwapDisplayBox(newBox);
    }

    public virtual IEnumerator CreditsBoxRoutine()
    {
        // Incrementing first cancels any earlier instance, which compares its own copy with
        // boxRoutineIndex.
        boxRoutineIndex += 1;
        int callIndex = boxRoutineIndex;
        int boxListLength = currentCreditsDisplayBoxes.length;
        int boxIndex = 0;
        // Without the delay flag entry 0 shows at once; boxIndex still starts at 0, so the first
        // timed swap shows entry 0 again before moving to entry 1.
        if (!delayFirstCreditsBox && boxListLength != 0)
            SwapDisplayBox((GameObject)RuntimeServices.Coerce(currentCreditsDisplayBoxes[0], typeof(GameObject)));
        while(callIndex == boxRoutineIndex && !playing)
        {
            // At the default 5 s delay, the first wait after a game is 12.5 s.
            if (delayFirstCreditsBox && boxIndex == 0)
                yield return new WaitForSeconds(2.5f * creditsBoxDelay);
            else
                yield return new WaitForSeconds(creditsBoxDelay);
            // Rechecked after the wait because a newer routine or a round start may have begun
            // meanwhile.
            if (callIndex == boxRoutineIndex && !playing)
            {
                SwapDisplayBox((GameObject)RuntimeServices.Coerce(currentCreditsDisplayBoxes[boxIndex], typeof(GameObject)));
                boxIndex += 1;
                // Wraps around the list; three boxes cycle 0, 1, 2, 0.
                boxIndex %= boxListLength;
            }
        }
    }

    public virtual void MazeSelect(int mazeIndex)
    {
        // Re-selecting the current maze does nothing; otherwise the old preview animates out and
        // the new one in.
        if (mazeIndex != currentMazeIndex)
        {
            instantiatedMazes[currentMazeIndex].StartCoroutine(instantiatedMazes[currentMazeIndex].Select(false));
            currentMazeIndex = mazeIndex;
            instantiatedMazes[currentMazeIndex].StartCoroutine(instantiatedMazes[currentMazeIndex].Select(true));
        }
    }

    public virtual void LoadMazeInfo(string newMap, string newName, string newColor)
    {
        // Runs only while the user maze preview exists; a destroyed Unity object tests false.
        if (instantiatedMazes[MazeGenerator.userMazeIndex])
        {
            MazeGenerator.editorGraphics = instantiatedMazes[MazeGenerator.userMazeIndex];
            MazeGenerator.LoadMazeInfo(newMap, newName, newColor);
        }
    }

    public virtual IEnumerator LoadMaze(int randomMode)
    {
        Transform curMazeTransform = null;
        mazeInfo = null;
        // Update handles picking and view input only while playing is true.
        playing = true;
        notTutorial = currentMazeIndex != MazeGenerator.tutorialMazeIndex;
        mazeEditor = randomMode == menuControllerScript.editorModeIndex;
        int i = 0;
        // Only the chosen maze's preview is kept and becomes the in-game graphics; the rest are
        // destroyed and rebuilt by MazeInitialize.
        foreach (mazeGraphicsScript m in instantiatedMazes)
        {
            if (i == currentMazeIndex)
                currentMazeGraphics = m;
            else
                Destroy(m.gameObject);
            i++;
        }
        bool keepGoing = !mazeEditor;
        bool mazePlayable = false;
        // Editor mode builds the user maze (CreateMaze(-1)) and points the generator's editor
        // state at it, with no prefab and no path check.
        if (mazeEditor)
        {
            MazeGenerator.CreateMaze(-1);
            MazeGenerator.editorMazeData = MazeGenerator.GetMazeData(MazeGenerator.userMazeIndex);
            MazeGenerator.editorGraphics = currentMazeGraphics;
            MazeGenerator.mazeWasEdited = false;
        }
        else
        {
            int attempt = 0;
            // Instantiates and generates the maze up to mazeAttemptMax times until AddPathMarkers
            // returns false; if the generator or the maze info is missing, keepGoing stays true
            // and the maze ends up unplayable.
            while(keepGoing && attempt < MazeGenerator.mazeAttemptMax)
            {
                if (currentMaze)
                    Destroy(currentMaze);
                currentMaze = (GameObject)Instantiate(mazes[currentMazeIndex], Vector3.zero, Quaternion.identity);
                mazeInfo = (mazeInfoScript)currentMaze.GetComponent(typeof(mazeInfoScript));
                MazeGenerator.CreateMaze(currentMazeIndex);
                curMazeTransform = currentMaze.transform;
                if (MazeGenerator.mg && mazeInfo)
                    keepGoing = MazeGenerator.mg.AddPathMarkers(curMazeTransform, mazeInfo);
                attempt++;
            }
            // Playable only when a generation attempt succeeded and the maze info reports itself
            // valid.
            mazePlayable = !keepGoing && mazeInfo && mazeInfo.MazeValid();
            if (mazePlayable && MazeGenerator.mg)
            {
                MazeGenerator.mg.AddWalls(curMazeTransform);
                MazeGenerator.mg.AddMazeColliders(curMazeTransform, currentMazeIndex == MazeGenerator.userMazeIndex);
                if (displayInfo)
                    MazeGenerator.mg.DisplayInfo(curMazeTransform);
            }
        }
        // Grid arrays are reset for each maze, with every cell buildable.
        InitializeArrays();
        gridCanBuild = true;
        mazeLengthDifficultyFactor = MazeGenerator.MazeLengthDifficulty(currentMazeIndex);
        if (Application.isEditor)
            Debug.Log("Path squares = " + MazeGenerator.numPathSquares + ", End points = " + MazeGenerator.numEndPoints + ", Difficulty = " + mazeLengthDifficultyFactor.ToString("#,##0.000"));
        yield return null;
        // Music changes only when the mute track isn't playing: the editor track, the maze's own
        // track, or silence for an unplayable maze.
        if (!gameControllerScript.IsTrackPlaying(gameControllerScript.muteTrack))
        {
            if (mazeEditor)
                menuController.SelectTrack(gameControllerScript.editorTrack);
            else if (mazePlayable)
                menuController.SelectTrack(currentMazeIndex);
            else
                menuController.SelectTrack(gameControllerScript.muteTrack);
        }
        if (currentMazeIndex == MazeGenerator.userMazeIndex)
            menuController.ProgramMusicButton(MazeGenerator.normalMazeIndex, MazeGenerator.userMazeIndex);
        else
            menuController.ProgramMusicButton(MazeGenerator.normalMazeIndex, MazeGenerator.normalMazeIndex);
        if (!mazeEditor)
            menuController.EnableHealthAndPause(true);
        menuController.EnableMenuButton(true);
        menuController.EnableMusicButtons(true);
        menuController.EnableCurrencyButton(true);
        menuControllerScript.menuFocus = false;
        // Keyboard orbit control starts fresh for the round.
        StartCoroutine(KeyboardRotateCamera());
        startWave = false;
        bossWave = false;
        waveNum = 0;
        playMode = randomMode;
        // The editor shows its window, the tutorial shows '--' for lives, and normal games reset
        // lives and refresh the indicator.
        if (mazeEditor)
        {
            SwapDisplayBox(editorDisplayBox);
            menuController.ShowEditorWindow(true);
        }
        else if (!notTutorial)
        {
            menuController.ResetTutorialPage();
            menuController.ShowTutorial(true);
            livesIndicator.text = "--";
        }
        else
        {
            lives = initialLives;
            EnemyLeak(0);
        }
        currentMazeGraphics.StartCoroutine(currentMazeGraphics.FadeBackground(false, transitionTime));
        // Bumping currentRound stops wave coroutines left from an earlier round.
        currentRound += 1;
        if (!mazeEditor)
        {
            if (mazePlayable)
            {
                // Only playable non-editor mazes spawn waves; an unplayable one shows
                // invalidMazeBox.
                if (randomMode == menuControllerScript.originalModeIndex)
                    StartCoroutine(SpawnEnemiesOriginal(currentRound));
                else if (randomMode == menuControllerScript.unlimitedModeIndex)
                    StartCoroutine(SpawnEnemiesUnlimited(currentRound));
            }
            else
                SwapDisplayBox(invalidMazeBox);
        }
    }
    
    /// <summary>
    /// Returns numResult waves by concatenating independently shuffled copies of waveList and
    /// dropping the surplus from the end; waveList must be non-empty for the modulo below.
    /// </summary>
    public static waveScript[] ShuffleWaves(waveScript[] waveList, int numResult)
    {
        int i;
        int waveLength = waveList.Length;
        // offset is how many extra waves make numResult a multiple of the list length. With 4
        // waves and numResult 10: 10 % 4 = 2, offset 2, maxReps 12/4 = 3, so 12 are built and 2
        // popped. numResult 0 yields an empty array.
        int offset = (waveLength - (numResult % waveLength))%waveLength;
        int maxReps = (numResult + offset)/waveLength;
        UnityScript.Lang.Array result = new UnityScript.Lang.Array();
        for (i=0; i<maxReps; i++)
        {
            UnityScript.Lang.Array cycle = new UnityScript.Lang.Array(waveList);
            int j = waveLength;
            // Fisher-Yates shuffle of this copy: k is drawn from 0 to j-1 (the int Range excludes
            // its max) before j steps down, so each slot swaps with a random slot at or before it.
            while(j>1)
            {
                int k = UnityEngine.Random.Range(0,j);
                j--;
                waveScript swapObject = (waveScript)RuntimeServices.Coerce(cycle[j],typeof(waveScript));
                cycle[j] = cycle[k];
                cycle[k] = swapObject;
            }
            result = result.Concat(cycle);
        }
        for (i=0; i<offset; i++)
            result.Pop();
        return (waveScript[])result.ToBuiltin(typeof(waveScript));
	}

    public virtual IEnumerator KeyboardRotateCamera()
    {
        // Runs until rotateCameraIndex changes (mouse drag, pivot reset, first-person entry or
        // maze reset), so those paths restart it when done.
        int callIndex = rotateCameraIndex;
        xAxis = 0;
        yAxis = 0;
        keyboardXRotation = false;
        keyboardYRotation = false;
        // Keys already held at start get an accelerator straight away under the current counter.
        bool horizButtonDown = Input.GetButton("Horizontal");
        bool vertButtonDown = Input.GetButton("Vertical");
        if (horizButtonDown)
            StartCoroutine(AccelerateHorizontalAxis(accelHorizIndex));
        if (vertButtonDown)
            StartCoroutine(AccelerateVerticalAxis(accelVertIndex));
        while(callIndex == rotateCameraIndex)
        {
            if (horizButtonDown)
            {
                // Release, or keyboard input being disabled, bumps the counter so the running
                // accelerator switches to its decay phase.
                if (!Input.GetButton("Horizontal") || !allowKeyboard)
                {
                    horizButtonDown = false;
                    accelHorizIndex += 1;
                }
            }
            else if (Input.GetButtonDown("Horizontal") && allowKeyboard)
            {
                // A new press bumps the counter, cancelling any decaying accelerator, and starts a
                // fresh one.
                horizButtonDown = true;
                accelHorizIndex += 1;
                StartCoroutine(AccelerateHorizontalAxis(accelHorizIndex));
            }
            if (vertButtonDown)
            {
                if (!Input.GetButton("Vertical") || !allowKeyboard)
                {
                    vertButtonDown = false;
                    accelVertIndex += 1;
                }
            }
            else if (Input.GetButtonDown("Vertical") && allowKeyboard)
            {
                vertButtonDown = true;
                accelVertIndex += 1;
                StartCoroutine(AccelerateVerticalAxis(accelVertIndex));
            }
            // rotatingCamera stays true while either accelerator, decay included, is active;
            // Update skips picking meanwhile.
            rotatingCamera = keyboardXRotation || keyboardYRotation;
            if (rotatingCamera)
            {
                if (!cameraIsRotated)
                {
                    cameraIsRotated = true;
                    menuController.EnableViewButton(true);
                }
                Screen.showCursor = false;
                StartCoroutine(FadeCursorLight(false));
                OffBoard(false);
                // Uses real frame time, so rotation speed doesn't follow the game's time scale.
                float deltaTerm = gameControllerScript.realTimeDelta * accelLookScript.keyboardSensitivity * accelLookScript.sensitivity;
                rotationX -= xAxis * relXSensitivity * deltaTerm;
                rotationY -= yAxis * relYSensitivity * deltaTerm;
                SetRotation();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Owns xAxis while its callIndex matches accelHorizIndex. While held, raw input adds
    /// axisSensitivity per second and the value is clamped to [-1, 1]; a zero raw reading lets it
    /// fall back by axisGravity per second.
    /// </summary>
    public virtual IEnumerator AccelerateHorizontalAxis(int callIndex)
    {
        keyboardXRotation = true;
        float rawX;
        float axisDelta;
        while(playing && callIndex == accelHorizIndex)
        {
            rawX = Input.GetAxisRaw("Horizontal");
            if (Mathf.Approximately(rawX, 0.0f))
            {
                axisDelta = accelLookScript.axisGravity * gameControllerScript.realTimeDelta;
                // Steps toward zero without overshooting; the final zero is set at the end.
                if (Mathf.Abs(xAxis) > Mathf.Abs(axisDelta))
                    xAxis -= Mathf.Sign(xAxis) * axisDelta;
            }
            else
            {
                xAxis += rawX * accelLookScript.axisSensitivity * gameControllerScript.realTimeDelta;
                xAxis = Mathf.Clamp(xAxis, -1.0f, 1.0f);
            }
            yield return null;
        }
        // After release KeyboardRotateCamera has bumped the counter once, so adding one here keeps
        // ownership through the decay unless another press bumps it again.
        callIndex += 1;
        // Decay lasts |xAxis|/axisGravity; 1.0 at a gravity of 3 takes about 0.33 s.
        float timer = Mathf.Abs(xAxis)/accelLookScript.axisGravity;
        while(timer>0 && callIndex == accelHorizIndex)
        {
            timer -= gameControllerScript.realTimeDelta;
            axisDelta = accelLookScript.axisGravity * gameControllerScript.realTimeDelta;
            if (Mathf.Abs(xAxis) > Mathf.Abs(axisDelta))
                xAxis -= Mathf.Sign(xAxis) * axisDelta;
            yield return null;
        }
        // Only the owning instance resets the axis and clears the flag, so a newer press isn't cut
        // off.
        if (callIndex == accelHorizIndex)
        {
            xAxis = 0;
            keyboardXRotation = false;
        }
    }

    /// <summary>
    /// Vertical twin of AccelerateHorizontalAxis, with yAxis, accelVertIndex and keyboardYRotation
    /// under the same ownership and decay rules.
    /// </summary>
    public virtual IEnumerator AccelerateVerticalAxis(int callIndex)
    {
        keyboardYRotation = true;
        float rawY;
        float axisDelta;
        while(playing && callIndex == accelVertIndex)
        {
            rawY = Input.GetAxisRaw("Vertical");
            if (Mathf.Approximately(rawY, 0.0f))
            {
                axisDelta = accelLookScript.axisGravity * gameControllerScript.realTimeDelta;
                if (Mathf.Abs(yAxis) > Mathf.Abs(axisDelta))
                    yAxis -= Mathf.Sign(yAxis) * axisDelta;
            }
            else
            {
                yAxis += rawY * accelLookScript.axisSensitivity * gameControllerScript.realTimeDelta;
                yAxis = Mathf.Clamp(yAxis, -1.0f, 1.0f);
            }
            yield return null;
        }
        callIndex += 1;
        float timer = Mathf.Abs(yAxis)/accelLookScript.axisGravity;
        while(timer>0 && callIndex == accelVertIndex)
        {
            timer -= gameControllerScript.realTimeDelta;
            axisDelta = accelLookScript.axisGravity * gameControllerScript.realTimeDelta;
            if (Mathf.Abs(yAxis) > Mathf.Abs(axisDelta))
                yAxis -= Mathf.Sign(yAxis) * axisDelta;
            yield return null;
        }
        if (callIndex == accelVertIndex)
        {
            yAxis = 0;
            keyboardYRotation = false;
        }
    }

	public virtual IEnumerator FadeInLiteMark(bool state)
    {
        // Repeated calls with the current state do nothing, so MouseLocation can call it every
        // frame.
        if (fadeLiteMarkState != state)
        {
		    fadeLiteMarkState = state;
		    // A reversal mid-fade starts from the shared liteTimer; with liteFadeTime 0.2, a
		    // fade-out begun at 0.1 takes 0.1 s.
		    fadeInLiteMarkIndex += 1;
		    int currIndex = fadeInLiteMarkIndex;
		    if (state)
            {
			    groundMarkLiteRenderer.enabled = true;

			    while(liteTimer < liteFadeTime && fadeInLiteMarkIndex == currIndex)
                {
				    liteTimer += gameControllerScript.realTimeDelta;
				    UpdateLiteMarker();
				    yield return null;
			    }
			    // A cancelled run leaves liteTimer where it is for the newer run.
			    if (fadeInLiteMarkIndex == currIndex)
				    liteTimer = liteFadeTime;
		    }
		    else
            {
			    while(liteTimer > 0 && fadeInLiteMarkIndex == currIndex)
                {
				    liteTimer -= gameControllerScript.realTimeDelta;
				    UpdateLiteMarker();
				    yield return null;
			    }
			    if (fadeInLiteMarkIndex == currIndex)
                {
				    liteTimer = 0;
				    groundMarkLiteRenderer.enabled = false;
			    }
		    }
        }
	}
	
	public virtual void UpdateLiteMarker()
    {
		// Maps liteTimer to 0..1 and eases it out, so the mark brightens quickly then settles at
		// the material's original alpha.
		float fadeT = Mathf.InverseLerp(0, liteFadeTime, liteTimer);
		groundMarkLiteColor.a = Mathf.Lerp(0, originalMarkLiteAlpha, RenteRa.EaseOut(fadeT));
		markerLiteMaterial.SetColor("_TintColor", groundMarkLiteColor);
	}
	
	public virtual void MouseLocation()
    {
		RaycastHit hit = new RaycastHit();
        Screen.showCursor = true;
		// Branches are checked in priority order: menu focus, an active button, pointer outside
		// the view or over GUI panels, over the tutorial panel, over a menu, then a physics ray
		// into the scene.
		if(menuControllerScript.menuFocus)
        {
			canMouseRotate = false;
			StartCoroutine(FadeCursorLight(false));
			OffBoard(true); 
		}
		else if( selectedButton != -1) // if we are manipulating buttons, show them as the tracking point and add some relieving feedback
        {
			gmLiteTransform.localPosition = MazeGenerator.LocalPositionXZ(indexG);
			indexC = indexG; // current grid position
			NavigationSound();
			canMouseRotate = false;
			StartCoroutine(FadeCursorLight(false));
			StartCoroutine(FadeInLiteMark(true));
		}
		else if(!mainCamera.pixelRect.Contains(Input.mousePosition) || 
                    topGUI.currentPixRect.Contains(Input.mousePosition) ||
			        bottomGUI.currentPixRect.Contains(Input.mousePosition) || 
                    (mazeEditor && ((menuControllerScript.editorWindowCollapsed && editorMinGUI.currentPixRect.Contains(Input.mousePosition)) || 
                        (!menuControllerScript.editorWindowCollapsed && editorMaxGUI.currentPixRect.Contains(Input.mousePosition)))))
        {
			// Pointer outside the game view or over the top, bottom or currently open editor panel
			// counts as off the board and hides the buttons.
			canMouseRotate = false;
			StartCoroutine(FadeCursorLight(false));
			OffBoard(true);
            
		}
        else if(!notTutorial && tutorialGUI.currentPixRect.Contains(Input.mousePosition))
        {
			// Over the tutorial panel an existing selection stays the cursor cell while the lite
			// mark fades out.
			canMouseRotate = false;
			StartCoroutine(FadeCursorLight(false));
			if (gridSelected)
            {
		        indexC = indexG; 
		        lastIndex = -1;
                StartCoroutine(FadeInLiteMark(false));
	        }
            else
                OffBoard(false);
        }
        else if(menuControllerScript.mouseOverMenu)
        {
			canMouseRotate = false;
			StartCoroutine(FadeCursorLight(false));
			OffBoard(false);
		}
		else if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, mainCamera.farClipPlane, castMask.value))
        {
			// The cursor light follows the hit point at a fixed lightHeight.
			clTransform.position = hit.point;
			Vector3 tempPos = clTransform.position;
			tempPos.y = lightHeight;
			clTransform.position = tempPos;
			// Only the ground or a tower-tagged collider maps to a grid cell; groundPosTransform
			// turns the hit into maze-local coordinates for MazeGenerator.Index.
			if (hit.collider == ground || Boo.Lang.Runtime.RuntimeServices.ToBool(Boo.Lang.Runtime.RuntimeServices.Invoke(hit.collider.gameObject,"CompareTag",new object[] {(object)"tower"})))
            {
				groundPosTransform.position = hit.point;
				indexC = MazeGenerator.Index(groundPosTransform.localPosition); // current grid position
				// Path and empty cells allow drag rotation, light the cursor and hide the lite
				// mark. Other cells show the lite mark, and the cursor light there stays on unless
				// that cell is the selected one.
				canMouseRotate = MazeGenerator.gridPath[indexC] || MazeGenerator.gridEmpty[indexC];
				StartCoroutine(FadeCursorLight(MazeGenerator.gridPath[indexC] || MazeGenerator.gridEmpty[indexC] || !gridSelected || (indexC!=indexG)));
                StartCoroutine(FadeInLiteMark(!(MazeGenerator.gridPath[indexC] || MazeGenerator.gridEmpty[indexC])));
				// Path and empty cells record lastIndex, so moving on to a buildable cell plays
				// the navigation sound.
				if(MazeGenerator.gridPath[indexC] || MazeGenerator.gridEmpty[indexC])
					lastIndex = indexC;
				else
                {
					gmLiteTransform.localPosition = MazeGenerator.LocalPositionXZ(indexC);
					NavigationSound();
				}
			}
			else
            {
				// Any other hit allows rotation with the cursor light on.
				canMouseRotate = true;
				StartCoroutine(FadeCursorLight(true));
				OffBoard(false);
			}
		}
		else
        {
			// Nothing hit: rotation allowed, light off.
			canMouseRotate = true;
			StartCoroutine(FadeCursorLight(false));
			OffBoard(false);
		}
	}

    public virtual void OffBoard(bool hideButtons)
    {
	    // Clears the hover state; buttons are hidden only when asked and a cell is selected.
	    indexC = -1;
	    lastIndex = -1;
        StartCoroutine(FadeInLiteMark(false));
	    if (hideButtons && gridSelected)
		    HideButtons(true);
    }

    public virtual void NavigationSound()
    {
	    // Plays once per change of hovered cell rather than every frame.
	    if (indexC != lastIndex)
        {
		    lastIndex = indexC;
		    PlayOneShotScene(navigateSound);
	    }
    }

    public virtual void CurrentButtonsInteractive(bool state)
    {
        // Picks the relay set matching the buttons shown: editor, sell for an occupied selected
        // cell, else buy.
        if (mazeEditor)
            editButtonRelays.SetActiveRecursively(state);
        else if (gridOccupied[indexG])
		    sellButtonRelays.SetActiveRecursively(state);
	    else
		    buyButtonRelays.SetActiveRecursively(state);
    }

    public virtual void MouseSelect()
    {
	    // With a selection and no button in use, a click off the board or on a path or empty cell
	    // hides the buttons and starts a drag rotation; a click or drag onto another available
	    // cell moves the buttons there.
	    if (gridSelected)
        {
		    if(selectedButton==-1)
            {
			    if(Input.GetButtonDown("Fire1"))
                {
				    if(indexC==-1)
                    {
					    HideButtons(true);
					    StartCoroutine(MouseRotate());
				    }
				    else if(MazeGenerator.gridPath[indexC] ||MazeGenerator.gridEmpty[indexC])
                    {
					    HideButtons(true);
					    StartCoroutine(MouseRotate());
				    }
				    else if(gridAvailable[indexC] && indexC!=indexG)
					    ShowButtons();
			    }
                else if(Input.GetButton("Fire1"))
                {
				    if(indexC!=indexG && indexC!=-1 && !MazeGenerator.gridPath[indexC] && !MazeGenerator.gridEmpty[indexC] && gridAvailable[indexC])
					    ShowButtons();
			    }
            }
	    }
        else if(Input.GetButtonDown("Fire1"))
        {
		    // Without a selection, a click off the board or on a path or empty cell rotates, and a
		    // click or drag onto an available cell opens its buttons.
		    if(indexC==-1)
			    StartCoroutine(MouseRotate());
		    else if(MazeGenerator.gridPath[indexC] ||MazeGenerator.gridEmpty[indexC])
			    StartCoroutine(MouseRotate());
            else if(gridAvailable[indexC])
			    ShowButtons();
	    }
        else if(Input.GetButton("Fire1"))
        {
		    if(indexC!=-1 && !MazeGenerator.gridPath[indexC] && !MazeGenerator.gridEmpty[indexC] && gridAvailable[indexC])
			    ShowButtons();
        }
    }

    public virtual IEnumerator AdjustDisplayBox(int boxIndex, GameObject newBox)
    {
        // Null boxes and repeats of the shown code are ignored. Two frames pass before the swap,
        // and only a request still matching adjustDisplayBoxIndex instantiates, so rapid hover
        // changes don't create a box per frame.
        if(displayBoxIndex != boxIndex && newBox)
        {
            displayBoxIndex = boxIndex;
            adjustDisplayBoxIndex += 1;
            int callIndex = adjustDisplayBoxIndex;
            yield return null;
            yield return null;
            if (callIndex == adjustDisplayBoxIndex)
            {
                // The old box is destroyed and the new one placed under displayBoxFrame at unit
                // local scale.
                Destroy(currentDisplayBox);
                currentDisplayBox = (GameObject)Instantiate(newBox, displayBoxFrame.position, displayBoxFrame.rotation);
                Transform instTransform = currentDisplayBox.transform;
                instTransform.parent = displayBoxFrame;
                instTransform.localScale = Vector3.one;
            }
        }
    }

    public virtual void HideButtons(bool withAnimation)
    {
	    gridSelected = false;
	    animateButtonsIn = false;
	    animateButtonsOut = true;
	    CurrentButtonsInteractive(false);
	    // Converts show progress into hide progress: a finished show (0.25) becomes 0.25*0.18/0.25
	    // = 0.18, the full hide time, so hiding starts fully visible.
	    buttonTimer = buttonTimer * buttonHideTime/buttonShowTime;
	    if (mazeEditor)
            StartCoroutine(AnimateButtonsOut(editButtonObject,editButtonGraphics, editButtons, withAnimation));
	    else
        {
		    // indexG still names the cell being deselected, so the set that was shown is the one
		    // animated out.
		    if (gridOccupied[indexG])
            {
			    HideRangeIndicator();
			    StartCoroutine(AnimateButtonsOut(sellButtonObject,sellButtonGraphics,sellButtons, withAnimation));
		    }
		    else
			    StartCoroutine(AnimateButtonsOut(buyButtonObject,buyButtonGraphics,buyButtons, withAnimation));
        }
    }

    public virtual void ShowRangeIndicator()
    {
        // Attack numbers below Damage.electricA use one indicator, rangeIndicators[attackNumber],
        // tinted with the tower color and placed at the ground mark.
        if(
                RuntimeServices.ToBool(
                    RuntimeServices.InvokeBinaryOperator("op_LessThan",	
                        UnityRuntimeServices.GetProperty(gridTower[indexG],"attackNumber"),
                        Damage.electricA
                    )
                )
            )
        {
            numRangeIndicators = 0;
            currentRangeIndicators[0] = rangeIndicators[RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(gridTower[indexG],"attackNumber"))];
            currentRangeIndicators[0].SetRangeColor(CurrentTowerColor(gridTower[indexG]));
            currentRangeIndicators[0].SetTransform(groundMarkTransform.position, Quaternion.identity);
            currentRangeIndicators[0].SetGhostRangeActive(false, true);
            currentRangeIndicators[0].ZeroFade();
            currentRangeIndicators[0].StartCoroutine(currentRangeIndicators[0].ShowHideRoutine(true));
	    }
	    else
        {
            // For other towers, FindPartners fills elecButtonScript's ghost arrays, and each
            // active range i in 0..numGhosts takes the next slot, using rangeIndicators from
            // electricA upward with its own color and pose.
            elecButtonScript.FindPartners(indexG, (towerInfo)RuntimeServices.Coerce(gridTower[indexG],typeof(towerInfo)));
            numRangeIndicators = -1;
            for (int i=0; i<=elecButtonScript.numGhosts; i++)
            {
                if (elecButtonScript.rangeActive[i])
                {
                    numRangeIndicators+=1;
                    currentRangeIndicators[numRangeIndicators] = rangeIndicators[Damage.electricA+numRangeIndicators];
                    currentRangeIndicators[numRangeIndicators].SetRangeColor(elecButtonScript.rangeColors[i]);
                    currentRangeIndicators[numRangeIndicators].SetTransform(elecButtonScript.ghostPositions[i],elecButtonScript.ghostRotations[i]);
                    currentRangeIndicators[numRangeIndicators].SetGhostRangeActive(false, true);
                    currentRangeIndicators[numRangeIndicators].ZeroFade();
			        currentRangeIndicators[numRangeIndicators].StartCoroutine(currentRangeIndicators[numRangeIndicators].ShowHideRoutine(true));
		        }
            }
        }
    }
    
    public virtual void HideRangeIndicator()
    {
    	// The inclusive bound matches numRangeIndicators being the last used slot; -1 skips the
    	// loop.
    	for (int i = 0; i <= numRangeIndicators; i += 1)
    		currentRangeIndicators[i].StartCoroutine(currentRangeIndicators[i].ShowHideRoutine(false));
    	numRangeIndicators = -1;
    }

    public virtual void ShowButtons()
    {
	    // Selection moves to the hovered cell and the ground mark jumps there.
	    gridSelected = true;
	    indexG = indexC;
	    animateButtonsOut = false;
	    animateButtonsIn = true;
	    groundMarkTransform.localPosition = MazeGenerator.LocalPositionXZ(indexG);
	    groundMarkRenderer.enabled = true;
	    // Particles emit only outside the editor.
	    groundMarkParticles.emit = !mazeEditor;
	    buttonParentObject.active = true;
	    // All three button sets are deactivated first so only the one chosen below appears.
	    if (sellButtonObject.active)
		    sellButtonObject.SetActiveRecursively(false);
	    if (buyButtonObject.active)
		    buyButtonObject.SetActiveRecursively(false);
	    if (editButtonObject.active)
		    editButtonObject.SetActiveRecursively(false);
	    HideRangeIndicator();
	    if (mazeEditor)
        {
		    buttonTracking.trackingPoint = groundMarkTransform.position;
		    StartCoroutine(AnimateButtonsIn(editButtonObject,editButtonGraphics,editButtons));
	    }
	    else if (gridOccupied[indexG])
        {
	        ShowRangeIndicator();
		    if (buyButtonGraphics.enabled)
			    buyButtonGraphics.enabled = false;
		    if (buyButtonRelays.active)
			    buyButtonRelays.SetActiveRecursively(false);
		    // Sell buttons sit sellButtonsOffset above the mark, 0.25 units by default.
		    buttonTracking.trackingPoint = groundMarkTransform.position + sellButtonsOffset * Vector3.up;
		    StartCoroutine(AnimateButtonsIn(sellButtonObject,sellButtonGraphics,sellButtons));
	    }
	    else
        {
		    if (sellButtonGraphics.enabled)
			    sellButtonGraphics.enabled = false;
		    if (sellButtonRelays.active)
			    sellButtonRelays.SetActiveRecursively(false);
		    buttonTracking.trackingPoint = groundMarkTransform.position;
		    StartCoroutine(AnimateButtonsIn(buyButtonObject,buyButtonGraphics,buyButtons));
	    }
    }

    public virtual IEnumerator AnimateButtonsIn(GameObject buttonObject, GUITexture buttonGraphics, buttonScript[] currButtons)
    {
	    buttonGraphics.enabled = true;
		buttonObject.SetActiveRecursively(true);
		// Starts from zero, so a show runs its full buttonShowTime; the loop stops early if
		// HideButtons clears animateButtonsIn.
		buttonTimer = 0;
        while(buttonTimer < buttonShowTime && animateButtonsIn)
        {
            buttonTimer += gameControllerScript.realTimeDelta;
            float t = RenteRa.EasyEase(Mathf.InverseLerp(0.0f, buttonShowTime, buttonTimer));
            UpdateButtonProperties(buttonGraphics, currButtons, t, true, minInButton.localScale);
			yield return null;
		}
		// On completion it snaps to t = 1 and only then makes the buttons clickable.
		if (animateButtonsIn)
        {
			animateButtonsOut = true;
			buttonTimer = buttonShowTime;
			UpdateButtonProperties(buttonGraphics, currButtons, 1.0f, true, minInButton.localScale);
			CurrentButtonsInteractive(true);
		}
	}

    public virtual IEnumerator AnimateButtonsOut(GameObject buttonObject, GUITexture buttonGraphics, buttonScript[] currButtons,bool withAnim)
    {
        // Counts buttonTimer down from wherever HideButtons left it; ShowButtons clearing
        // animateButtonsOut stops it.
        while(buttonTimer > 0 && animateButtonsOut)
        {
            buttonTimer -= gameControllerScript.realTimeDelta;
            float t = RenteRa.EasyEase(Mathf.InverseLerp(0.0f, buttonHideTime, buttonTimer));
            UpdateButtonProperties(buttonGraphics, currButtons, t, withAnim, minOutButton.localScale);
			yield return null;
		}
		// Only a completed hide switches off the graphics, ground mark, particles and button
		// parent.
		if (animateButtonsOut)
        {
			animateButtonsOut = false;
			buttonTimer = 0;
			UpdateButtonProperties(buttonGraphics, currButtons, 0, withAnim, minOutButton.localScale);
			buttonGraphics.enabled = false;
		    buttonObject.SetActiveRecursively(false);			
			groundMarkRenderer.enabled = false;
			groundMarkParticles.emit = false;
			buttonParentObject.active = false;
		}
	}

    public virtual void UpdateButtonProperties(GUITexture buttonGraphics, buttonScript[] currentButtons, float t, bool withAnim, Vector3 lerpScale)
    {
        // t from 0 to 1 drives the ground mark alpha, the backing from black to gray with alpha
        // 0.5*EaseIn(t), and each button's highlight ceiling through the static
        // buttonScript.maxAlpha.
        groundMarkColor.a = Mathf.Lerp(0.0f, originalMarkerAlpha, t);
        markerMaterial.SetColor("_TintColor", groundMarkColor);
        buttonGraphics.color = Color.Lerp(Color.black, Color.gray, t);
        Color tempColor = buttonGraphics.color;
        tempColor.a = 0.5f * RenteRa.EaseIn(t);
        buttonGraphics.color = tempColor;
        buttonScript.maxAlpha = RenteRa.EaseIn(t);
        foreach (buttonScript theButton in currentButtons)
            theButton.HighlightButton();
        // Scale grows from lerpScale (minInButton on show, minOutButton on hide) to maxButton;
        // without animation the scale is left as it is.
        if (withAnim)
            buttonParent.localScale = Vector3.Lerp(lerpScale,maxButton.localScale,t);
    }
    
    public virtual float EaseInDifficulty(float n)
    {
        // 1 - e^-n rises toward 1: wave 1 gives 0.63, wave 2 0.86, wave 5 0.99, which softens
        // early unlimited waves.
        return 1 - Mathf.Exp(-1f*n);
    }
        
    public virtual IEnumerator SpawnEnemiesUnlimited(int round)
    {
        int numberWaves;
        // Normal mazes use the generic wave list, capped in a demo at demoWaveNum - 1 (two by
        // default); the tutorial uses its own list.
        if (notTutorial)
        {
            numberWaves = genericMaze.waveList.Length;
            if (gameControllerScript.demo)
                numberWaves = Mathf.Min(numberWaves, demoWaveNum - 1);
        }
        else
            numberWaves = mazeInfo.waveList.Length;
        int i;
        // Each pass reshuffles and plays the list again, so waves keep coming while the round
        // lasts.
        while(playing && currentRound == round)
        {
            if(notTutorial)
            {
                if(gameControllerScript.demo)
                {
                    waveScript[] demoWaveList = new waveScript[numberWaves];
                    i = 0;
                    while(i<numberWaves)
                    {
                        demoWaveList[i] = genericMaze.waveList[i];
                        i++;
                    }
                    mazeInfo.waveList = ShuffleWaves(demoWaveList,numberWaves);
                }
                else
                    mazeInfo.waveList = ShuffleWaves(genericMaze.waveList,numberWaves);
            }
            else
                mazeInfo.waveList = ShuffleWaves(mazeInfo.waveList,numberWaves);
		    foreach(waveScript wave in mazeInfo.waveList)
            {
			    waveNum+=1;
                // Checked before each wave; with demoWaveNum 3 the demo ends at the start of wave
                // 3.
                if (EndDemo())
                    yield break;
                waveInd.text = waveNum.ToString();
                // The best unlimited wave for each maze is kept in PlayerPrefs under mazeName plus
                // Unlimited.
                if (notTutorial && waveNum > PlayerPrefs.GetInt(mazeInfo.mazeName+"Unlimited",0))
                    PlayerPrefs.SetInt(mazeInfo.mazeName+"Unlimited",waveNum);
			    // Collects each group's enemy count; WaveStart is given the group count times the
			    // first group's count.
			    UnityScript.Lang.Array bastoidAmount = new UnityScript.Lang.Array();
                i = 0;
                GameObject[] bastoidList = wave.bastoids;
                foreach (GameObject bast in bastoidList)
                {
                     Pathwalk currPath = (Pathwalk)bast.GetComponent(typeof(Pathwalk));
                     bastoidAmount.Add(currPath.NumberOfBastoids(true));
                }
                int totalAmounts = wave.bastoids.Length;
                // Difficulty scales with maze length, the wave's own factor and the eased wave
                // number.
                float waveDifficulty = mazeLengthDifficultyFactor * wave.difficulty * EaseInDifficulty(waveNum);
			    yield return StartCoroutine(WaveStart(wave, waveDifficulty, totalAmounts * RuntimeServices.UnboxInt32(bastoidAmount[0]), round, genericMaze.initialCredit, mazeInfo.randomDifficulty));
			    // The round is rechecked after every stage so EndGame or a new maze stops
			    // spawning.
			    if(!playing || currentRound!=round)
                    yield break;
			    yield return StartCoroutine(WaveDetails(wave, waveDifficulty, totalAmounts, (int[])bastoidAmount.ToBuiltin(typeof(int)), round, genericMaze.initialCredit, mazeInfo.randomDifficulty));
			    if(!playing || currentRound!=round)
                    yield break;
			    if (bossWave)
                    yield return StartCoroutine(AfterBossWave(wave, round));
			    else
                    yield return StartCoroutine(AfterRegularWave(round));
			    if(!playing || currentRound!=round)
                    yield break;
            }
            if(playing && currentRound==round)
                continue;
            else
                break;
        }
    }

    public virtual IEnumerator SpawnEnemiesOriginal(int round)
    {
        // Plays the maze's own list once, in order.
        int numberWaves = mazeInfo.waveList.Length;
        int i;
        foreach (waveScript wave in mazeInfo.waveList)
        {
		    waveNum+=1;
            if (EndDemo())
                yield break;
            waveInd.text = waveNum + "/" + numberWaves;
            // PlayerPrefs under mazeName keeps the furthest wave reached; completion stores
            // numberWaves + 1.
            if (waveNum > PlayerPrefs.GetInt(mazeInfo.mazeName,0))
                PlayerPrefs.SetInt(mazeInfo.mazeName,waveNum);
		    UnityScript.Lang.Array bastoidAmount = new UnityScript.Lang.Array();
            i = 0;
            GameObject[] bastoidList = wave.bastoids;
            foreach (GameObject bast in bastoidList)
            {
                 Pathwalk currPath = (Pathwalk)bast.GetComponent(typeof(Pathwalk));
                 bastoidAmount.Add(currPath.NumberOfBastoids(false));
            }
            int totalAmounts = wave.bastoids.Length;
		    yield return StartCoroutine(WaveStart(wave, wave.difficulty, totalAmounts * RuntimeServices.UnboxInt32(bastoidAmount[0]), round, mazeInfo.initialCredit, mazeInfo.mazeDifficulty));
		    if(!playing || currentRound!=round)
                yield break;
		    yield return StartCoroutine(WaveDetails(wave, wave.difficulty, totalAmounts, (int[])bastoidAmount.ToBuiltin(typeof(int)), round, mazeInfo.initialCredit, mazeInfo.mazeDifficulty));
		    if(!playing || currentRound!=round)
                yield break;
		    // The last wave is waited out like a boss wave, until all its enemies are gone.
		    if (bossWave || waveNum==numberWaves)
			    yield return StartCoroutine(AfterBossWave(wave, round));
		    else
			    yield return StartCoroutine(AfterRegularWave(round));
		    if(!playing || currentRound!=round)
                yield break;
        }
        // Reached only when every wave finished with the round still live.
        gameComplete = true;
        PlayerPrefs.SetInt(mazeInfo.mazeName,numberWaves+1);
        StartCoroutine(EndGame());
    }
    
    public virtual bool EndDemo()
    {
        // Resetting licenseDialogCycleIndex makes the license prompt appear on the next return to
        // the menu.
        if (gameControllerScript.demo && waveNum >= demoWaveNum)
        {
            gameComplete = true;
            licenseDialogCycleIndex = 0;
            StartCoroutine(EndGame());
            return true;
        }
        return false;
    }

    public virtual IEnumerator AfterRegularWave(int round)
    {
        float delay = mazeInfo.countdownTime;
        float timer = 0;
        // Waits up to countdownTime in scaled time, leaving early once no enemies remain.
        while(timer < delay && enemyListScript.aliveEnemyCount!=0 && playing && currentRound == round)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        // Then pauses transitionTime over the last group's move speed, e.g. 0.7/2 = 0.35 s.
        if(playing && currentRound==round)
            yield return new WaitForSeconds(transitionTime/lastMoveSpeed);
    }

    public virtual IEnumerator AfterBossWave(waveScript wave, int round)
    {
        // Waits until the whole wave is gone.
        while(enemyListScript.aliveEnemyCount!=0 && playing && currentRound == round)
            yield return null;
        // If no enemy reached the end, time eases from slowTimeScale back to 1 over
        // bossExplosionDelay; EaseIn keeps it slow for most of that span, and paused frames don't
        // advance the timer.
        if(!reachedEndOfMaze)
        {
            float timer = 0;
            while (timer < wave.bossExplosionDelay && playing && currentRound == round)
            {
                if (!gameControllerScript.gamePaused)
                {
                    timer += gameControllerScript.realTimeDelta/gameControllerScript.timeScaleFactor;
                    float t = Mathf.InverseLerp(0.0f, wave.bossExplosionDelay, timer);
                    gameControllerScript.AdjustTimeScale(Mathf.Lerp(slowTimeScale,1, RenteRa.EaseIn(t)));
                }
                yield return null;
            }
        }
    }

    public virtual IEnumerator WaveStart(waveScript wave, float waveDifficulty, int bastoidAmount, int round, int initCredit, float mazeDiff)
    {
        // A boss wave remembers the current track and switches to the boss track unless muted; the
        // next non-boss wave restores the remembered track and fades the background.
        if (wave.bossWave)
        {
            bossWave = true;
            alarmObject.SetActiveRecursively(true);
            if (!gameControllerScript.IsTrackPlaying(gameControllerScript.bossTrack))
                menuController.RememberCurrentTrack();
            if (!gameControllerScript.IsTrackPlaying(gameControllerScript.muteTrack) && !gameControllerScript.IsTrackPlaying(gameControllerScript.bossTrack))
                menuController.SelectTrack(gameControllerScript.bossTrack);
        }
        else if (bossWave)
        {
			bossWave = false;
            if (gameControllerScript.IsTrackPlaying(gameControllerScript.bossTrack))
			    menuController.SelectTrackFromMemory();
            currentMazeGraphics.StartCoroutine(currentMazeGraphics.FadeBackground(false, transitionTime));
        }
        Pathwalk currentBastoid = (Pathwalk)(wave.bastoids[0].GetComponent(typeof(Pathwalk)));
        // Wave 1 starts from the scheduled initial credit; later waves use what was actually
        // earned, which feeds MazeDifficulty's ratio.
        if(waveNum==1)
            workingEarnedCredit = (int)TotalCreditReceived(0, initCredit);
        else
            workingEarnedCredit = totalCreditEarned;
        // Fills the info box: enemy HP from the base hit points and the first group's stats, and
        // per-enemy credit as the enemy share of this wave's credit over bastoidAmount.
        float baseAmount = waveDifficulty * MazeDifficulty(waveNum,initCredit,mazeDiff);
        waveInfoBox.enemyHP = RenteRa.GameRounding(Pathwalk.AdjustedHP(baseAmount, currentBastoid.spacing, currentBastoid.moveSpeed,currentBastoid.difficulty)).ToString();
        // Example: creditSplitRatio 0.9, creditFactor 1, wave credit 14 and 10 enemies give
        // 12.6/10 = 1.26 each before GameRounding.
        baseAmount = creditSplitRatio * wave.creditFactor * CreditDerivative(waveNum,initCredit)/bastoidAmount;
        waveInfoBox.enemyCredit = RenteRa.GameRounding(baseAmount).ToString();
        trackAnimation.animationSpeed = currentBastoid.animToSpeedRatio * currentBastoid.moveSpeed;
        SwapDisplayBox(wave.displayBox);
        yield return null;
        if(!playing || currentRound!=round)
            yield break;
        if (notTutorial)
        {            
            // Outside the tutorial the countdown resets to countdownTime and zooms in first.
            Countdown.cd.ResetCounter(mazeInfo.countdownTime);
		    yield return Countdown.cd.StartCoroutine(Countdown.cd.ZoomCounter(true));
		    if(!playing || currentRound!=round)
                yield break;
        }
        // Wave 1 sets credit to exactly initCredit whatever it was; later waves add the non-enemy
        // share, e.g. 0.1*14 = 1.4, rounded to 1 and floored at 0.
        if (waveNum==1)
        {  
            StartCoroutine(AdjustCredit(initCredit - credit, Vector3.zero, false, true));
            totalCreditEarned = initCredit;
        }
        else
        {
            baseAmount = (1 - creditSplitRatio) * wave.creditFactor * CreditDerivative(waveNum,initCredit);
            StartCoroutine(AdjustCredit(Mathf.Max(0, Mathf.RoundToInt(baseAmount)), Vector3.zero, false, true));
        }
        menuController.EnableStartButton(true);
        // Waits until startWave is cleared, the game ends or the round changes.
        startWave = true;
        while(startWave && playing && currentRound==round)
            yield return null;
        startWave = false;
        menuController.EnableStartButton(false);
        if (notTutorial)
            Countdown.cd.StartCoroutine(Countdown.cd.ZoomCounter(false));
    }

    public virtual IEnumerator WaveDetails(waveScript wave, float waveDifficulty, int bastoidTotal, int[] numberBastoids, int round, int initCredit, float mazeDiff)
    {
        GameObject instObject = null;
        float randomPath;
        float spawnDelay;
        if (bossWave)
            currentMazeGraphics.StartCoroutine(currentMazeGraphics.FadeBackground(true, transitionTime));
        int bastoidIndex = 0;
        // Same hit-point base as WaveStart displayed, passed to every enemy.
        float baseHitPoints = waveDifficulty * MazeDifficulty(waveNum,initCredit,mazeDiff);
        foreach(GameObject bast in wave.bastoids)
        {
            Vector3 effectSize = spawnEffectScript.EffectSize(bast);
            Pathwalk currentBastoid = (Pathwalk)(bast.GetComponent(typeof(Pathwalk)));
            if (currentBastoid.startSound)
                PlayOneShotScene(currentBastoid.startSound);
            else
                PlayOneShotScene(waveStartSound);
            lastMoveSpeed = currentBastoid.moveSpeed;
            // Each group gets an equal share of the enemy credit, split among its members: 12.6
            // over two groups of 5 and 3 gives 1.26 and 2.1 per enemy.
            float baseCredit = creditSplitRatio * wave.creditFactor * CreditDerivative(waveNum,initCredit)/(bastoidTotal*numberBastoids[bastoidIndex]);
            for (int i=0; i < numberBastoids[bastoidIndex]; i++)
            {
                // Lateral offset is ±0.5 path widths for scattered groups and ±0.05 for others,
                // which also use spacing/moveSpeed directly instead of passing it through
                // RandomPause.
                randomPath = UnityEngine.Random.Range(-0.5f, 0.5f);
                if (currentBastoid.scattered)
                    spawnDelay = RenteRa.RandomPause(currentBastoid.spacing/lastMoveSpeed);
                else
                {
                    randomPath *= 0.1f;
                    spawnDelay = currentBastoid.spacing/lastMoveSpeed;
                }
                int instIndex = mazeInfo.ChooseRandomRoute();
                Vector3 instPos = mazeInfo.startMarkerTransform.position + randomPath * pathWidth * mazeInfo.startMarkerTransform.TransformDirection(Vector3.right);
                instPos.y = currentBastoid.verticalOffset;
                // The spawn-in effect plays first; the enemy appears after effectTime, and the
                // rest of spawnDelay is waited afterward, never less than zero.
                instObject = (GameObject)Instantiate(spawnInObject, instPos, mazeInfo.startMarkerTransform.rotation);
                spawnEffectScript instEffect = (spawnEffectScript)instObject.GetComponent(typeof(spawnEffectScript));
                instEffect.StartCoroutine(instEffect.ActivateEffect(spawnDelay, effectSize, lastMoveSpeed));
                yield return new WaitForSeconds(instEffect.effectTime);
			    if(!playing || currentRound!=round)
                    yield break;
                instObject = (GameObject)Instantiate(bast,instPos,mazeInfo.startMarkerTransform.rotation);
                Pathwalk currentPathwalk = (Pathwalk)(instObject.GetComponent(typeof(Pathwalk)));
                Vector3 startDir = mazeInfo.startMarkerTransform.TransformDirection(Vector3.forward);
                currentPathwalk.StartCoroutine(currentPathwalk.Initialize(startDir, startDir, instIndex, mazeInfo.startIndex, baseHitPoints, baseCredit, effectSize, false));
                instEffect.StartCoroutine(instEffect.TrackTransform(currentPathwalk));
                yield return new WaitForSeconds(Mathf.Max(0,(spawnDelay - instEffect.effectTime)));
			    if(!playing || currentRound!=round)
                    yield break;
            }
            bastoidIndex++;
            // The gap between groups scales the same way, groupSpacing/moveSpeed.
            yield return new WaitForSeconds(currentBastoid.groupSpacing/lastMoveSpeed);
		    if(!playing || currentRound!=round)
                yield break;
        }
    }

    public virtual void SetTowerShaders(bool state)
    {
        // Switches every occupied cell's tower and every live missile between shader sets;
        // EnterFirstPersonView passes true and ExitFirstPersonView false.
        int gi = 0;
        foreach(bool occupied in gridOccupied)
        {
            if(occupied)
                UnityRuntimeServices.Invoke(gridTower[gi],"SetShader", new object[] {state}, typeof(MonoBehaviour));
            gi++;
        }     
        foreach(ballisticMissileScript ob in ballisticSiloScript.currentMissileList)
        {
            if(ob)
            {
                ((transparencyControl)ob).SetShader(state);
            }
        }
    }

    public virtual IEnumerator EnterFirstPersonView(int nextIndexG)
    {
        // Called fresh, it sets up the view; called while an exit transition runs, it only tells
        // the tower it is re-entering and reverses the camera from where it is.
        fpsView = true;
        fpsViewIndex += 1;
        if(fpsTransitionComplete)
        {
            Screen.showCursor = false;
            Screen.lockCursor = true;
            rotateCameraIndex += 1;
            StartCoroutine(FadeCursorLight(false));
            menuController.EnableMenuButton(false);
            menuController.EnableViewButton(false);
            if (!notTutorial)
                menuController.ShowTutorial(false);
            OffBoard(true);
            // -1 keeps the current indexG.
            if(nextIndexG!=-1)
                indexG = nextIndexG;
            // Each upgrade level lowers the pitch by pitchIncrement from tvInitPitch: level 2 at
            // 1.4 and 0.2 gives 1.0.
            float thePitch = tvInitPitch - pitchIncrement*Damage.GetUpgradeLevel(RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(gridTower[indexG],"attackNumber")));
            menuController.PlayOneShotMenu(tvSound, thePitch);
            SetTowerShaders(true);
            SetTowerMaxAimerOpacity(1.0f);
            UnityRuntimeServices.Invoke(gridTower[indexG],"EnterFirstPersonView", new object[0], typeof(MonoBehaviour));
            // Towers whose hudIndex equals the silo's don't use the angle indicator.
            useAngleIndicator = !RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(gridTower[indexG],"hudIndex"), ballisticSiloScript.siloHUDIndex);
            fpsHUDObjects[RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(gridTower[indexG],"hudIndex"))].SetActiveRecursively(true);
            currentMaxAimerOpacity = fpsHUDMaxOpacities[RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(gridTower[indexG],"hudIndex"))];
            currentHUDAnimation = fpsHUDObjects[RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(gridTower[indexG],"hudIndex"))].animation;
            currentHUDAnimation.Play();
            if (useAngleIndicator)
                angleIndicatorScript.ai.gameObject.SetActiveRecursively(true);
            // Animation states are enabled at speed 0 so TransitionCamera can scrub them through
            // normalizedTime.
            foreach (AnimationState anim in currentHUDAnimation)
            {
                anim.enabled = true;
                anim.speed = 0;
            }
            updateHUDIndex += 1;
            StartCoroutine(UpdateHUDOpacity(updateHUDIndex));
	    }
        else
            UnityRuntimeServices.Invoke(gridTower[indexG],"ReEnteringFPV", new object[0], typeof(MonoBehaviour));
        fpsTransitionComplete = false;
        Vector3 startPos = camHolderTransform.position;
        Quaternion startRot = camHolderTransform.rotation;
        // Starting from fpsTimer lets an interrupted exit reverse smoothly: progress maps from its
        // current value to transitionTime.
        float initialTime = fpsTimer;
        while(fpsTimer < transitionTime && fpsView && !fpsTransitionComplete)
        {
            fpsTimer += gameControllerScript.realTimeDelta;
            float lerpT = Mathf.InverseLerp(initialTime, transitionTime, fpsTimer);
            TransitionCamera(startPos, startRot, (Vector3)UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(gridTower[indexG],"fpsTransform"),"position"), (Quaternion)UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(gridTower[indexG],"fpsTransform"),"rotation"), RenteRa.EasyEase(lerpT));
            yield return null;
        }
    	// On arrival the camera holder parents to the tower's fpsTransform at zero offset, and the
    	// tower's mouse look starts.
    	if (fpsView && !fpsTransitionComplete)
        {
		    fpsTransitionComplete = true;
		    fpsTimer = transitionTime;
            camHolderTransform.parent = (Transform)RuntimeServices.Coerce(UnityRuntimeServices.GetProperty(gridTower[indexG],"fpsTransform"),typeof(Transform));
            camHolderTransform.localPosition = Vector3.zero;
            camHolderTransform.localRotation = Quaternion.identity;
		    UnityRuntimeServices.Invoke(gridTower[indexG],"MouseLook", new object[] {true}, typeof(MonoBehaviour));
		    if (!notTutorial)
			    menuController.ShowFPSTutorial(true);
	    }
    }

    public virtual IEnumerator ExitFirstPersonView()
    {
        // The exit sound and mouse-look release apply only when fully in the view; a half-done
        // entry just reverses.
        if (fpsView && fpsTransitionComplete)
        {
            float thePitch = tvInitPitch - pitchIncrement*Damage.GetUpgradeLevel(RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(gridTower[indexG],"attackNumber")));
            menuController.PlayOneShotMenu(tvExitSound, thePitch);
            UnityRuntimeServices.Invoke(gridTower[indexG],"MouseLook", new object[] {false}, typeof(MonoBehaviour));
			if (!notTutorial)
				menuController.ShowFPSTutorial(false);
	    }
        fpsView = false;
        fpsViewIndex += 1;
        fpsTransitionComplete = false;
        Vector3 endPos = camHolderTransform.position;
        Quaternion endRot = camHolderTransform.rotation;
        // Counts fpsTimer back to 0, moving from the current pose toward originalCamMarker as
        // lerpT goes from 1 to 0.
        float initialTime = fpsTimer;
	    while(fpsTimer > 0 && !fpsView && !fpsTransitionComplete)
        {
		    fpsTimer -= gameControllerScript.realTimeDelta;
		    float lerpT = Mathf.InverseLerp(0, initialTime, fpsTimer);
		    TransitionCamera(originalCamMarker.position, originalCamMarker.rotation, endPos, endRot, RenteRa.EasyEase(lerpT));
		    yield return null;
	    }
    	// On completion the camera re-parents to originalCamMarker and the HUD, shaders and cursor
    	// are restored; keyboard orbiting resumes if still playing.
    	if (!fpsView && !fpsTransitionComplete)
        {
		    fpsTransitionComplete = true;
		    fpsTimer = 0;
            camHolderTransform.parent = originalCamMarker;
            camHolderTransform.localPosition = Vector3.zero;
            camHolderTransform.localRotation = Quaternion.identity;
            camHolderTransform.localScale = Vector3.one;
            SetTowerShaders(false);
            currentHUDAnimation.Stop();
            updateHUDIndex += 1;
            fpsHUDObjects[RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(gridTower[indexG],"hudIndex"))].SetActiveRecursively(false);
            if (useAngleIndicator)
                angleIndicatorScript.ai.gameObject.SetActiveRecursively(false);
            Screen.lockCursor = false;
            Screen.showCursor = true;
            menuController.EnableMenuButton(true);
            menuController.EnableViewButton(cameraIsRotated);
            if (!notTutorial)
				menuController.ShowTutorial(true);
            if (playing)
                StartCoroutine(KeyboardRotateCamera());
	    }
    }
    
    public virtual void TransitionCamera(Vector3 startPos, Quaternion startRot, Vector3 endPos, Quaternion endRot, float lerpT)
    {
		camHolderTransform.position = Vector3.Slerp(startPos, endPos, lerpT);
		camHolderTransform.rotation = Quaternion.Slerp(startRot, endRot, lerpT);
		// Fades use overall fpsTimer progress rather than lerpT: towers go from alpha 1 to
		// towerTransparency, and clarity hits zero at 1/towerFadeRate of the way (80% at 1.25).
		// The tower at indexG and the missile in first-person control are flagged.
		float combTime = Mathf.InverseLerp(0, transitionTime, fpsTimer);
		float towerAlpha = Mathf.Lerp(1, towerTransparency, combTime);
		float towerClarity = Mathf.Clamp01(1 - towerFadeRate * combTime);
		int gi = 0;
		foreach (bool occupied in gridOccupied)
        {
			if (occupied)
				UnityRuntimeServices.Invoke(gridTower[gi],"SetTransparency", new object[] {towerAlpha,towerClarity, gi==indexG}, typeof(MonoBehaviour));
			gi += 1;
		}
		foreach(ballisticMissileScript ob in ballisticSiloScript.currentMissileList)
        {
			if(ob)
            {
				((transparencyControl)ob).SetTransparency(towerAlpha,towerClarity, ob==ballisticSiloScript.fpsMisControl);
			}
		}
		// The HUD animation is scrubbed up to relAnimHUD of its length.
		float cubicTime = RenteRa.EaseIn(combTime);
		float animTime = Mathf.Lerp(0, relAnimHUD, cubicTime);
		foreach (AnimationState anim in currentHUDAnimation) // this is an attempt to create a fade-in effect on the HUD animation
			anim.normalizedTime = animTime;
		fpsHUDOpacity = RenteRa.EaseIn(cubicTime); // allows fpsHUDMaterial to reflect changes in HUD
	}

    public virtual IEnumerator FadeHUDOnPause(int callIndex)
    {
		// Starts from the current value, so a pause toggled mid-fade reverses it; at rate 2 a full
		// fade takes 0.5 s.
		float opacity = maxHUDOpacity;
        if(gameControllerScript.gamePaused)
        {
            while(opacity > 0 && callIndex == fadeHUDOnPauseIndex)
            {
			    opacity -= pauseHUDFadeRate * gameControllerScript.realTimeDelta;
			    maxHUDOpacity = Mathf.Clamp01(opacity);
			    yield return null;
		    }
	    } 
        else 
        {
		    while(opacity < 1 && callIndex == fadeHUDOnPauseIndex)
            {
			    opacity += pauseHUDFadeRate * gameControllerScript.realTimeDelta;
			    maxHUDOpacity = Mathf.Clamp01(opacity);
			    yield return null;
		    }
	    }
    }
    
    public static Color CurrentTowerColor(object theTower)
    {
        Color result = new Color();
        // Uses the main material color of the tower's first renderer, or gray when the tower has
        // no renderers or too few materials.
        if(RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan",UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(theTower,"towerRenderers"),"length"),0)))
        {
			Material[] currentMats = (Material[])RuntimeServices.Coerce(UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(theTower,"towerRenderers",new object[] {(object)0}),"sharedMaterials"),typeof(Material[]));
            if(RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan",UnityRuntimeServices.GetProperty(currentMats,"length"),UnityRuntimeServices.GetProperty(theTower,"mainMaterialIndex"))))
                result = currentMats[RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(theTower,"mainMaterialIndex"))].color;
            else    
                result = Color.gray;
        }
        else
            result = Color.gray;
        return result;
    }

    public virtual IEnumerator UpdateHUDOpacity (int callIndex)
    {
        // The tint is fixed for the whole run; only alphas change each frame until updateHUDIndex
        // moves on.
        Color aimerColor = CurrentTowerColor(gridTower[indexG]);
		fpsHUDMaterial.color = aimerColor;
		if (useAngleIndicator)
			angleIndicatorScript.ai.SetTextureColor(aimerColor);
		// The charge color is the RGB complement of the tower color.
		Color chargeColor = Color.white - aimerColor;
		while(callIndex == updateHUDIndex)
        {		
			// The pause fade lifts from minHUDOpacity to 1, times the transition fade; paused at
			// full transition with min 0.5 gives 0.5.
			float combOpacity = Mathf.Lerp(minHUDOpacity, 1.0f, maxHUDOpacity)*fpsHUDOpacity;
			float alphaValue = towerMaxAimerOpacity * currentMaxAimerOpacity * combOpacity;
			Color tempColor = fpsHUDMaterial.color;
			tempColor.a = alphaValue;
			fpsHUDMaterial.color = tempColor;
			if (useAngleIndicator) {
				angleIndicatorScript.ai.SetTextureOpacity(combOpacity);
				// The lock color alpha also follows the charge level between minHUDOpacity and 1.
				aimerColor.a = combOpacity*Mathf.Lerp(minHUDOpacity,1.0f,angleIndicatorScript.chargeLevel);
				angleIndicatorScript.ai.SetLockColor(aimerColor);
				chargeColor.a = combOpacity;
				angleIndicatorScript.ai.SetAttackChargeColor(chargeColor);
				chargeColor.a = fpsHUDOpacity;
				angleIndicatorScript.ai.SetExitChargeColor(chargeColor);
            }
            yield return null;
        }
    }

    public virtual void SetTowerMaxAimerOpacity(float t)
    {
	    // With minTowerHUDOpacity 0.25, t = 0.5 stores 0.625, and GetTowerMaxAimerOpacity maps
	    // that back to 0.5.
	    towerMaxAimerOpacity = Mathf.Lerp(minTowerHUDOpacity,1.0f,t);
    }
    
    public virtual float GetTowerMaxAimerOpacity()
    {
	    return Mathf.InverseLerp(minTowerHUDOpacity,1.0f,towerMaxAimerOpacity);
    }
    
    public virtual void EnemyLeak(int livesLost)
    {
        // Lives never go below zero, and the upper bound stops a negative livesLost from adding lives.
        lives = Mathf.Clamp(lives - livesLost, 0, lives);
        // In the tutorial the '--' lives text set by LoadMaze is kept.
        if (lives > -1 && notTutorial)
            livesIndicator.text = lives.ToString();
        if (playing)
        {
            // During play, any real leak, or any call in the tutorial, marks that an enemy got
            // through (which skips the boss slow-motion in AfterBossWave) and plays the life-lost
            // sound.
            if (!(livesLost == 0 && notTutorial))
            {
                reachedEndOfMaze = true;
                PlayOneShotScene(lifeLostSound);
            }
            // Running out of lives ends the game as a loss.
            if (lives == 0)
            {
                gameOver = true;
                StartCoroutine(EndGame());
            }
        }
    }
    
    public virtual IEnumerator EndGame()
    {
        // Clearing playing first stops the wave coroutines at their next check and input handling
        // in Update.
        if (playing)
        {
            playing = false;
            OffBoard(true);
        }
        // First-person view is left and the pause undone before the menu cycle starts.
        if (fpsView)
            yield return StartCoroutine(ExitFirstPersonView());
        if (gameControllerScript.gamePaused)
            UserPause();
        Screen.showCursor = false;
        StartCoroutine(FadeCursorLight(false));
        StartCoroutine(MazeInitialize());
    }

    public virtual void UserPause()
    {
        gameControllerScript.gamePaused = !gameControllerScript.gamePaused;
	    // Flips the pause flag, then reapplies the time scale, fades the HUD and toggles audio to
	    // match.
	    gameControllerScript.AdjustTimeScale(gameControllerScript.timeScaleFactor);
        fadeHUDOnPauseIndex += 1;
	    StartCoroutine(FadeHUDOnPause(fadeHUDOnPauseIndex));
	    if(gameControllerScript.gamePaused)
        {
		    // Pauses every playing source except the music source and Player-tagged ones,
		    // remembering them for unpause.
		    foreach(AudioSource ob in GameObject.FindObjectsOfType(typeof(AudioSource)))
            {
			    if(ob.isPlaying && ob!=gameControllerScript.gc.musicSource && !ob.CompareTag("Player"))
                {
                    ob.Pause();
				    playingAudioList.Add(ob);
			    }
		    }
		}
        else
        {
		    foreach(AudioSource ob in playingAudioList)
            {
                // Sources destroyed while paused are skipped.
                if (ob)
                    ob.Play();
			}
            playingAudioList.Clear();
		}
		menuController.UpdatePauseButton(gameControllerScript.gamePaused);
        gameControllerScript.gc.StartCoroutine(gameControllerScript.gc.FadeVolume(gameControllerScript.gamePaused,mainAudioListener));
        // The start button is disabled while paused during the pre-wave wait.
        if (startWave)
            menuController.EnableStartButton(!gameControllerScript.gamePaused);
    }

    public virtual IEnumerator MouseRotate()
    {
		// Starts only when MouseLocation allowed rotation at the clicked spot.
		if(canMouseRotate)
        {
            rotatingCamera = true;
			Screen.showCursor = false;
			StartCoroutine(FadeCursorLight(false));
			// Bumping the counter ends KeyboardRotateCamera for the drag.
			rotateCameraIndex += 1;
            int callIndex = rotateCameraIndex;
            float elapsedTime = 0;
            while(Input.GetButton("Fire1") && callIndex == rotateCameraIndex)
            {
                float dX = Input.GetAxis("Mouse X");
			    float dY = Input.GetAxis("Mouse Y");
			    // The first real motion marks the camera as rotated and enables the view button.
			    if(!Mathf.Approximately(dX,0.0f) || !Mathf.Approximately(dY,0.0f))
                {
				    cameraIsRotated = true;
				    menuController.EnableViewButton(true);
				    rotationX += dX * relXSensitivity * accelLookScript.sensitivity;
				    rotationY += dY * relYSensitivity * accelLookScript.sensitivity;
				    SetRotation();
			    }
                yield return null;
                elapsedTime += gameControllerScript.realTimeDelta;
		    }
            // After release, a second press within doubleClickTime starts ResetPivot, which bumps
            // rotateCameraIndex at once and so ends this loop even though that branch doesn't
            // yield.
            while(elapsedTime < doubleClickTime && callIndex == rotateCameraIndex)
            {
		        if(Input.GetButtonDown("Fire1"))
                {
				    StartCoroutine(ResetPivot(true));
		        }
				else
					yield return null;
                elapsedTime += gameControllerScript.realTimeDelta;
            }
            // Cursor and keyboard orbit come back only if nothing else took over the camera.
            if (callIndex == rotateCameraIndex)
            {
                Screen.showCursor = true;
                rotatingCamera = false;
                StartCoroutine(KeyboardRotateCamera());
            }
        }
    }

    public virtual IEnumerator ResetPivot (bool revealCursor)
    {    
        rotateCameraIndex += 1;
    	// Swings back only if rotated; either way keyboard orbit restarts while playing.
    	rotatingCamera = cameraIsRotated;
    	if(cameraIsRotated)
        {
    		cameraIsRotated = false; 
    		menuController.EnableViewButton(false);
		    Screen.showCursor = false;
			StartCoroutine(FadeCursorLight(false));
    		OffBoard(false);
            Vector3 forwardDirection = cameraPivotY.TransformDirection(Vector3.forward);
            Vector3 targetDirection = ghostPivot.TransformDirection(Vector3.forward);
            // Duration is inverseSpeed per degree between current and original facing: 90 degrees
            // at 0.01 is 0.9 s. Each frame slerps from the current rotation, so the eased t
            // converges quickly.
            float rotationTime = inverseSpeed*Vector3.Angle(targetDirection, forwardDirection);
    		float timer = 0;
    		while(timer < rotationTime)
            {
    			timer += gameControllerScript.realTimeDelta;
    			float t = RenteRa.EasyEase(Mathf.InverseLerp(0, rotationTime, timer));
    			cameraPivotY.rotation = Quaternion.Slerp(cameraPivotY.rotation, ghostPivot.rotation, t);
    		    yield return null;
            }
            cameraPivotY.rotation = ghostPivot.rotation;
            // originalCamMarker is detached while the pivots are rewritten so its world pose stays
            // put, then re-attached.
            originalCamMarker.parent = null;
            rotationX = 180; 
            rotationY = pivotYAngle;
            SetRotation();
            originalCamMarker.parent = cameraPivotY;
            Screen.showCursor = revealCursor;
            rotatingCamera = false;
        }
        if (playing)
            StartCoroutine(KeyboardRotateCamera());
    }
    
    public virtual void SetRotation()
    {
        // Yaw and pitch are clamped before being applied, so the stored angles never leave their
        // limits.
        rotationX = ClampAngle(rotationX, minimumX, maximumX);
        cameraPivotX.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
        rotationY = ClampAngle(rotationY, minimumY, maximumY);
        cameraPivotY.localRotation = Quaternion.AngleAxis(rotationY, -Vector3.right);
    }
    
    public virtual float ClampAngle(float angle, float min, float max)
    {
        // Wraps by at most one turn, then clamps: 370 becomes 10, and with minimumY 10 and
        // maximumY 90 a pitch of 95 becomes 90.
        if (angle < -360) angle += 360;
        if (angle > 360) angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }

    public virtual IEnumerator AdjustLevelLight(float amount)
    {
        // amount is in towers, +1 on build and -1 on sale. The count moves by
        // amount*lightAdjustRate per second for lightAdjustTime, and the light follows
        // origIntensity*e^(-count/cameraLightFade); 10 towers at 60 leaves about 85%.
        float timer = 0;
        while(timer < lightAdjustTime)
        {
            adjustingLight = true;
            numTowersOnScreen += amount*lightAdjustRate*gameControllerScript.realTimeDelta;
            cameraLight.intensity = origCamLightIntensity *Mathf.Exp(-numTowersOnScreen/cameraLightFade);
            timer += gameControllerScript.realTimeDelta;
            yield return null;
        }
        // After a frame, if no other adjustment set adjustingLight again and the game is live, the
        // count is rounded to remove frame-time drift.
        adjustingLight = false;
        yield return null;
        if (!adjustingLight && playing)
        {
            numTowersOnScreen = Mathf.Round(numTowersOnScreen);
            cameraLight.intensity = origCamLightIntensity *Mathf.Exp(-numTowersOnScreen/cameraLightFade);
        }
    }

    public virtual void ShowEditorGrid(bool state)
    {
        showGrid = state;
        editorGrid.enabled = state;
    }

    public static void BuildTower(GameObject tower)
    {
	    // Acts on the selected cell indexG at the ground mark's position.
	    gridOccupied[indexG] = true;
	    Vector3 buildPos = groundMarkTransform.position;
	    GameObject instTower = (GameObject)UnityEngine.Object.Instantiate(tower, buildPos, Quaternion.identity);
	    // The towerInfo component is stored and told its cell index.
	    gridTower[indexG] = instTower.GetComponent(System.Type.GetType("towerInfo"));
        RuntimeServices.SetProperty(gridTower[indexG], "gridIndex", indexG);
	    if (sc)
        {
		    // Charges Damage.towerCost for the tower's attack number with a floating indicator at
		    // the build spot, and adds one tower to the light dimming.
		    sc.StartCoroutine(sc.AdjustCredit(-1 * Damage.towerCost[RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(gridTower[indexG],"attackNumber"))], buildPos, true,true));
		    sc.StartCoroutine(sc.AdjustLevelLight(1));
		    sc.menuController.PlayOneShotMenu(sc.buildSound);
	    }
    }

    public static void SellTower()
    {
	    // The cell is blocked from picking as well as emptied; the refund is towerCost times
	    // towerSaleRatio, rounded by GameRounding and shown at the tower.
	    gridAvailable[indexG] = false;
	    gridOccupied[indexG] = false;
	    UnityRuntimeServices.Invoke(gridTower[indexG],"SellTower", new object[] {false}, typeof(MonoBehaviour));
	    if (sc)
        {
		    float sellAmount = Damage.towerCost[RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(gridTower[indexG],"attackNumber"))] * mazeInfo.towerSaleRatio;
		    Vector3 indPos = (Vector3)UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(gridTower[indexG],"transform"),"position");
            sc.StartCoroutine(sc.AdjustCredit(RenteRa.GameRounding(sellAmount),indPos, true, true));
            sc.StartCoroutine(sc.AdjustLevelLight(-1));
        }
    }

    public static void SellSound(bool upgrade, Vector3 pos, int attackNum)
    {
        AudioClip actualClip = null;
        float actualPitch = 0;
        if (sc)
        {
            if (upgrade)
                actualClip = sc.upgradeSound;
            else
                actualClip = sc.sellSound;
            // Pitch drops by pitchIncrement per upgrade level from 1.
            actualPitch = 1 - sc.pitchIncrement*Damage.GetUpgradeLevel(attackNum);
            sc.menuController.PlayOneShotMenu(actualClip, actualPitch);
        }
    }

    public static void UpgradeTower(int upgradeCost)
    {
	    // The old tower is sold in upgrade mode and the cost charged; the cell stays occupied, and
	    // UpgradeTowerRoutine places the upgraded prefab once the cell becomes available again.
	    Vector3 buildPos = groundMarkTransform.position;
	    gridAvailable[indexG] = false;
	    UnityRuntimeServices.Invoke(gridTower[indexG],"SellTower", new object[] {true}, typeof(MonoBehaviour));
	    if (sc)
        {
		    sc.StartCoroutine(sc.AdjustCredit(-1 * upgradeCost, buildPos,true,true));
		    sc.StartCoroutine(sc.UpgradeTowerRoutine(indexG,buildPos,(GameObject)RuntimeServices.Coerce(UnityRuntimeServices.GetProperty(gridTower[indexG],"upgradeTower"),typeof(GameObject))));
	    }		
    }

    public virtual IEnumerator UpgradeTowerRoutine(int index, Vector3 buildPos, GameObject newTowerPrefab)
    {
	    // Polls each frame; if the game ended meanwhile, nothing is built.
	    while(!gridAvailable[index])
		    yield return null;
	    if(playing)
        {
		    GameObject newTower = (GameObject)Instantiate(newTowerPrefab, buildPos, Quaternion.identity);
		    gridTower[index] = newTower.GetComponent(System.Type.GetType("towerInfo"));
            RuntimeServices.SetProperty(gridTower[index], "gridIndex", index);
	    }
    }

	public virtual IEnumerator FadeCursorLight(bool state)
    {
        // Same pattern as FadeInLiteMark on cursorTimer and lightFadeTime; the light is switched
        // off only after a completed fade-out.
        if (fadeCursorLightState != state)
        {
            fadeCursorLightState = state;
            fadeCursorLightIndex += 1;
            int callIndex = fadeCursorLightIndex;
            if (state)
            {
                cursorLight.enabled = true;
                while(cursorTimer < lightFadeTime && callIndex == fadeCursorLightIndex)
                {
				    cursorTimer += gameControllerScript.realTimeDelta;
				    UpdateCursorLight();
				    yield return null;
			    }
			    if (callIndex == fadeCursorLightIndex)
				    cursorTimer = lightFadeTime;
            }
            else
            {
                while(cursorTimer > 0 && callIndex == fadeCursorLightIndex)
                {
				    cursorTimer -= gameControllerScript.realTimeDelta;
				    UpdateCursorLight();
				    yield return null;
			    }
			    if (callIndex == fadeCursorLightIndex)
                {
				    cursorTimer = 0;
				    cursorLight.enabled = false;
			    }
            }
        }
	}
	
	public virtual void UpdateCursorLight()
    {
		float fadeT = Mathf.InverseLerp(0, lightFadeTime, cursorTimer);
		cursorLight.intensity = Mathf.Lerp(0, originalCursorIntensity, RenteRa.EasyEase(fadeT));
	}

    public virtual IEnumerator AdjustCredit(int amount, Vector3 worldPos, bool createIndicator, bool ignorePause)
    {
        // Zero only refreshes the indicator.
        if (amount == 0)
        {
            if (currencyScript.cs)
                currencyScript.cs.UpdateCreditIndicator();
        }
        else
        {
            // Only gains count toward totalCreditEarned.
            if (amount > 0)
                totalCreditEarned += amount;
            if (createIndicator)
            {
                GameObject instCreditInd = (GameObject)Instantiate(creditIndObject, Vector3.zero, Quaternion.identity);
                creditIndScript instCreditIndScript = (creditIndScript)instCreditInd.GetComponent(System.Type.GetType("creditIndScript"));
                instCreditIndScript.creditAmount = amount;
                instCreditIndScript.worldPosition = worldPos;
                instCreditIndScript.ignorePause = ignorePause;
            }
            // The credit sound loops while counting; looping is cleared at the end so the clip
            // finishes, then the volume drops to zero.
            if (!creditAudio.isPlaying)
            {
                creditAudio.loop = true;
                creditAudio.Play();
            }
            // credit changes at once while displayCredit animates. A newer call bumps
            // adjustCreditIndex and recomputes amount from what is displayed: shown 100, +50 then
            // -30 makes credit 120, and the new count runs from 100 to 120.
            credit += amount;
            adjustCreditIndex += 1;
            int callIndex = adjustCreditIndex;
            int initCredit = displayCredit;
            amount = credit - initCredit;
            // Duration grows with log10: 1 credit at 0.25 takes 0.097 s, 36 credits log10(10) = 1
            // s, 396 credits 2 s.
            float totalTime = Mathf.Log10(Mathf.Abs(amount)*creditIncrementDelay+1);
            float timer = 0;
            float curVolume;
            while(timer < totalTime && callIndex == adjustCreditIndex)
            {
                timer += gameControllerScript.realTimeDelta;
                float easyT = RenteRa.EasyEase(Mathf.InverseLerp(0, totalTime, timer));
                displayCredit = initCredit + Mathf.RoundToInt(amount*easyT);
                currencyScript.cs.UpdateCreditIndicator();
                curVolume = creditAudio.volume;
                // Volume climbs by thisVolVelocity per second, capped at thisMaxVolume.
                creditAudio.volume = Mathf.Clamp(curVolume+thisVolVelocity*gameControllerScript.realTimeDelta,0,thisMaxVolume);
                yield return null;
            }
            if (callIndex == adjustCreditIndex)
            {
                displayCredit = credit;
                currencyScript.cs.UpdateCreditIndicator();
                creditAudio.loop = false;
	        }            
            while(creditAudio.isPlaying && callIndex == adjustCreditIndex)
                yield return null;
            if (callIndex == adjustCreditIndex)
                creditAudio.volume = 0;
        }
    }

    public virtual float TotalCreditReceived(float n, int initCredit)
    {
        // Scheduled credit after n waves: waveSlope*n + initCredit + waveNonlinear*n(n-1)/2. With
        // waveSlope 10, waveNonlinear 2 and initCredit 100, n = 2 gives 20+100+2 = 122 and n = 3
        // gives 30+100+6 = 136.
        return mazeInfo.waveSlope*n + initCredit + mazeInfo.waveNonlinear*0.5f*n*(n-1);
    }

    public virtual float CreditDerivative(float n, int initCredit)
    {
        // This is credit granted for wave n alone. With the numbers above, 136 - 122 = 14, which
        // equals waveSlope + waveNonlinear*(n-1).
        return TotalCreditReceived(n,initCredit) - TotalCreditReceived(n-1,initCredit);
    }
    
    public virtual float MazeDifficulty (float n, int initCredit, float mazeDifficulty)
    {
        // Ratio of earned to scheduled credit before wave n (1 on wave 1), times mode factor, maze
        // difficulty and scheduled credit at n - 0.5. With the numbers above, wave 1 gives T(0.5)
        // = 5 + 100 - 0.25 = 104.75 at maze difficulty 1 in normal mode.
        float mazeScaleDifficulty = (float)workingEarnedCredit/TotalCreditReceived(n-1,initCredit);
        return mazeScaleDifficulty*DifficultyModeFactor()*mazeDifficulty*TotalCreditReceived(n-0.5f,initCredit);
    }
    
    public virtual void PlayOneShotScene(AudioClip theClip)
    {
        gameControllerScript.PlayOneShotDestroy(theClip, sceneSourceVolume, sceneSourceObject, 3);
    }
    
    public static float DifficultyModeFactor()
    {
        float returnValue = 0;
        // Mode 0 scales difficulty by the easy factor; any other mode leaves it at 1.
        switch(menuControllerScript.difficultyMode)
        {
            case 0:
                returnValue = mazeInfoScript.easyDifficultyModeFactor;
                break;
            case 1:
                returnValue = 1;
                break;
            default:
                returnValue = 1;
                break;
        }
        return returnValue;
    }

    public static string GetDifficulty()
    {
        string returnValue = null;
        // Labels match DifficultyModeFactor's cases; any other mode gives error.
        switch(menuControllerScript.difficultyMode)
        {
            case 0:
                returnValue = "casual";
                break;
            case 1:
                returnValue = "original";
                break;
            default:
                returnValue = "error";
                break;
        }
        return returnValue;
    }

    public static void PlayAudioClip(AudioClip theClip, Vector3 audioPosition, float audioVolume, float audioMaxDistance, int thePriority)
    {
	    if (theClip)
        {
		    GameObject audioObject = InitializeAudioSourceObject(theClip,audioPosition,audioVolume,1.0f,audioMaxDistance,thePriority);
		    // The temporary object is destroyed after the clip length times fastTimeScale.
		    float deathTime = gameControllerScript.fastTimeScale * theClip.length;
		    UnityEngine.Object.Destroy(audioObject, deathTime);
	    }
    }

    public static void PlayAudioClip(AudioClip theClip, Vector3 audioPosition, float audioVolume, float audioPitch, float audioMaxDistance, int thePriority)
    {
        float deathTime = 0f;
        if (theClip)
        {
            GameObject audioObject = InitializeAudioSourceObject(theClip,audioPosition,audioVolume,audioPitch,audioMaxDistance,thePriority);
            // Lower pitch plays longer, so the lifetime is divided by pitch: 2 s at pitch 0.5
            // lasts 4 s times fastTimeScale. A near-zero pitch uses the plain length so nothing is
            // divided by zero.
            if (Mathf.Approximately(audioPitch, 0.0f))
                deathTime = gameControllerScript.fastTimeScale * theClip.length;
            else
                deathTime = gameControllerScript.fastTimeScale * theClip.length / audioPitch;
        	UnityEngine.Object.Destroy(audioObject, deathTime);
        }
    }

    public static GameObject InitializeAudioSourceObject(AudioClip cl, Vector3 pos, float vol, float pit, float maxDist, int pri)
    {
        GameObject audioObject = new GameObject("One shot audio");
        audioObject.transform.position = pos;
        AudioSource source = (AudioSource)audioObject.AddComponent(typeof(AudioSource));
        source.clip = cl;
        source.volume = vol;
        // Linear rolloff from full volume at the source to silence at maxDist.
        source.rolloffMode = AudioRolloffMode.Linear;
        source.minDistance = 0;
        source.maxDistance = maxDist;
        source.priority = pri;
        source.pitch = pit;
        source.Play();
        return audioObject;
    }
    
    public static float GetVolumeFromPitch(float pit)
    {
        // The result stays within [minVolFromPitch, 1]: pitch 2 would give -0.05 and returns 0.2
        // at the defaults.
        return Mathf.Clamp(volFromPitchA*pit + volFromPitchB,minVolFromPitch,1.0f);
    }
    
    public static Ray CameraRay()
    {
        // The viewport point sits slightly above center (y 0.55).
        return mainCamera.ViewportPointToRay(new Vector3(0.5f,0.55f,0));
    }
}
