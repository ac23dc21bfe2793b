/*
 * Builds and drives a grid maze from a map string with one character per cell. The map's codes
 * fill shared static arrays for path, empty and buildable cells, and scene objects (walls,
 * colliders, markers) are spawned under a maze transform through the ground plane's local space.
 * Each path cell is then tagged with a shape code and a marker, so UpdatePathInfo can give a
 * walker a flow direction anywhere on the path. Initialize must run first to size the arrays and
 * spacing, then CreateMaze, then AddWalls, AddPathMarkers and AddMazeColliders; UpdatePathInfo
 * reads what they leave in pathMap, pathDirection and pathTransforms. The remaining statics edit,
 * store and recolor a single user map kept in PlayerPrefs.
 */
using System;
using System.Text;
using UnityScript.Lang;

[System.Serializable]
public class MazeGenerator : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Prefab cloned by DisplayInfo over each path cell; the clone needs a TextMesh among its
	/// children, because the cast result is written to without a null check.
	/// </summary>
	public UnityEngine.Transform infoGraphic;
	/// <summary>
	/// Prefab for straight, turn and junction markers and for the start marker; the rotation given
	/// to each clone and its local frame decide the flow fields computed in UpdatePathInfo.
	/// </summary>
	public UnityEngine.Transform markerTransform;
	public UnityEngine.Transform pathEndTransform;
	public UnityEngine.Transform wallUnit;
	/// <summary>
	/// All grid positions are local to this transform: InstantiateAtXZ maps grid cells out through
	/// it and IndexWorldPosition maps world points back in.
	/// </summary>
	public UnityEngine.Transform groundPlane;
	/// <summary>
	/// Prefabs placed by AddMazeColliders: build for cells that are neither path nor empty, path
	/// for path cells, empty for 'n' cells.
	/// </summary>
	public UnityEngine.Transform buildCollider;
	public UnityEngine.Transform pathCollider;
	public UnityEngine.Transform emptyCollider;
	/// <summary>
	/// Indexed by the color codes 'a' to 'h' (0 to 7); Start indexes both button arrays with the
	/// same index, so each must be at least this long.
	/// </summary>
	public UnityEngine.Color[] mazeColors;
	public menuButtonScript[] colorPathButtons;
	public menuButtonScript[] colorBuildButtons;
	public menuButtonScript customButton;
	public UnityEngine.Material customBkgMaterial;
	/// <summary>
	/// Copied over mazeDiff_m and mazeDiff_n in Awake, so after Awake the inspector values, not the
	/// static initializers, feed MazeLengthDifficulty.
	/// </summary>
	public float mazeDifficultyM = 0.42222f;
	public float mazeDifficultyN = 0.33333f;
	/// <summary>
	/// Set by Awake to the latest instance; GetColorFromCode and SetEditorMazeColor test it before
	/// reading instance colors.
	/// </summary>
	public static MazeGenerator mg;
	public static int gridSize;
	/// <summary>
	/// Grid coordinates are signed offsets from the centre cell; with sizes 9 and 10 the shifts are
	/// 4 and 5, so x runs -4..4 and z runs -5..4, and Index adds the shifts back to reach 0..89.
	/// </summary>
	public static int gridShiftX;
	public static int gridShiftZ;
	/// <summary>
	/// World size of one cell in ground-plane units, and its inverse for the position-to-cell
	/// conversions; both come from Initialize.
	/// </summary>
	public static float localGridSpacingX;
	public static float localGridSpacingZ;
	public static float inverseLocalGridSpacingX;
	public static float inverseLocalGridSpacingZ;
	/// <summary>
	/// Per-cell flags indexed by Index: gridPath for 'p', 's' and 'e' cells, gridEmpty for 'n'
	/// cells, gridMelee for other cells touching a path cell in any of eight directions.
	/// </summary>
	public static bool[] gridPath;
	public static bool[] gridEmpty;
	public static bool[] gridMelee;
	/// <summary>
	/// Per-cell shape code: CreateMaze puts 's', 'e' or '0', route walks set '1', '2', '3', '4',
	/// and junction evaluation turns '3' into 'l' or 't' and '4' into 'L', 'T' or 'X'.
	/// </summary>
	public static char[] pathMap;
	/// <summary>
	/// Meaning depends on the cell's code: for '1' and '2' cells the direction index back toward
	/// the node the walk came from; for 'l' and 't' the signed count of outgoing minus incoming
	/// routes; for 'L' just its sign (±1); for 'X' the first of its two adjacent outgoing
	/// directions.
	/// </summary>
	public static int[] pathDirection;
	/// <summary>
	/// Node order is the AddPathMarkers pass that evaluated the node a route started from (0 for
	/// routes from ends); grid order counts steps along that route, with 0 on the node itself.
	/// </summary>
	public static int[] pathNodeOrder;
	public static int[] pathGridOrder;
	/// <summary>
	/// Marker clone per cell; only '1', '2' and evaluated junction cells get one, and
	/// UpdatePathInfo reads it only for those codes.
	/// </summary>
	public static UnityEngine.Transform[] pathTransforms;
	public static int gridSizeX = 9;
	public static int gridSizeZ = 10;
	/// <summary>
	/// Direction indices: they match the first four entries of xSteps/zSteps, and
	/// ReverseDirectionIndex maps each to its opposite.
	/// </summary>
	public static int pathEast = 0;
	public static int pathNorth = 1;
	public static int pathWest = 2;
	public static int pathSouth = 3;
	/// <summary>
	/// Entries 0..3 are the unit steps east, north, west, south; entries 4..7 are the diagonals NE,
	/// NW, SW, SE, used where eight neighbours are checked.
	/// </summary>
	public static int[] xSteps;
	public static int[] zSteps;
	/// <summary>
	/// 'b', 'p', 'n', 's', 'e' are the codes of a stored map; '0' to '4' and the letters l, t, L,
	/// T, X exist only in pathMap while paths are evaluated.
	/// </summary>
	public static char pathUnevaluated = "0"[0];
	public static char path1Way = "1"[0];
	public static char path2Way = "2"[0];
	public static char path3Way = "3"[0];
	public static char path4Way = "4"[0];
	public static char mazeMelee = "b"[0];
	public static char pathPath = "p"[0];
	public static char mazeEmpty = "n"[0];
	public static char pathStart = "s"[0];
	public static char pathEnd = "e"[0];
	public static char path3WayL = "l"[0];
	public static char path3WayT = "t"[0];
	public static char path4WayL = "L"[0];
	public static char path4WayT = "T"[0];
	public static char path4WayX = "X"[0];
	/// <summary>
	/// World height given to walls and end markers; other clones use height 0.
	/// </summary>
	public static float wallOffset = 0.25f;
	/// <summary>
	/// Values accepted by GetMazeString and GetMazeName; easyMazeIndex (0) is declared further
	/// down.
	/// </summary>
	public static int normalMazeIndex = 1;
	public static int hardMazeIndex = 2;
	public static int impossibleMazeIndex = 3;
	public static int tutorialMazeIndex = 4;
	public static int userMazeIndex = 5;
	/// <summary>
	/// Stays 0 until Initialize, and is used as the scale of BoundaryCurve, so the turning fields
	/// need Initialize to have run.
	/// </summary>
	public static float oneOverThree = 0;
	/// <summary>
	/// Stretches the local x term in the 'l', 'L' and 'X' fields, so near the marker's x origin the
	/// flow turns more sharply than it does in z.
	/// </summary>
	public static float fieldTurnScale = 4.5f;
	/// <summary>
	/// Working copy of the user map in the editor, one character per cell; editorMazeString is the
	/// stored form, and GetMazeString returns it for the user maze index.
	/// </summary>
	public static char[] editorMazeData;
	public static string editorMazeString;
	public static bool editorMazeShared = false;
	public static bool mazeSharedConfirm = false;
	public static bool mazeSharedActual = false;
	public static string userMazeNameKey = "myMaze";
	public static mazeGraphicsScript editorGraphics;
	/// <summary>
	/// Multiplier and exponent of MazeLengthDifficulty.
	/// </summary>
	public static float mazeDiff_m = 0.6695f;
	public static float mazeDiff_n = 0.262f;
	public static int mazeAttemptMax = 100;
	/// <summary>
	/// Upper bound on AddPathMarkers passes; once passed, that method gives up and returns true.
	/// </summary>
	public static int nodeOrderMax = 1000;
	public static int easyMazeIndex = 0;
	/// <summary>
	/// Brightness NormalizeColor gives a gray of any strength: each channel comes out at this
	/// value.
	/// </summary>
	public static float colorLevel = 0.8f;
	/// <summary>
	/// Set by CreateMaze and the route walks, then read by MazeLengthDifficulty; numEndPoints also
	/// goes to mazeInfoScript.Initialize.
	/// </summary>
	public static int numPathSquares = 0;
	public static int numEndPoints = 0;
	public static string editorMazeName;
	public static string editorMazeColor;
	/// <summary>
	/// Latched true by EditorApplyChange on the first change that alters a cell; SaveEditorMaze
	/// then stores the map unnamed and unshared.
	/// </summary>
	public static bool mazeWasEdited = false;
	
	public MazeGenerator () {}
	
	public virtual void Awake ()
	{
		mg = this;
		
		MazeGenerator.mazeDiff_m = this.mazeDifficultyM;
		MazeGenerator.mazeDiff_n = this.mazeDifficultyN;
	}
	
	/// <summary>
	/// Paints the i-th path button and the i-th build button with the i-th color, the same order
	/// ColorCodeCharToInt uses.
	/// </summary>
	public virtual void Start ()
	{
		int numColors = this.mazeColors.Length;
		
		for (int i = 0; i < numColors; i++)
		{
			this.colorPathButtons[i].mainColor = this.mazeColors[i];
			this.colorBuildButtons[i].mainColor = this.mazeColors[i];
		}
	}
	
	/// <summary>
	/// The first character of editorMazeColor is the path color code and the second the build color
	/// code; the matching button is left as the only inactive one in its list.
	/// </summary>
	public virtual void DisablePathColorButton ()
	{
		int colInd = MazeGenerator.ColorCodeCharToInt(MazeGenerator.editorMazeColor[0]);
		MazeGenerator.DisableButtonInList(this.colorPathButtons, colInd);
	}
	
	public virtual void DisableBuildColorButton ()
	{
		int colInd = MazeGenerator.ColorCodeCharToInt(MazeGenerator.editorMazeColor[1]);
		MazeGenerator.DisableButtonInList(this.colorBuildButtons, colInd);
	}
	
	/// <summary>
	/// Acts like a radio group: every inactive button is switched back on before the chosen one is
	/// switched off, so exactly that one ends up inactive. indexToDisable must lie within the
	/// array.
	/// </summary>
	public static void DisableButtonInList (menuButtonScript[] theButtons, int indexToDisable)
	{
		{
			int buttonIndex = 0;
			
			for (int buttonCount = theButtons.Length; buttonIndex < buttonCount; buttonIndex++)
			{
				if (!theButtons[buttonIndex].buttonActive)
				{
					theButtons[buttonIndex].ButtonActive(true);
				}
			}
		}
		theButtons[indexToDisable].ButtonActive(false);
		return ;
	}
	
	/// <summary>
	/// Index(Vector3) clamps both coordinates, so a point off the board still yields the nearest
	/// edge cell and never an out-of-range index.
	/// </summary>
	public virtual int IndexWorldPosition (UnityEngine.Vector3 worldPos)
	{
		UnityEngine.Vector3 localPos = this.groundPlane.InverseTransformPoint(worldPos);
		return MazeGenerator.Index(localPos);
	}
	
	/// <summary>
	/// Updates a walker's cell, its last move direction and its flow direction. The position is
	/// taken into the local frame of the cell's marker, whose origin InstantiateAtXZ and
	/// Translate(-0.5, 0, -0.5) moved to a cell corner, so the 0.5 and 1 thresholds below are
	/// measured from that corner. A vector field picked by the cell's code is built there, then
	/// turned back into world space and normalized. Any other code, and any non-path cell, keeps
	/// the previous pw.pathDir. This reads data left by CreateMaze and AddPathMarkers.
	/// </summary>
	public virtual void UpdatePathInfo (Pathwalk pw)
	{
		UnityEngine.Vector3 ap = default(UnityEngine.Vector3);
		UnityEngine.Vector3 p = default(UnityEngine.Vector3);
		UnityEngine.Vector3 p2 = default(UnityEngine.Vector3);
		UnityEngine.Vector3 p3 = default(UnityEngine.Vector3);
		float bc = 0;
		float w = 0;
		UnityEngine.Vector3 pathDir = default(UnityEngine.Vector3);
		int index = this.IndexWorldPosition(pw.thisTransform.position);
		
		if (index != pw.gridIndex)
		{
			int xDelta = MazeGenerator.GetX(index) - MazeGenerator.GetX(pw.gridIndex);
			int zDelta = MazeGenerator.GetZ(index) - MazeGenerator.GetZ(pw.gridIndex);
			// Converts the grid step between the last and the current cell into a direction index:
			// east (+1,0) gives 0, north (0,+1) gives 1, west (-1,0) gives 2, south (0,-1) gives
			// 3. Only single orthogonal steps are meant; a diagonal step is read by its x part, and a
			// multi-cell jump yields a value that matches no direction.
			pw.moveIndex = (xDelta != 0) ? 1 - xDelta : 2 - zDelta;
			pw.gridIndex = index;
		}
		
		// index is always in range, because IndexWorldPosition clamps to the grid.
		if (MazeGenerator.gridPath[index])
		{
			char vCode = MazeGenerator.pathMap[index];
			
			if (vCode == MazeGenerator.path1Way)
			{
				// A straight cell's marker looks along the direction of the walk that reached it,
				// so flow is simply the marker's forward axis.
				pathDir = MazeGenerator.pathTransforms[index].TransformDirection(UnityEngine.Vector3.forward);
			}
			else if (vCode == MazeGenerator.path2Way)
			{
				p = MazeGenerator.pathTransforms[index].InverseTransformPoint(pw.thisTransform.position);
				p.y = 0;
				// Cross(p, up) of (x, 0, z) is (-z, 0, x), which is at right angles to the line
				// from the corner, so flow follows quarter circles around that corner. For
				// example, p = (0.5, 0, 0.5) gives (-0.5, 0, 0.5).
				p2 = UnityEngine.Vector3.Cross(p, UnityEngine.Vector3.up);
				pathDir = MazeGenerator.pathTransforms[index].TransformDirection(p2);
				pathDir.Normalize();
			}
			else if (vCode == MazeGenerator.path3WayT)
			{
				p = MazeGenerator.pathTransforms[index].InverseTransformPoint(pw.thisTransform.position);
				
				// The two halves mirror each other about x = 0.5: p = (0.25, 0, 0.5) gives p2 =
				// (0.5, 0, 0.5) and flow (-0.5, 0, 0.5), while p = (0.75, 0, 0.5) gives p2 = (0.5,
				// 0, -0.5) and flow (0.5, 0, 0.5).
				if (!(p.x >= 0.5F))
				{
					p2 = new UnityEngine.Vector3(2 * p.x, 0, p.z);
				}
				else
				{
					p2 = new UnityEngine.Vector3(2 * (1.0F - p.x), 0, -p.z);
				}
				
				p3 = UnityEngine.Vector3.Cross(p2, UnityEngine.Vector3.up);
				// pathDirection holds the signed route count (±1 or ±3) here; only its sign
				// survives Normalize, and that sign reverses the whole field.
				pathDir = MazeGenerator.pathTransforms[index].TransformDirection(((float) MazeGenerator.pathDirection[index]) * p3);
				pathDir.Normalize();
			}
			else if (vCode == MazeGenerator.path3WayL)
			{
				p = MazeGenerator.pathTransforms[index].InverseTransformPoint(pw.thisTransform.position);
				
				// Below z = 1 the flow is a stretched turn around the origin; left of
				// BoundaryCurve it is purely that turn, and right of it the turn fades into
				// forward. At z = 0.6 the boundary is (1/3)·0.8 ≈ 0.267. At x = 0.2 the flow is p3
				// = (-0.6, 0, 0.9); at x = 0.6 the weight w ≈ 0.455 mixes 0.27·forward with
				// 0.22·p3.
				if (!(p.z >= 1.0F))
				{
					p2 = new UnityEngine.Vector3(MazeGenerator.fieldTurnScale * p.x, 0, p.z);
					p3 = UnityEngine.Vector3.Cross(p2, UnityEngine.Vector3.up);
					bc = this.BoundaryCurve(p.z, MazeGenerator.oneOverThree);
					
					if (!(p.x <= bc))
					{
						// w runs from 0 on the curve to 1 at x = 1. Both terms carry a z factor,
						// so forward dominates further up the cell and the turn dominates near z =
						// 0.
						w = (p.x - bc) / (1.0F - bc);
						ap = p.z * w * UnityEngine.Vector3.forward + (1.0F - p.z) * (1.0F - w) * p3;
					}
					else
					{
						ap = p3;
					}
				}
				else
				{
					// At or beyond the far edge the flow is straight forward; this also keeps
					// BoundaryCurve from taking the square root of a negative number for z > 1.
					ap = UnityEngine.Vector3.forward;
				}
				
				pathDir = MazeGenerator.pathTransforms[index].TransformDirection(((float) MazeGenerator.pathDirection[index]) * ap);
				pathDir.Normalize();
			}
			else if (vCode == MazeGenerator.path4WayT)
			{
				p = MazeGenerator.pathTransforms[index].InverseTransformPoint(pw.thisTransform.position);
				
				// Splits the cell into quadrants that each circulate around their own corner,
				// through the same cross product as a turn cell. Corners (1,1) and (0,0) use
				// corner minus p, while (1,0) and (0,1) use p minus corner, so neighbouring
				// quadrants turn opposite ways.
				if (!(p.x <= 0.5F))
				{
					if (!(p.z <= 0.5F))
					{
						p2 = new UnityEngine.Vector3(1.0F - p.x, 0, 1.0F - p.z);
					}
					else
					{
						p2 = new UnityEngine.Vector3(p.x - 1, 0, p.z);
					}
				}
				else
				{
					if (!(p.z <= 0.5F))
					{
						p2 = new UnityEngine.Vector3(p.x, 0, p.z - 1);
					}
					else
					{
						p2 = new UnityEngine.Vector3(-p.x, 0, -p.z);
					}
				}
				
				p3 = UnityEngine.Vector3.Cross(p2, UnityEngine.Vector3.up);
				pathDir = MazeGenerator.pathTransforms[index].TransformDirection(p3);
				pathDir.Normalize();
			}
			else if (vCode == MazeGenerator.path4WayL)
			{
				p = MazeGenerator.pathTransforms[index].InverseTransformPoint(pw.thisTransform.position);
				
				// Two mirrored turn fields: p3 turns around x = 0 and p3o around x = 1. Between
				// the curves x = bc and x = 1 - bc they are blended, and outside them one field
				// wins alone.
				if (!(p.z >= 1.0F))
				{
					p2 = new UnityEngine.Vector3(MazeGenerator.fieldTurnScale * p.x, 0, p.z);
					p3 = UnityEngine.Vector3.Cross(p2, UnityEngine.Vector3.up);
					p2 = new UnityEngine.Vector3(MazeGenerator.fieldTurnScale * (1.0F - p.x), 0, -p.z);
					UnityEngine.Vector3 p3o = UnityEngine.Vector3.Cross(p2, UnityEngine.Vector3.up);
					bc = this.BoundaryCurve(p.z, MazeGenerator.oneOverThree);
					float bc2 = 1.0F - bc;
					
					if (!(p.x <= bc2))
					{
						ap = p3o;
					}
					else
					{
						if (!(p.x <= bc))
						{
							// w runs from 0 to 1 across the middle band. (1-w)·w2 is w2² and
							// (1-w2)·w is w², so each turn fades toward its own side, while
							// forward peaks at w = 0.5 and is scaled by z.
							w = (p.x - bc) / (bc2 - bc);
							float w2 = 1.0F - w;
							ap = p.z * w * w2 * UnityEngine.Vector3.forward + (1.0F - p.z) * ((1.0F - w) * w2 * p3 + (1.0F - w2) * w * p3o);
						}
						else
						{
							ap = p3;
						}
					}
				}
				else
				{
					ap = UnityEngine.Vector3.forward;
				}
				
				pathDir = MazeGenerator.pathTransforms[index].TransformDirection(((float) MazeGenerator.pathDirection[index]) * ap);
				pathDir.Normalize();
			}
			else if (vCode == MazeGenerator.path4WayX)
			{
				p = MazeGenerator.pathTransforms[index].InverseTransformPoint(pw.thisTransform.position);
				// pathDirection of an 'X' cell is one of its outgoing directions. If the walker
				// last moved along the other axis, the frame is reflected across the line x + z =
				// 1 so one field serves both entries; for example, p = (0.2, 0, 0.3) becomes (0.7,
				// 0, 0.8).
				bool rotateFrame = (pw.moveIndex != MazeGenerator.pathDirection[index]) ? (pw.moveIndex != MazeGenerator.ReverseDirectionIndex(MazeGenerator.pathDirection[index])) : false;
				
				if (rotateFrame)
				{
					p2 = new UnityEngine.Vector3(1.0F - p.z, 0, 1.0F - p.x);
					p = p2;
				}
				
				if (!(p.z >= 1.0F))
				{
					p2 = new UnityEngine.Vector3(MazeGenerator.fieldTurnScale * p.x, 0, p.z);
					p3 = UnityEngine.Vector3.Cross(p2, UnityEngine.Vector3.up);
					bc = this.BoundaryCurve(p.z, MazeGenerator.oneOverThree);
					
					if (!(p.x <= bc))
					{
						w = (p.x - bc) / (1.0F - bc);
						ap = p.z * w * UnityEngine.Vector3.forward + (1.0F - p.z) * (1.0F - w) * p3;
					}
					else
					{
						ap = p3;
					}
				}
				else
				{
					ap = UnityEngine.Vector3.forward;
				}
				
				if (rotateFrame)
				{
					// Reflects the resulting vector back with the direction form of the same
					// mirror, (-z, -x), so it matches the unreflected marker frame.
					p2 = new UnityEngine.Vector3(-ap.z, 0, -ap.x);
					ap = p2;
				}
				
				pathDir = MazeGenerator.pathTransforms[index].TransformDirection(ap);
				pathDir.Normalize();
			}
			else
			{
				// '0', '3', '4', 's' and 'e' cells have no field of their own, so the walker keeps
				// its last direction.
				pathDir = pw.pathDir;
			}
		}
		else
		{
			pathDir = pw.pathDir;
		}
		
		pw.pathDir = pathDir;
		return ;
	}
	
	/// <summary>
	/// Quarter-ellipse height: scale at xPos = 0 and 0 at xPos = ±1; values of |xPos| above 1 give
	/// NaN.
	/// </summary>
	public virtual float BoundaryCurve (float xPos, float scale)
	{
		return scale * UnityEngine.Mathf.Sqrt(1.0F - xPos * xPos);
	}
	
	/// <summary>
	/// Puts a wall unit on every in-grid non-path cell that touches a path cell orthogonally, and
	/// on the cell just outside the grid for each path cell on an edge. The wall occupies the
	/// neighbouring cell itself, not the shared edge.
	/// </summary>
	public virtual void AddWalls (UnityEngine.Transform mazeTransform)
	{
		int i = 0;
		int j = 0;
		UnityEngine.GameObject wallGameObject = new UnityEngine.GameObject("wall parent");
		UnityEngine.Transform wallParTransform = wallGameObject.transform;
		wallParTransform.parent = mazeTransform;
		// Marks non-path cells already walled so a cell next to several path cells gets one wall;
		// out-of-grid spots need no mark, because each is next to only one in-grid cell in that
		// direction.
		bool[] completeOnGridArray = new bool[MazeGenerator.gridSize];
		
		for (i = 0; i < MazeGenerator.gridSize; i++)
		{
			completeOnGridArray[i] = false;
		}
		
		for (i = 0; i < MazeGenerator.gridSize; i++)
		{
			if (!MazeGenerator.gridPath[i])
			{
				continue;
			}
			
			int xInd = MazeGenerator.GetX(i);
			int zInd = MazeGenerator.GetZ(i);
			
			// North wall
			if (MazeGenerator.NorthInBounds(zInd + 1))
			{
				j = MazeGenerator.Index(xInd, zInd + 1);
				
				if (!MazeGenerator.gridPath[j] && !completeOnGridArray[j])
				{
					completeOnGridArray[j] = true;
					this.InstantiateAtXZ(wallParTransform, this.wallUnit, MazeGenerator.wallOffset, xInd, zInd + 1, UnityEngine.Quaternion.identity);
				}
			}
			else
			{
				// Off-grid neighbour: a wall is placed outside the board edge; Index is not used,
				// as it would be out of range.
				this.InstantiateAtXZ(wallParTransform, this.wallUnit, MazeGenerator.wallOffset, xInd, zInd + 1, UnityEngine.Quaternion.identity);
			}
			
			// East wall
			if (MazeGenerator.EastInBounds(xInd + 1))
			{
				j = MazeGenerator.Index(xInd + 1, zInd);
				
				if (!MazeGenerator.gridPath[j] && !completeOnGridArray[j])
				{
					completeOnGridArray[j] = true;
					this.InstantiateAtXZ(wallParTransform, this.wallUnit, MazeGenerator.wallOffset, xInd + 1, zInd, UnityEngine.Quaternion.identity);
				}
			}
			else
			{
				this.InstantiateAtXZ(wallParTransform, this.wallUnit, MazeGenerator.wallOffset, xInd + 1, zInd, UnityEngine.Quaternion.identity);
			}
			
			// South wall
			if (MazeGenerator.SouthInBounds(zInd - 1))
			{
				j = MazeGenerator.Index(xInd, zInd - 1);
				
				if (!MazeGenerator.gridPath[j] && !completeOnGridArray[j])
				{
					completeOnGridArray[j] = true;
					this.InstantiateAtXZ(wallParTransform, this.wallUnit, MazeGenerator.wallOffset, xInd, zInd - 1, UnityEngine.Quaternion.identity);
				}
			}
			else
			{
				this.InstantiateAtXZ(wallParTransform, this.wallUnit, MazeGenerator.wallOffset, xInd, zInd - 1, UnityEngine.Quaternion.identity);
			}
			
			// West wall
			if (MazeGenerator.WestInBounds(xInd - 1))
			{
				j = MazeGenerator.Index(xInd - 1, zInd);
				
				if (!MazeGenerator.gridPath[j] && !completeOnGridArray[j])
				{
					completeOnGridArray[j] = true;
					this.InstantiateAtXZ(wallParTransform, this.wallUnit, MazeGenerator.wallOffset, xInd - 1, zInd, UnityEngine.Quaternion.identity);
				}
			}
			else
			{
				this.InstantiateAtXZ(wallParTransform, this.wallUnit, MazeGenerator.wallOffset, xInd - 1, zInd, UnityEngine.Quaternion.identity);
			}
		}
		
		return ;
	}
	
	/// <summary>
	/// Overload taking a flat cell index; it converts to signed grid coordinates and delegates.
	/// </summary>
	public virtual UnityEngine.Transform InstantiateAtXZ (UnityEngine.Transform mazeTrans, UnityEngine.Transform theTrans, float offset, int index, UnityEngine.Quaternion theRot)
	{
		return this.InstantiateAtXZ(mazeTrans, theTrans, offset, MazeGenerator.GetX(index), MazeGenerator.GetZ(index), theRot);
	}
	
	/// <summary>
	/// offset replaces the world y after the ground-plane transform, so it is an absolute height,
	/// not one relative to the plane. The clone is parented to mazeTrans after being placed, so it
	/// keeps its world pose.
	/// </summary>
	public virtual UnityEngine.Transform InstantiateAtXZ (UnityEngine.Transform mazeTrans, UnityEngine.Transform theTrans, float offset, int theX, int theZ, UnityEngine.Quaternion theRot)
	{
		UnityEngine.Vector3 localPos = MazeGenerator.LocalPositionXZ(theX, theZ);
		UnityEngine.Vector3 pos = this.groundPlane.TransformPoint(localPos);
		pos.y = offset;
		UnityEngine.Transform newTrans = ((UnityEngine.Transform) UnityEngine.Object.Instantiate(theTrans, pos, theRot));
		newTrans.parent = mazeTrans;
		return newTrans;
	}
	
	/// <summary>
	/// Walks routes from every end, then evaluates one junction per pass until none qualifies. Each
	/// pass gathers junctions whose neighbours are all classified (the first tier); failing that,
	/// it tries partly classified shapes one tier at a time in the order below. Pass numbers become
	/// node orders, and the start takes the final pass number. Returns true if the pass cap is hit,
	/// or if any junction is left with all routes out or all in.
	/// </summary>
	public virtual bool AddPathMarkers (UnityEngine.Transform mazeTransform, mazeInfoScript mi)
	{
		UnityScript.Lang.Array indexArray = null;
		this.SetUpEndPoints(mazeTransform);
		int i = 0;
		bool loopAgain = true;
		
		while (loopAgain)
		{
			loopAgain = false;
			i = i + 1;
			
			// Returns before SetUpStartPoint, so a capped run leaves the start marker and
			// mazeInfoScript uninitialised.
			if (i > MazeGenerator.nodeOrderMax)
			{
				return true;
			}
			
			indexArray = new UnityScript.Lang.Array();
			indexArray = indexArray.Concat(this.GetCompletedIndices(MazeGenerator.path3Way, 2, 1));
			indexArray = indexArray.Concat(this.GetCompletedIndices(MazeGenerator.path3Way, 1, 2));
			indexArray = indexArray.Concat(this.GetCompletedIndices(MazeGenerator.path4Way, 3, 1));
			indexArray = indexArray.Concat(this.GetCompletedIndices(MazeGenerator.path4Way, 1, 3));
			indexArray = indexArray.Concat(this.GetCompletedIndices(MazeGenerator.path4Way, 2, 2));
			
			if (indexArray.length > 0)
			{
				// GetCompletedIndices shuffles its list, and only element 0 is evaluated, so each
				// pass picks one qualifying junction at random. The others are rescanned on the
				// next pass, since evaluating one junction can change its neighbours' counts.
				this.EvaluateCompletedNode(indexArray, i, mazeTransform);
				loopAgain = true;
				continue;
			}
			else
			{
				// Fallback tiers in fixed priority: 3-way 2 out, then 4-way 3 out, then 3-way 1
				// out, then 4-way 2 out, each with nothing incoming, and finally 3-way 1 out and 1
				// in.
				indexArray = this.GetCompletedIndices(MazeGenerator.path3Way, 2, 0);
				
				if (indexArray.length > 0)
				{
					this.EvaluateCompletedNode(indexArray, i, mazeTransform);
					loopAgain = true;
					continue;
				}
				else
				{
					indexArray = this.GetCompletedIndices(MazeGenerator.path4Way, 3, 0);
					
					if (indexArray.length > 0)
					{
						this.EvaluateCompletedNode(indexArray, i, mazeTransform);
						loopAgain = true;
						continue;
					}
					else
					{
						indexArray = this.GetCompletedIndices(MazeGenerator.path3Way, 1, 0);
						
						if (indexArray.length > 0)
						{
							this.EvaluateCompletedNode(indexArray, i, mazeTransform);
							loopAgain = true;
							continue;
						}
						else
						{
							indexArray = this.GetCompletedIndices(MazeGenerator.path4Way, 2, 0);
							
							if (indexArray.length > 0)
							{
								this.EvaluateCompletedNode(indexArray, i, mazeTransform);
								loopAgain = true;
								continue;
							}
							else
							{
								indexArray = this.GetCompletedIndices(MazeGenerator.path3Way, 1, 1);
								
								if (indexArray.length > 0)
								{
									this.EvaluateCompletedNode(indexArray, i, mazeTransform);
									loopAgain = true;
									continue;
								}
							}
						}
					}
				}
			}
		}
		
		// Reached only after a pass finds nothing, which also means indexArray is non-null for
		// Clear.
		this.SetUpStartPoint(mi, i, mazeTransform);
		indexArray.Clear();
		// Counts junctions still unevaluated whose every route is outgoing, or every route
		// incoming, under the classification of GetCompletedIndices.
		indexArray = indexArray.Concat(this.GetCompletedIndices(MazeGenerator.path3Way, 3, 0));
		indexArray = indexArray.Concat(this.GetCompletedIndices(MazeGenerator.path3Way, 0, 3));
		indexArray = indexArray.Concat(this.GetCompletedIndices(MazeGenerator.path4Way, 4, 0));
		indexArray = indexArray.Concat(this.GetCompletedIndices(MazeGenerator.path4Way, 0, 4));
		return (indexArray.length > 0) ? true : false;
	}
	
	/// <summary>
	/// Only the first 's' in index order is used. The start gets the last node order and a marker
	/// at height 0. mazeInfoScript receives the directions of neighbouring path cells that some
	/// walk has reached, plus the end count.
	/// </summary>
	public virtual void SetUpStartPoint (mazeInfoScript mi, int nOrder, UnityEngine.Transform mazeTrans)
	{
		for (int s = 0; s < MazeGenerator.gridSize; s++)
		{
			if (MazeGenerator.pathMap[s] == MazeGenerator.pathStart)
			{
				MazeGenerator.pathNodeOrder[s] = nOrder;
				MazeGenerator.pathGridOrder[s] = 0;
				mi.startIndex = s;
				mi.startMarkerTransform = this.InstantiateAtXZ(mazeTrans, this.markerTransform, 0, s, UnityEngine.Quaternion.identity);
				int xClue = MazeGenerator.GetX(s);
				int zClue = MazeGenerator.GetZ(s);
				UnityScript.Lang.Array routeList = new UnityScript.Lang.Array();
				
				for (int i = 0; i < 4; i++)
				{
					// A neighbour still '0' was never reached by any walk, so it is left out of
					// the route list.
					if (MazeGenerator.OnPath(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i]) && (MazeGenerator.pathMap[MazeGenerator.Index(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i])] != MazeGenerator.pathUnevaluated))
					{
						routeList.Add(i);
					}
				}
				
				mi.Initialize(((int[]) routeList.ToBuiltin(typeof(int))), MazeGenerator.numEndPoints);
				break;
			}
		}
		
		return ;
	}
	
	/// <summary>
	/// Each 'e' cell is counted, gets node order 0 and an end marker at wallOffset height, and a
	/// route walk (node 0) starts in each of its path directions. numEndPoints is only added to
	/// here; CreateMaze resets it.
	/// </summary>
	public virtual void SetUpEndPoints (UnityEngine.Transform mazeTrans)
	{
		UnityEngine.GameObject markerParGameObject = new UnityEngine.GameObject("end parent");
		UnityEngine.Transform markerTransformPar = markerParGameObject.transform;
		markerTransformPar.parent = mazeTrans;
		
		for (int s = 0; s < MazeGenerator.gridSize; s++)
		{
			if (MazeGenerator.pathMap[s] == MazeGenerator.pathEnd)
			{
				MazeGenerator.numEndPoints = MazeGenerator.numEndPoints + 1;
				MazeGenerator.pathNodeOrder[s] = 0;
				MazeGenerator.pathGridOrder[s] = 0;
				int xClue = MazeGenerator.GetX(s);
				int zClue = MazeGenerator.GetZ(s);
				this.InstantiateAtXZ(markerTransformPar, this.pathEndTransform, MazeGenerator.wallOffset, s, UnityEngine.Quaternion.identity);
				
				for (int i = 0; i < 4; i++)
				{
					if (MazeGenerator.OnPath(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i]))
					{
						this.SetupRoute(markerTransformPar, xClue, zClue, i, 0);
					}
				}
			}
		}
		
		return ;
	}
	
	/// <summary>
	/// Counts each matching junction's neighbours as incoming or outgoing. A start neighbour is
	/// incoming; an end, 'l' or 't' neighbour is outgoing; a '1' or '2' neighbour is incoming only
	/// when its stored direction points back at this junction, and outgoing otherwise. Neighbours
	/// with any other code count as neither. The list is then shuffled.
	/// </summary>
	public virtual UnityScript.Lang.Array GetCompletedIndices (char junctionType, int numOuts, int numIns)
	{
		UnityScript.Lang.Array indexList = new UnityScript.Lang.Array();
		int s = 0;
		int xClue = 0;
		int zClue = 0;
		int numOutOn = 0;
		int numInOn = 0;
		int i = 0;
		int nextIndex = 0;
		
		for (s = 0; s < MazeGenerator.gridSize; s++)
		{
			if (MazeGenerator.pathMap[s] != junctionType)
			{
				continue;
			}
			
			xClue = MazeGenerator.GetX(s);
			zClue = MazeGenerator.GetZ(s);
			numOutOn = 0;
			numInOn = 0;
			
			for (i = 0; i < 4; i++)
			{
				if (MazeGenerator.OnPath(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i]))
				{
					nextIndex = MazeGenerator.Index(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i]);
					
					if (MazeGenerator.pathMap[nextIndex] == MazeGenerator.pathStart)
					{
						numInOn = numInOn + 1;
					}
					else if ((MazeGenerator.pathMap[nextIndex] == MazeGenerator.pathEnd) || (MazeGenerator.pathMap[nextIndex] == MazeGenerator.path3WayL) || (MazeGenerator.pathMap[nextIndex] == MazeGenerator.path3WayT))
					{
						numOutOn = numOutOn + 1;
					}
					else if ((MazeGenerator.pathMap[nextIndex] == MazeGenerator.path1Way) || (MazeGenerator.pathMap[nextIndex] == MazeGenerator.path2Way))
					{
						if (MazeGenerator.pathDirection[nextIndex] == MazeGenerator.ReverseDirectionIndex(i))
						{
							numInOn = numInOn + 1;
						}
						else
						{
							numOutOn = numOutOn + 1;
						}
					}
				}
			}
			
			if (numOutOn == numOuts && numInOn == numIns)
			{
				indexList.Add(s);
			}
		}
		
		int numIndices = indexList.length;
		
		// Fisher-Yates shuffle: Random.Range(0, j) with int bounds excludes j, so each element is
		// swapped with one at or before it. Example: for 3 items, j = 3 picks from 0..2 for the
		// last slot, and j = 2 picks from 0..1.
		for (int j = numIndices; j > 1; j--)
		{
			int randInd = UnityEngine.Random.Range(0, j);
			object tempIndex = indexList[j - 1];
			indexList[j - 1] = indexList[randInd];
			indexList[randInd] = tempIndex;
		}
		
		return indexList;
	}
	
	/// <summary>
	/// Every call adds a new parent object named after nOrder, even though only indices[0] is
	/// evaluated; its code picks the 3-way or 4-way routine.
	/// </summary>
	public virtual void EvaluateCompletedNode (UnityScript.Lang.Array indices, int nOrder, UnityEngine.Transform parentTrans)
	{
		UnityEngine.GameObject indicesParGameObject = new UnityEngine.GameObject("junction 3 parent" + nOrder);
		UnityEngine.Transform indicesTransformPar = indicesParGameObject.transform;
		indicesTransformPar.parent = parentTrans;
		int sIndex = (int) indices[0];
		
		if (MazeGenerator.pathMap[sIndex] == MazeGenerator.path3Way)
		{
			this.EvaluateCompleted3Way(sIndex, nOrder, indicesTransformPar);
		}
		else if (MazeGenerator.pathMap[sIndex] == MazeGenerator.path4Way)
		{
			this.EvaluateCompleted4Way(sIndex, nOrder, indicesTransformPar);
		}
		
		return ;
	}
	
	/// <summary>
	/// Orients a 3-way junction. It first walks all its routes, then scores each route +1 if
	/// outgoing and -1 if incoming, and finally picks 'l' or 't' from where the odd route lies,
	/// with a marker looking along that route.
	/// </summary>
	public virtual void EvaluateCompleted3Way (int l, int nOrder, UnityEngine.Transform mazeTrans)
	{
		bool[] routeSigns = new bool[4];
		MazeGenerator.pathNodeOrder[l] = nOrder;
		MazeGenerator.pathGridOrder[l] = 0;
		int xClue = MazeGenerator.GetX(l);
		int zClue = MazeGenerator.GetZ(l);
		int i = 0;
		
		for (i = 0; i < 4; i++)
		{
			if (MazeGenerator.OnPath(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i]))
			{
				// SetupRoute runs before the neighbour is read, so a cell the walk has just set
				// points back here and scores as incoming, while a cell set earlier by another
				// walk points away and scores as outgoing.
				this.SetupRoute(mazeTrans, xClue, zClue, i, nOrder);
				int nextIndex = MazeGenerator.Index(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i]);
				
				if ((MazeGenerator.pathMap[nextIndex] == MazeGenerator.pathStart) || (MazeGenerator.pathMap[nextIndex] == MazeGenerator.path3Way))
				{
					routeSigns[i] = false;
				}
				else if ((MazeGenerator.pathMap[nextIndex] == MazeGenerator.pathEnd) || (MazeGenerator.pathMap[nextIndex] == MazeGenerator.path3WayL) || (MazeGenerator.pathMap[nextIndex] == MazeGenerator.path3WayT))
				{
					routeSigns[i] = true;
				}
				else if ((MazeGenerator.pathMap[nextIndex] == MazeGenerator.path1Way) || (MazeGenerator.pathMap[nextIndex] == MazeGenerator.path2Way))
				{
					routeSigns[i] = (MazeGenerator.pathDirection[nextIndex] != MazeGenerator.ReverseDirectionIndex(i));
				}
			}
		}
		
		// Adds onto pathDirection, which CreateMaze set to 0 and SetupRoute left unchanged for '3'
		// cells. With three routes the sum is odd (±1 or ±3) and never 0.
		for (i = 0; i < 4; i++)
		{
			if (MazeGenerator.OnPath(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i]))
			{
				if (routeSigns[i])
				{
					MazeGenerator.pathDirection[l] = MazeGenerator.pathDirection[l] + 1;
				}
				else
				{
					MazeGenerator.pathDirection[l] = MazeGenerator.pathDirection[l] - 1;
				}
			}
		}
		
		// True when incoming routes dominate. The marker then looks along the first route whose
		// sign equals incomingDominates, which is the single odd route out.
		bool incomingDominates = MazeGenerator.pathDirection[l] < 0;
		UnityEngine.Vector3 looks = default(UnityEngine.Vector3);
		UnityEngine.Vector3 ups = default(UnityEngine.Vector3);
		
		for (i = 0; i < 4; i++)
		{
			if (MazeGenerator.OnPath(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i]) && incomingDominates == routeSigns[i])
			{
				looks = new UnityEngine.Vector3(MazeGenerator.xSteps[i], 0, MazeGenerator.zSteps[i]);
				
				// If the cell opposite the odd route is also path, the odd route lies on the
				// through line and the cell is an 'l'; otherwise the odd route is the stem and it
				// is a 't'.
				if (MazeGenerator.OnPath(xClue + MazeGenerator.xSteps[MazeGenerator.ReverseDirectionIndex(i)], zClue + MazeGenerator.zSteps[MazeGenerator.ReverseDirectionIndex(i)]))
				{
					int k;
					
					// k is the side branch: (i+3)%4 if that is path, else (i+1)%4; for i = 0,
					// ReverseDirectionIndex(-1) gives 1 because (-1+2)%4 is 1.
					if (MazeGenerator.OnPath(xClue + MazeGenerator.xSteps[MazeGenerator.ReverseDirectionIndex(i + 1)], zClue + MazeGenerator.zSteps[MazeGenerator.ReverseDirectionIndex(i + 1)]))
					{
						k = MazeGenerator.ReverseDirectionIndex(i + 1);
					}
					else
					{
						k = MazeGenerator.ReverseDirectionIndex(i - 1);
					}
					
					MazeGenerator.pathMap[l] = MazeGenerator.path3WayL;
					// Evaluates to +1 when k is (i+3)%4 and to -1 when k is (i+1)%4. Example: i =
					// 0 with the branch south (k = 3) gives (2-3+4)%4-2 = 1, so up; with the
					// branch north (k = 1) it gives -1, which flips the marker's up and right
					// axes.
					ups = ((float) ((MazeGenerator.ReverseDirectionIndex(i) - k + 4) % 4 - 2)) * UnityEngine.Vector3.up;
				}
				else
				{
					MazeGenerator.pathMap[l] = MazeGenerator.path3WayT;
					ups = UnityEngine.Vector3.up;
				}
				
				break;
			}
		}
		
		UnityEngine.Quaternion theRot = UnityEngine.Quaternion.LookRotation(looks, ups);
		MazeGenerator.pathTransforms[l] = this.InstantiateAtXZ(mazeTrans, this.markerTransform, 0, l, theRot);
		// Translate defaults to the marker's own axes, so the origin shifts half a unit along its
		// local -x and -z, moving it to the corner the flow fields are measured from.
		MazeGenerator.pathTransforms[l].Translate(-0.5F, 0, -0.5F);
		return ;
	}
	
	/// <summary>
	/// Orients a 4-way junction the same way. A '4' cell had three path cells besides the one it
	/// was entered from, so all four neighbours are path and the routes are walked without an
	/// OnPath check. The signed sum (-4, -2, 0, 2 or 4) picks 'T', 'X' or 'L'.
	/// </summary>
	public virtual void EvaluateCompleted4Way (int l, int nOrder, UnityEngine.Transform mazeTrans)
	{
		bool[] routeSigns = new bool[4];
		MazeGenerator.pathNodeOrder[l] = nOrder;
		MazeGenerator.pathGridOrder[l] = 0;
		int xClue = MazeGenerator.GetX(l);
		int zClue = MazeGenerator.GetZ(l);
		int i = 0;
		
		for (i = 0; i < 4; i++)
		{
			this.SetupRoute(mazeTrans, xClue, zClue, i, nOrder);
			int nextIndex = MazeGenerator.Index(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i]);
			
			if (MazeGenerator.pathMap[nextIndex] == MazeGenerator.pathStart)
			{
				routeSigns[i] = false;
			}
			else if (MazeGenerator.pathMap[nextIndex] == MazeGenerator.pathEnd)
			{
				routeSigns[i] = true;
			}
			else
			{
				// Any other neighbour code is scored by its stored direction alone: outgoing
				// unless it points back at this cell.
				routeSigns[i] = MazeGenerator.pathDirection[nextIndex] != MazeGenerator.ReverseDirectionIndex(i);
			}
		}
		
		for (i = 0; i < 4; i++)
		{
			if (routeSigns[i])
			{
				MazeGenerator.pathDirection[l] = MazeGenerator.pathDirection[l] + 1;
			}
			else
			{
				MazeGenerator.pathDirection[l] = MazeGenerator.pathDirection[l] - 1;
			}
		}
		
		UnityEngine.Vector3 looks = default(UnityEngine.Vector3);
		UnityEngine.Quaternion theRot = default(UnityEngine.Quaternion);

		// A sum of 0 means two routes out and two in. If east and west share a sign, the outs are
		// opposite each other ('T'); otherwise they are adjacent ('X').
		if (MazeGenerator.pathDirection[l] == 0)
		{
			if (routeSigns[0] == routeSigns[2])
			{
				MazeGenerator.pathMap[l] = MazeGenerator.path4WayT;
				
				// The marker looks along east if east is outgoing, else along north; with opposite
				// outs, one of the two must be.
				for (i = 0; i < 2; i++)
				{
					if (routeSigns[i])
					{
						looks = new UnityEngine.Vector3(MazeGenerator.xSteps[i], 0, MazeGenerator.zSteps[i]);
						theRot = UnityEngine.Quaternion.LookRotation(looks);
						break;
					}
				}
			}
			else
			{
				MazeGenerator.pathMap[l] = MazeGenerator.path4WayX;
				
				// i is chosen so the outgoing pair is i and (i+1)%4: east+north gives 0,
				// north+west 1, west+south 2, south+east 3. Example: outs east and south give i =
				// 3, and the marker looks along -step(3), which is north.
				if (routeSigns[0])
				{
					if (routeSigns[1])
					{
						i = 0;
					}
					else
					{
						i = 3;
					}
				}
				else
				{
					if (routeSigns[1])
					{
						i = 1;
					}
					else
					{
						i = 2;
					}
				}
				
				MazeGenerator.pathDirection[l] = i;
				looks = new UnityEngine.Vector3(0 - MazeGenerator.xSteps[i], 0, 0 - MazeGenerator.zSteps[i]);
				theRot = UnityEngine.Quaternion.LookRotation(looks);
			}
		}
		else
		{
			MazeGenerator.pathMap[l] = MazeGenerator.path4WayL;
			bool flipSigns;
			
			// With three routes one way and one the other, the marker looks along the single odd
			// route; pathDirection keeps only the sign, which UpdatePathInfo uses to reverse the
			// field.
			if (MazeGenerator.pathDirection[l] > 0)
			{
				MazeGenerator.pathDirection[l] = 1;
				flipSigns = false;
			}
			else
			{
				MazeGenerator.pathDirection[l] = -1;
				flipSigns = true;
			}
			
			for (i = 0; i < 4; i++)
			{
				if (routeSigns[i] == flipSigns)
				{
					looks = new UnityEngine.Vector3(MazeGenerator.xSteps[i], 0, MazeGenerator.zSteps[i]);
					theRot = UnityEngine.Quaternion.LookRotation(looks);
					break;
				}
			}
		}
		
		MazeGenerator.pathTransforms[l] = this.InstantiateAtXZ(mazeTrans, this.markerTransform, 0, l, theRot);
		MazeGenerator.pathTransforms[l].Translate(-0.5F, 0, -0.5F);
		return ;
	}
	
	/// <summary>
	/// Empty cells always get a collider; path and build colliders are added only when
	/// needMazeColliders is true.
	/// </summary>
	public virtual void AddMazeColliders (UnityEngine.Transform mazeTransform, bool needMazeColliders)
	{
		UnityEngine.GameObject collideParGameObject = new UnityEngine.GameObject("collider parent");
		UnityEngine.Transform collideTransformPar = collideParGameObject.transform;
		collideTransformPar.parent = mazeTransform;
		
		for (int i = 0; i < MazeGenerator.gridSize; i++)
		{
			if (MazeGenerator.gridEmpty[i])
			{
				this.InstantiateAtXZ(collideTransformPar, this.emptyCollider, 0, i, UnityEngine.Quaternion.identity);
			}
			else if (MazeGenerator.gridPath[i] && needMazeColliders)
			{
				this.InstantiateAtXZ(collideTransformPar, this.pathCollider, 0, i, UnityEngine.Quaternion.identity);
			}
			else if (needMazeColliders)
			{
				this.InstantiateAtXZ(collideTransformPar, this.buildCollider, 0, i, UnityEngine.Quaternion.identity);
			}
		}
		
		return ;
	}
	
	public virtual void DisplayInfo (UnityEngine.Transform mazeTransform)
	{
		UnityEngine.GameObject infoParGameObject = new UnityEngine.GameObject("info holder");
		UnityEngine.Transform infoTransformPar = infoParGameObject.transform;
		infoTransformPar.parent = mazeTransform;
		
		for (int i = 0; i < MazeGenerator.gridSize; i++)
		{
			if (MazeGenerator.gridPath[i])
			{
				UnityEngine.Transform newInfo = this.InstantiateAtXZ(infoTransformPar, this.infoGraphic, 0, i, UnityEngine.Quaternion.identity);
				UnityEngine.TextMesh infoMesh = ((UnityEngine.TextMesh) newInfo.GetComponentInChildren(typeof(UnityEngine.TextMesh)));
				// Debug label: node order and grid order on the first line, code and direction on
				// the second, for example "2,3" over "l,-1".
				infoMesh.text = MazeGenerator.pathNodeOrder[i] + "," + MazeGenerator.pathGridOrder[i] + "\n" + MazeGenerator.pathMap[i] + "," + MazeGenerator.pathDirection[i];
			}
		}
		
		return ;
	}
	
	/// <summary>
	/// Opposite direction for indices 0..3: 0↔2 and 1↔3. Input -1 gives 1, since (−1+2)%4 is 1.
	/// </summary>
	public static int ReverseDirectionIndex (int n)
	{
		return (n + 2) % 4;
	}
	
	/// <summary>
	/// Walks from a node's cell in dirIndex, assigning codes to cells that are still '0'. The walk
	/// continues only while exactly one way leads on. A cell with two or three ways on is tagged
	/// '3' or '4' and the walk stops. Reaching a cell that already has a code (start, end, junction
	/// or another route) also stops it without changing anything. Every visited '0' cell records
	/// node as its node order and its step count as its grid order.
	/// </summary>
	public virtual void SetupRoute (UnityEngine.Transform mazeTrans, int theX, int theZ, int dirIndex, int node)
	{
		UnityEngine.Vector3 looks = default(UnityEngine.Vector3);
		UnityEngine.Quaternion theRot = default(UnityEngine.Quaternion);
		char toMap = default(char);
		int toDir = default(int);
		int gridOrder = 0;
		bool curGo = true;
		int index;
		int numOutPath;
		int testDir = default(int);
		int i;
		
		while (curGo)
		{
			curGo = false;
			gridOrder = gridOrder + 1;
			theX = theX + MazeGenerator.xSteps[dirIndex];
			theZ = theZ + MazeGenerator.zSteps[dirIndex];
			index = MazeGenerator.Index(theX, theZ);
			
			// Only '0' cells are counted in numPathSquares and changed; this is what keeps walks
			// from crossing each other's cells.
			if (MazeGenerator.pathMap[index] == MazeGenerator.pathUnevaluated)
			{
				MazeGenerator.numPathSquares = MazeGenerator.numPathSquares + 1;
				numOutPath = 0;

				// Counts path neighbours other than the one just left; testDir keeps the last such
				// direction, which is the only one when the count is 1.
				for (i = 0; i < 4; i++)
				{
					if (!(i == MazeGenerator.ReverseDirectionIndex(dirIndex)))
					{
						if (MazeGenerator.OnPath(theX + MazeGenerator.xSteps[i], theZ + MazeGenerator.zSteps[i]))
						{
							numOutPath = numOutPath + 1;
							testDir = i;
						}
					}
				}
				
				if (numOutPath == 1)
				{
					if (dirIndex == testDir)
					{
						toMap = MazeGenerator.path1Way;
						toDir = MazeGenerator.ReverseDirectionIndex(dirIndex);
						looks = new UnityEngine.Vector3(MazeGenerator.xSteps[dirIndex], 0, MazeGenerator.zSteps[dirIndex]);
						theRot = UnityEngine.Quaternion.LookRotation(looks);
					}
					else
					{
						toMap = MazeGenerator.path2Way;
						toDir = MazeGenerator.ReverseDirectionIndex(dirIndex);
						looks = new UnityEngine.Vector3(MazeGenerator.xSteps[testDir], 0, MazeGenerator.zSteps[testDir]);
						// +1 (up) for a right turn and -1 (down) for a left turn. Example: moving
						// east (0) and turning north (1) gives (1-0+4)%4-2 = -1, which mirrors the
						// marker's local x axis.
						UnityEngine.Vector3 ups = ((float) ((testDir - dirIndex + 4) % 4 - 2)) * UnityEngine.Vector3.up;
						theRot = UnityEngine.Quaternion.LookRotation(looks, ups);
						dirIndex = testDir;
					}
					
					MazeGenerator.pathTransforms[MazeGenerator.Index(theX, theZ)] = this.InstantiateAtXZ(mazeTrans, this.markerTransform, 0, theX, theZ, theRot);
					MazeGenerator.pathTransforms[MazeGenerator.Index(theX, theZ)].Translate(-0.5F, 0, -0.5F);
					// Only straight and turn cells continue the walk, now in dirIndex, which a
					// turn has just updated.
					curGo = true;
				}
				else if (numOutPath == 2)
				{
					toMap = MazeGenerator.path3Way;
					// Junction cells keep their current pathDirection (0 after CreateMaze), which
					// the junction evaluators later add to.
					toDir = MazeGenerator.pathDirection[index];
				}
				else if (numOutPath == 3)
				{
					toMap = MazeGenerator.path4Way;
					toDir = MazeGenerator.pathDirection[index];
				}
				else
				{
					// No way on: a dead end keeps code '0' and its direction, though its orders
					// are still written below.
					toMap = MazeGenerator.pathMap[index];
					toDir = MazeGenerator.pathDirection[index];
				}
				
				MazeGenerator.pathMap[index] = toMap;
				MazeGenerator.pathDirection[index] = toDir;
				MazeGenerator.pathNodeOrder[index] = node;
				MazeGenerator.pathGridOrder[index] = gridOrder;
			}
		}
		
		return ;
	}
	
	/// <summary>
	/// pos is the ground-plane local position of the centre of the cell with the highest x and z.
	/// Example: pos = (4, 0, 4.5) gives spacing 8/8 = 1 in x and 9/9 = 1 in z, so cell (4, 4) sits
	/// at (4, 0, 4.5). All per-cell arrays are reallocated, and the user map, name, color and
	/// shared flag are reloaded from PlayerPrefs with defaults.
	/// </summary>
	public static void Initialize (UnityEngine.Vector3 pos)
	{
		MazeGenerator.oneOverThree = 1.0F / 3.0F;
		MazeGenerator.gridSize = MazeGenerator.gridSizeX * MazeGenerator.gridSizeZ;
		MazeGenerator.gridShiftX = UnityEngine.Mathf.FloorToInt(0.5F * MazeGenerator.gridSizeX);
		// Floor for x and Round for z: with sizes 9 and 10 this gives 4 and 5. x cell centres then
		// fall on whole spacings and z centres on half spacings, matching LocalPositionXZ.
		MazeGenerator.gridShiftZ = UnityEngine.Mathf.RoundToInt(0.5F * MazeGenerator.gridSizeZ);
		MazeGenerator.localGridSpacingX = 2 * pos.x / (MazeGenerator.gridSizeX - 1.0F);
		MazeGenerator.localGridSpacingZ = 2 * pos.z / (MazeGenerator.gridSizeZ - 1.0F);
		MazeGenerator.inverseLocalGridSpacingX = 1.0F / MazeGenerator.localGridSpacingX;
		MazeGenerator.inverseLocalGridSpacingZ = 1.0F / MazeGenerator.localGridSpacingZ;
		MazeGenerator.gridPath = new bool[MazeGenerator.gridSize];
		MazeGenerator.gridEmpty = new bool[MazeGenerator.gridSize];
		MazeGenerator.pathMap = new char[MazeGenerator.gridSize];
		MazeGenerator.pathDirection = new int[MazeGenerator.gridSize];
		MazeGenerator.pathNodeOrder = new int[MazeGenerator.gridSize];
		MazeGenerator.pathGridOrder = new int[MazeGenerator.gridSize];
		MazeGenerator.pathTransforms = new UnityEngine.Transform[MazeGenerator.gridSize];
		MazeGenerator.editorMazeData = new char[MazeGenerator.gridSize];
		MazeGenerator.editorMazeString = UnityEngine.PlayerPrefs.GetString(MazeGenerator.userMazeNameKey, "bbbbbbbbbbbbbbbbebbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbsbbbbbbbbbbbbbbbb");
		MazeGenerator.editorMazeName = UnityEngine.PlayerPrefs.GetString(MazeGenerator.userMazeNameKey + "Name", "unnamed maze");
		// At this point editorGraphics is normally unset, so SetEditorMazeColor only stores the
		// code.
		MazeGenerator.SetEditorMazeColor(UnityEngine.PlayerPrefs.GetString(MazeGenerator.userMazeNameKey + "Color", "aa"));
		MazeGenerator.editorMazeShared = PlayerPrefsX.GetBoolean(MazeGenerator.userMazeNameKey + "Shared");
		MazeGenerator.xSteps = new int[8];
		MazeGenerator.zSteps = new int[8];
		MazeGenerator.xSteps[0] = 1;
		MazeGenerator.zSteps[0] = 0;
		MazeGenerator.xSteps[1] = 0;
		MazeGenerator.zSteps[1] = 1;
		MazeGenerator.xSteps[2] = -1;
		MazeGenerator.zSteps[2] = 0;
		MazeGenerator.xSteps[3] = 0;
		MazeGenerator.zSteps[3] = -1;
		MazeGenerator.xSteps[4] = 1;
		MazeGenerator.zSteps[4] = 1;
		MazeGenerator.xSteps[5] = -1;
		MazeGenerator.zSteps[5] = 1;
		MazeGenerator.xSteps[6] = -1;
		MazeGenerator.zSteps[6] = -1;
		MazeGenerator.xSteps[7] = 1;
		MazeGenerator.zSteps[7] = -1;
	}
	
	public static void CreateMaze (int n)
	{
		MazeGenerator.CreateMaze(MazeGenerator.GetMazeData(n));
	}
	
	/// <summary>
	/// mazeData needs at least gridSize characters. 's' and 'e' are copied into pathMap, every
	/// other cell becomes '0', and every direction is reset to 0; the junction evaluators rely on
	/// that 0 as the start of their signed sums.
	/// </summary>
	public static void CreateMaze (char[] mazeData)
	{
		for (int i = 0; i < MazeGenerator.gridSize; i++)
		{
			MazeGenerator.gridPath[i] = (mazeData[i] == MazeGenerator.pathPath) || (mazeData[i] == MazeGenerator.pathStart) || (mazeData[i] == MazeGenerator.pathEnd);
			MazeGenerator.gridEmpty[i] = mazeData[i] == MazeGenerator.mazeEmpty;
			MazeGenerator.pathDirection[i] = 0;
			
			if ((mazeData[i] == MazeGenerator.pathStart) || (mazeData[i] == MazeGenerator.pathEnd))
			{
				MazeGenerator.pathMap[i] = mazeData[i];
			}
			else
			{
				MazeGenerator.pathMap[i] = MazeGenerator.pathUnevaluated;
			}
		}
		
		// Starts at 1 rather than 0; SetupRoute then adds one per '0' cell it codes.
		MazeGenerator.numPathSquares = 1;
		MazeGenerator.numEndPoints = 0;
		MazeGenerator.gridMelee = new bool[MazeGenerator.gridSize];
		
		// A buildable cell (neither path nor empty) is flagged when any of its eight neighbours,
		// diagonals included, is path.
		for (int i = 0; i < MazeGenerator.gridSize; i++)
		{
			if (MazeGenerator.gridPath[i] || MazeGenerator.gridEmpty[i])
			{
				MazeGenerator.gridMelee[i] = false;
			}
			else
			{
				int xClue = MazeGenerator.GetX(i);
				int zClue = MazeGenerator.GetZ(i);
				
				for (int j = 0; j < 8; j++)
				{
					if (MazeGenerator.OnPath(xClue + MazeGenerator.xSteps[j], zClue + MazeGenerator.zSteps[j]))
					{
						MazeGenerator.gridMelee[i] = true;
						break;
					}
				}
			}
		}
		
		return ;
	}
	
	/// <summary>
	/// Checks the editor map, not gridPath. Returns false when making cell l a path would complete
	/// a 2×2 block of path cells: east+NE+north, north+NW+west, west+SW+south, or south+SE+east all
	/// already being path. Off-grid neighbours count as not path.
	/// </summary>
	public static bool CanBuildPath (int l)
	{
		bool[] samePath = new bool[8];
		int xClue = MazeGenerator.GetX(l);
		int zClue = MazeGenerator.GetZ(l);
		
		for (int i = 0; i < 8; i++)
		{
			samePath[i] = MazeGenerator.InBounds(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i]);
			
			if (samePath[i])
			{
				char neighborType = MazeGenerator.editorMazeData[MazeGenerator.Index(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i])];
				samePath[i] = (neighborType == MazeGenerator.pathPath) || (neighborType == MazeGenerator.pathStart) || (neighborType == MazeGenerator.pathEnd);
			}
		}

		return !((samePath[0] && samePath[4] && samePath[1]) || (samePath[1] && samePath[5] && samePath[2]) || (samePath[2] && samePath[6] && samePath[3]) || (samePath[3] && samePath[7] && samePath[0]));
	}
	
	/// <summary>
	/// True if any in-grid orthogonal neighbour in the editor map is 'p', 's' or 'e'.
	/// </summary>
	public static bool AdjacentPath (int l)
	{
		int xClue = MazeGenerator.GetX(l);
		int zClue = MazeGenerator.GetZ(l);
		
		for (int i = 0; i < 4; i++)
		{
			if (MazeGenerator.InBounds(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i]))
			{
				char neighborType = MazeGenerator.editorMazeData[MazeGenerator.Index(xClue + MazeGenerator.xSteps[i], zClue + MazeGenerator.zSteps[i])];
				
				if ((neighborType == MazeGenerator.pathPath) || (neighborType == MazeGenerator.pathStart) || (neighborType == MazeGenerator.pathEnd))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Placing a start first turns every existing start into plain path, updating graphics for
	/// each, so the map keeps at most one start. Those conversions bypass the mazeWasEdited check,
	/// which only compares cell l. editorGraphics must be set.
	/// </summary>
	public static void EditorApplyChange (int l, char gridType)
	{
		if (gridType == MazeGenerator.pathStart)
		{
			for (int i = 0; i < MazeGenerator.gridSize; i++)
			{
				if (MazeGenerator.editorMazeData[i] == MazeGenerator.pathStart)
				{
					MazeGenerator.editorMazeData[i] = MazeGenerator.pathPath;
					MazeGenerator.editorGraphics.ChangeAtIndex(i, MazeGenerator.pathPath);
				}
			}
		}
		
		if (!MazeGenerator.mazeWasEdited)
		{
			MazeGenerator.mazeWasEdited = MazeGenerator.editorMazeData[l] != gridType;
		}
		
		MazeGenerator.editorMazeData[l] = gridType;
		MazeGenerator.editorGraphics.ChangeAtIndex(l, gridType);
		return ;
	}
	
	public static void EditorResetMaze (char gridType)
	{
		for (int i = 0; i < MazeGenerator.gridSize; i++)
		{
			// Start cells are skipped so the reset keeps the start; cells already of gridType are
			// skipped so they neither touch graphics nor set mazeWasEdited.
			if ((MazeGenerator.editorMazeData[i] != MazeGenerator.pathStart) && ((MazeGenerator.editorMazeData[i] != gridType)))
			{
				MazeGenerator.EditorApplyChange(i, gridType);
			}
		}
		
		return ;
	}
	
	/// <summary>
	/// The baseline is taken from the stored string before SaveLoadedMaze replaces it. The new map
	/// is then read back, and only cells that differ go through EditorApplyChange, so graphics
	/// update cell by cell. The loaded maze is saved as shared.
	/// </summary>
	public static void LoadMazeInfo (string newMap, string newName, string newColor)
	{
		MazeGenerator.editorMazeData = MazeGenerator.GetMazeData(MazeGenerator.userMazeIndex);
		MazeGenerator.SaveLoadedMaze(newMap, newName, newColor, true);
		char[] reloadData = MazeGenerator.GetMazeData(MazeGenerator.userMazeIndex);
		
		for (int i = 0; i < MazeGenerator.gridSize; i++)
		{
			char reloadChar = reloadData[i];
			
			if (MazeGenerator.editorMazeData[i] != reloadChar)
			{
				MazeGenerator.EditorApplyChange(i, reloadChar);
			}
		}
		
		MazeGenerator.EditorApplyColor(newColor);
		return ;
	}
	
	public static void EditorApplyColor (string colorCode)
	{
		MazeGenerator.SetEditorMazeColor(colorCode);
		MazeGenerator.editorGraphics.SetMaterialColors(colorCode);
		return ;
	}
	
	public static int GetX (UnityEngine.Vector3 pos)
	{
		// Rounds to the nearest whole spacing, then clamps to -gridShiftX..gridSizeX-gridShiftX-1
		// (-4..4). Example: with spacing 1, x = 0.4 gives 0 and x = 9 gives 4.
		int colInd = UnityEngine.Mathf.RoundToInt(pos.x * MazeGenerator.inverseLocalGridSpacingX);
		return UnityEngine.Mathf.Clamp(colInd, 0 - MazeGenerator.gridShiftX, MazeGenerator.gridSizeX - MazeGenerator.gridShiftX - 1);
	}
	
	public static int GetZ (UnityEngine.Vector3 pos)
	{
		// Floors rather than rounds, because z cell centres sit at half spacings. Example: with
		// spacing 1, z = 0.3 or 0.9 gives row 0, whose centre is 0.5; the result is clamped to
		// -5..4.
		int rowInd = UnityEngine.Mathf.FloorToInt(pos.z * MazeGenerator.inverseLocalGridSpacingZ);
		return UnityEngine.Mathf.Clamp(rowInd, 0 - MazeGenerator.gridShiftZ, MazeGenerator.gridSizeZ - MazeGenerator.gridShiftZ - 1);
	}
	
	public static int GetX (int index)
	{
		// Inverse of Index for in-range input: 49 % 9 - 4 = 0, and GetZ gives 49 / 9 - 5 = 0.
		return index % MazeGenerator.gridSizeX - MazeGenerator.gridShiftX;
	}
	
	public static int GetZ (int index)
	{
		return index / MazeGenerator.gridSizeX - MazeGenerator.gridShiftZ;
	}
	
	public static UnityEngine.Vector3 LocalPositionXZ (int indX, int indZ)
	{
		// x centres sit at whole spacings and z centres at half spacings, which matches the
		// rounding in GetX and the flooring in GetZ.
		float localX = indX * MazeGenerator.localGridSpacingX;
		float localZ = (indZ + 0.5F) * MazeGenerator.localGridSpacingZ;
		return new UnityEngine.Vector3(localX, 0, localZ);
	}
	
	public static UnityEngine.Vector3 LocalPositionXZ (int index)
	{
		int xInd = MazeGenerator.GetX(index);
		int zInd = MazeGenerator.GetZ(index);
		return MazeGenerator.LocalPositionXZ(xInd, zInd);
	}
	
	public static int Index (int indX, int indZ)
	{
		// Row-major with rows of gridSizeX. Example: Index(0, 0) = 0 + 4 + 9·5 = 49. There is no
		// bounds check, so callers test InBounds or OnPath first.
		return indX + MazeGenerator.gridShiftX + MazeGenerator.gridSizeX * (indZ + MazeGenerator.gridShiftZ);
	}
	
	public static int Index (UnityEngine.Vector3 pos)
	{
		int colInd = MazeGenerator.GetX(pos);
		int rowInd = MazeGenerator.GetZ(pos);
		return MazeGenerator.Index(colInd, rowInd);
	}
	
	public static UnityEngine.Quaternion StartRotations (int dirIndex)
	{
		UnityEngine.Quaternion startRot = default(UnityEngine.Quaternion);

		// Faces the rotation opposite to the given direction: east looks along -x, north along -z,
		// west along +x and south along +z. Any other value falls back to the east case.
		startRot = dirIndex == MazeGenerator.pathEast ? UnityEngine.Quaternion.LookRotation(-UnityEngine.Vector3.right) : (dirIndex == MazeGenerator.pathNorth ? UnityEngine.Quaternion.LookRotation(-UnityEngine.Vector3.forward) : (dirIndex == MazeGenerator.pathWest ? UnityEngine.Quaternion.LookRotation(UnityEngine.Vector3.right) : (dirIndex == MazeGenerator.pathSouth ? UnityEngine.Quaternion.LookRotation(UnityEngine.Vector3.forward) : UnityEngine.Quaternion.LookRotation(-UnityEngine.Vector3.right))));
		return startRot;
	}
	
	public static bool OnPath (int xIndex, int zIndex)
	{
		// The && short-circuits, so gridPath is read only for in-grid coordinates.
		return MazeGenerator.InBounds(xIndex, zIndex) && MazeGenerator.gridPath[MazeGenerator.Index(xIndex, zIndex)];
	}
	
	public static bool InBounds (int xIndex, int zIndex)
	{
		bool inBounds = MazeGenerator.EastInBounds(xIndex);
		
		if (inBounds)
		{
			inBounds = MazeGenerator.WestInBounds(xIndex);
		}
		
		if (inBounds)
		{
			inBounds = MazeGenerator.NorthInBounds(zIndex);
		}
		
		if (inBounds)
		{
			inBounds = MazeGenerator.SouthInBounds(zIndex);
		}
		
		return inBounds;
	}
	
	public static bool NorthInBounds (int n)
	{
		// With the sizes 9 and 10 the allowed ranges are x in -4..4 and z in -5..4; each test
		// checks one side only.
		return n < MazeGenerator.gridSizeZ - MazeGenerator.gridShiftZ;
	}
	
	public static bool EastInBounds (int n)
	{
		return n < MazeGenerator.gridSizeX - MazeGenerator.gridShiftX;
	}
	
	public static bool SouthInBounds (int n)
	{
		return n >= 0 - MazeGenerator.gridShiftZ;
	}
	
	public static bool WestInBounds (int n)
	{
		return n >= 0 - MazeGenerator.gridShiftX;
	}
	
	public static char[] GetMazeData (int n)
	{
		return MazeGenerator.ConvertStringToMaze(MazeGenerator.GetMazeString(n));
	}
	
	/// <summary>
	/// Unknown indices give a map of all 'b', with no path at all. The user index returns
	/// editorMazeString as stored, whatever its length.
	/// </summary>
	public static string GetMazeString (int n)
	{
		string mazeString = null;
		
		if (n == MazeGenerator.easyMazeIndex)
		{
			mazeString = "bbbbbbbbbbpppbpppbbpbpbpbpbbpbpbpbpbbebpppbpbbbbbbbbpbbsbpppbpbbpbpbpbpbbpppbpppbbbbbbbbbb";
		}
		else if (n == MazeGenerator.normalMazeIndex)
		{
			mazeString = "bbbbbbbbbbpppbbbebbpbpbbbpbbpbpbpppbbpbpbpbbbbpbpbpppbbpbpbbbpbbpbpbbbpbbsbpppppbbbbbbbbbb";
		}
		else if (n == MazeGenerator.hardMazeIndex)
		{
			mazeString = "bbbbbbbbbbbppppebbbbpbbbbbbbbpbpppbbbbpbpbpbbbbpbpbpbbbbpppbpbbbbbbbbpbbbbsppppbbbbbbbbbbb";
		}
		else if (n == MazeGenerator.impossibleMazeIndex)
		{
			mazeString = "nnnbbbbbbnnnbpppebnnnbpbbbbnnnbpbnnnnbnbpbnnnnnnbpbnbnnnnbpbnnnbbbbpbnnnbspppbnnnbbbbbbnnn";
		}
		else if (n == MazeGenerator.tutorialMazeIndex)
		{
			mazeString = "bbbbbbbbbbpppbpppbbpbpbpbpbbpbpbpbpbbebpppbpbbbbbbbbpbbsbpppbpbbpbpbpbpbbpppbpppbbbbbbbbbb";
		}
		else if (n == MazeGenerator.userMazeIndex)
		{
			mazeString = MazeGenerator.editorMazeString;
		}
		else
		{
			mazeString = "bbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbb";
		}
		
		return mazeString;
	}
	
	public static string GetMazeName (int n)
	{
		string mazeName = null;
		
		if (n == MazeGenerator.easyMazeIndex)
		{
			mazeName = "Easy Maze";
		}
		else if (n == MazeGenerator.normalMazeIndex)
		{
			mazeName = "Normal Maze";
		}
		else if (n == MazeGenerator.hardMazeIndex)
		{
			mazeName = "Hard Maze";
		}
		else if (n == MazeGenerator.impossibleMazeIndex)
		{
			mazeName = "Impossible Maze";
		}
		else if (n == MazeGenerator.tutorialMazeIndex)
		{
			mazeName = "Tutorial Maze";
		}
		else if (n == MazeGenerator.userMazeIndex)
		{
			mazeName = MazeGenerator.editorMazeName;
		}
		else
		{
			mazeName = "unnamed maze";
		}
		
		return mazeName;
	}
	
	public static bool IsReservedMap (string map)
	{
		// Compares against the built-in maps of the easy, normal, hard, impossible and tutorial
		// indices; the user map is not included.
		return (((map == MazeGenerator.GetMazeString(MazeGenerator.easyMazeIndex)) || (map == MazeGenerator.GetMazeString(MazeGenerator.normalMazeIndex)) || (map == MazeGenerator.GetMazeString(MazeGenerator.hardMazeIndex)) || (map == MazeGenerator.GetMazeString(MazeGenerator.impossibleMazeIndex)) || (map == MazeGenerator.GetMazeString(MazeGenerator.tutorialMazeIndex)))) ? true : false;
	}
	
	/// <summary>
	/// Copies characters one for one without checking length or codes.
	/// </summary>
	public static char[] ConvertStringToMaze (string mapString)
	{
		UnityScript.Lang.Array dataList = new UnityScript.Lang.Array();
		
		foreach (char dataCharacter in mapString)
		{
			dataList.Add(dataCharacter);
		}
		
		return ((char[]) dataList.ToBuiltin(typeof(char)));
	}
	
	public static string ConvertMazeToString (char[] charData)
	{
		StringBuilder dataBuilder = new StringBuilder();
		
		for (int i = 0; i < charData.Length; i++)
		{
			dataBuilder.Append(charData[i]);
		}
		
		return dataBuilder.ToString();
	}
	
	/// <summary>
	/// An edited map is saved under the default name and marked unshared; an unedited one keeps its
	/// current name and shared flag.
	/// </summary>
	public static void SaveEditorMaze ()
	{
		string mazeName = null;
		bool mazeShared;
		
		if (MazeGenerator.mazeWasEdited)
		{
			mazeName = "unnamed maze";
			mazeShared = false;
		}
		else
		{
			mazeName = MazeGenerator.editorMazeName;
			mazeShared = MazeGenerator.editorMazeShared;
		}
		
		MazeGenerator.SaveLoadedMaze(MazeGenerator.ConvertMazeToString(MazeGenerator.editorMazeData), mazeName, MazeGenerator.editorMazeColor, mazeShared);
		return ;
	}
	
	public static void SaveLoadedMaze (string mazeMap, string mazeName, string mazeColor, bool mazeShared)
	{
		// Writes the map only when it differs from the stored one. In that case the "custom" +
		// "Unlimited" int pref is also set to 0, while an unchanged map leaves it as is. Name,
		// color and shared flag are always written.
		if (MazeGenerator.editorMazeString != mazeMap)
		{
			MazeGenerator.editorMazeString = mazeMap;
			UnityEngine.PlayerPrefs.SetString(MazeGenerator.userMazeNameKey, mazeMap);
			UnityEngine.PlayerPrefs.SetInt("custom" + "Unlimited", 0);
		}
		
		MazeGenerator.editorMazeName = mazeName;
		UnityEngine.PlayerPrefs.SetString(MazeGenerator.userMazeNameKey + "Name", mazeName);
		MazeGenerator.SetEditorMazeColor(mazeColor);
		UnityEngine.PlayerPrefs.SetString(MazeGenerator.userMazeNameKey + "Color", mazeColor);
		MazeGenerator.SaveEditorMazeSharedStatus(mazeShared);
		return ;
	}
	
	public static void SaveEditorMazeSharedStatus (bool mazeShared)
	{
		MazeGenerator.editorMazeShared = mazeShared;
		PlayerPrefsX.SetBoolean(MazeGenerator.userMazeNameKey + "Shared", mazeShared);
		return ;
	}
	
	/// <summary>
	/// The string is always stored. Colors are applied only when editorGraphics, mg and
	/// menuControllerScript.mc are all present and the code has exactly two characters. The second
	/// character (the build color) tints the user maze's menu button and the editor background.
	/// </summary>
	public static void SetEditorMazeColor (string colorStr)
	{
		MazeGenerator.editorMazeColor = colorStr;

		if ((MazeGenerator.editorGraphics) && (MazeGenerator.mg) && (menuControllerScript.mc) && colorStr.Length == 2)
		{
			UnityEngine.Color thisColor = MazeGenerator.GetColorFromCode(colorStr[1]);
			MazeGenerator.SetMazeColorScheme(MazeGenerator.NormalizeColor(thisColor), menuControllerScript.mc.mazeMenus[MazeGenerator.userMazeIndex], MazeGenerator.editorGraphics.bkgMaterial);
		}
		
		return ;
	}
	
	/// <summary>
	/// Sets the button and the specular color to col, and the main color to its complement with the
	/// material's old alpha kept. Example: col (0.8, 0.2, 0.4) gives _Color (0.2, 0.8, 0.6).
	/// </summary>
	public static void SetMazeColorScheme (UnityEngine.Color col, menuButtonScript but, UnityEngine.Material mat)
	{
		but.mainColor = col;
		mat.SetColor("_SpecColor", col);
		UnityEngine.Color newCol = UnityEngine.Color.white - col;
		newCol.a = mat.GetColor("_Color").a;
		mat.SetColor("_Color", newCol);
		return ;
	}
	
	public static UnityEngine.Color NormalizeColor (UnityEngine.Color origColor)
	{
 	    // Each channel of the unit RGB vector goes through f(c) = a·c² + b·c, with f(0) = 0 and
 	    // f(1) = 1, so a pure primary keeps full strength. Any gray normalizes to 1/√3 per channel
 	    // and so comes out at colorLevel; alpha is passed through.
 	    UnityEngine.Vector3 newColorVector = new UnityEngine.Vector3(origColor[0], origColor[1], origColor[2]);
 	    newColorVector.Normalize();
 	    // This equation finds a and b coefficients such that 
 	    // a*X*X + b*X = level, a + b = 1
 	    float root3Inv = 1.0F / UnityEngine.Mathf.Sqrt(3.0F);
 	    // With colorLevel 0.8: r ≈ 0.5774, a ≈ 0.2226 / (0.5774·(-0.4226)) ≈ -0.912 and b ≈ 1.912.
 	    float coeffA = (MazeGenerator.colorLevel - root3Inv) / (root3Inv * (root3Inv - 1.0F));
 	    float coeffB = 1 - coeffA;
 	    UnityEngine.Vector3 brightColorVector = coeffA * UnityEngine.Vector3.Scale(newColorVector, newColorVector) + coeffB * newColorVector;
 	    UnityEngine.Color mixColor = new UnityEngine.Color(brightColorVector[0], brightColorVector[1], brightColorVector[2], origColor[3]);
 	    return mixColor;
	}
	
	/// <summary>
	/// Scales RGB so the largest channel becomes 1, with alpha kept; near-zero colors are left as
	/// they are. Example: (0.2, 0.4, 0.1) has largest channel 0.4, so it is multiplied by 2.5 to
	/// give (0.5, 1, 0.25). Starting origMax at -1 makes the first channel always count.
	/// </summary>
	public static UnityEngine.Color BrightenColor (UnityEngine.Color origColor)
	{
		float origMax = -1.0F;
		int i;
		
		for (i = 0; i < 3; i++)
		{
			if (!(origColor[i] <= origMax))
			{
				origMax = origColor[i];
			}
		}
		
		float multBack = 1.0F;
		
		if (!UnityEngine.Mathf.Approximately(0, origMax))
		{
			multBack = 1.0F / origMax;
		}
		
		UnityEngine.Color newColor = new UnityEngine.Color(multBack * origColor[0], multBack * origColor[1], multBack * origColor[2], origColor[3]);

		if (UnityEngine.Application.isEditor)
		{
			UnityEngine.Debug.Log("Method BrightenColor (): Original color " + origColor.ToString() + ", New color " + newColor.ToString());
		}
		
		return newColor;
	}
	
	/// <summary>
	/// Turns into an end every 'p' cell that has exactly one orthogonal path or start neighbour and
	/// no end neighbour. The scan reads editorMazeData as it changes it, so a cell later in index
	/// order next to a newly made end sees numEnd = 1 and stays path.
	/// </summary>
	public static void RepairMazeEnds ()
	{
		for (int i = 0; i < MazeGenerator.gridSize; i++)
		{
			if (MazeGenerator.editorMazeData[i] == MazeGenerator.pathPath)
			{
				int xClue = MazeGenerator.GetX(i);
				int zClue = MazeGenerator.GetZ(i);
				int numPath = 0;
				int numEnd = 0;
				
				for (int j = 0; j < 4; j++)
				{
					if (MazeGenerator.InBounds(xClue + MazeGenerator.xSteps[j], zClue + MazeGenerator.zSteps[j]))
					{
						char neighborType = MazeGenerator.editorMazeData[MazeGenerator.Index(xClue + MazeGenerator.xSteps[j], zClue + MazeGenerator.zSteps[j])];
						
						if ((neighborType == MazeGenerator.pathPath) || (neighborType == MazeGenerator.pathStart))
						{
							numPath = numPath + 1;
						}
						else if (neighborType == MazeGenerator.pathEnd)
						{
							numEnd = numEnd + 1;
						}
					}
				}
				
				if (numPath == 1 && numEnd == 0)
				{
					MazeGenerator.EditorApplyChange(i, MazeGenerator.pathEnd);
				}
			}
		}
		
		return ;
	}
	
	public static UnityEngine.Color GetColorFromCode (char colCode)
	{
		UnityEngine.Color chosenColor = default(UnityEngine.Color);
		
		if (MazeGenerator.mg)
		{
			// Without a registered instance there are no colors to read, so gray is returned.
			chosenColor = MazeGenerator.mg.mazeColors[MazeGenerator.ColorCodeCharToInt(colCode)];
		}
		else
		{
			chosenColor = UnityEngine.Color.gray;
		}
		
		return chosenColor;
	}
	
	/// <summary>
	/// 0..7 map to "a".."h"; any other value falls back to "a".
	/// </summary>
	public static string ColorCodeIntToStr (int intCol)
	{
		string theStr = null;
		
		if (intCol == 0)
		{
			theStr = "a";
		}
		else if (intCol == 1)
		{
			theStr = "b";
		}
		else if (intCol == 2)
		{
			theStr = "c";
		}
		else if (intCol == 3)
		{
			theStr = "d";
		}
		else if (intCol == 4)
		{
			theStr = "e";
		}
		else if (intCol == 5)
		{
			theStr = "f";
		}
		else if (intCol == 6)
		{
			theStr = "g";
		}
		else if (intCol == 7)
		{
			theStr = "h";
		}
		else
		{
			theStr = "a";
		}
		
		return theStr;
	}
	
	/// <summary>
	/// 'a'..'h' map to 0..7; any other character falls back to 0, the same fallback as
	/// ColorCodeIntToStr.
	/// </summary>
	public static int ColorCodeCharToInt (char colCode)
	{
		int retVal = default(int);
		
		if (colCode == "a"[0])
		{
			retVal = 0;
		}
		else if (colCode == "b"[0])
		{
			retVal = 1;
		}
		else if (colCode == "c"[0])
		{
			retVal = 2;
		}
		else if (colCode == "d"[0])
		{
			retVal = 3;
		}
		else if (colCode == "e"[0])
		{
			retVal = 4;
		}
		else if (colCode == "f"[0])
		{
			retVal = 5;
		}
		else if (colCode == "g"[0])
		{
			retVal = 6;
		}
		else if (colCode == "h"[0])
		{
			retVal = 7;
		}
		else
		{
			retVal = 0;
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Only the user maze is scaled, and only once numEndPoints is non-zero:
	/// m·(pathSquares/endPoints)^n. Example with m = 0.42222 and n = 0.33333: 41 squares and 2 ends
	/// give 20.5^(1/3) ≈ 2.737, times m ≈ 1.156. Built-in mazes always get 1.
	/// </summary>
	public static float MazeLengthDifficulty (int curMazeIndex)
	{
		float lengthScale = 1.0F;
		
		if (curMazeIndex == MazeGenerator.userMazeIndex)
		{
			if (MazeGenerator.numEndPoints != 0)
			{
				float pathSquareCount = MazeGenerator.numPathSquares;
				float endPointCount = MazeGenerator.numEndPoints;
				lengthScale = MazeGenerator.mazeDiff_m * UnityEngine.Mathf.Pow(pathSquareCount / endPointCount, MazeGenerator.mazeDiff_n);
			}
		}
		
		return lengthScale;
	}
}
