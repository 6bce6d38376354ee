/*
 * Builds and runs an animated title screen. Start loads settings and lands into the static
 * ApplicationModel state on first entry, then DisplayBlocks builds a block terrain from the
 * selected land's height map. It places a guardian on a tallest block and a player robot
 * elsewhere, then scatters trees, rocks, robots and meanies, all starting hidden. FixedUpdate
 * rebuilds the scene when the selected land changes, fades the hidden objects in on staggered
 * timers and moves the camera around the four corner blocks. Update drives sign-in, syncs the
 * settings toggles and turns taps or Escape into closing a menu, changing scene or quitting.
 * ShowMenu and CloseMenu slide the menu panels in and out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class Setup_Title : MonoBehaviour {

	#region *** PUBLIC DECLARATIONS ***

	public AudioClip acTitleMusic;
	public AudioClip acTap;

	public Text uiLandNumber;
	/// <summary>
	/// Land number the scene was last built for. FixedUpdate compares it with
	/// ApplicationModel.LandSelected and rebuilds on any difference. Because it starts at 0, the
	/// first tick after Start rebuilds the map once more unless the selected land is 0.
	/// </summary>
	private int currentLandNumber = 0;

	public Texture2D Heightmap;
	public Material sky1;
	public Material sky2;
	public Material sky3;
	public Material sky4;
	
	public Color sky1Color;
	public Color sky2Color;
	public Color sky3Color;
	public Color sky4Color;

	public Light SunLight;
	public Light MoonLight;

	public Button btnViewLeaderboard;
	public Text txtViewLeaderBoard;
	public Text txtSignIn;

	// Settings
	public bool             SettingsMenuChanged = false;
	public Canvas           canvas;
	public Toggle           tgGraphicsHigh;
	public Toggle           tgGraphicsLow;
	public Toggle           tgAudio;

	public Animator         animSettingsMenu;
	public Animator         animAchievementsMenu;
	public Animator         animInstructionsMenu;
	public Animator         animCreditsMenu;
	public Animator         animEnemiesMenu;
	public Animator         animIconsMenu;
		
	private bool ShowingMenu;
	/// <summary>
	/// Code of the open menu, using the same 1 to 6 codes as ShowMenu; -1 means none has been
	/// opened. CloseMenu does not reset it, so ShowingMenu is the flag that says whether a menu is
	/// actually open.
	/// </summary>
	private int  MenuShown = -1;
	public Text uiScreenTitle;
	public Text uiTapTitle;
	public Text uiByTitle;
	public Text uiCopyrightTitle;
	public GameObject PlayButton;
	
	public Transform block;
	public Transform tree;
	public Transform guardian;
	public Transform robot;
	public Transform robot_empty;
	public Transform meanie;
	public Transform rock;

	System.Random rnd = new System.Random();
	/// <summary>
	/// Reads and writes the shared ApplicationModel.LandSelected directly, so setting it from
	/// elsewhere triggers the rebuild in FixedUpdate.
	/// </summary>
	public int LevelNumber { get { return ApplicationModel.LandSelected; } set { ApplicationModel.LandSelected = value; } }
	List<Block> colBlocks = new List<Block>();
	List<Tree> colTrees = new List<Tree>();
	List<Rock> colRocks = new List<Rock>();
	List<Meanie> colMeanies = new List<Meanie>();
	public List<Robot> colRobots = new List<Robot>();
	public Guardian Guardian = new Guardian();

	/// <summary>
	/// Block the guardian stands on. Its top surface plus 0.5 also sets the camera's flight height
	/// and its look-at height.
	/// </summary>
	private Block GuardianStartingBlock;
	/// <summary>
	/// The four corner blocks are found in DisplayBlocks and used as the waypoints of the camera's
	/// circuit.
	/// </summary>
	private Block blBottomLeft;
	private Block blBottomRight;
	private Block blTopLeft;
	private Block blTopRight;
	private Block blCurrent;
	private Block blDestination;
	/// <summary>
	/// Ends of the current camera leg. They are only set in SetCameraDestination and stay
	/// Vector3.zero until its first call.
	/// </summary>
	private Vector3 vtOrigin;
	private Vector3 vtDestination;
	private float TimeLerpStarted;
	private bool StartingUp;

	public bool PlaySelected = false;
	public bool ModeChanged = false;
	public float LevelWidth;
	public float LevelHeight;
	private bool PlayerFaded = false;
	private bool GuardianFaded = false;

	/// <summary>
	/// Index of the next object of each kind to fade in. Each kind advances on its own timer, so
	/// the kinds appear in parallel.
	/// </summary>
	private int treeFadeIndex = 0;
	private int rockFadeIndex = 0;
	private int robotFadeIndex = 0;
	private int meanieFadeIndex = 0;
	/// <summary>
	/// Shared timer for both the player robot and the guardian fade-ins; the other four timers each
	/// belong to one object kind.
	/// </summary>
	private float TimeStartedFade;
	private float TreeTimeStartedFade;
	private float RockTimeStartedFade;
	private float RobotTimeStartedFade;
	private float MeanieTimeStartedFade;

	/// <summary>
	/// One-shot request, set in Start and consumed by the next Update, to sign in to Google Play
	/// Games silently.
	/// </summary>
	private bool TryToSignIn;

	#endregion

	#region *** PROPERTIES ***

	/// <summary>
	/// Colours of the first block ever instantiated, captured once and never overwritten
	/// afterwards.
	/// </summary>
	private List<ItemColour> Block_OriginalColours { get; set; }

	#endregion

	#region *** START/UPDATE ***

	/// <summary>
	/// Plays the looping title music, performs one-time initialisation and builds the first scene.
	/// </summary>
	void Start () {

		Assets.Scripts.Utilities.PlaySound(acTitleMusic, true);
		StartingUp = true;

		// ApplicationModel is static, so this block runs only on the first entry to the title
		// screen. Returning from other scenes skips reading the settings again.
		if (ApplicationModel.AlreadyReadSettings == false) {
			Assets.Scripts.Utilities.StopScreenDim ();
			ApplicationModel.SetSkyboxes (sky1, sky2, sky3, sky4);
			ApplicationModel.SetSkyboxColors(sky1Color, sky2Color, sky3Color, sky4Color);

			ApplicationModel.ReadSettings ();
			ApplicationModel.UpdateGraphicsSettings ();
			// LandSelected is forced to 1 only when the land list is loaded here for the first
			// time; otherwise the player's last choice is kept.
			if (ApplicationModel.AlreadyReadWorlds == false) {
				ApplicationModel.ReadWorldLandNames ();
				ApplicationModel.ReadLands ();
				ApplicationModel.LandSelected = 1;
			}
		}

		// Auto sign-in is only queued when the player is not signed in now but was signed in
		// before.
		if(ApplicationModel.GPSSignedIn == false)
		{
			ApplicationModel.GPSAchievements = new Achievements();

			// Automatically sign into GPS
			if(ApplicationModel.WasSignedIntoGPS == true)
			{
				TryToSignIn = true;
			}
			else
			{
				TryToSignIn = false;
			}
		}

		Assets.Scripts.Utilities.SetupLightTime(SunLight, MoonLight);
		ShowingMenu = false;
		MenuShown = -1;
		PlaySelected = false;
		ModeChanged = true;
		treeFadeIndex = 0;
		PlayerFaded = false;
		GuardianFaded = false;

		// If the heightmap hasn't been generated, create it
		if(ApplicationModel.HeightMapGenerated == false)
		{
			// The height map is generated once per application run and then reused on every return
			// to the title screen.
			ApplicationModel.InitHeightMap(Heightmap, (int)LevelHeight, (int)LevelWidth, 1);
			ApplicationModel.HeightMapTexture = Heightmap;
			ApplicationModel.SetupHeightMap(ApplicationModel.LandSelected, (int)LevelHeight, (int)LevelWidth);
		}

		// Must follow the height-map setup, because it reads ApplicationModel.HeightMap for every
		// cell.
		DisplayBlocks ();

		Assets.Scripts.Utilities.UpdateSkyboxColours(Camera.main);

		ApplicationModel.TitleLoaded = true;
	}

	/// <summary>
	/// Rebuilds the whole title scene. It destroys the old objects and creates one block per cell,
	/// then picks the guardian's block and a player robot block, finds the corners and places the
	/// scattered objects. Finally it resets every fade timer and index so FixedUpdate replays the
	/// fade-in.
	/// </summary>
	void DisplayBlocks()
	{
		// Remove all current blocks
		if(colBlocks.Count > 0)
		{
			for(int i = 0; i < colBlocks.Count; i++)
			{
				Destroy(colBlocks[i].BlockTransform.gameObject);
			}
		}
		// The list is cleared even when it was empty. The destroyed GameObjects go away at the end
		// of the frame, but the list must no longer refer to them.
		colBlocks.Clear ();


		// Iteration order is column then row, so colBlocks[0] is the block at x 0, z 0, which the
		// corner search relies on.
		float curBlockHeight = 0;
		for (int iColumn = 0; iColumn < (int)LevelWidth; iColumn++) 
		{
			for (int iRow = 0; iRow < (int)LevelHeight; iRow++) 
			{
				
				
				// Retrieve the pixel value for the current map position
				curBlockHeight = ApplicationModel.HeightMap[0, iColumn, iRow];

				// The centre y is half the height so the stretched block rests on y 0. For
				// example, height 3 gives centre y 1.5 with its top at 3.
				colBlocks.Add(new Block(){Position = new Vector3(iColumn, 0 + curBlockHeight/2, iRow), Height = curBlockHeight});
			}
		}
		
		Transform objBlockTransform = null;
		for (int i = 0; i < colBlocks.Count; i++)
		{
			// This is the prefab itself, not a copy. Its scale is changed before each Instantiate,
			// the clone inherits it, and the prefab keeps the last block's scale.
			Transform blockTemp = block;
			blockTemp.transform.localScale = new Vector3(1, colBlocks[i].Height, 1);
			
			objBlockTransform = (Transform)Instantiate(blockTemp, colBlocks[i].Position, Quaternion.identity);
			objBlockTransform.name = "x" + colBlocks[i].Position.x + "y" + colBlocks[i].Position.y + "z" + colBlocks[i].Position.z;
			colBlocks[i].BlockTransform = objBlockTransform;
			
			// Store the original colour of the block
			if(Block_OriginalColours == null) Block_OriginalColours = GetColours(objBlockTransform);
		}

		// Find blocks where the height is the greatest
		List<Block> tallBlocks = colBlocks.Where (m => m.Position.y == colBlocks.Max (a => a.Position.y)).ToList ();
		// Comparing centre y is the same as comparing heights, since y is height/2. Ties between
		// equally tall blocks are broken at random.
		GuardianStartingBlock = tallBlocks[rnd.Next(0, tallBlocks.Count)];

		// Remove all current robots
		if(colRobots.Count > 0)
		{
			for(int i = 0; i < colRobots.Count; i++)
			{
				Destroy(colRobots[i].BlockTransform.gameObject);
			}
		}
		colRobots.Clear ();

		// The filtered list has Count-1 entries, and Next's upper bound is exclusive, so the index
		// runs from 0 to Count-2 and always lands in range.
		Block otherBlock = colBlocks.Where (a => a != GuardianStartingBlock).ToList() [rnd.Next (0, colBlocks.Count - 1)];
		Vector3 robotPos = new Vector3 (otherBlock.Position.x, otherBlock.Position.y + otherBlock.Height / 2, otherBlock.Position.z);

		Transform newRobot = (Transform)Instantiate(robot, robotPos, Quaternion.identity);
		newRobot.name = "robot_x" + robotPos.x + "y" + robotPos.y + "z" + robotPos.z;
		// The player robot is always added first, so colRobots[0] is the one FixedUpdate fades
		// separately. Empty robots from GenerateObject follow it.
		colRobots.Add(new Robot(0){Occupied=true, BlockTransform = newRobot, Selected=false});
		// Every placed object starts hidden; the staggered fade-in in FixedUpdate reveals it.
		colRobots[colRobots.Count - 1].ResetObjectToHidden();



		// Guardian 

		// Remove the current guardian
		if(Guardian.BlockTransform != null)
		{
			Destroy(Guardian.BlockTransform.gameObject);
		}
		Guardian = null;

		Vector3 guardianPos = new Vector3 (GuardianStartingBlock.Position.x, GuardianStartingBlock.Position.y + GuardianStartingBlock.Height / 2, GuardianStartingBlock.Position.z);
		Transform newGuardian = (Transform)Instantiate(guardian, guardianPos, Quaternion.identity);
		newGuardian.name = "Guardian";

		// The guardian is recreated rather than reused, so its state, including Absorbed, starts
		// fresh for each land.
		Guardian = new Guardian ();
		Guardian.Position = guardianPos;
		Guardian.BlockTransform = newGuardian;
		Guardian.ResetObjectToHidden ();


		// With x as column and z as row on a W×H grid, the corners come out as bottom-left (0,0),
		// bottom-right (W-1,0), top-left (0,H-1) and top-right (W-1,H-1).
		blBottomLeft = colBlocks[0];
		blBottomRight = colBlocks.Where (a => a.BlockTransform.position.z == blBottomLeft.BlockTransform.position.z).OrderByDescending (b => b.Position.x).ToList () [0];
		blTopLeft = colBlocks.Where (a => a.BlockTransform.position.x == blBottomLeft.BlockTransform.position.x).OrderByDescending (b => b.Position.z).ToList () [0];
		blTopRight = colBlocks.Where (a => a.BlockTransform.position.x == blBottomRight.BlockTransform.position.x).OrderByDescending (b => b.Position.z).ToList () [0];

		// Only the corner pointers are reset here. A camera leg already in progress keeps its old
		// end points until it arrives, then SetCameraDestination continues from the top-right
		// corner.
		ResetCamera ();

		if(colTrees.Count > 0)
		{
			for(int i = 0; i < colTrees.Count; i++)
			{
				Destroy (colTrees[i].BlockTransform.gameObject);
			}
		}

		if(colRocks.Count > 0)
		{
			for(int i = 0; i < colRocks.Count; i++)
			{
				Destroy (colRocks[i].BlockTransform.gameObject);
			}
		}

		if(colMeanies.Count > 0)
		{
			for(int i = 0; i < colMeanies.Count; i++)
			{
				Destroy (colMeanies[i].BlockTransform.gameObject);
			}
		}
		
		colTrees.Clear ();
		colRocks.Clear ();
		colMeanies.Clear ();

		// The order matters. Each call recomputes the empty blocks, so rocks only use blocks left
		// free by trees, robots those left by rocks, and so on; the robot and guardian placed
		// above are already excluded.
		GenerateObject (tree, 1);
		GenerateObject (rock, 2);
		GenerateObject (robot_empty, 3);
		GenerateObject (meanie, 4);

		// Seeding the timers with Time.time instead of 0 means that, once the game has run past
		// the thresholds, the first object of each kind passes its check on the first tick.
		TimeStartedFade = Time.time;
		TreeTimeStartedFade = Time.time;
		RockTimeStartedFade = Time.time;
		RobotTimeStartedFade = Time.time;
		MeanieTimeStartedFade = Time.time;
		PlayerFaded = false;
		GuardianFaded = false;
		treeFadeIndex = 0;
		rockFadeIndex = 0;
		robotFadeIndex = 0;
		meanieFadeIndex = 0;
	}

	/// <summary>
	/// Sums a pixelToBlockRatio × pixelToBlockRatio patch of the map starting at (xPos, yPos),
	/// divides the sum by ratio×2 and scales it by 10. With ratio 1 and a cell value of 0.4, it
	/// returns 10 × 0.4/2 = 2.
	/// </summary>
	public float GetMapValue(int xPos, int yPos, int pixelToBlockRatio, float[,,] data)
	{
		float avgHeight = 0;
		for (int xCounter = 0; xCounter < pixelToBlockRatio; xCounter++) 
		{
			for(int yCounter = 0; yCounter < pixelToBlockRatio; yCounter++)
			{
				avgHeight = avgHeight + data[0, xPos + xCounter, yPos + yCounter];
			}
		}


		return 10 * (avgHeight/(pixelToBlockRatio * 2));
	}

	/// <summary>
	/// Starts the corner cycle. The first SetCameraDestination call advances from top-right, so the
	/// first real leg runs from bottom-right to bottom-left.
	/// </summary>
	private void ResetCamera()
	{
		blCurrent = blTopRight;
		blDestination = blBottomRight;

	}

	/// <summary>
	/// Moves the camera on to its next leg in the fixed order bottom-right, bottom-left, top-left,
	/// top-right and back to bottom-right. Each leg starts where the previous one ended.
	/// </summary>
	private void SetCameraDestination()
	{
		if(blCurrent == blBottomLeft)
		{
			blCurrent = blTopLeft;
			blDestination = blTopRight;
		}
		else if(blCurrent == blTopLeft)
		{
			blCurrent = blTopRight;
			blDestination = blBottomRight;
		}
		else if(blCurrent == blTopRight)
		{
			blCurrent = blBottomRight;
			blDestination = blBottomLeft;
		}
		else if(blCurrent == blBottomRight)
		{
			blCurrent = blBottomLeft;
			blDestination = blTopLeft;
		}

		// Both ends sit at the same height, 0.5 above the top of the guardian's block, so the
		// camera moves level with the highest ground.
		vtOrigin = new Vector3(blCurrent.BlockTransform.position.x, GuardianStartingBlock.BlockTransform.position.y + GuardianStartingBlock.Height/2 + 0.5f, blCurrent.BlockTransform.position.z);
		vtDestination = new Vector3(blDestination.BlockTransform.position.x, GuardianStartingBlock.BlockTransform.position.y + GuardianStartingBlock.Height/2 + 0.5f, blDestination.BlockTransform.position.z);
		TimeLerpStarted = Time.time;
	}

	/// <summary>
	/// Returns the blocks with nothing standing on them. A block counts as taken when a tree, rock,
	/// robot or meanie, or the guardian unless it has been absorbed, has the same x and z. Height
	/// is ignored.
	/// </summary>
	private List<Block> GetEmptyBlocks()
	{
		List<Block> colOccupiedBlocks = new List<Block> ();
		for(int i = 0; i < colBlocks.Count; i++)
		{
			if(colTrees.Where(a => a.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x 
			   && a.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z).ToList().Count > 0)
			{
				colOccupiedBlocks.Add(colBlocks[i]);
				continue;
			}
			
			if(colRocks.Where(a => a.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x 
			                   && a.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z).ToList().Count > 0)
			{
				colOccupiedBlocks.Add(colBlocks[i]);
				continue;
			}
			
			if(colRobots.Where(a => a.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x 
			                   && a.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z).ToList().Count > 0)
			{
				colOccupiedBlocks.Add(colBlocks[i]);
				continue;
			}
			
			if(colMeanies.Where(a => a.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x 
			                    && a.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z).ToList().Count > 0)
			{
				colOccupiedBlocks.Add(colBlocks[i]);
				continue;
			}
			
			if(!Guardian.Absorbed)
			{
				if(Guardian.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x 
				   && Guardian.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z)
				{
					colOccupiedBlocks.Add(colBlocks[i]);
					continue;
				}
			}
		}

		// Except compares by reference here, which works because colOccupiedBlocks holds the very
		// same Block objects.
		return colBlocks.Except (colOccupiedBlocks).ToList();

	}

	/// <summary>
	/// Places objects of one kind on a random share of the currently empty blocks. objType 1 to 4
	/// selects tree, rock, robot or meanie; any other value instantiates the object but records it
	/// nowhere.
	/// </summary>
	private void GenerateObject(Transform trCreate, int objType)
	{
		// This local generator hides the field of the same name, so placement draws from a
		// separate generator.
		System.Random rnd = new System.Random ();
		List<Block> colEmptyBlocks = GetEmptyBlocks ();
	
		// Keeps the land's percentage of the empty blocks, rounded up, and removes the rest. For
		// example, 200 empty blocks on land 5 give 15%, so ceil(2 × 15) = 30 are kept and 170
		// removed.
		int noToRemove = colEmptyBlocks.Count - (Mathf.CeilToInt ((colEmptyBlocks.Count / 100f) * TreeCalcMultiplier ()));
		for (int i = 0; i < noToRemove; i++) 
		{
			// Removing random entries leaves a random subset that is still in column-then-row
			// order, so the later fade-in sweeps across the grid in that order.
			colEmptyBlocks.RemoveAt(rnd.Next(0, colEmptyBlocks.Count));

		}

		Transform newTransform = null;
		for(int i = 0; i < colEmptyBlocks.Count; i++)
		{
			Vector3 newPosition = new Vector3(colEmptyBlocks[i].Position.x, colEmptyBlocks[i].Position.y + colEmptyBlocks[i].Height/2, colEmptyBlocks[i].Position.z);
			newTransform = (Transform)Instantiate(trCreate, newPosition, Quaternion.identity);

			if(objType == 1)
			{
				newTransform.name = "tree_x" + newPosition.x + "y" + newPosition.y + "z" + newPosition.z;
				colTrees.Add(new Tree(Constants.cstTreeEnergyWorth){Position = newPosition, BlockTransform = newTransform, Selected=false});
				colTrees[colTrees.Count - 1].ResetObjectToHidden();
			}
			else if(objType == 2)
			{
				newTransform.name = "rock_x" + newPosition.x + "y" + newPosition.y + "z" + newPosition.z;
				colRocks.Add(new Rock(Constants.cstRockEnergyWorth){Position = newPosition, BlockTransform = newTransform, Selected=false});
				colRocks[colRocks.Count - 1].ResetObjectToHidden();
			}
			else if(objType == 3)
			{
				newTransform.name = "robot_x" + newPosition.x + "y" + newPosition.y + "z" + newPosition.z;
				colRobots.Add(new Robot(Constants.cstRobotEnergyWorth){BlockTransform = newTransform, Selected=false});
				colRobots[colRobots.Count - 1].ResetObjectToHidden();
			}
			else if(objType == 4)
			{
				newTransform.name = "meanie_x" + newPosition.x + "y" + newPosition.y + "z" + newPosition.z;
				colMeanies.Add(new Meanie(){Position = newPosition, BlockTransform = newTransform, Selected=false});
				colMeanies[colMeanies.Count - 1].ResetObjectToHidden();
			}
		}
	}

	/// <summary>
	/// Percentage of empty blocks to fill for the selected land, rising in bands of ten lands from
	/// 15 for lands 1 to 10 to 80 for lands 91 to 100.
	/// </summary>
	private float TreeCalcMultiplier()
	{
		float tmpReturnPercent = 0;
		if(ApplicationModel.LandSelected >= 1 && ApplicationModel.LandSelected <= 10)
			tmpReturnPercent = 15;
		else if(ApplicationModel.LandSelected >= 11 && ApplicationModel.LandSelected <= 20)
			tmpReturnPercent = 20;
		else if(ApplicationModel.LandSelected >= 21 && ApplicationModel.LandSelected <= 30)
			tmpReturnPercent = 25;
		else if(ApplicationModel.LandSelected >= 31 && ApplicationModel.LandSelected <= 40)
			tmpReturnPercent = 30;
		else if(ApplicationModel.LandSelected >= 41 && ApplicationModel.LandSelected <= 50)
			tmpReturnPercent = 40;
		else if(ApplicationModel.LandSelected >= 51 && ApplicationModel.LandSelected <= 60)
			tmpReturnPercent = 45;
		else if(ApplicationModel.LandSelected >= 61 && ApplicationModel.LandSelected <= 70)
			tmpReturnPercent = 50;
		else if(ApplicationModel.LandSelected >= 71 && ApplicationModel.LandSelected <= 80)
			tmpReturnPercent = 60;
		else if(ApplicationModel.LandSelected >= 81 && ApplicationModel.LandSelected <= 90)
			tmpReturnPercent = 70;
		else if(ApplicationModel.LandSelected >= 91 && ApplicationModel.LandSelected <= 100)
			tmpReturnPercent = 80;

		// Lands outside 1 to 100 get 0, so GenerateObject keeps none of the empty blocks and
		// places nothing.
		return tmpReturnPercent;
	}

	/// <summary>
	/// Records one colour per material on the transform's Renderer, converted to Color32, in
	/// material order.
	/// </summary>
	public List<ItemColour> GetColours(Transform tr)
	{
		List<ItemColour> retItems = new List<ItemColour> ();
		
		Renderer mRenderer = tr.GetComponent<Renderer>();
		for(int i = 0; i < mRenderer.materials.Count(); i++)
		{
			retItems.Add(new ItemColour(){itemColour = (Color32)mRenderer.materials[i].color});
		}

		return retItems;
	}

	/// <summary>
	/// Enables or disables the six title buttons, dimming disabled ones to 30% alpha. It looks them
	/// up by GameObject name on every call, so each of those names must exist in the scene.
	/// </summary>
	private void DisplayButtons(bool enabled)
	{
		var btnShowSettings = GameObject.Find ("btnSettings").GetComponent<Button>();
		var btnShowAchievements = GameObject.Find ("btnAchievements").GetComponent<Button>();
		var btnShowInstructions = GameObject.Find ("btnInstructions").GetComponent<Button>();
		var btnShowCredits = GameObject.Find ("btnCredits").GetComponent<Button>();
		var btnShowTutorial = GameObject.Find ("btnViewTutorial").GetComponent<Button>();
		var btnShowWalkthrough = GameObject.Find ("btnViewWalkthrough").GetComponent<Button>();

		btnShowSettings.enabled = enabled;
		btnShowSettings.GetComponent<CanvasRenderer> ().SetAlpha (enabled == true ? 1f : 0.3f);
		btnShowAchievements.enabled = enabled;
		btnShowAchievements.GetComponent<CanvasRenderer> ().SetAlpha (enabled == true ? 1f : 0.3f);
		btnShowInstructions.enabled = enabled;
		btnShowInstructions.GetComponent<CanvasRenderer> ().SetAlpha (enabled == true ? 1f : 0.3f);
		btnShowCredits.enabled = enabled;
		btnShowCredits.GetComponent<CanvasRenderer> ().SetAlpha (enabled == true ? 1f : 0.3f);

		btnShowTutorial.enabled = enabled;
		btnShowTutorial.GetComponent<CanvasRenderer> ().SetAlpha (enabled == true ? 1f : 0.3f);
		btnShowWalkthrough.enabled = enabled;
		btnShowWalkthrough.GetComponent<CanvasRenderer> ().SetAlpha (enabled == true ? 1f : 0.3f);
	}

	/// <summary>
	/// Opens menu panels by code: 1 settings, 2 achievements, 3 instructions, 4 credits, 5 enemies
	/// and 6 icons. Codes 5 and 6 are sub-pages that slide the instructions panel out first. Any
	/// code disables the title buttons and stops the flashing tap prompt.
	/// </summary>
	public void ShowMenu (int menuType)
	{

		ShowingMenu = true;
		MenuShown = menuType;
		uiTapTitle.enabled = false;
		Assets.Scripts.Utilities.PlaySound(acTap);

		switch (menuType) {
		case 1:
			animSettingsMenu.enabled = true;
			animSettingsMenu.Play("Menu_SlideIn");
			break;
		case 2:
			ConfigureSignInOptions();
			animAchievementsMenu.enabled = true;
			animAchievementsMenu.Play("Menu_SlideIn");
			break;	
		case 3:
			animInstructionsMenu.enabled = true;
			animInstructionsMenu.Play("Menu_SlideIn");
			break;		
		case 4:
			animCreditsMenu.enabled = true;
			animCreditsMenu.Play("Menu_SlideIn");
			break;
		case 5:
			// The instructions Animator is not enabled here because these codes are only reached
			// from inside that already-open menu.
			animInstructionsMenu.Play("Menu_SlideOut");
			
			animEnemiesMenu.enabled = true;
			animEnemiesMenu.Play("Menu_SlideIn");
			break;
		case 6:
			animInstructionsMenu.Play("Menu_SlideOut");

			animIconsMenu.enabled = true;
			animIconsMenu.Play("Menu_SlideIn");
			break;
		}
		DisplayButtons (false);
	}

	/// <summary>
	/// Slides out the panel for the given code and re-enables the buttons and tap prompt. Closing a
	/// sub-page with code 5 or 6 does not slide instructions back in.
	/// </summary>
	public void CloseMenu (int menuType)
	{
		ShowingMenu = false;
		uiTapTitle.enabled = true;

		switch (menuType) {
		case 1:
			// The settings panel is the only one that saves to file on closing, writing the
			// current ApplicationModel settings.
			ApplicationModel.SaveSettingsDataFile(ApplicationModel.ConstructSettingsData());
			animSettingsMenu.Play("Menu_SlideOut");
			break;
		case 2:
			animAchievementsMenu.Play("Menu_SlideOut");
			break;	
		case 3:
			animInstructionsMenu.Play("Menu_SlideOut");
			break;		
		case 4:
			animCreditsMenu.Play("Menu_SlideOut");
			break;
		case 5:
			animEnemiesMenu.Play("Menu_SlideOut");
			break;
		case 6:
			animIconsMenu.Play("Menu_SlideOut");
			break;
		}
		DisplayButtons (true);
	}

	/// <summary>
	/// Forwards a fade request to the WorldController component on the transform.
	/// </summary>
	private void FadeItem(Transform tr, float fadeAmount)
	{
		WorldController retWC = tr.GetComponent<WorldController> ();
		retWC.StartFade (fadeAmount);
	}

	/// <summary>
	/// Runs on the fixed timestep, so every timer below accumulates fixed-step deltaTime.
	/// </summary>
	void FixedUpdate () {
		// Any change to LandSelected rebuilds the height map and the whole scene, which also
		// restarts the fade-in sequence.
		if(this.currentLandNumber != ApplicationModel.LandSelected)
		{
			ApplicationModel.SetupHeightMap(ApplicationModel.LandSelected, (int)LevelHeight, (int)LevelWidth);
			DisplayBlocks();
			currentLandNumber = ApplicationModel.LandSelected;
		}

		uiLandNumber.text = Assets.Scripts.Utilities.GetLandName (ApplicationModel.LandSelected);

		if (ShowingMenu == false)
			Assets.Scripts.Utilities.FlashText (uiTapTitle);

		// One object of each kind starts fading in every 0.1 s, with a particle burst. Each timer
		// resets to 0 after it fires.
		if(treeFadeIndex <= colTrees.Count - 1)
		{
			TreeTimeStartedFade += Time.deltaTime;
			
			if (TreeTimeStartedFade >= 0.1f)
			{
				colTrees[treeFadeIndex].StartFade (1, 0.5f, false);
				Assets.Scripts.Utilities.PlayCreateParticles(colTrees[treeFadeIndex].BlockTransform, 0.1f);
				treeFadeIndex++;
				TreeTimeStartedFade = 0;
			}
		}
		
		if(rockFadeIndex <= colRocks.Count - 1)
		{
			RockTimeStartedFade += Time.deltaTime;
			
			if (RockTimeStartedFade >= 0.1f)
			{
				colRocks[rockFadeIndex].StartFade (1, 0.5f, false);
				Assets.Scripts.Utilities.PlayCreateParticles(colRocks[rockFadeIndex].BlockTransform, 0.1f);
				rockFadeIndex++;
				RockTimeStartedFade = 0;
			}
		}
		
		// Robot index 0 is the player robot, so this loop also restarts its fade alongside the
		// separate player fade below.
		if(robotFadeIndex <= colRobots.Count - 1)
		{
			RobotTimeStartedFade += Time.deltaTime;
			
			if (RobotTimeStartedFade >= 0.1f)
			{
				colRobots[robotFadeIndex].StartFade (1, 0.5f, false);
				Assets.Scripts.Utilities.PlayCreateParticles(colRobots[robotFadeIndex].BlockTransform, 0.1f);
				robotFadeIndex++;
				RobotTimeStartedFade = 0;
			}
		}
		
		if(meanieFadeIndex <= colMeanies.Count - 1)
		{
			MeanieTimeStartedFade += Time.deltaTime;
			
			if (MeanieTimeStartedFade >= 0.1f)
			{
				colMeanies[meanieFadeIndex].StartFade (1, 0.5f);
				Assets.Scripts.Utilities.PlayCreateParticles(colMeanies[meanieFadeIndex].BlockTransform, 0.1f);
				meanieFadeIndex++;
				MeanieTimeStartedFade = 0;
			}
		}
		
		// The player and the guardian share TimeStartedFade. While both are pending, each adds
		// deltaTime, so the player fires first and the guardian then needs a fresh 0.2 s.
		if(!PlayerFaded)
		{
			TimeStartedFade += Time.deltaTime;
			
			if (TimeStartedFade >= 0.2f)
			{
				colRobots[0].StartFade (1, 1, false);
				Assets.Scripts.Utilities.PlayCreateParticles(colRobots[0].BlockTransform, 0.1f);
				PlayerFaded = true;
				TimeStartedFade = 0;
			}
		}
		
		if(!GuardianFaded)
		{
			TimeStartedFade += Time.deltaTime;
			
			if (TimeStartedFade >= 0.2f)
			{
				Guardian.StartFade (1, 1, false);
				Assets.Scripts.Utilities.PlayCreateParticles(Guardian.BlockTransform, 0.1f);
				GuardianFaded = true;
				TimeStartedFade = 0;
			}
		}

		// Advances every fade already in progress, including those started on earlier ticks.
		for(int i = 0; i < colTrees.Count; i++)
		{
			if(colTrees[i].IsFading) colTrees [i].FadeMe (false);
		}

		for(int i = 0; i < colRobots.Count; i++)
		{
			if(colRobots[i].IsFading) colRobots [i].FadeMe (false);
		}
		
		for(int i = 0; i < colRocks.Count; i++)
		{
			if(colRocks[i].IsFading) colRocks [i].FadeMe (false);
		}
		
		for(int i = 0; i < colMeanies.Count; i++)
		{
			if(colMeanies[i].IsFading) colMeanies [i].FadeMe (false);
		}

		if(Guardian.IsFading) Guardian.FadeMe (false);
		
		// Each camera leg takes 20 seconds. SmoothStep clamps to 1, so the lerp ends exactly on
		// vtDestination and the equality check below can succeed.
		float timeSinceStarted = (Time.time - TimeLerpStarted)/20;
		Camera.main.transform.position = Vector3.Lerp(vtOrigin, vtDestination, Mathf.SmoothStep(0, 1, timeSinceStarted));

		// The camera always faces the block whose x and z equal half the level width and height,
		// for example (16,16) on a 32×32 level, at the flight height.
		Block middleBlock = colBlocks.Where (a => a.Position.x == LevelWidth/2 && a.Position.z == LevelHeight/2).FirstOrDefault ();
		Camera.main.transform.LookAt (new Vector3 (middleBlock.Position.x, GuardianStartingBlock.BlockTransform.position.y + GuardianStartingBlock.Height/2 + 0.5f, middleBlock.Position.z));
		// On the first tick both ends are Vector3.zero, so this matches at once and starts the
		// first real leg.
		if(Camera.main.transform.position == vtDestination)
		{
			SetCameraDestination();
		}


	}

	/// <summary>
	/// Matches the achievements panel to the authentication state: the button reads Sign Out and
	/// the leaderboard is enabled when signed in, and Sign In with a dimmed, disabled leaderboard
	/// otherwise.
	/// </summary>
	void ConfigureSignInOptions(){
		if (ApplicationModel.GPSAchievements.IsAuthenticated())
		{
			txtSignIn.text = "Sign Out";

			btnViewLeaderboard.enabled = true;
			btnViewLeaderboard.GetComponent<CanvasRenderer> ().SetAlpha (1f);
			txtViewLeaderBoard.GetComponent<CanvasRenderer> ().SetAlpha (1f);
		}
		else
		{
			txtSignIn.text = "Sign In";
			
			btnViewLeaderboard.enabled = false;
			btnViewLeaderboard.GetComponent<CanvasRenderer> ().SetAlpha (0.3f);
			txtViewLeaderBoard.GetComponent<CanvasRenderer> ().SetAlpha (0.3f);
		}
	}

	/// <summary>
	/// Handles per-frame UI work: the queued sign-in, live refresh of the achievements panel,
	/// settings toggle sync and tap and Escape input.
	/// </summary>
	void Update () {

		bool btnPressed = false;
		// Passes false to SignInGPS and clears the flag, so the attempt happens only once per
		// Start.
		if(TryToSignIn)
		{
			ApplicationModel.SignInGPS(false);

			TryToSignIn = false;
			ConfigureSignInOptions();
		}

		// Refreshed every frame while the achievements panel is open, so the label follows a
		// sign-in that finishes later.
		if(ShowingMenu == true)
		{
			if(this.MenuShown == 2)
			{
				ConfigureSignInOptions();
			}
		}

		// SettingsMenuChanged is public and is cleared here after use. Raising it makes the
		// toggles follow GraphicsQuality, where 0 means low, and reapplies the graphics settings.
		if(SettingsMenuChanged)
		{
			if (ApplicationModel.GraphicsQuality == 0) 
			{
				tgGraphicsLow.isOn = true;
				tgGraphicsHigh.isOn = false;
			}
			else
			{
				tgGraphicsLow.isOn = false;
				tgGraphicsHigh.isOn = true;
			}

			// The audio toggle is copied from the settings only the first time, so later changes
			// made with the toggle are not overwritten.
			if(StartingUp)
			{
				tgAudio.isOn = ApplicationModel.PlayAudio;
				StartingUp = false;
			}

			SettingsMenuChanged = false;
			ApplicationModel.UpdateGraphicsSettings ();
		}
		
		if (ApplicationModel.PlayAudio) {
		}
		if (ApplicationModel.PlayMusic) {
		}

		// A mouse press counts only away from UI. Touch is checked only when that test fails, and
		// counts only for a touch that has just begun outside UI on the given canvas.
		if (Input.GetButtonDown ("Fire1") && !Assets.Scripts.Utilities.IsPointerOverUIObject ()) {
			btnPressed = true;
		}
		else if (Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)	
			{
				if(!Assets.Scripts.Utilities.IsPointerOverUIObject(canvas, Input.GetTouch(0).position))
				{
					btnPressed = true;
				}
			}
		}

		if(btnPressed)
		{
			Assets.Scripts.Utilities.PlaySound(acTap);
		}

		// Escape, which is the Android back button, closes the open menu or otherwise quits.
		if(Input.GetKeyDown(KeyCode.Escape)){
			if (ShowingMenu) {
				CloseMenu (MenuShown);
			} else {
				Assets.Scripts.Utilities.QuitGame();
			}
		}

		// A tap outside UI closes the open menu or otherwise fades to the level-select scene, so
		// the player has to dismiss a menu before starting.
		if (btnPressed) {
			if (ShowingMenu) {
				CloseMenu(MenuShown);
			} else {
				// This requires a SceneFade object in the scene.
				SceneFade sceneFade = UnityEngine.Object.FindObjectOfType<SceneFade>();
				sceneFade.EndScene(Constants.cstScene_LevelSelect, false);
			}
		}

	}
	#endregion

}
