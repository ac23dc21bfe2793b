/*
 * Builds tile graphics and lights for each cell of a maze given as a char array, swaps single
 * cells later, and fades the whole set in and out. Initialize must run first: it fills the
 * per-cell grfxTransforms and lightTransforms arrays, the leakLights list and the renderer list
 * that ChangeAtIndex, EnableGraphics and Select then use. Select and FadeBackground are
 * coroutines. Each takes a fresh number from selectIndex or fadeBackgroundIndex and stops once a
 * newer call changes it. Fading works by editing levelMaterials and light intensities rather than
 * each tile renderer.
 */
using UnityEngine;
using System.Collections;

[System.Serializable] public class mazeGraphicsScript : MonoBehaviour {
	public Light spawnLight;
	public Light[] leakLights;
	public float pathGraphicHeight = -0.38f;
	public Material[] levelMaterials;
	public Material bkgMaterial;
	public GameObject bkgObject;
	public bool generateGraphics;
	public Transform pathGraphic;
	public float startGraphicHeight = -0.28f;
	public Transform startGraphic;
	public float endGraphicHeight = -0.28f;
	public Transform endGraphic;
	public float meleeGraphicHeight = -0.52f;
	public Transform meleeGraphic;
	public Transform startLight;
	public float maxSpawnIntensity = 4;
	public Transform endLight;
	public float maxLeakIntensity = 3;
	
	// public static vars
	public static float spawnLevel;
	/// <summary>
	/// Tiles fade over fadeTime seconds. The background fade lasts relBkgFadeTime times that, which
	/// is 0.3 s with these values.
	/// </summary>
	public static float fadeTime = 0.15f;
	public static float relBkgFadeTime = 2;
	/// <summary>
	/// Light scale runs from relOscIntensity at colorLerpParameter 0 up to 1. The spawn light is
	/// further scaled from relSpawnIntensity at spawnLevel 0 up to 1.
	/// </summary>
	public static float relOscIntensity = 0.7f;
	public static float relSpawnIntensity = 0.3f;
	public static float lightHeight = 0.334f;
	
	// private vars
	private Renderer[] renList;
	/// <summary>
	/// Bumped by each Select call; older Select coroutines compare it with their own copy and stop.
	/// </summary>
	private int selectIndex;
	/// <summary>
	/// Fade progress from 0 to 1, shared by fade-in and fade-out, so reversing midway resumes from
	/// the current level.
	/// </summary>
	private float fadeT;
	private GameObject bkgObj;
	private Renderer bkgRenderer;
	private int fadeBackgroundIndex;
	/// <summary>
	/// Indexed by maze cell like mazeData; each entry holds that cell's tile graphic or end light,
	/// or null.
	/// </summary>
	private Transform[] grfxTransforms;
	private Transform[] lightTransforms;
	private Transform thisTransform;
	private bool renListRefreshed;

	// called only once on first pass to create graphics
	public virtual void Initialize(char[] mazeData, string colorCode) {
		thisTransform = transform;
		
		// Graphics, lights and the per-cell arrays are built only when the MazeGenerator instance
		// exists.
		if (MazeGenerator.mg) {
			UnityScript.Lang.Array lightList = new UnityScript.Lang.Array();
			int mazeDataLength = mazeData.Length;
			grfxTransforms = new Transform[mazeDataLength];
			lightTransforms = new Transform[mazeDataLength];
			for (var l=0; l<mazeDataLength; l++) {
				// Path, start and end tiles get material 0 and melee tiles get material 1. Other
				// characters get no graphic.
				if (generateGraphics) {
					if (mazeData[l] == MazeGenerator.pathPath) {
						// Instatiate at a specific position and rotation
						grfxTransforms[l] = MazeGenerator.mg.InstantiateAtXZ(thisTransform, pathGraphic, pathGraphicHeight, l, Quaternion.identity);
						
						// assign materials to designated indices
						MaterialAtIndex(0, l);
					}
					else if (mazeData[l] == MazeGenerator.mazeMelee) {
						// Instatiate at a specific position and rotation
						grfxTransforms[l] = MazeGenerator.mg.InstantiateAtXZ(thisTransform, meleeGraphic, meleeGraphicHeight, l, Quaternion.identity);
						MaterialAtIndex(1, l);
					}
					else if (mazeData[l] == MazeGenerator.pathStart) {
						grfxTransforms[l] = MazeGenerator.mg.InstantiateAtXZ(thisTransform, startGraphic, startGraphicHeight, l, Quaternion.identity);
						MaterialAtIndex(0, l);
					}
					else if (mazeData[l] == MazeGenerator.pathEnd) {
						grfxTransforms[l] = MazeGenerator.mg.InstantiateAtXZ(thisTransform, endGraphic, endGraphicHeight, l, Quaternion.identity);
						MaterialAtIndex(0, l);
					}
				}
				
				// lights
				if (mazeData[l] == MazeGenerator.pathStart) {
					Transform startLightTransform = MazeGenerator.mg.InstantiateAtXZ(thisTransform, startLight, lightHeight, l, Quaternion.identity);
					// With several start cells, spawnLight refers to the last one created.
					spawnLight = startLightTransform.GetComponent(typeof(Light)) as Light;
				}
				else if (mazeData[l] == MazeGenerator.pathEnd) {
					lightTransforms[l] = MazeGenerator.mg.InstantiateAtXZ(thisTransform, endLight, lightHeight, l, Quaternion.identity);
					Light lightComp = lightTransforms[l].GetComponent(typeof(Light)) as Light;
					if (lightComp) {
						lightList.Add(lightComp);
					}
				}				
				
			}
			leakLights = lightList.ToBuiltin(typeof(Light)) as Light[];
			if (generateGraphics) {
				SetMaterialColors(colorCode);
			}
		}
		
		selectIndex = 0;
		fadeBackgroundIndex = 0;
		fadeT = 0;
		
		// Built after all tiles and lights exist as children, so EnableGraphics reaches them.
		RefreshRendererList();
		
		// background
		if (bkgObject) {
			// The background is instantiated at the origin without a parent, so it is outside
			// renList and OnDisable destroys it separately.
			bkgObj = Instantiate(bkgObject, Vector3.zero, Quaternion.identity) as GameObject;
			bkgRenderer = bkgObj.renderer;
		}
	}
	
	public virtual void RefreshRendererList() {
		UnityScript.Lang.Array rlist = GetComponentsInChildren(typeof(Renderer));
		renList = rlist.ToBuiltin(typeof(Renderer)) as Renderer[];
		renListRefreshed = true;
	}
	
	// deal with leakLights
	public virtual void ChangeAtIndex(int l, char buildType) {
		Light oldLightComp = null;
		Light newLightComp = null;
		
		// Children change below, so the renderer cache is marked stale and rebuilt on the next
		// EnableGraphics call.
		renListRefreshed = false;
		
		// destroy graphics
		if (grfxTransforms[l]) {
			Destroy(grfxTransforms[l].gameObject);
			grfxTransforms[l] = null;
		}
		
		if (lightTransforms[l]) {
			// The old Light is kept so it can be removed from leakLights by reference after its
			// object is destroyed.
			oldLightComp = lightTransforms[l].GetComponent(typeof(Light)) as Light;
			Destroy(lightTransforms[l].gameObject);
			lightTransforms[l] = null;
		}
		
		// create graphic at new location
		if (buildType == MazeGenerator.pathPath) {
			// Uses the same cell-type to graphic and material mapping as Initialize.
			grfxTransforms[l] = MazeGenerator.mg.InstantiateAtXZ(thisTransform, pathGraphic, pathGraphicHeight, l, Quaternion.identity);
			MaterialAtIndex(0, l);
		}
		else if (buildType == MazeGenerator.mazeMelee) {
			grfxTransforms[l] = MazeGenerator.mg.InstantiateAtXZ(thisTransform, meleeGraphic, meleeGraphicHeight, l, Quaternion.identity);
			MaterialAtIndex(1, l);
		}
		else if (buildType == MazeGenerator.pathStart) {
			grfxTransforms[l] = MazeGenerator.mg.InstantiateAtXZ(thisTransform, startGraphic, startGraphicHeight, l, Quaternion.identity);
			MaterialAtIndex(0, l);
		}
		else if (buildType == MazeGenerator.pathEnd) {
			grfxTransforms[l] = MazeGenerator.mg.InstantiateAtXZ(thisTransform, endGraphic, endGraphicHeight, l, Quaternion.identity);
			MaterialAtIndex(0, l);
		}
		
		if (buildType == MazeGenerator.pathStart) {
			if (spawnLight) {
				// Only one spawn light is kept, so the previous one is destroyed before the new
				// start light replaces it.
				Destroy(spawnLight.gameObject);
			}
			Transform startLightTransform = MazeGenerator.mg.InstantiateAtXZ(thisTransform, startLight, lightHeight, l, Quaternion.identity);
			spawnLight = startLightTransform.GetComponent(typeof(Light)) as Light;
		}
		else if (buildType == MazeGenerator.pathEnd) {
			lightTransforms[l] = MazeGenerator.mg.InstantiateAtXZ(thisTransform, endLight, lightHeight, l, Quaternion.identity);
			newLightComp = lightTransforms[l].GetComponent(typeof(Light)) as Light;
		}
		
		// rebuild leakLights Array
		if (oldLightComp || newLightComp) {
			// leakLights is rebuilt only when an end light was removed or added. Turning an end
			// cell into a path drops its light, and replacing an end with an end swaps the old
			// light for the new one.
			UnityScript.Lang.Array lightList = new UnityScript.Lang.Array();
			foreach (Light lightComp in leakLights) {
				if (lightComp != oldLightComp)
					lightList.Add(lightComp);
			}
			
			if (newLightComp)
				lightList.Add(newLightComp);
			
			leakLights = lightList.ToBuiltin(typeof(Light)) as Light[];
		}
	}
	
	// utility
	public virtual void MaterialAtIndex(int matIndex, int l) {
		// Needs a graphic at grfxTransforms[l]; a graphic without a renderer is left unchanged.
		Renderer rend = grfxTransforms[l].renderer;
		if (rend)
			rend.material = levelMaterials[matIndex];
	}
	
	public virtual IEnumerator Select(bool state) {
		float timer = 0;
		
		// The background fade starts alongside and runs relBkgFadeTime times longer.
		StartCoroutine(FadeBackground(state, relBkgFadeTime*fadeTime));
		// selectIndex utilized to change states midway through coroutine
		selectIndex = selectIndex + 1;
		int callIndex = selectIndex;
		
		if (state) {
			EnableGraphics(true);
		
			// Starts from the current progress: with fadeT 0.4 and fadeTime 0.15, the timer begins
			// at 0.06, leaving 0.09 s. InverseLerp clamps fadeT to 0..1.
			timer = fadeT*fadeTime;			
			while (timer < fadeTime && callIndex == selectIndex) {
				timer = timer + Time.deltaTime;
				fadeT = Mathf.InverseLerp(0, fadeTime, timer);
				AdjustGraphics();
				yield return null;
			}
			
			// wait till playing
			while (!sceneControllerScript.playing && callIndex == selectIndex) {
				// While waiting for sceneControllerScript.playing, lights stay at full scale.
				UpdateLights(1);
				yield return null;
			}
				
			// Once play begins after fading in, the materials switch to an opaque shader, unless
			// another Select has taken over.
			if (callIndex == selectIndex) {
				foreach (Material mat in levelMaterials) {
					mat.shader = Shader.Find("Specular");
				}
			}
			
			// Keeps lights following colorLerpParameter and spawnLevel every frame until the next
			// Select call.
			while (callIndex == selectIndex) {
				UpdateLights(1);
				yield return null;
			}		
		}
		else {
			// Materials switch to the transparent shader first so the alpha fade below is visible.
			foreach (Material mat in levelMaterials) {
				mat.shader = Shader.Find("Transparent/Specular");
			}
			timer = fadeT*fadeTime;
			while (timer > 0 && callIndex == selectIndex) {
				timer = timer - Time.deltaTime;
				fadeT = Mathf.InverseLerp(0, fadeTime, timer);
				AdjustGraphics();
				yield return null;
			}		
			// Renderers and lights are turned off only if no newer Select started during the fade.
			if (callIndex == selectIndex)
				EnableGraphics(false);
		}
	}
	
	// utility
	public virtual void UpdateLights(float t) {
		// Example with the default maximums: with colorLerpParameter 0 and t 1, totScale is 0.7.
		// At spawnLevel 0 the spawn light gets 4 × 0.3 × 0.7 = 0.84, and each leak light gets 3 ×
		// 0.7 = 2.1. Mathf.Lerp clamps its third argument to 0..1.
		float totScale = Mathf.Lerp(relOscIntensity, 1, sceneControllerScript.colorLerpParameter)*t;
		
		if (spawnLight)
			spawnLight.intensity = maxSpawnIntensity*Mathf.Lerp(relSpawnIntensity, 1, spawnLevel)*totScale;
		
		// Destroyed leak lights test false and are skipped.
		foreach (Light lightComp in leakLights) {
			if (lightComp)
				lightComp.intensity = maxLeakIntensity*totScale;
		}
	}
	
	// Utility
	public virtual void AdjustGraphics() {
		// One eased value of fadeT drives both light intensity and the alpha of every level
		// material, so tiles and lights fade together.
		float easyT = RenteRa.EasyEase(fadeT);
				
		UpdateLights(easyT);
		
		foreach (Material mat in levelMaterials) {
			Color newCol = mat.color;
			newCol.a = easyT;
			mat.color = newCol;
		}
	}
	
	// utility
	public virtual void EnableGraphics(bool state) {
		// spawnLight
		if (spawnLight) {
			spawnLight.enabled = state;
		}
		
		foreach (Light lightComp in leakLights) {
			if (lightComp) {
				lightComp.enabled = state;
			}
		}
		
		// Rebuilds the cached list first if ChangeAtIndex added or removed children since the last
		// build.
		if ( ! renListRefreshed)
			RefreshRendererList();
				
		foreach (Renderer ren in renList) {
			ren.enabled = state;
		}
	}
	
	public virtual IEnumerator FadeBackground(bool state, float durationTime) {
		float t = 0;
		// Nothing happens without bkgMaterial.
		if (bkgMaterial) {
			fadeBackgroundIndex = fadeBackgroundIndex + 1;
			int callIndex = fadeBackgroundIndex;
			// The timer starts from the material's current alpha, so a fade that reverses midway
			// continues from the visible level. For example, duration 0.3 with alpha 0.5 starts at
			// 0.15.
			float timer = bkgMaterial.color.a*durationTime;
			
			if (state) {
				// The background is shown before fading in so the alpha change is visible.
				if (bkgObj)
					bkgObj.active = true;
				if (bkgRenderer)
					bkgRenderer.enabled = true;
				while (timer < durationTime && callIndex == fadeBackgroundIndex) {
					timer = timer + Time.deltaTime;
					t = Mathf.InverseLerp(0, durationTime, timer);
					float alpha = RenteRa.EasyEase(t);
					Color col = bkgMaterial.color;
					col.a = alpha;
					bkgMaterial.color = col;
					yield return null;
				}
			}
			else {
				while (timer > 0 && callIndex == fadeBackgroundIndex) {
					timer = timer - Time.deltaTime;
					t = Mathf.InverseLerp(0, durationTime, timer);
					float alpha = RenteRa.EasyEase(t);
					Color col = bkgMaterial.color;
					col.a = alpha;
					bkgMaterial.color = col;
					yield return null;
				}
				// Hidden only if no newer FadeBackground call has taken over.
				if (callIndex == fadeBackgroundIndex) {
					if (bkgRenderer)
						bkgRenderer.enabled = false;
					if (bkgObj)
						bkgObj.active = false;
				}
			}
		}
	}

	public virtual void SetMaterialColors(string colorStr) {
		float alpha = 0;
		Color pathColor = Color.gray;
		Color meleePathColor = Color.gray;
		
		// Codes of any length other than two leave both colors gray. The first character colors
		// paths and the second colors melee tiles.
		if (colorStr.Length == 2) {
			pathColor = MazeGenerator.GetColorFromCode(colorStr[0]);
			meleePathColor = MazeGenerator.GetColorFromCode(colorStr[1]);
		}
		
		// Needs at least two materials. Each gets its new color but keeps its previous alpha,
		// because assigning the color alone would overwrite the fade level.
		if (levelMaterials.Length > 1) {
			alpha = levelMaterials[0].color.a;
			levelMaterials[0].color = pathColor;
			Color pathCol = levelMaterials[0].color;
			pathCol.a = alpha;
			levelMaterials[0].color = pathCol;
		
			alpha = levelMaterials[1].color.a;
			levelMaterials[1].color = meleePathColor;
			Color meleeCol = levelMaterials[1].color;
			meleeCol.a = alpha;
			levelMaterials[1].color = meleeCol;
		}
	}
	
	// clean up leftovers when disabled
	public virtual void OnDisable() {
		// background
		if (bkgObj)
			Destroy(bkgObj);
	}
}
