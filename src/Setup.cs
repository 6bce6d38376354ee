/*
 * Builds and runs one playable land. Start reads the shared height map into a grid of blocks, puts
 * the guardian on a highest block and the player robot on a lowest block, adds any sentries, then
 * places trees on blocks that are still free. FixedUpdate runs once per physics step: it plays the
 * opening flyover, advances stretch, fade and jump animations, runs teleport, hyperspace and
 * land-finishing sequences, drives meanies and guardians, and turns taps or clicks into a
 * selection through raycasts. Update refreshes the HUD, highlights, energy bars, pause and ad
 * menus, and the game-over or conquered screens. Other methods ask for work by setting flags such
 * as MapViewChanged, CrossHairsChanged, PauseChanged, DisplayUIChanged and RemoveAllMeanies, which
 * the next frame reads and clears.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;

/// <summary>
/// A scene MonoBehaviour. Unity serializes its public fields, so the prefabs, cameras, UI elements
/// and clips below can be assigned in the Inspector.
/// </summary>
public class Setup : MonoBehaviour {

	/// <summary>
	/// Start and StartFinishingLand both subtract the Y offset from the robot's top, which is its
	/// position plus the prefab's Y scale. Start uses a fixed 0.15 forward offset rather than the Z
	/// constant.
	/// </summary>
	public const float 	PlayerCameraYOffset = 0.45f,				// This is how far below the top of the player robot (when viewed from the side) that the 1st person view will be set. 
						PlayerCameraZOffset = 0.03f;				// This is how far forward of the robot's centre point that the 1st person view will be set. 

	/// <summary>
	/// EnergyBalance writes this on every call. Once LevelComplete is set it returns this value
	/// instead of recounting, so the world bar stays where the last count left it.
	/// </summary>
	private float LastWorldEnergy;								// Stores the last calculated percentage energy remaining on the world regardless of whether its energy% is > than 100 or <100.

	/// <summary>
	/// All of these are played or stopped through Utilities.PlaySound and StopSound. Several of
	/// them are also compared with the clip on the AudioControl source, so that looping sounds do
	/// not cut off the draining, game-over or level-finished sounds.
	/// </summary>
	public AudioClip 	acTeleport,
						acLevelFinished,
						acScanning,
						acDrain,
						acDrainingGuardian,
						acHyperspace,
						acTap,
						acMenuTap,
						acErrorTap,
						acCreate1, 
						acCreate2,
						acAbsorb,
						acGameOver,
						acMeanie1,
						acMeanie2,
						acMeanieCreate;

	/// <summary>
	/// HUD icons that StartJumpTree, StartJumpRock and StartJumpRobot drop from 25 units above back
	/// to where they were resting.
	/// </summary>
	public Transform 	trIconRobot, 
						trIconTree,
						trIconRock;

	/// <summary>
	/// Each flag is set by its StartJump method and cleared by its Jump method once the icon is
	/// back at its destination. FixedUpdate calls the Jump method only while the flag is set.
	/// </summary>
	private bool IsTreeJumping,
				 IsRockJumping,
				 IsRobotJumping;

	/// <summary>
	/// Time.time at the start of each icon drop. Elapsed time divided by 0.25 gives the progress of
	/// the drop.
	/// </summary>
	private float 		_timeTreeStartedJumping,
						_timeRockStartedJumping,
						_timeRobotStartedJumping;

	/// <summary>
	/// Both ends of each icon drop are captured when the drop starts, so the icon comes to rest
	/// exactly where it was at that moment.
	/// </summary>
	private Vector3 	TreeJumpOrigin,
						TreeJumpDestination,
						RockJumpOrigin,
						RockJumpDestination,
						RobotJumpOrigin,
						RobotJumpDestination;

	/// <summary>
	/// PauseChanging is set when a pause or menu change begins and is cleared at the top of each
	/// Update. While it is set, FixedUpdate ignores Escape, so several physics steps in one frame
	/// act on only one key press. StoppedAllParticles is checked before StopAllParticles is called
	/// on game over or on completion.
	/// </summary>
	private bool PauseChanging = false,
				 StoppedAllParticles = false;


	/// <summary>
	/// Taken with GetColours from the first block created in Start. It is assigned only while it is
	/// null, so every later block leaves it unchanged.
	/// </summary>
	public List<ItemColour> Block_OriginalColours { get; set; }

	/// <summary>
	/// Rock material colours, held in the same ItemColour form as the other lists.
	/// </summary>
	public List<ItemColour> Rock_OriginalColours { get; set; }

	/// <summary>
	/// Taken from the first tree that GenerateTrees creates.
	/// </summary>
	public List<ItemColour> Tree_OriginalColours { get; set; }

	/// <summary>
	/// Taken from the player robot in Start. It is assigned on every Start, with no null check.
	/// </summary>
	public List<ItemColour> Robot_OriginalColours { get; set; }

	/// <summary>
	/// Taken from the first meanie that CreateMeanie creates.
	/// </summary>
	public List<ItemColour> Meanie_OriginalColours { get; set; }

	/// <summary>
	/// Taken from the primary guardian only, on the first pass of the creation loop in Start.
	/// </summary>
	public List<ItemColour> Guardian_OriginalColours { get; set; }

	/// <summary>
	/// Taken with GetColoursSentry, which swaps the colour channels, from the first sentry created.
	/// </summary>
	public List<ItemColour> Sentry_OriginalColours { get; set; }

	//------------------------------ Pop-up Menu Control Panel data items --------------------------------
	public Toggle tgGraphicsLow,						// Graphics quality low displaying High-speed graphics without all particle effects
				  tgGraphicsHigh,						// Graphics quality high displaying all particle effects including additional background clouds
				  tgAudio;								// Used to switch the audio/sounds on or off
						
	/// <summary>
	/// ShowMenu(1) sets this. On the next Update the graphics toggles are set again from
	/// ApplicationModel.GraphicsQuality, UpdateGraphicsSettings is applied, and the flag is
	/// cleared.
	/// </summary>
	public bool SettingsMenuChanged = false;

	//------------------------------ Animators -----------------------------------------------------------
	public Animator animEnemiesMenu, 
					animPauseMenu, 
					animPauseMenuPC, 
					animSettingsMenu,
					animAchievementsMenu,
					animInstructionsMenu, 
					animCreditsMenu,
					animIconsMenu,
					animAdsMenu;

	//------------------------------ Games Services Data -------------------------------------------------
	public Text txtSignIn;
	/// <summary>
	/// True between a ShowMenu call and a CloseMenu call. While it is true and MenuShown is 2,
	/// Update refreshes the sign-in options on every frame.
	/// </summary>
	private bool ShowingMenu = false;

	/// <summary>
	/// The menu code last passed to ShowMenu, or -1 if none has been shown. The Escape handler in
	/// FixedUpdate closes this menu, and CloseMenu sets it back to 0 when it returns to the pause
	/// menu.
	/// </summary>
	private int MenuShown = -1;

	//------------------------------ Ad & Reward Data itmes ----------------------------------------------
	public Text AdTextTop;

	public Text AdTextBottom;

	public Button btnViewLeaderboard;

	public Text txtViewLeaderBoard;

	/// <summary>
	/// True while the ad offer panel from ShowMenu(20) is up. DisplayUI hides the HUD while it is
	/// true, DisplayUIButtons disables the buttons, and Update reads AdRewardResult on each frame.
	/// </summary>
	public bool ShowingVideoAd = false;

	/// <summary>
	/// VideoAdShown makes the ad offer appear at most once per land. It is also set when there is
	/// no internet connection, so the next tap or timeout leaves the land. AdsAvailable holds the
	/// result of starting ads in Start.
	/// </summary>
	private bool VideoAdShown = false,
				 AdsAvailable;

	/// <summary>
	/// Update compares this with Constants.AdResult Finished, Failed and Skipped. The value -1
	/// matches none of them, so Update does nothing with it until it changes.
	/// </summary>
	public int AdRewardResult = -1;
	/// <summary>
	/// Update sees the Finished result on every frame. This flag makes ShowMenu(21) grant the
	/// reward only once.
	/// </summary>
	private bool RewardAdded = false;

	//------------------------------ Control Panel Menus & Buttons configuration -------------------------
	public Light 		SunLight,
						MoonLight;

	/// <summary>
	/// Each drain label instance is placed under this canvas, and DisplayEnergyIndicator positions
	/// it in screen coordinates.
	/// </summary>
	public Canvas canvas;

	/// <summary>
	/// Animator for the quit prompt. Start disables it, and ShowMenu(-1) enables it before playing
	/// the slide-in.
	/// </summary>
	public Animator 	AnimQuitGame;

	/// <summary>
	/// Prefabs. Start clones one scan-line emitter and one drain-line emitter for each guardian or
	/// sentry.
	/// </summary>
	public ParticleSystem 	psScanlines,
						  	psDrainLines;

	/// <summary>
	/// Kept at the same indexes as colGuardians: entry i belongs to colGuardians[i]. When a
	/// guardian is destroyed, FixedUpdate removes both entries at that index so the three lists
	/// stay matched.
	/// </summary>
	public List<ParticleSystem> 	lstScanLines,
									lstDrainLines;

	public List<Text> 	lstDrainItemText;

	/// <summary>
	/// Start moves it to the primary guardian's position. StartFinishingLand stops it, and it plays
	/// again when the primary guardian's fade-out finishes.
	/// </summary>
	public ParticleSystem psGuardianBlock;

	/// <summary>
	/// ChangePauseButton puts one of these two textures on the btnPauseResume RawImage, depending
	/// on Paused.
	/// </summary>
	public Texture imgPause, imgPlay;

	/// <summary>
	/// CreateLightbeam sets this to 0 to show the scan emitter or to 1 to show the drain emitter.
	/// </summary>
	private int BeamType;
	//----------------------------------------------------------------------------------------------------

	public List<Block> colBlocks = new List<Block>();

	/// <summary>
	/// Items are matched to their blocks by comparing x and z only, never by index into colBlocks.
	/// </summary>
	public List<Rock> colRocks = new List<Rock>();

	public List<Tree> colTrees = new List<Tree>();

	/// <summary>
	/// The player robot is the first robot added. Code finds it by its Occupied flag rather than by
	/// position in this list, because teleporting swaps only the positions of robots.
	/// </summary>
	public List<Robot> colRobots = new List<Robot>();

	public List<Meanie> colMeanies = new List<Meanie>();

	/// <summary>
	/// Index 0 is the primary guardian created in Start, and sentries follow it. lstScanLines and
	/// lstDrainLines use the same indexes.
	/// </summary>
	public List<Guardian> colGuardians = new List<Guardian>();

	//----------------------------------------------------------------------------------------------------
	public Text 	uiWorldLandInfo,
					uiGameComplete,
					uiGameCompleteExtra;

	/// <summary>
	/// Start copies these from ApplicationModel. LevelNumber drives starting energy, tree density
	/// and the number of meanies.
	/// </summary>
	public int WorldNumber,
			   LevelNumber;

	/// <summary>
	/// LevelWidth and LevelHeight are cut to int to give the grid size. CentreBlock is looked up at
	/// exactly half of each. BlockScale scales the height test in ItemCanBeSelected(Block).
	/// </summary>
	public float 	BlockScale,
					LevelWidth,
					LevelHeight;

	/// <summary>
	/// Prefabs that Instantiate clones. The Y scale of playerRobot is also read as the robot's
	/// height when cameras are placed.
	/// </summary>
	public Transform block,
					 playerRobot,
					 tree,
					 rock,
					 guardian,
					 meanie;
	
	/// <summary>
	/// Start, ResetCameras, StartFinishingLand, DisplayCameras and ResetCamerasToPlay each enable
	/// one of these cameras and disable the others.
	/// </summary>
	public Camera 	playerCamera, 
					MapCamera,
					flyoverCamera;
	
	public float RockHeight = 1;

	/// <summary>
	/// The two rotation speeds below are copied into each Meanie or Guardian when it is created, so
	/// a later change affects only items created afterwards.
	/// </summary>
	public float HeightThreshold, 

				 MeanieRotationSpeed,					// Meanies rotate at a much faster speed
				 GuardianRotationSpeed;


	/// <summary>
	/// Start and end points of the flyover camera. ResetCameras sets them for the opening tour and
	/// StartFinishingLand sets them for the closing rise. Both lerps take 10 seconds.
	/// </summary>
	private Vector3 flyoverDestination,
					flyoverCameraOrigin;

	private float LightbeamCycleAmount = 0.01f,				// Speed at which the lightbeam intensity changes
				  LightbeamStartValue = 1,					// Start point for the intensity change (full bright)
				  LightbeamCycleSpeed = 2;					// Speed at which the lightbeam colour gathers/consumes blocks
	
	/// <summary>
	/// HUD texts. The three counts are filled by DisplayPlayerEnergyInfo.
	/// </summary>
	public Text uiInfoText, 
				uiPlayerEnergyText,
				uiRobotCount, 
				uiRockCount, 
				uiTreeCount;
		
	/// <summary>
	/// slEnergy shows the player's energy as a percentage of this game's starting energy.
	/// slEnergySmall shows the player robot's DrainLevel.
	/// </summary>
	public Slider 	slEnergy, 
					slEnergySmall;

	public Text uiDrainItemText;

	public Image 	imgEnergySmallFill,
					imgEnergyFill,
					imgEnergyBackground;

	/// <summary>
	/// Shows the world energy percentage that EnergyBalance returns.
	/// </summary>
	public Slider slWorld;

	public Image imgEnergyWorld;

	public Text uiWorldEnergyText;

	//----------------------------------------------------------------------------------------------------
	public bool Paused,
				PauseChanged;

	/// <summary>
	/// StartLevelFlyover is true from Start until ResetCamerasToPlay runs. While it is true, Update
	/// only hides the HUD and FixedUpdate plays the tour.
	/// </summary>
	public bool StartLevelFlyover = false,
				GameOver = false,
				LevelComplete = false;

	/// <summary>
	/// The block at the grid's centre. The player robot faces it at start, and the flyover camera
	/// looks at it while the land finishes.
	/// </summary>
	private Block CentreBlock;

	/// <summary>
	/// Index of the next block to stretch. One block is stretched per physics step, both in the
	/// opening tour and in FinishLand, and StartFinishingLand resets it to 0.
	/// </summary>
	private int BlockStretchCount = 0;

	/// <summary>
	/// Time.time when StartFinishingLand ran. FinishLand measures its 10-second camera rise from
	/// it.
	/// </summary>
	private float TimeFinishedLand;

	/// <summary>
	/// Adds up deltaTime after the game ends. The ad offer or the exit happens after 5 seconds on
	/// game over, or 15 seconds after a completion.
	/// </summary>
	private float TimeGameCompleted;

	/// <summary>
	/// Time.time when ResetCameras began the opening tour. FixedUpdate divides the elapsed time by
	/// 10 to get the camera's progress.
	/// </summary>
	private float _timeStartedFlyover;

	/// <summary>
	/// Tells Update to call DisplayUI: with false during the tour and with true after it. DisplayUI
	/// clears it.
	/// </summary>
	private bool DisplayUIChanged = false;
	
	private bool GuardianHighlighted = false,
				 GuardianFaded = false;

	/// <summary>
	/// Set by a forced hyperspace, or when a guardian is draining the player robot. Update then
	/// turns every meanie back into a tree and clears it.
	/// </summary>
	private bool RemoveAllMeanies = false;

	/// <summary>
	/// One index per kind of item for FinishLand. StartFinishingLand starts the robot index at 1,
	/// so colRobots[0], the robot that Start adds first, is not faded by FinishLand.
	/// </summary>
	private int treeFadeIndex = 0,
				rockFadeIndex = 0,
				robotFadeIndex = 0,
				meanieFadeIndex = 0,
				GuardianFadeIndex = 0;

	/// <summary>
	/// Index of the next tree to reveal during the opening tour.
	/// </summary>
	private int FlyoverFadeIndex;

	/// <summary>
	/// Set once the player robot has been revealed. This is the last stage of the tour reveals.
	/// </summary>
	private bool FlyoverPlayerFaded;

	/// <summary>
	/// Only TimeStartedFade is read. It adds up deltaTime between tour reveals: one tree every
	/// 0.025 seconds, and one guardian or the player every 0.05 seconds.
	/// </summary>
	private float TreeTimeStartedFade,
				  RockTimeStartedFade,
				  RobotTimeStartedFade,
				  MeanieTimeStartedFade,
				  TimeStartedFade;

	/// <summary>
	/// The player robot's Euler angles, saved when the map view opens. The robot is levelled with a
	/// pitch of 0 while the map is shown, and the saved angles are restored when the map closes.
	/// </summary>
	private Vector3 vctPlayerMapView = new Vector3();

	/// <summary>
	/// GenerateTrees clears this at the start of each land.
	/// </summary>
	public string LastTreeForMeanie = string.Empty;

	/// <summary>
	/// Flags that Update reads. It sets the cameras, cross-hairs and robot angle to match, then
	/// clears each flag.
	/// </summary>
	public bool MapViewChanged = false,
				CrossHairsChanged = false;

	private Color Mat0 = Color.red,
				  Mat1 = Color.cyan,
				  Mat2 = Color.blue;

	/// <summary>
	/// Created fresh in Start with this land's energy. It holds the cross-hairs and map toggles and
	/// the colour of the energy bar.
	/// </summary>
	public PlayerAttributes PlayerAttribs;

	/// <summary>
	/// Shared by Start and ConvertItemToPreviousForm. StartHyperspace and GenerateTrees each create
	/// their own local Random instead.
	/// </summary>
	private System.Random rnd = new System.Random();

	/// <summary>
	/// Renderer of the selected item. Update stores it here before making the item's materials
	/// flash.
	/// </summary>
	private Renderer rend;

	/// <summary>
	/// Reaching GuardianStartingBlock and then hyperspacing ends the land. Update highlights this
	/// block on every frame.
	/// </summary>
	public Block 	GuardianStartingBlock,
					PlayerStartingBlock;

	/// <summary>
	/// StartingEnergyLevel is the denominator of EnergyBalance and is set by GenerateTrees.
	/// CurrentEnergyLevel is the numerator, recounted on every call.
	/// </summary>
	private float 	StartingEnergyLevel = 0,
					CurrentEnergyLevel = 0;

	private TerrainMap terrainMap = new TerrainMap();		// This object is used to create the terrain map as blocks and also used to manipulate the terrain map

	/// <summary>
	/// Start time of the current teleport phase. HyperspacePlayer also uses it as its start time,
	/// because StartHyperspace writes it too.
	/// </summary>
	private float _timeStartedTeleporting;
	/// <summary>
	/// The current teleport phase is identified by its origin value: 25 means widening, 179 means
	/// narrowing and swapping, and 1 means returning to normal.
	/// </summary>
	private float Teleport_FOV_Origin;
	private float Teleport_FOV_Destination;

	private bool LoadingScene = false;				// Becomes true once the level is completed or failed and the scene is being left.
													// This is MANDATORY for determining whether the load scene method has already been called for this scene
													// otherwise multiple triggers can occur upon meeting a specific condition for changing scenes.

	private bool MouseClick = false;
	/// <summary>
	/// Screen positions of the last touch that began and the last touch that ended. FixedUpdate
	/// treats the pair as a tap when they lie within 80 pixels on each axis.
	/// </summary>
	private Vector3 firstTouchPoint = new Vector3(0, 0, 0),
					secondTouchPoint = new Vector3(0, 0, 0);

	public bool FirstTouch = true;
	/// <summary>
	/// Worked out again on each physics step from the touch or mouse input.
	/// </summary>
	private bool ItemTouched,
				 ProcessingTouch;

	/// <summary>
	/// When this is true, DisplayUIButtons returns at once and leaves the buttons as they are.
	/// </summary>
	private bool ShowingQuitMenu = false;

	/// <summary>
	/// Set by StartFinishingLand. While it is true, FixedUpdate calls FinishLand on every step.
	/// </summary>
	private bool LandFinishing = false;

	/// <summary>
	/// While this is true, FixedUpdate calls TeleportPlayer. The last phase of the teleport clears
	/// it.
	/// </summary>
	public bool Teleporting = false;

	/// <summary>
	/// Length in seconds of the current field-of-view phase of the teleport.
	/// </summary>
	private float TeleportSpeed = 0;

	/// <summary>
	/// Hyperspacing makes FixedUpdate call HyperspacePlayer. HyperspaceForced records what
	/// StartHyperspace was told, and it decides whether meanies are cleared.
	/// </summary>
	private bool Hyperspacing = false,
				 HyperspaceForced = false;

	/// <summary>
	/// Holds a Block, Rock, Tree, Robot, Meanie or Guardian, or null when nothing is selected.
	/// DisplayUIButtons checks its type to decide which action buttons are usable.
	/// </summary>
	public object ItemSelected = null;

	/// <summary>
	/// Makes sure completion data is saved only once. It must also be set before a tap can move on
	/// after LevelComplete.
	/// </summary>
	public bool SavedDataAtComplete = false;

	// Y offset for new items being placed on blocks
	public float NewItemYOffset = 0.3f;

	// Use this for initialization
	void Start () {
		// Ads are started first. AdsAvailable lets ShowMenu(20) try to start them again if this
		// attempt reported failure.
		AdsAvailable = Utilities.UnityAdsStart();

		// Every run flag is reset explicitly, because the same component drives each land from a
		// fresh Start.
		RewardAdded = false;
		VideoAdShown = false;
		ShowingVideoAd = false;

		AdRewardResult = -1;

		PauseChanging = false;

		ShowingQuitMenu = false;

		AnimQuitGame.enabled = false;

		StoppedAllParticles = false;

		// Screen dimming is turned off for the length of the land.
		Utilities.StopScreenDim();

		// The zoom buttons are hidden by disabling the Button and setting its alpha to 0 rather
		// than deactivating the object. GameObject.Find returns only active objects, so the later
		// lookups in ResetMapCamera and Update still work.
		GameObject go = GameObject.Find("btnZoomIn");
		
		go.GetComponent<Button>().enabled = false;
		
		go.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
		
		go = GameObject.Find("btnZoomOut");
		
		go.GetComponent<Button>().enabled = false;
		
		go.GetComponent<CanvasRenderer>().SetAlpha(0.0f);

		// LandSelected is one-based, so the land's index in LandCollection is LandSelected - 1.
		// The land is marked as played and saved at once.
		ApplicationModel.LandCollection[ApplicationModel.LandSelected - 1].Played = true;

		ApplicationModel.SaveLandDataFile(ApplicationModel.ConstructLandsDatafile(false));

		// This must run before the block loop below, which reads ApplicationModel.HeightMap[0, x,
		// z] for every cell of the truncated grid.
		ApplicationModel.SetupHeightMap(ApplicationModel.LandSelected, (int)LevelHeight, (int)LevelWidth);
	
		WorldNumber = ApplicationModel.WorldSelected;

		LevelNumber = ApplicationModel.LandSelected;

		Hyperspacing = false;

		HyperspaceForced = false;
	
		Teleporting = false;

		BlockStretchCount = 0;

		FlyoverFadeIndex = 0;

		GuardianFadeIndex = 0;

		FlyoverPlayerFaded = false;

		PlayerAttribs = new PlayerAttributes();

		// Starting energy is the level's base amount plus any reward earned by watching an ad in
		// the previous game.
		PlayerAttribs.EnergyLevel = Utilities.CalcStartingEnergy(LevelNumber) + ApplicationModel.StartingEnergyReward;

		// This value is 100 percent for slEnergy and is the starting energy given to the player
		// robot.
		ApplicationModel.ThisGameStartingEnergy = (int)PlayerAttribs.EnergyLevel;

		// The reward is cleared and the settings saved straight away, so it adds to only one game.
		ApplicationModel.StartingEnergyReward = 0;

		ApplicationModel.SaveSettingsDataFile(ApplicationModel.ConstructSettingsData());

		PlayerAttribs.CrossHairs = false;

		PlayerAttribs.ViewingMap = false;

		PlayerAttribs.EnergyColor = Color.green;

		playerCamera.enabled = true;

		MapCamera.enabled = false;

		MapViewChanged = true;

		Paused = false;

		// Button states are set once before the tour. ResetCameras at the end of Start switches to
		// the flyover camera.
		DisplayUIButtons();

		DisplayCrossHairs(false, false);

		MapViewChanged = false;
		CrossHairsChanged = false;
		SavedDataAtComplete = false;
		GameOver = false;
		LevelComplete = false;
		GuardianHighlighted = false;
		LoadingScene = false;

		// Starts the opening tour. FixedUpdate reveals the land step by step until the camera
		// arrives or the player taps.
		StartLevelFlyover = true;

		// This sound plays during the tour. FinalizeLand stops it.
		Utilities.PlaySound(acLevelFinished, false);

		// Makes the first Update hide the HUD while the tour plays.
		DisplayUIChanged = true;
		
		Mat0 = Color.red;
		Mat1 = Color.cyan;
		Mat2 = Color.blue;

		// Each cell's height is read from the shared height map.
		float height = 0;

		// Terrainmap array stored as (width, height):

		//---------------
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//|				|
		//---------------
		
		// HeightMap(0, Width, Height) m_heights(x, z)
		// So, HeightMap[0, 0, 0] is the origin

		// Create the terrain map, objects from Unity are created in the next For loop below
		for (int b = 0; b < (int)LevelWidth; b++) {
			// The outer loop is x (width) and the inner loop is z (height), so a block's index is
			// x * (int)LevelHeight + z. With LevelHeight 20, the block at x 2, z 3 is index 43.
			for (int h = 0; h < (int)LevelHeight; h++) {
				// A block's centre y is half its height, so its top face is at Position.y + Height
				// / 2. For a height of 4 the centre is at 2 and the top at 4.
				height = ApplicationModel.HeightMap[0, b, h];

				// Only data is stored here. The Unity object is created in the next loop and
				// attached through BlockTransform.
				colBlocks.Add(new Block
							  { 
				              	Position = new Vector3(b, 0 + height / 2, h),
				              	Height = height
							  });
			}
		}

		// Create the blocks in block array colBlocks
		for (int b = 0; b < colBlocks.Count; b++) {
			// The scale is set on the prefab before each Instantiate, so every clone starts almost
			// flat at 0.001 high. During the tour, StartStretch and StretchMe raise each block to
			// its full height.
			Transform blockPrefab = block;

			blockPrefab.transform.localScale = new Vector3(1f, 0.001f, 1f);

			// Create the blocks with a height of less than 1
			Transform newBlock = (Transform)Instantiate(blockPrefab, colBlocks[b].Position, Quaternion.identity);

			// Names hold the block's coordinates: a block at x 2 with height 3 and z 3 is named
			// "x2y1.5z3". Raycast hits, selection and deselection all find items by name, so names
			// must stay unique and match the position.
			newBlock.name = "x" + colBlocks[b].Position.x.ToString()
						+ "y" + colBlocks[b].Position.y.ToString()
						+ "z" + colBlocks[b].Position.z.ToString();

			// Each Block keeps its own Transform, which later lookups and highlights use.
			colBlocks[b].BlockTransform = newBlock;

			// Only the first block's colours are captured, because every block comes from the same
			// prefab.
			if (Block_OriginalColours == null)
				Block_OriginalColours = GetColours(newBlock);
		}

		// Choosing the starting positions for the player and the guardian is carried with rules: 
		// (a) the guardian must be on the highest block in the land,
		// (b) the player must be on the lowest block in the land

		// Find all blocks that are the highest in the land
		List<Block> highestBlocks = colBlocks.Where(m => m.Position.y == colBlocks.Max(a => a.Position.y))
											 .ToList();

		// Choose one at random to be the guardian's start point block
		GuardianStartingBlock = highestBlocks[rnd.Next(0, highestBlocks.Count)];

		// Find all blocks that are the lowest in the land
		List<Block> lowestBlocks = colBlocks.Where(m => m.Position.y == colBlocks.Min(a => a.Position.y))
											.ToList();

		// (c) only 1 block can be chosen to be the player's start point, so must choose a block that has no higher block at its x and z position coordinates
		// ----
		//       ----
		//             ----
		//                   ----
		//                         ----
		//                               ____
		//                                   \
		//                                   |  we need to choose this block as the player's start point
		//                                   |

		Vector3 vctMinCoord = lowestBlocks[0].Position;

		// Every block in lowestBlocks shares the minimum y, so the first block's y serves for all
		// of them.
		float yPos = vctMinCoord.y;

		List<Block> lowestBlocksPlayer = new List<Block>();

		// Keeps each lowest block that has no block with a greater y at the same x and z. A block
		// is checked against the whole grid, not only against its neighbours.
		for (int n = 0; n < lowestBlocks.Count; n++) {
			if (colBlocks.Where(a => (a.Position.x == lowestBlocks[n].Position.x && a.Position.z == lowestBlocks[n].Position.z) && a.Position.y > yPos)
					     .ToList().Count == 0) {
				lowestBlocksPlayer.Add(lowestBlocks[n]);
			}
		}

		// Choose one block at random for the player's start point.
		PlayerStartingBlock = lowestBlocksPlayer[rnd.Next(0, lowestBlocksPlayer.Count)];

		// Level one neighbouring block in the block collection with the player's start block.

		int opponentStartingBlockIndex = colBlocks.IndexOf(PlayerStartingBlock);

		// player is the last item in the collection, so ameand the item before it
		if (opponentStartingBlockIndex == colBlocks.Count - 1) {

			// The neighbour gets the player block's height and a matching centre y, so the two
			// cells are level.
			colBlocks[opponentStartingBlockIndex - 1].Height = PlayerStartingBlock.Height;

			// Position.y is recomputed as half the new height, keeping the rule that the top face
			// is at Position.y + Height / 2.
			colBlocks[opponentStartingBlockIndex - 1].Position = new Vector3(colBlocks[opponentStartingBlockIndex - 1].Position.x,
																			 0 + PlayerStartingBlock.Height / 2,
																			 colBlocks[opponentStartingBlockIndex - 1].Position.z);

			// The name holds y, and lookups match by name, so the Transform is renamed to keep it
			// in step with the new position.
			colBlocks[opponentStartingBlockIndex - 1].BlockTransform.name = "x" + colBlocks[opponentStartingBlockIndex - 1].Position.x.ToString()
																		  + "y" + colBlocks[opponentStartingBlockIndex - 1].Position.y.ToString()
																		  + "z" + colBlocks[opponentStartingBlockIndex - 1].Position.z.ToString();
		}
		// player is not the last item in the collection, so amend the next item
		else {
			// The next entry is usually the same x one step further in z. At the end of a column
			// it is the first cell of the next column: with LevelHeight 20, index 19 (x 0, z 19)
			// is followed by index 20 (x 1, z 0).
			colBlocks[opponentStartingBlockIndex + 1].Height = PlayerStartingBlock.Height;

			colBlocks[opponentStartingBlockIndex + 1].Position = new Vector3(colBlocks[opponentStartingBlockIndex + 1].Position.x,
																			 0 + PlayerStartingBlock.Height / 2,
																			 colBlocks[opponentStartingBlockIndex + 1].Position.z);

			// Renamed for the same reason as in the other branch: names must match positions.
			colBlocks[opponentStartingBlockIndex + 1].BlockTransform.name = "x" + colBlocks[opponentStartingBlockIndex + 1].Position.x.ToString()
			                                                                + "y" + colBlocks[opponentStartingBlockIndex + 1].Position.y.ToString()
			                                                                + "z" + colBlocks[opponentStartingBlockIndex + 1].Position.z.ToString();
		}

		// Stays empty when the land has no sentries. Otherwise it lists every block except those
		// of the guardian and the player.
		List<Block> availableBlocks = new List<Block>();

		// The loop below runs this count plus one times. Pass 0 creates the primary guardian and
		// each later pass creates a sentry.
		int MaxSentriesAllowed = GetMaxSentriesAllowed();
		if (MaxSentriesAllowed > 0) {
			availableBlocks = colBlocks.Where(a => a != GuardianStartingBlock && a != PlayerStartingBlock)
				                       .ToList();
		}

		// Create the player on its start block
		Vector3 vctPos = new Vector3(PlayerStartingBlock.Position.x, PlayerStartingBlock.Position.y + PlayerStartingBlock.Height / 2, PlayerStartingBlock.Position.z);
		
		// The robot stands on the block's top face.
		Transform rb = (Transform)Instantiate(playerRobot, vctPos, Quaternion.identity);
		
		// Built in the same way as block names, with a "robot_" prefix so that it differs from the
		// block at the same coordinates.
		rb.name = "robot_x" + vctPos.x.ToString() + "y" + vctPos.y.ToString() + "z" + vctPos.z.ToString();

		// Each robot gets its own percentage label, placed under the canvas and hidden until it is
		// drained.
		Text drainText = (Text)Instantiate(uiDrainItemText);

		drainText.name = "drain_robot_x" + vctPos.x.ToString() + "y" + vctPos.y.ToString() + "z" + vctPos.z.ToString();
		
		drainText.transform.parent = canvas.transform;
		
		drainText.enabled = false;
		
		// The robot is created with Occupied set, which is how GetPlayerRobot finds the player.
		colRobots.Add(new Robot(ApplicationModel.ThisGameStartingEnergy) 
		              { 
		                DrainingLabel = drainText, 
		                Occupied = true, 
		                BlockTransform = rb, 
		                Selected = false 
		              }
		);

		// The player robot's material colours are stored before the robot is hidden.
		Robot_OriginalColours = GetColours(rb);

		// The robot stays hidden until the last stage of the tour fades it in.
		colRobots[colRobots.Count - 1].ResetObjectToHidden();

		// Give the cameraController a parent transform, in this case this is the player-controlled robot.
		playerCamera.transform.parent = rb;
		
		// Put the camera at the top of the robot and facing forward, in OUR case z+ is forward
		playerCamera.transform.position = new Vector3(rb.position.x, 
		                                              rb.position.y + playerRobot.localScale.y - PlayerCameraYOffset,
													  rb.position.z + 0.15f);

		// For a block to sit exactly at the halfway coordinates, LevelWidth and LevelHeight must
		// be even: a 20 by 20 grid gives the block at x 10, z 10. Otherwise FirstOrDefault returns
		// null here.
		CentreBlock = colBlocks.Where(a => a.Position.x == LevelWidth / 2 && a.Position.z == LevelHeight / 2).FirstOrDefault();

		// Only the horizontal direction changes, because the target uses the robot's own y.
		rb.transform.LookAt(new Vector3(CentreBlock.Position.x, rb.position.y, CentreBlock.Position.z));
		
		bool IsGuardian = false;
		
		Transform newGuardian = null;
		
		Vector3 vctGPos = new Vector3();

		Block sentryBlock = null;
		
		ParticleSystem drainLineParticles = null,
					   scanLineParticles = null;
		
		// Pass 0 handles the guardian and passes 1 to MaxSentriesAllowed handle sentries.
		for (int i = 0; i < MaxSentriesAllowed + 1; i++) {
			// Pass 0 places the primary guardian on its starting block, where psGuardianBlock is
			// also moved.
			if (i == 0) {
				IsGuardian = true;
				
				vctPos = new Vector3(GuardianStartingBlock.Position.x, GuardianStartingBlock.Position.y + GuardianStartingBlock.Height / 2, GuardianStartingBlock.Position.z);
			} else {
				// A sentry block is drawn from availableBlocks and then removed from it below, so
				// no two sentries share a block.
				IsGuardian = false;
				
				// Randomly select one of the available blocks for the start position
				sentryBlock = availableBlocks[rnd.Next(0, availableBlocks.Count)];
				
				// The sentry stands on the top face of its block.
				vctPos = new Vector3(sentryBlock.Position.x, sentryBlock.Position.y + sentryBlock.Height / 2, sentryBlock.Position.z);
			}

			// Create the guardian or sentry
			newGuardian = (Transform)Instantiate(guardian, vctPos, Quaternion.identity);

			// Moved to the "Guardian" layer. The raycast mask in FixedUpdate leaves out only layer
			// 5, so guardians can still be hit.
			newGuardian.gameObject.layer = LayerMask.NameToLayer("Guardian");
			
			if (IsGuardian) {
				// Moves the particle effect to the primary guardian's position. It is played when
				// that guardian is destroyed.
				psGuardianBlock.transform.localPosition = vctPos;
			}
			
			// Each guardian gets its own scan emitter as a child, so the emitter turns with the
			// guardian.
			scanLineParticles = (ParticleSystem)Instantiate(psScanlines);
			
			scanLineParticles.transform.parent = newGuardian;
			
			// The X scale grows with the guardian's height above y 0 plus its mesh height. At y 3,
			// with a mesh 1 high and a prefab X scale of 2, the scale becomes (3 + 1) × 2 = 8.
			scanLineParticles.transform.localScale = new Vector3((newGuardian.position.y + Utilities.GetMeshHeight(newGuardian)) * scanLineParticles.transform.localScale.x, 1, 1);
			
			if (IsGuardian) {
				// In the guardian's local space the emitter is lowered by half the block height,
				// then raised 0.4.
				scanLineParticles.transform.localPosition = new Vector3(0, (-1f * GuardianStartingBlock.Height / 2) + 0.4f, 0);
			} else {
				// The same offset for a sentry, measured from its own block's height.
				scanLineParticles.transform.localPosition = new Vector3(0, (-1f * sentryBlock.Height / 2) + 0.4f, 0);
				
				// Removing the block here keeps later sentries off it.
				availableBlocks.Remove(sentryBlock);
			}

			// Both emitters are added in the same order as colGuardians, so index i refers to the
			// same guardian in all three lists.
			lstScanLines.Add(scanLineParticles);
			
			// The drain emitter is not parented. CreateLightbeam places it at the drained item on
			// each step.
			drainLineParticles = (ParticleSystem)Instantiate(psDrainLines);
			
			lstDrainLines.Add(drainLineParticles);
			
			// The guardian faces the player robot horizontally, keeping its own y.
			vctGPos = new Vector3(rb.position.x, newGuardian.position.y, rb.position.z);
			
			// The turn here, and the adjustments below, decide the guardian's starting heading.
			newGuardian.transform.LookAt(vctGPos);

			// The default direction for the guardian's rotation sweep. The branch below can set it
			// to -1.
			float rotationDirection = 1;

			// A guardian with a smaller x than the player camera takes a yaw 40 degrees less than
			// the camera's, is turned a further -31 degrees, and sweeps in direction -1. Any other
			// guardian is turned +31 degrees and sweeps in direction +1.
			if (newGuardian.position.x < playerCamera.transform.position.x) {
				// Only the yaw is replaced. Pitch and roll keep the values they had after LookAt.
				newGuardian.eulerAngles = new Vector3(newGuardian.eulerAngles.x, playerCamera.transform.eulerAngles.y - 40, newGuardian.eulerAngles.z);
				
				// The -31 degree turn is applied on the guardian's own axis, after the yaw has
				// been set.
				newGuardian.Rotate(new Vector3(0f, -31, 0f), Space.Self);

				rotationDirection = -1;
			} else {
				// A guardian with an equal or greater x keeps the heading from LookAt, turned by
				// +31 degrees, and keeps direction +1.
				newGuardian.Rotate(new Vector3(0f, 31, 0f), Space.Self);
			}
			
			if (IsGuardian) {
				newGuardian.name = "guardian_x" + vctPos.x.ToString() + "y" + vctPos.y.ToString() + "z" + vctPos.z.ToString();
			} else {
				newGuardian.name = "sentry_x" + vctPos.x.ToString() + "y" + vctPos.y.ToString() + "z" + vctPos.z.ToString();
			}
			
			// Primary is true only on pass 0. GetPrimaryGuardian, DisplayUIButtons and the
			// colouring of the guardian block depend on it.
			colGuardians.Add(new Guardian { 
				Primary = IsGuardian, 
				RotationSpeed = GuardianRotationSpeed,
				Position = vctPos, 
				BlockTransform = newGuardian,
				RotationDirection = rotationDirection
			});

			// Guardian colours are taken from the primary guardian. Sentry colours are taken from
			// the first sentry through GetColoursSentry, which swaps the channels.
			if (IsGuardian)
				Guardian_OriginalColours = GetColours(newGuardian);
			else if (Sentry_OriginalColours == null)
				Sentry_OriginalColours = GetColoursSentry(newGuardian);

			// The call passes this component to the sentry's Unhighlight method.
			if (!IsGuardian) {
				colGuardians[colGuardians.Count - 1].Unhighlight(this);
			}
			
			// Every guardian and sentry starts hidden until the tour fades it in.
			colGuardians[colGuardians.Count - 1].ResetObjectToHidden();
		}

		// Clears the end-of-land texts so nothing shows until Update writes a result.
		uiGameComplete.text = string.Empty;

		uiGameCompleteExtra.text = string.Empty;

		// The 5 and 15 second end timers in Update start counting from zero.
		TimeGameCompleted = 0;

		// Must run after the robot and guardians exist. GenerateTrees leaves their blocks empty
		// and counts sentries in StartingEnergyLevel.
		GenerateTrees(LevelNumber);

		// All three cameras get the same sky colours.
		Utilities.UpdateSkyboxColours(flyoverCamera);
		Utilities.UpdateSkyboxColours(playerCamera);
		Utilities.UpdateSkyboxColours(MapCamera);

		// Set the player's first person camera view angle to face 'forward' as the robots last rotation would have determined the direction it's facing.
		ResetCameras();
	}

	/// <summary>
	/// Called from ShowMenu(2) and from every Update while the achievements menu is shown. When the
	/// player is signed out, the sign-in label reads "Sign In" and the leaderboard button is
	/// disabled and dimmed to 0.3 alpha.
	/// </summary>
	private void ConfigureSignInOptions() {
		if (ApplicationModel.GPSAchievements.IsAuthenticated()) {
			txtSignIn.text = "Sign Out";
			btnViewLeaderboard.enabled = true;
			btnViewLeaderboard.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
			txtViewLeaderBoard.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
		} else {
			txtSignIn.text = "Sign In";
			btnViewLeaderboard.enabled = false;
			btnViewLeaderboard.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
			txtViewLeaderBoard.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
		}
	}

	public void ShowMenu(int menuType) {
		// Records which menu is open so that Escape and CloseMenu know what to slide out.
		// PauseChanging blocks another Escape until the next Update.
		ShowingMenu = true;
		MenuShown = menuType;
	
		PauseChanging = true;
		
		Utilities.PlaySound(acMenuTap);

		switch (menuType) {
			// Setting Time.timeScale to 0 stops physics steps, so FixedUpdate is not called until
			// CloseMenu(-1) or CloseMenu(5) sets the scale back to 1.
			case -1:		// Quit prompt
				animPauseMenu.Play("Menu_SlideOut");
				AnimQuitGame.enabled = true;
				AnimQuitGame.Play("Menu_SlideIn");
				Time.timeScale = 0;
				break;
			case 0:			// Pause menu
				// Each Animator is enabled before Play, because Start leaves some of them
				// disabled.
				animPauseMenu.enabled = true;
				animPauseMenu.Play("Menu_SlideIn");
				break;
			case 1:			// Settings
				// Update also sees this flag and sets the toggles again from ApplicationModel.
				SettingsMenuChanged = true;
				
				animPauseMenu.Play("Menu_SlideOut");
				
				// GraphicsQuality 1 turns on the high toggle and 0 turns on the low toggle. Any
				// other value leaves both toggles off.
				tgGraphicsHigh.isOn = ApplicationModel.GraphicsQuality == 1;
				tgGraphicsLow.isOn = ApplicationModel.GraphicsQuality == 0;
				tgAudio.isOn = ApplicationModel.PlayAudio;

				animSettingsMenu.enabled = true;
				animSettingsMenu.Play("Menu_SlideIn");
				break;
			case 2:			// Achievements
				animPauseMenu.Play("Menu_SlideOut");

				ConfigureSignInOptions();

				animAchievementsMenu.enabled = true;
				animAchievementsMenu.Play("Menu_SlideIn");
				break;
			case 3:			// Instructions
				
				animPauseMenu.Play("Menu_SlideOut");
				
				animInstructionsMenu.enabled = true;
				animInstructionsMenu.Play("Menu_SlideIn");
				break;
			case 4:			// Credits
				animPauseMenu.Play("Menu_SlideOut");
				
				animCreditsMenu.enabled = true;
				animCreditsMenu.Play("Menu_SlideIn");
				break;
			case 50:		// Enemies (from pause)
				animInstructionsMenu.Play("Menu_SlideOut");
				
				animEnemiesMenu.enabled = true;
				animEnemiesMenu.Play("Menu_SlideIn");
				break;
			case 60:		// Icons (from pause)
				animInstructionsMenu.Play("Menu_SlideOut");
				
				animIconsMenu.enabled = true;
				animIconsMenu.Play("Menu_SlideIn");
				break;
			case 8:			// Enemies
				animInstructionsMenu.Play("Menu_SlideOut");
				
				animEnemiesMenu.enabled = true;
				animEnemiesMenu.Play("Menu_SlideIn");
				break;
			case 9:			// Icons
				animInstructionsMenu.Play("Menu_SlideOut");
				
				animIconsMenu.enabled = true;
				animIconsMenu.Play("Menu_SlideIn");
				break;
			case 20:		// Video ad offer

				// If Start reported no ads, starting them is tried again before the offer appears.
				if (!AdsAvailable) {
					Utilities.UnityAdsStart();
				}

				// Play is called before the Animator is enabled. Every other menu here enables its
				// Animator first.
				animAdsMenu.Play("Menu_SlideIn");

				animAdsMenu.enabled = true;
				
				AdTextTop.text = "Want more starting energy?";
				AdTextBottom.text = "Click to watch a short video and powerup!";

				// VideoAdShown keeps the offer to one per land. ShowingVideoAd hides the HUD
				// through DisplayUIChanged and makes Update watch for the ad result.
				VideoAdShown = true;
				ShowingVideoAd = true;
				DisplayUIChanged = true;

				// Cross-hairs are turned off through the flag, and Update hides them on the next
				// frame.
				PlayerAttribs.CrossHairs = false;
				CrossHairsChanged = true;
				break;
			case 21:		// Video ad reward
				
				// The reward is based on the land. It is saved into the settings so that the next
				// Start adds it to the starting energy.
				ApplicationModel.StartingEnergyReward = Utilities.CalcAdRewardEnergy(ApplicationModel.LandSelected);
				
				AdTextTop.text = "Congratulations!";
				// The unit word is singular only for 1: a reward of 1 reads "1 energy unit" and a
				// reward of 3 reads "3 energy units".
				AdTextBottom.text = "Added " + ApplicationModel.StartingEnergyReward.ToString() + " energy unit" + (ApplicationModel.StartingEnergyReward == 1 ? string.Empty : "s") + " for your next game!";

				// Saving at once keeps the reward even if the game is closed before the next land.
				ApplicationModel.SaveSettingsDataFile(ApplicationModel.ConstructSettingsData());

				// Update calls ShowMenu(21) only while this is false, so the reward is granted
				// once.
				RewardAdded = true;
				break;
		}
	}
	//------------------------------------------------------------------------------------------
	
	//------------------------------------------------------------------------------------------
	public void CloseMenu(int menuType, bool Unpausing = false) {
		// Unpausing is true when ChangePauseButton closes the menu because the game is resuming.
		// In that case the pause menu is not slid back in and MenuShown keeps its value.
		ShowingMenu = false;

		switch (menuType) {
			case -1:
				AnimQuitGame.Play("Menu_SlideOut");
				
				// Restores the time scale that ShowMenu(-1) set to 0.
				Time.timeScale = 1;

				// When going back to the pause menu, MenuShown becomes 0 so that the next Escape
				// closes the pause menu itself.
				if (!Unpausing) {
					MenuShown = 0;
					animPauseMenu.Play("Menu_SlideIn");
				}

				break;
			case 0:
				// Closing the pause menu also resumes the game.
				Time.timeScale = 1;

				animPauseMenu.Play("Menu_SlideOut");

				// ChangePauseButton calls this method and then clears PauseChanged. The flag set
				// here therefore lasts only when the close comes from somewhere else, such as
				// Escape, and the next Update then swaps the button icon.
				Paused = false;
				PauseChanged = true;
				
				break;
			case 1:

				// Settings are saved when the settings menu closes, whatever the toggles were
				// changed to.
				ApplicationModel.SaveSettingsDataFile(ApplicationModel.ConstructSettingsData());

				animSettingsMenu.Play("Menu_SlideOut");

				if (!Unpausing) {
					MenuShown = 0;
					animPauseMenu.Play("Menu_SlideIn");
				}

				break;
			case 2:

				if (!Unpausing) {
					MenuShown = 0;
					animPauseMenu.Play("Menu_SlideIn");
				}

				animAchievementsMenu.Play("Menu_SlideOut");
				
				break;
			case 3:
				
				if (!Unpausing) {
					MenuShown = 0;
					animPauseMenu.Play("Menu_SlideIn");
				}
				
				animInstructionsMenu.Play("Menu_SlideOut");
				
				break;
			case 4:
				
				if (!Unpausing) {
					MenuShown = 0;
					animPauseMenu.Play("Menu_SlideIn");
				}
				
				animCreditsMenu.Play("Menu_SlideOut");
				
				break;
			case 50:

				if (!Unpausing) {
					MenuShown = 0;
					animPauseMenu.Play("Menu_SlideIn");
				}

				animEnemiesMenu.Play("Menu_SlideOut");

				break;
			case 60:

				if (!Unpausing) {
					MenuShown = 0;
					animPauseMenu.Play("Menu_SlideIn");
				}

				animIconsMenu.Play("Menu_SlideOut");

				break;
			case 5:			// Quit the land
				AnimQuitGame.Play("Menu_SlideOut");
				
				Time.timeScale = 1;

				// Code 5 leaves for the level select scene straight away. It skips the ad offer
				// and the completion timers.
				SceneFade level = (SceneFade)FindObjectOfType(typeof(SceneFade));
				level.EndScene(Constants.cstScene_LevelSelect, false);

				break;
			case 8:
				
				if (!Unpausing) {
					MenuShown = 0;
					animPauseMenu.Play("Menu_SlideIn");
				}
				
				animEnemiesMenu.Play("Menu_SlideOut");
				
				break;
			case 9:
				
				if (!Unpausing) {
					MenuShown = 0;
					animPauseMenu.Play("Menu_SlideIn");
				}
				
				animIconsMenu.Play("Menu_SlideOut");
				
				break;
			// Closing the ad panel also leaves the land.
			case 20:
				animAdsMenu.Play("Menu_SlideOut");

				ShowingVideoAd = false;
				// LoadingScene is set before leaving, so the tap and timer paths in Update and
				// FixedUpdate do not call LeaveLand again.
				LoadingScene = true;

				LeaveLand();

				break;
		}
	}

	//------------------------------------------------------------------------------------------
	// Destroy the energy label for a robot
	public void DestroyEnergyIndicator(object Item) {
		// Only robots and rocks have drain labels. Any other item is ignored.
		if (Item is Robot) {
			Destroy(((Robot)Item).DrainingLabel.gameObject);
		} else if (Item is Rock) {
			Destroy(((Rock)Item).DrainingLabel.gameObject);
		}
	}

	//------------------------------------------------------------------------------------------
	// Create the energy label for a robot
	public void CreateEnergyIndicator(object Item) {
		// Null is ignored, and the player robot, matched by Transform name, never gets a label. A
		// robot or rock that is already draining keeps its label as it is.
		if(Item == null) {
			return;
		}

		// Exclude player's robot
		if (Item is Robot && ((Robot)Item).BlockTransform.name == GetPlayerRobot().BlockTransform.name) {
			return;
		}

		if (Item is Robot) {
			if (!((Robot)Item).Draining) {
				((Robot)Item).DrainingLabel.enabled = true;
			}
		} else if (Item is Rock) {
			if (!((Rock)Item).Draining) {
				((Rock)Item).DrainingLabel.enabled = true;
			}
		}
	}

	//------------------------------------------------------------------------------------------
	// Position the energy % labels of robots and rocks being drained and show them while they are in view
	public void DisplayEnergyIndicator() {
		// Updates only items marked Draining. Each label gets a rounded percentage and is moved to
		// the screen point just above the item.
		Vector3 v = new Vector3();
		Vector3 viewPos = new Vector3();
		
		for (int i = 0; i < colRobots.Count; i++) {
			if (!colRobots[i].Draining) {
				continue;
			}

			v = colRobots[i].BlockTransform.position;
			
			// The percentage is (EnergyLevel - 1 + DrainLevel / 100) divided by the robot's worth,
			// times 100. With EnergyLevel 3, DrainLevel 50 and a worth of 3, this gives 2.5 / 3 ×
			// 100, which rounds to 83%.
			colRobots[i].DrainingLabel.text = Mathf.Round((((colRobots[i].EnergyLevel - 1) + colRobots[i].DrainLevel / 100) / Constants.cstRobotEnergyWorth * 100)).ToString() + "%";
			
			if (Camera.main != null) {
				// The label sits 0.8 above a robot. Rock labels below sit 0.5 above the rock.
				colRobots[i].DrainingLabel.transform.position = Camera.main.WorldToScreenPoint(new Vector3(v.x, v.y + 0.8f, v.z));
			}
			
			viewPos = Camera.main.WorldToViewportPoint(colRobots[i].BlockTransform.position);
			
			// A viewport z above 0 means the item is in front of the camera, and x and y strictly
			// between 0 and 1 mean it is on screen. Any other item has its label hidden.
			if (viewPos.z > 0 && viewPos.x > 0 && viewPos.x < 1 && viewPos.y > 0 && viewPos.y < 1) {
				colRobots[i].DrainingLabel.enabled = true;
			} else {
				colRobots[i].DrainingLabel.enabled = false;
			}
		}
		
		for (int i = 0; i < colRocks.Count; i++) {
			if (!colRocks[i].Draining) {
				continue;
			}
				
			v = colRocks[i].BlockTransform.position;
			
			// Uses the same formula as for robots, with the rock's worth as the divisor.
			colRocks[i].DrainingLabel.text = Mathf.Round((((colRocks[i].EnergyLevel - 1) + colRocks[i].DrainLevel / 100) / Constants.cstRockEnergyWorth * 100)).ToString() + "%";
			
			if (Camera.main != null) {
				colRocks[i].DrainingLabel.transform.position = Camera.main.WorldToScreenPoint(new Vector3(v.x, v.y + 0.5f, v.z));
			}
			
			viewPos = Camera.main.WorldToViewportPoint(colRocks[i].BlockTransform.position);
			
			if (viewPos.z > 0 && viewPos.x > 0 && viewPos.x < 1 && viewPos.y > 0 && viewPos.y < 1) {
				colRocks[i].DrainingLabel.enabled = true;
			} else {
				colRocks[i].DrainingLabel.enabled = false;
			}
		}
	}


	//------------------------------------------------------------------------------------------
	// Start hyperspace sequence. A target block is found that the player can relocate to.
	public void StartHyperspace(bool wasForced) {
		
		// Each hyperspace costs the player energy. When energy reaches 0 or less it is set to 0
		// and the game is over.
		Utilities.PlaySound(acHyperspace);	
		
		Robot rb = GetPlayerRobot();
		
		rb.EnergyLevel = rb.EnergyLevel - Constants.cstHyperspaceEnergyWorth;
		
		if (rb.EnergyLevel <= 0) {
			rb.EnergyLevel = 0;
			GameOver = true;
		}

		// A hyperspace from the guardian's starting block ends the land instead of moving the
		// player. The block is found by matching x and z.
		if(!GameOver && GetPlayerBlock(rb.BlockTransform.position) == GuardianStartingBlock) {
			
			StartFinishingLand();
			
			LevelComplete = true;

			return;
		}

		// Candidate blocks are empty blocks that ItemCanBeSelected accepts, so they lie below the
		// player camera.
		List<Block> b = GetEmptyBlocks();

		List<Block> b1 = new List<Block>();

		for (int i = 0; i < b.Count; i++) {
			if (ItemCanBeSelected(b[i])) {
				b1.Add(b[i]);
			}
		}

		// The timer, the flags and the camera particle effect start before the empty check, so the
		// effect plays even when no target block exists and the player stays where it is.
		_timeStartedTeleporting = Time.time;

		Hyperspacing = true;

		HyperspaceForced = wasForced;

		ParticleSystem p = playerCamera.GetComponent<ParticleSystem>();
		p.Play();

		// With no candidate block the method returns here. The player stays where it is, and the
		// selection and meanies are left as they are.
		if (b1.Count == 0) {
			return;
		}
				
		// A local Random is used here instead of the shared rnd field.
		System.Random rnd = new System.Random();
		
		// The target is chosen at random from the candidates.
		Block b2 = b1[rnd.Next(0, b1.Count)];
		
		// The robot is moved to the top face of the chosen block.
		Vector3 vctPos = new Vector3(b2.Position.x, b2.Position.y + b2.Height / 2, b2.Position.z);
		
		rb.BlockTransform.position = vctPos;

		// Moving the robot ends any drain on it, and the current selection is cleared.
		rb.Draining = false;
		
		DeselectItem();

		// This will turn all meanies back into trees
		RemoveAllMeanies = HyperspaceForced;
	}
	
	//------------------------------------------------------------------------------------------
	// Start absorbing the land once the player hyperspaces from the guardian's starting block:
	// trees, rocks, robots and meanies are faded out one by one and the blocks are stretched back.
	public void StartFinishingLand() {
		
		// Every per-kind fade index starts at 0 except the robot index, which starts at 1, so
		// colRobots[0] is not faded.
		treeFadeIndex = 0;
		rockFadeIndex = 0;
		robotFadeIndex = 1;
		meanieFadeIndex = 0;
		TreeTimeStartedFade = 0;
		RockTimeStartedFade = 0;
		RobotTimeStartedFade = 0;
		MeanieTimeStartedFade = 0;
		BlockStretchCount = 0;
		
		LandFinishing = true;
		
		// FinishLand measures its 10-second rise from this time. The flyover camera takes over
		// from the player camera.
		TimeFinishedLand = Time.time;
		
		flyoverCamera.enabled = true;
		playerCamera.enabled = false;

		Robot rb = GetPlayerRobot();
		
		// The camera starts at the robot's eye height and rises 4 units straight up. FinishLand
		// eases it between the two points.
		flyoverCameraOrigin = new Vector3(rb.BlockTransform.position.x, 
		                                  rb.BlockTransform.position.y + playerRobot.localScale.y - PlayerCameraYOffset, 
		                                  rb.BlockTransform.position.z);

		flyoverDestination = new Vector3(rb.BlockTransform.position.x, 
		                                 rb.BlockTransform.position.y + playerRobot.localScale.y - PlayerCameraYOffset + 4, 
		                                 rb.BlockTransform.position.z);
		
		// The player robot's mesh is hidden so it does not block the flyover camera.
		rb.BlockTransform.GetComponent<MeshRenderer>().enabled = false;
		
		psGuardianBlock.Stop(); 
	}

	//------------------------------------------------------------------------------------------
	// Commence the teleport sequence so the player's robot can exchange positions with the
	// selected robot on the map.
	public void StartTeleporting() {
		// Teleporting has three field-of-view phases: 25 to 179 in 0.4 seconds, 179 to 1 in 0.2
		// seconds, then 1 to 25 in 0.5 seconds. The robots swap places when the first phase ends.
		_timeStartedTeleporting = Time.time;

		Teleporting = true;

		Teleport_FOV_Origin = 25;
		Teleport_FOV_Destination = 179;
		TeleportSpeed = 0.4f;

		Utilities.PlaySound(acTeleport);
	}
	
	//------------------------------------------------------------------------------------------
	void TeleportPlayer() {
		// t passes 1 once the phase has run its length. Mathf.Lerp clamps t to the range 0 to 1,
		// so the field of view lands exactly on the destination and the equality checks below can
		// find it.
		float elapsedTime = (Time.time - _timeStartedTeleporting);

		float t = elapsedTime / TeleportSpeed;
		
		playerCamera.fieldOfView = Mathf.Lerp(Teleport_FOV_Origin, Teleport_FOV_Destination, t);
		
		// The end of the first phase is detected by an origin of 25. The branch then sets up the
		// narrowing phase and restarts the timer.
		if (playerCamera.fieldOfView == Teleport_FOV_Destination && Teleport_FOV_Origin == 25) {

			TeleportSpeed = 0.2f;
			Teleport_FOV_Origin = 179;
			Teleport_FOV_Destination = 1;
			_timeStartedTeleporting = Time.time;

			// only do this once when the teleport changes direction.
			Robot item = colRobots.Where(a => a.Selected).FirstOrDefault();

			if (item != null) {
				Robot robot = GetPlayerRobot();

				Vector3 vctTemp = new Vector3(robot.BlockTransform.position.x, robot.BlockTransform.position.y, robot.BlockTransform.position.z);
		
				Vector3 vctItem = new Vector3(item.BlockTransform.position.x, item.BlockTransform.position.y, item.BlockTransform.position.z);

				item.BlockTransform.position = vctTemp;

				robot.BlockTransform.position = vctItem;

				item.Selected = false;

				// The teleport cost is taken from the player robot.
				robot.EnergyLevel -= Constants.cstTeleportEnergyWorth;

				// If the player robot was being drained, the Draining flag passes to the robot
				// that now stands at the player's old position.
				item.Draining = robot.Draining;

				robot.Draining = false;

				DeselectItem();
			}

		} else if (playerCamera.fieldOfView == Teleport_FOV_Destination && Teleport_FOV_Origin == 179) {
			// The end of the narrowing phase, with origin 179. The last phase widens back to 25
			// over 0.5 seconds.
			Teleport_FOV_Destination = 25;
			Teleport_FOV_Origin = 1;
			TeleportSpeed = 0.5f;
		} else if (playerCamera.fieldOfView == Teleport_FOV_Destination && Teleport_FOV_Origin == 1) {
			// The end of the last phase, with origin 1. The teleport is over.
			Teleporting = false;
		}
	}

	//------------------------------------------------------------------------------------------
	void ResetCameras() {
		// Gets the player and map cameras ready, then gives the screen to the flyover camera for
		// the opening tour.
		ResetPlayerCamera();
		
		ResetMapCamera();
		
		flyoverCamera.enabled = true;
		MapCamera.enabled = false;
		playerCamera.enabled = false;
		
		_timeStartedFlyover = Time.time;
		
		TimeStartedFade = 0;
		
		// Translate moves the camera relative to its current position and facing. The tour
		// therefore starts 2 units before the first block and 3 above the guardian block's height,
		// measured from wherever the camera already was.
		flyoverCamera.transform.Translate(new Vector3(colBlocks[0].BlockTransform.position.x - 2, GuardianStartingBlock.Height + 3, colBlocks[0].BlockTransform.position.z - 2));

		flyoverCameraOrigin = new Vector3(flyoverCamera.transform.position.x, flyoverCamera.transform.position.y, flyoverCamera.transform.position.z);
		
		// The tour ends above the last block in colBlocks, 1 unit above the guardian block's
		// height.
		flyoverDestination = new Vector3(colBlocks[colBlocks.Count - 1].BlockTransform.position.x, GuardianStartingBlock.Height + 1, colBlocks[colBlocks.Count - 1].BlockTransform.position.z);

	}

	//------------------------------------------------------------------------------------------
	void ResetPlayerCamera() {
		// Set the player's first person camera view angle to face 'forward' as the robots last rotation would have determined the direction it's facing.
		Transform tr = GetPlayerRobot().BlockTransform;
		
		// The robot's current rotation becomes the controller's starting angle.
		PlayerController pc = tr.GetComponent<PlayerController>();
		
		pc.SetStartingAngle(tr.rotation);
	}
		
	//------------------------------------------------------------------------------------------
	public void ResetMapCamera() {
		
		// The map camera sits 5 units above the top of the player robot, looks down at it, and has
		// a field of view of 35.
		Robot rbPlayer = GetPlayerRobot();
		
		MapCamera.transform.position = new Vector3(rbPlayer.BlockTransform.position.x, 
		                                           rbPlayer.BlockTransform.position.y + playerRobot.localScale.y + 5, 
		                                           rbPlayer.BlockTransform.position.z);
		
		MapCamera.transform.LookAt(rbPlayer.BlockTransform);
		
		MapCamera.fieldOfView = 35;

		// While the map is being opened, the zoom buttons are disabled and made invisible.
		if (MapViewChanged && PlayerAttribs.ViewingMap) {
			bool Show;
			// Hide the zoom buttons
			Show = false;

			GameObject go = GameObject.Find ("btnZoomIn");
		
			go.GetComponent<Button>().enabled = Show;
		
			go.GetComponent<CanvasRenderer>().SetAlpha(Show ? 1 : 0);
		
			go = GameObject.Find ("btnZoomOut");
		
			go.GetComponent<Button>().enabled = Show;
		
			go.GetComponent<CanvasRenderer>().SetAlpha(Show ? 1 : 0);
		}
	}
	
	//------------------------------------------------------------------------------------------
	void DisplayCrossHairs(bool Override, bool Visible) {
		
		// With Override true, Visible decides whether the image shows. Otherwise
		// PlayerAttribs.CrossHairs decides. A shown image has 0.2 alpha and a hidden one has 0.
		GameObject go = GameObject.Find("imgShowCrosshairs");
		
		if(Override) {
			if(Visible) {
				go.GetComponent<CanvasRenderer>().SetAlpha(0.2f);
			}
			else {
				go.GetComponent<CanvasRenderer>().SetAlpha(0);
			}
		}
		else {
			if(PlayerAttribs.CrossHairs) {
				go.GetComponent<CanvasRenderer>().SetAlpha(0.2f);
			}
			else {
				go.GetComponent<CanvasRenderer>().SetAlpha(0);
			}
		}

	}

	//------------------------------------------------------------------------------------------
	void DisplayUI(bool visible) {
		
		// Every HUD element is found by name, so each must be active in the scene.
		GameObject m = GameObject.Find("btnMap");
		
		GameObject rk = GameObject.Find("btnRock");
		
		GameObject rt = GameObject.Find("btnRobot");
		
		GameObject tr = GameObject.Find("btnTree");
		
		GameObject cp = GameObject.Find("btnCrossHairs");

		GameObject tp = GameObject.Find("btnTeleport");

		GameObject dr = GameObject.Find("btnAbsorb");
		
		GameObject pr = GameObject.Find("btnPauseResume");

		GameObject hs = GameObject.Find("btnHyperspace");

		GameObject rk_i = GameObject.Find("Icon_Rock");
		
		GameObject rt_i = GameObject.Find("Icon_Robot");
		
		GameObject tr_i = GameObject.Find("Icon_Tree");
		
		// The ad panel always hides the HUD, whatever value is passed in.
		if (ShowingVideoAd) {
			visible = false;
		}

		// Images are hidden through CanvasRenderer alpha and buttons by disabling them. The
		// objects stay active, so the next GameObject.Find still works.
		imgEnergyFill.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		imgEnergyWorld.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		imgEnergyBackground.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		imgEnergySmallFill.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);

		uiPlayerEnergyText.enabled = visible;
		uiWorldEnergyText.enabled = visible;

		uiRobotCount.enabled = visible;
		uiRockCount.enabled = visible;
		uiTreeCount.enabled = visible;
		
		rk_i.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		rt_i.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		tr_i.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);

		m.GetComponent<Button>().enabled = visible;
		rk.GetComponent<Button>().enabled = visible;
		rt.GetComponent<Button>().enabled = visible;
		cp.GetComponent<Button>().enabled = visible;
		tp.GetComponent<Button>().enabled = visible;
		tr.GetComponent<Button>().enabled = visible;
		dr.GetComponent<Button>().enabled = visible;
		hs.GetComponent<Button>().enabled = visible;
		pr.GetComponent<Button>().enabled = visible;
		
		m.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		rk.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		rt.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		cp.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		tp.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		tr.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		dr.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		hs.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		pr.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1 : 0);
		
		// Update calls this method only while DisplayUIChanged is set. Clearing it here makes the
		// call happen once per change.
		DisplayUIChanged = false;
	}
	
	//------------------------------------------------------------------------------------------
	void DisplayUIButtons() {
		
		// Buttons are first enabled from the game state: any button is disabled by the ad panel or
		// game over, all but the pause button by pausing, and all but the map button by the map
		// view. The alphas set below then follow the selection.
		if(ShowingQuitMenu) {
			return;
		}

		GameObject rk = GameObject.Find("btnRock");
		
		GameObject rt = GameObject.Find("btnRobot");
		
		GameObject tr = GameObject.Find("btnTree");
		
		GameObject cp = GameObject.Find("btnCrossHairs");

		GameObject tp = GameObject.Find("btnTeleport");

		GameObject dr = GameObject.Find("btnAbsorb");
		
		GameObject hs = GameObject.Find("btnHyperspace");

		GameObject pr = GameObject.Find("btnPauseResume");

		GameObject m = GameObject.Find("btnMap");

		m.GetComponent<Button>().enabled = !Paused && !ShowingVideoAd && !GameOver;

		rk.GetComponent<Button>().enabled = !PlayerAttribs.ViewingMap && !Paused && !ShowingVideoAd && !GameOver;
		
		rt.GetComponent<Button>().enabled = !PlayerAttribs.ViewingMap && !Paused && !ShowingVideoAd && !GameOver;
		
		cp.GetComponent<Button>().enabled = !PlayerAttribs.ViewingMap && !Paused && !ShowingVideoAd && !GameOver;
		
		tp.GetComponent<Button>().enabled = !PlayerAttribs.ViewingMap && !Paused && !ShowingVideoAd && !GameOver;
		
		tr.GetComponent<Button>().enabled = !PlayerAttribs.ViewingMap && !Paused && !ShowingVideoAd && !GameOver;
		
		dr.GetComponent<Button>().enabled = !PlayerAttribs.ViewingMap && !Paused && !ShowingVideoAd && !GameOver;
		
		hs.GetComponent<Button>().enabled = !PlayerAttribs.ViewingMap && !Paused && !ShowingVideoAd && !GameOver;

		// The pause button stays enabled while paused, so it can resume the game.
		pr.GetComponent<Button>().enabled = !PlayerAttribs.ViewingMap && !ShowingVideoAd && !GameOver;

		// In the map view or after game over the action buttons are hidden completely. After game
		// over the map button is hidden too.
		if (PlayerAttribs.ViewingMap || GameOver) {
			
			rk.GetComponent<CanvasRenderer>().SetAlpha(0);
			
			rt.GetComponent<CanvasRenderer>().SetAlpha(0);
			
			cp.GetComponent<CanvasRenderer>().SetAlpha(0);
			
			tp.GetComponent<CanvasRenderer>().SetAlpha(0);
			
			tr.GetComponent<CanvasRenderer>().SetAlpha(0);
			
			dr.GetComponent<CanvasRenderer>().SetAlpha(0);
			
			hs.GetComponent<CanvasRenderer>().SetAlpha(0);
			
			pr.GetComponent<CanvasRenderer>().SetAlpha(0);

			if (!GameOver) {
				Utilities.ShowInfo(uiInfoText, "Map - " + Utilities.GetLandName(ApplicationModel.LandSelected), false);
			} else {
				m.GetComponent<CanvasRenderer>().SetAlpha(0);
			}

		} else {
			
			// While paused or during the ad, the buttons show at 0.3 alpha. The pause button is
			// bright only when paused, so it can be used to resume.
			if (Paused || ShowingVideoAd) {
				
				if (!GameOver) {

					if (Paused) {
						Utilities.ShowInfo(uiInfoText, "Paused", true);

						pr.GetComponent<CanvasRenderer>().SetAlpha(1);
					} else {
						Utilities.ShowInfo(uiInfoText, string.Empty, false);
						
						pr.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
					}

					m.GetComponent<CanvasRenderer>().SetAlpha(0.3f);

					rk.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
					
					rt.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
					
					cp.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
					
					tp.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
					
					tr.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
					
					dr.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
					
					hs.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
				}
			} else {
				
				if (!ShowingVideoAd && !GameOver) {
					
					Utilities.ShowInfo(uiInfoText, string.Empty, false);
					
					m.GetComponent<CanvasRenderer>().SetAlpha(1);
					
					pr.GetComponent<CanvasRenderer>().SetAlpha(1);
					
					// btnRobot and btnRock are usable only when a Rock or a Block is selected.
					// btnTree is usable only when a Block is selected.
					if (ItemSelected is Rock || ItemSelected is Block) {
						
						rt.GetComponent<CanvasRenderer>().SetAlpha(1);
						
						rk.GetComponent<CanvasRenderer>().SetAlpha(1);
						
						if (ItemSelected is Block) {
							tr.GetComponent<CanvasRenderer>().SetAlpha(1);
						} else {
							tr.GetComponent<Button>().enabled = false;
							
							tr.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
						}
					} else {
						rt.GetComponent<CanvasRenderer>().SetAlpha(0.3f);

						rt.GetComponent<Button>().enabled = false;
						
						rk.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
						
						rk.GetComponent<Button>().enabled = false;

						tr.GetComponent<CanvasRenderer>().SetAlpha(0.3f);
						
						tr.GetComponent<Button>().enabled = false;
					}

					cp.GetComponent<CanvasRenderer>().SetAlpha(1);
					hs.GetComponent<CanvasRenderer>().SetAlpha(1);

					// btnTeleport is usable only when a Robot is selected.
					if (ItemSelected is Robot) {
						tp.GetComponent<CanvasRenderer>().SetAlpha(1);
					} else {
						tp.GetComponent<CanvasRenderer>().SetAlpha(0.3f);

						tp.GetComponent<Button>().enabled = false;
					}
					
					// btnAbsorb needs a selected item that is not a Block, and a primary guardian
					// that still exists.
					if (ItemSelected != null && 
						!(ItemSelected is Block) && 
						colGuardians.Count > 0 &&
					    GetPrimaryGuardian() != null) {

						dr.GetComponent<CanvasRenderer>().SetAlpha(1);
					} else {
						dr.GetComponent<CanvasRenderer>().SetAlpha(0.3f);

						dr.GetComponent<Button>().enabled = false;
					}

					// Once no primary guardian remains, the guardian's starting block does not
					// accept btnRock or btnTree.
					if(colGuardians.Count == 0 || GetPrimaryGuardian() == null) {
						if(ItemSelected != null && ItemSelected is Block) {
							if(((Block)ItemSelected) == GuardianStartingBlock) {
								rk.GetComponent<CanvasRenderer>().SetAlpha(0.3f);

								rk.GetComponent<Button>().enabled = false;

								tr.GetComponent<CanvasRenderer>().SetAlpha(0.3f);

								tr.GetComponent<Button>().enabled = false;
							}
						}
					}
				}
				
			}
		}
	}

	//------------------------------------------------------------------------------------------
	float TreeCalcMultiplier() {
		// Returns the percentage of empty blocks that get trees, by bands of ten levels. Level 25
		// gives 25 and level 95 gives 80. A level outside 1 to 100 gives 0.
		float Mult = 0;
		
		if(LevelNumber >= 1 && LevelNumber <= 10) {
			Mult = 15;
		}
		else if(LevelNumber >= 11 && LevelNumber <= 20) {
			Mult = 20;
		}
		else if(LevelNumber >= 21 && LevelNumber <= 30) {
			Mult = 25;
		}
		else if(LevelNumber >= 31 && LevelNumber <= 40) {
			Mult = 30;
		}
		else if(LevelNumber >= 41 && LevelNumber <= 50) {
			Mult = 40;
		}
		else if(LevelNumber >= 51 && LevelNumber <= 60) {
			Mult = 45;
		}
		else if(LevelNumber >= 61 && LevelNumber <= 70) {
			Mult = 50;
		}
		else if(LevelNumber >= 71 && LevelNumber <= 80) {
			Mult = 60;
		}
		else if(LevelNumber >= 81 && LevelNumber <= 90) {
			Mult = 70;
		}
		else if(LevelNumber >= 91 && LevelNumber <= 100) {
			Mult = 80;
		}
		
		return Mult;
	}
	
	//------------------------------------------------------------------------------------------
	void GenerateTrees(int LevelNum) {
		// Starts from every block that has no robot or guardian on it, removes blocks at random
		// until the required number is left, then puts a tree on each remaining block.
		LastTreeForMeanie = string.Empty;

		System.Random rnd = new System.Random();
		
		List<Block> b = GetEmptyBlocksStartup();
		
		// The tree count is the number of empty blocks divided by 100, times the multiplier,
		// rounded up. With 380 empty blocks at level 5, that is 3.8 × 15 = 57 trees. A multiplier
		// of 0 leaves no trees.
		int i, j = Mathf.CeilToInt(((float)b.Count / 100) * TreeCalcMultiplier());
		
		// Removes b.Count - j blocks at random, so j blocks are left.
		for (i = b.Count - j; i > 0; i--) {
			b.RemoveAt(rnd.Next(0, b.Count));
		}

		// The world's 100 percent is the trees' worth plus the sentries' worth. The primary
		// guardian and the robots are not counted, which matches the subtractions in
		// EnergyBalance, so the balance starts at 100.
		StartingEnergyLevel = b.Count * Constants.cstTreeEnergyWorth + (colGuardians.Count - 1) * Constants.cstGuardianEnergyWorth;
		
		Vector3 vctTreePos;
		
		Transform tempObject = null;
		
		for (i = 0; i < b.Count; i++) {
			
			// Trees stand on the top face of their block.
			vctTreePos = new Vector3(b[i].Position.x, b[i].Position.y + b[i].Height / 2, b[i].Position.z);
			
			tempObject = (Transform)Instantiate(tree, vctTreePos, Quaternion.identity);
			
			tempObject.name = "tree_x" + vctTreePos.x.ToString() + "y" + vctTreePos.y.ToString() + "z" + vctTreePos.z.ToString();

			// Only the first tree's colours are stored, because every tree comes from the same
			// prefab.
			if (Tree_OriginalColours == null)
				Tree_OriginalColours = GetColours(tempObject);

			colTrees.Add(new Tree(Constants.cstTreeEnergyWorth) { 
				Position = vctTreePos, 
				BlockTransform = tempObject, 
				Selected = false
			});
			
			// Trees stay hidden until the tour fades them in one at a time.
			colTrees[colTrees.Count - 1].ResetObjectToHidden();
		}
	}
	

	//------------------------------------------------------------------------------------------
	public int ByDistance(Vector3 a, Vector3 b)
	{
		// A comparison by distance from this component's Transform, in the form that List.Sort
		// accepts. It is negative when a is closer than b.
		float dist1 = Vector3.Distance(transform.position, a);
		float dist2 = Vector3.Distance(transform.position, b);
		return dist1.CompareTo (dist2);
	}	

	//------------------------------------------------------------------------------------------
	// Calculation for the number of sentries per land regardless of where in a world the level is located (up to 5 per land)
	public int GetMaxSentriesAllowed() {
		// Starts at land 20 when the 1st sentry is introduced
		if (ApplicationModel.LandSelected < 20) {
			// Lands below 20 have no sentries. The first band that matches wins, so shared limits
			// fall in the lower band: land 30 gives 1, land 31 gives 2, land 50 gives 2, land 51
			// gives 3, land 90 gives 4, and land 91 or higher gives 5.
			return 0;
		} else if (ApplicationModel.LandSelected >= 20 && ApplicationModel.LandSelected <= 30) {
			return 1;
		} else if (ApplicationModel.LandSelected >= 30 && ApplicationModel.LandSelected <= 50) {
			return 2;
		} else if (ApplicationModel.LandSelected >= 50 && ApplicationModel.LandSelected <= 70) {
			return 3;
		} else if (ApplicationModel.LandSelected >= 70 && ApplicationModel.LandSelected <= 90) {
			return 4;
		} else {
			return 5;
		}
	}

	//------------------------------------------------------------------------------------------
	// Calculation for the number of meanies per land regardless of where in a world the level is located (up to 10 per land)
	public int GetMaxMeaniesAllowed() {
		// Rises in whole steps with the level's share of all lands. With 100 lands, level 37 gives
		// 3.7, rounded down to 3, and only the last land reaches 10.
		return Mathf.FloorToInt(((float)LevelNumber / Constants.cstTotalLands) * 10);
	}

	//------------------------------------------------------------------------------------------
	public void CreateMeanie(Tree tr) {
		// Replaces a tree with a meanie at the same position. The meanie faces the player, gets a
		// sweep direction from which side of the camera it is on, is faded in, and starts rotating
		// at once.
		if (tr == null) {
			return;
		}
				
		float rotationDirection;	
				
		Vector3 vctMPos = new Vector3(tr.BlockTransform.position.x, tr.BlockTransform.position.y, tr.BlockTransform.position.z),
				vctPlayerPos = new Vector3();
		
		Transform t = (Transform)Instantiate(meanie, vctMPos, Quaternion.identity);
		
		Transform rb = GetPlayerRobot().BlockTransform;
		
		vctPlayerPos = new Vector3(rb.position.x, t.position.y, rb.position.z);
		
		t.transform.LookAt(vctPlayerPos);

		rotationDirection = 1;

		// Uses the same rule as the guardians in Start: a smaller x than the camera means a -31
		// degree turn and direction -1.
		if (t.position.x < playerCamera.transform.position.x) {
			t.Rotate(new Vector3(0f, -31, 0f), Space.Self);

			rotationDirection = -1;
		} else {
			t.Rotate(new Vector3(0f, 31, 0f), Space.Self);
		}
		
		t.name = "meanie_x" + vctMPos.x.ToString() + "y" + vctMPos.y.ToString() + "z" + vctMPos.z.ToString();
		
		Meanie m = new Meanie() {
			RotationDirection = rotationDirection,
			RotationSpeed = MeanieRotationSpeed,
			Position = vctMPos, 
			BlockTransform = t, 
			Selected = false 
		};
		
		colMeanies.Add(m);
		
		// Remove the tree
		colTrees.Remove(tr);
		
		Destroy(tr.BlockTransform.gameObject);
		
		if (Meanie_OriginalColours == null)
			Meanie_OriginalColours = GetColours(t);
		
		// m was just added and is the last entry, so IndexOf finds it.
		colMeanies[colMeanies.IndexOf(m)].ResetObjectToHidden();
		
		colMeanies[colMeanies.IndexOf(m)].StartFade(1, 0.5f);
		
		Utilities.PlaySound(acMeanieCreate);
		
		Utilities.PlayCreateParticles(t, 0.1f);

		// Meanie needs to start rotating once created
		colMeanies[colMeanies.Count - 1].StartRotation();
	}
	
	//------------------------------------------------------------------------------------------
	public void CreateTreeFromMeanie(Meanie mn) {
		
		// Puts a tree where the meanie stands, removes the meanie from colMeanies, destroys its
		// object, and fades the tree in. Callers that loop over colMeanies must allow for this
		// removal.
		if (mn == null) {
			return;
		}
		
		Transform tempObject = (Transform)Instantiate(tree, mn.BlockTransform.position, Quaternion.identity);
		
		tempObject.name = "tree_x" + mn.BlockTransform.position.x.ToString()
							+ "y" + mn.BlockTransform.position.y.ToString()
							+ "z" + mn.BlockTransform.position.z.ToString();
		
		Tree tr = new Tree(Constants.cstTreeEnergyWorth) { 
			Position = mn.BlockTransform.position, 
			BlockTransform = tempObject, 
			Selected = false
		};
		
		colTrees.Add(tr);
		
		colMeanies.Remove(mn);
		
		Destroy(mn.BlockTransform.gameObject);
		
		colTrees[colTrees.IndexOf(tr)].ResetObjectToHidden();
		
		colTrees[colTrees.IndexOf(tr)].StartFade(1, 0.5f, false);
		
		Utilities.PlayCreateParticles(tempObject, 0.1f);
	}

	//------------------------------------------------------------------------------------------
	public object ConvertItemToPreviousForm(object itemFrom, Transform fromTransform) {
		// A Robot becomes a draining rock at the same spot, plus a new tree on a random empty
		// block, and the robot fades out. A Rock becomes a tree, plus a second tree on a random
		// empty block, and the rock fades out. The returned item is the last one created, which is
		// a Tree in both cases.
		if(itemFrom == null) {
			return null;
		}
		
		object itemTo = null;
		Transform tempObject = null;

		Text drainText = null;
		
		Vector3 vctPos = new Vector3();
		
		Block b = null;
		
		if(itemFrom is Robot) {
			tempObject = ((Transform)Instantiate(rock, fromTransform.position, Quaternion.identity));
			
			tempObject.name = "rock_x" + fromTransform.position.x.ToString()
							+ "y" + fromTransform.position.y.ToString()
							+ "z" + fromTransform.position.z.ToString();
			
			drainText = (Text)Instantiate(uiDrainItemText);

			drainText.name = "drain_rock_x" + fromTransform.position.x.ToString()
							+ "y" + fromTransform.position.y.ToString()
							+ "z" + fromTransform.position.z.ToString();

			drainText.transform.parent = canvas.transform;
			
			drainText.enabled = false;
			
			itemTo = new Rock(Constants.cstRockEnergyWorth) { 
												 DrainingLabel = drainText,
			                                     Position = fromTransform.position,
			                                     BlockTransform = tempObject 
			                                    };
			
			colRocks.Add((Rock)itemTo);
			
			colRocks[colRocks.Count - 1].ResetObjectToHidden();
			
			colRocks[colRocks.Count - 1].StartFade(1, 0.5f, false);

			// The new rock is marked Draining, so Update shows its label only while a guardian is
			// draining it and hides it otherwise.
			colRocks[colRocks.Count - 1].Draining = true;
			
			Utilities.PlayCreateParticles(tempObject, 0.1f);
			
			//--------------------------------------------- 
			// Robot converts to a tree on a random empty block
			List<Block> b2 = GetEmptyBlocks();
			
			// There must be at least one empty block, because indexing an empty list throws.
			b = b2[rnd.Next(0, b2.Count)];
			
			vctPos = new Vector3(b.Position.x, b.Position.y + b.Height / 2, b.Position.z);
			
			tempObject = ((Transform)Instantiate(tree, vctPos, Quaternion.identity));
			
			tempObject.name = "tree_x" + b.Position.x.ToString()
							+ "y" + b.Position.y.ToString()
							+ "z" + b.Position.z.ToString();

			itemTo = new Tree(Constants.cstTreeEnergyWorth) { Position = vctPos, BlockTransform = tempObject};
			
			colTrees.Add((Tree)itemTo);
			
			colTrees[colTrees.Count - 1].ResetObjectToHidden();
			
			colTrees[colTrees.Count - 1].StartFade(1, 0.5f, false);
			
			Utilities.PlayCreateParticles(tempObject, 0.1f);
			
			//---------------------------------------------
			// Fade out the robot
			Robot robot = colRobots.Where(a => a.BlockTransform.name == fromTransform.name).FirstOrDefault();
			
			colRobots[colRobots.IndexOf(robot)].StartFade(0, 0.5f, true);
			
			Utilities.PlayAbsorbParticles(fromTransform);
		} else if(itemFrom is Rock) {
			// b2 is computed once and used for both tree placements in this branch.
			List<Block> b2 = GetEmptyBlocks();
			
			// RockOnBlock is true only when exactly one rock is listed at this x and z. In that
			// case the tree takes the rock's own position. Otherwise it goes on a random empty
			// block.
			if (!RockOnBlock(fromTransform.position)) {
				b = b2[rnd.Next(0, b2.Count)];
				
				vctPos = new Vector3(b.Position.x, b.Position.y + b.Height / 2, b.Position.z);
			} else {
				vctPos = fromTransform.position;
			}
			
			tempObject = ((Transform)Instantiate(tree, vctPos, Quaternion.identity));
			
			tempObject.name = "tree_x" + vctPos.x.ToString() + "y" + vctPos.y.ToString() + "z" + vctPos.z.ToString();
			
			itemTo = new Tree(Constants.cstTreeEnergyWorth) { Position = vctPos, BlockTransform = tempObject };
			
			colTrees.Add((Tree)itemTo);
			
			colTrees[colTrees.Count - 1].ResetObjectToHidden();
			
			colTrees[colTrees.Count - 1].StartFade(1, 0.5f, false);
			
			Utilities.PlayCreateParticles(tempObject, 0.1f);
			//---------------------------------------------
			// Rock converts to a tree on a random empty block
			b = b2[rnd.Next(0, b2.Count)];
			
			vctPos = new Vector3(b.Position.x, b.Position.y + b.Height / 2, b.Position.z);
			
			tempObject = ((Transform)Instantiate(tree, vctPos, Quaternion.identity));
			
			tempObject.name = "tree_x" + b.Position.x.ToString()
							+ "y" + b.Position.y.ToString()
							+ "z" + b.Position.z.ToString();

			itemTo = new Tree(Constants.cstTreeEnergyWorth) { Position = vctPos, BlockTransform = tempObject };
			
			colTrees.Add((Tree)itemTo);
			
			colTrees[colTrees.Count - 1].ResetObjectToHidden();
			
			colTrees[colTrees.Count - 1].StartFade(1, 0.5f, false);
			
			Utilities.PlayCreateParticles(tempObject, 0.1f);
			
			//---------------------------------------------
			// Fade out the rock
			Rock rock = colRocks.Where(a => a.BlockTransform.name == fromTransform.name).FirstOrDefault();
			
			// The rock is found by name and faded to 0. FixedUpdate destroys items that report
			// FinishedFadingDestroyed.
			colRocks[colRocks.IndexOf(rock)].StartFade(0, 0.5f, true);
			
			Utilities.PlayAbsorbParticles(fromTransform);
		}
		
		return itemTo;
	}
	
	//------------------------------------------------------------------------------------------
	List<Block> GetEmptyBlocksStartup() {
		// Copy our collection of blocks and filter out blocks where our items are placed
		List<Block> b = new List<Block>();
		
		// At startup only the robot and the guardians are on the grid. A block counts as taken
		// when one of them shares its x and z.
		for (int i = 0; i < colBlocks.Count; i++) {
			if (colRobots.Where(a => a.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x && 
			                    a.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z).ToList().Count > 0) {
				
				b.Add(colBlocks[i]);
			} else if (colGuardians.Where(a => a.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x &&
			                              a.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z).ToList().Count > 0) {
				
				b.Add(colBlocks[i]);
			}
		}
		
		// Remove the blocks where our items are placed from the total block collection
		return colBlocks.Except(b).ToList();
	}
	
	//------------------------------------------------------------------------------------------
	List<Block> GetEmptyBlocks() {
		// Copy our collection of blocks and filter out blocks where our items are placed
		List<Block> b = new List<Block>();
		
		// A block counts as taken when any tree, rock, robot, meanie or guardian shares its x and
		// z. The y value is ignored.
		for (int i = 0; i < colBlocks.Count; i++) {
			if (colTrees.Where(a => a.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x &&
			                   a.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z).ToList().Count > 0) {
				
				b.Add(colBlocks[i]);
			} else if (colRocks.Where(a => a.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x &&
			                          a.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z).ToList().Count > 0) {
				
				b.Add(colBlocks[i]);
			} else if (colRobots.Where(a => a.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x &&
			                           a.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z).ToList().Count > 0) {
				
				b.Add(colBlocks[i]);
			} else if (colMeanies.Where(a => a.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x &&
			                            a.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z).ToList().Count > 0) {
				
				b.Add(colBlocks[i]);
			} else if (colGuardians.Where(a => a.BlockTransform.position.x == colBlocks[i].BlockTransform.position.x &&
			                              a.BlockTransform.position.z == colBlocks[i].BlockTransform.position.z).ToList().Count > 0) {
				
				b.Add(colBlocks[i]);
			}
		}
		
		// Remove the blocks where our items are placed from the total block collection
		return colBlocks.Except(b).ToList();
	}
	
	//------------------------------------------------------------------------------------------
	public bool RockOnBlock(Vector3 position) {
		// True only for exactly one rock at that x and z. Zero rocks or two rocks both give false.
		return colRocks.Where(a => a.Position.x == position.x && a.Position.z == position.z).ToList().Count == 1;
	}
	
	//------------------------------------------------------------------------------------------
	// Get the colours of a gameobject's materials
	public List<ItemColour> GetColours(Transform tr) {
		// One ItemColour per material slot, in slot order.
		List<ItemColour> items = new List<ItemColour>();
		
		Renderer rn = tr.GetComponent<Renderer>();
		
		for (int i = 0; i < rn.materials.Count(); i++) {
			items.Add(new ItemColour() { itemColour = rn.materials[i].color });
		}
		
		return items;
	}
	
	//------------------------------------------------------------------------------------------
	// Get the colours of sentry's materials
	public List<ItemColour> GetColoursSentry(Transform tr) {
		List<ItemColour> items = new List<ItemColour>();
		
		Renderer rn = tr.GetComponent<Renderer>();
		
		Color c;
		
		for (int i = 0; i < rn.materials.Count(); i++) {
			// Rotates the channels so that red takes green, green takes blue and blue takes red.
			// Pure red (1, 0, 0) becomes (0, 0, 1), which is blue. Alpha is set to 1.
			c = rn.materials[i].color;
			
			float r = c.r;
			
			c.r = c.g;
			
			c.g = c.b;
			
			c.b = r;
			
			c.a = 1f;
			
			items.Add(new ItemColour() { itemColour = c});
		}
		
		return items;
	}
	
	//------------------------------------------------------------------------------------------
	float Angle2D(float x1, float y1, float x2, float y2) {
		// The angle in degrees from point 1 to point 2, between -180 and 180. From (0, 0) to (0,
		// 1) it is 90.
		return Mathf.Atan2(y2 - y1, x2 - x1) * 180 / Mathf.PI;
	}

	
	//------------------------------------------------------------------------------------------
	public void DeselectItem() {


		// The selected item is looked up again by Transform name in its collection and
		// unhighlighted. It must still be in that collection, because First throws when nothing
		// matches. Items whose Transform is null are skipped, but the selection is still cleared.
		if(ItemSelected == null) {
			return;
		}
		
		if(ItemSelected is Block && ((Block)ItemSelected).BlockTransform != null) {
			colBlocks.Where(a => a.BlockTransform.name == ((Block)ItemSelected).BlockTransform.name).First().Unhighlight(this);
		} else if (ItemSelected is Rock && ((Rock)ItemSelected).BlockTransform != null) {
			colRocks.Where(a => a.BlockTransform.name == ((Rock)ItemSelected).BlockTransform.name).First().Unhighlight(this);
		} else if (ItemSelected is Tree && ((Tree)ItemSelected).BlockTransform != null) {
			colTrees.Where(a => a.BlockTransform.name == ((Tree)ItemSelected).BlockTransform.name).First().Unhighlight(this);
		} else if (ItemSelected is Robot && ((Robot)ItemSelected).BlockTransform != null) {
			colRobots.Where(a => a.BlockTransform.name == ((Robot)ItemSelected).BlockTransform.name).First().Unhighlight(this);
		} else if (ItemSelected is Meanie && ((Meanie)ItemSelected).BlockTransform != null) {
			colMeanies.Where(a => a.BlockTransform.name == ((Meanie)ItemSelected).BlockTransform.name).First().Unhighlight(this);
		} else if (ItemSelected is Guardian && ((Guardian)ItemSelected).BlockTransform != null) {
			colGuardians.Where(a => a.BlockTransform.name == ((Guardian)ItemSelected).BlockTransform.name).First().Unhighlight(this);
		}

		ItemSelected = null;
	}

	//------------------------------------------------------------------------------------------
	public Transform GetSelectedItem(out int matSelected) {
		// matSelected is 2 for blocks and 0 for anything else. The method returns null when
		// nothing is selected or the selected item has no Transform.
		matSelected = 0;
		
		if(ItemSelected == null) {
			return null;
		}
		
		if(ItemSelected is Block) {
			// strange but true, if we take the 2nd material as oppose to the 1st material, we get the outline effect showing best :/
			matSelected = 2;
			return colBlocks.Where(a => a.BlockTransform.name == ((Block)ItemSelected).BlockTransform.name).First().BlockTransform;
		} else if (ItemSelected is Rock) {
			if(((Rock)ItemSelected).BlockTransform == null) {
				return null;
			}
			
			return colRocks.Where(a => a.BlockTransform.name == ((Rock)ItemSelected).BlockTransform.name).First().BlockTransform;
		} else if (ItemSelected is Tree) {
			if(((Tree)ItemSelected).BlockTransform == null) {
				return null;
			}
			
			return colTrees.Where(a => a.BlockTransform.name == ((Tree)ItemSelected).BlockTransform.name).First().BlockTransform;
		} else if (ItemSelected is Robot) {
			if(((Robot)ItemSelected).BlockTransform == null) {
				return null;
			}
			
			return colRobots.Where(a => a.BlockTransform.name == ((Robot)ItemSelected).BlockTransform.name).First().BlockTransform;
		} else if (ItemSelected is Meanie) {
			if(((Meanie)ItemSelected).BlockTransform == null) {
				return null;
			}
			
			return colMeanies.Where(a => a.BlockTransform.name == ((Meanie)ItemSelected).BlockTransform.name).First().BlockTransform;
		} else if (ItemSelected is Guardian) {
			if(((Guardian)ItemSelected).BlockTransform == null) {
				return null;
			}
			
			return colGuardians.Where(a => a.BlockTransform.name == ((Guardian)ItemSelected).BlockTransform.name).First().BlockTransform;
		}
		
		return null;
	}


	//------------------------------------------------------------------------------------------
	void CycleLightbeam() {
	}

	//------------------------------------------------------------------------------------------
	void CreateLightbeam(Guardian g) {
		
		// Chooses one of the guardian's two emitters at the same index in the lists and stops the
		// other. A draining guardian uses the drain line and any other guardian uses the scan
		// line.
		if(g.Draining) {
			BeamType = 1;
			
			if(lstScanLines[colGuardians.IndexOf(g)].isPlaying) {
				lstScanLines[colGuardians.IndexOf(g)].Stop();
			}
		} else {
			BeamType = 0;
			
			if(lstDrainLines[colGuardians.IndexOf(g)].isPlaying) {
				lstDrainLines[colGuardians.IndexOf(g)].Stop();
			}
		}
		
		if(BeamType == 0) {
			if(!lstScanLines[colGuardians.IndexOf(g)].isPlaying) {
				lstScanLines[colGuardians.IndexOf(g)].Play();
			}

			// The scanning loop starts only when AudioControl is silent or is playing something
			// other than the draining or meanie clip, so those clips are not cut off.
			AudioSource audio = GameObject.Find("AudioControl").GetComponent<AudioSource>();

			if(!audio.isPlaying || 
			   (audio.clip != acDrainingGuardian 
			    && audio.clip != acMeanie2)) {
				Utilities.PlaySound(acScanning, true);
			}

		} else if(BeamType == 1 && g.GetDrainItem() != null) {
			// The drain line starts at the third collider vertex of the drained item and points at
			// a spot 0.7 above the guardian.
			Transform tr = g.GetDrainItemTransform();
			
			Vector3[] trVerts = Utilities.GetColliderVertexPositions(tr);
			
			if(trVerts != null) {
			
				Vector3 vctGuardianPos = new Vector3(g.BlockTransform.position.x, g.BlockTransform.position.y + 0.7f, g.BlockTransform.position.z);
				
				// With more than nine vertices, the points are treated as local to the item and
				// turned into world points with TransformPoint. With fewer, they are used as they
				// are.
				if (trVerts.GetUpperBound(0) > 8) {
					lstDrainLines[colGuardians.IndexOf(g)].transform.localPosition = new Vector3(tr.TransformPoint(trVerts[2]).x, tr.TransformPoint(trVerts[2]).y, tr.TransformPoint(trVerts[2]).z);
				} else {
					lstDrainLines[colGuardians.IndexOf(g)].transform.localPosition = new Vector3(trVerts[2].x, trVerts[2].y, trVerts[2].z);
				}

				// LookAt points the emitter's forward axis at the guardian.
				lstDrainLines[colGuardians.IndexOf(g)].transform.LookAt(vctGuardianPos, Vector3.up);
				
				lstDrainLines[colGuardians.IndexOf(g)].transform.rotation *= Quaternion.Euler(90, 0, 0);
				
				if(!lstDrainLines[colGuardians.IndexOf(g)].isPlaying) {
					lstDrainLines[colGuardians.IndexOf(g)].Play();
				}
			}
		}
	}
	
	/// <summary>
	/// Stops both emitters at this guardian index. Each shared loop sound stops only when no
	/// emitter of its kind is still playing.
	/// </summary>
	void DestroyLightbeam(int index) { 
		if(lstScanLines[index] != null && lstScanLines[index].isPlaying) {
			lstScanLines[index].Stop();
		}
		
		if(lstDrainLines[index] != null && lstDrainLines[index].isPlaying) {
			lstDrainLines[index].Stop();
		}
		
		if(lstDrainLines.Where(a => a.isPlaying).Count() == 0) {
			Utilities.StopSound(acDrainingGuardian);
		}
		
		if (lstScanLines.Where(a => a.isPlaying).Count() == 0) {
			Utilities.StopSound(acScanning);
		}
	}

	//------------------------------------------------------------------------------------------
	// Called when the opening flyover ends or is skipped: every block and item is brought to its final state
	void FinalizeLand() {
		// Each block's stretch and each item's fade is called with true.
		for (int i = 0; i < colBlocks.Count; i++) {
			colBlocks[i].StretchMe(true, false);
		}

		for (int i = 0; i < colTrees.Count; i++) {
			colTrees[i].FadeMe(true);
		}

		for (int i = 0; i < colRocks.Count; i++) {
			colRocks[i].FadeMe(true);
		}

		for (int i = 0; i < colRobots.Count; i++) {
			colRobots[i].FadeMe(true);
		}

		for (int i = 0; i < colMeanies.Count; i++) {
			colMeanies[i].FadeMe(true);
		}

		for (int i = 0; i < colGuardians.Count; i++) {
			colGuardians[i].FadeMe(true);
		}

		// Stops the sound that Start played for the tour.
		Utilities.StopSound(acLevelFinished);
	}

	//------------------------------------------------------------------------------------------
	// Drop the tree icon from above back into its place
	public void StartJumpTree() {
		// The drop starts 25 units above the icon's resting place and ends at that place, over
		// 0.25 seconds.
		IsTreeJumping = true;

		_timeTreeStartedJumping = Time.time;

		TreeJumpOrigin = new Vector3(trIconTree.position.x, trIconTree.position.y + 25, trIconTree.position.z);

		TreeJumpDestination = trIconTree.position;
	}

	void JumpTree() {
		// SmoothStep clamps t to the range 0 to 1, so the icon reaches its destination exactly and
		// the equality check ends the drop. After 0.125 seconds, t is 0.5 and the icon is halfway
		// down.
		float t = (Time.time - _timeTreeStartedJumping) / 0.25f;

		trIconTree.position = Vector3.Lerp(TreeJumpOrigin, TreeJumpDestination, Mathf.SmoothStep(0f, 1f, t));

		if (trIconTree.position == TreeJumpDestination) {
			IsTreeJumping = false;
		}
	}

	//------------------------------------------------------------------------------------------
	// Drop the rock icon from above back into its place
	public void StartJumpRock() {
		IsRockJumping = true;

		_timeRockStartedJumping = Time.time;

		RockJumpOrigin = new Vector3(trIconRock.position.x, trIconRock.position.y + 25, trIconRock.position.z);

		RockJumpDestination = trIconRock.position;
	}

	void JumpRock() {
		// Same timing as JumpTree.
		float t = (Time.time - _timeRockStartedJumping) / 0.25f;

		trIconRock.position = Vector3.Lerp(RockJumpOrigin, RockJumpDestination, Mathf.SmoothStep(0f, 1f, t));

		if (trIconRock.position == RockJumpDestination) {
			IsRockJumping = false;
		}
	}

	//------------------------------------------------------------------------------------------
	// Drop the robot icon from above back into its place
	public void StartJumpRobot() {
		IsRobotJumping = true;

		_timeRobotStartedJumping = Time.time;

		RobotJumpOrigin = new Vector3(trIconRobot.position.x, trIconRobot.position.y + 25, trIconRobot.position.z);

		RobotJumpDestination = trIconRobot.position;
	}

	void JumpRobot() {
		// Same timing as JumpTree.
		float t = (Time.time - _timeRobotStartedJumping) / 0.25f;

		trIconRobot.position = Vector3.Lerp(RobotJumpOrigin, RobotJumpDestination, Mathf.SmoothStep(0f, 1f, t));

		if (trIconRobot.position == RobotJumpDestination) {
			IsRobotJumping = false;
		}
	}
	
	//------------------------------------------------------------------------------------------
	void FixedUpdate() {
		// Everything in this block is skipped while the map is open or the game is paused. The
		// particle pause and the Escape handling after it still run.
		if(!PlayerAttribs.ViewingMap && !Paused) {
			
			// This is the animation beginning of the level with a tour of the inhabitants
			if(StartLevelFlyover) {
				
				Utilities.ShowInfo(uiInfoText, "Tap to skip", true);
				
				uiWorldLandInfo.text = Utilities.GetWorldName(ApplicationModel.WorldSelected) + " / " + Utilities.GetLandName(ApplicationModel.LandSelected);
				
				// The tour runs in stages: one block starts stretching per step, then one tree
				// every 0.025 seconds, then one guardian every 0.05 seconds, then the player
				// robot.
				if(BlockStretchCount < colBlocks.Count) {
					colBlocks[BlockStretchCount].StartStretch(false);
					
					BlockStretchCount++;
				} else {
					// Trees are revealed in the order of colTrees.
					if(FlyoverFadeIndex <= colTrees.Count - 1) {
						TimeStartedFade = TimeStartedFade + Time.deltaTime;
						
						if(TimeStartedFade >= 0.025f) {
							colTrees[FlyoverFadeIndex].StartFade(1, 0.5f, false);
							
							Utilities.PlayCreateParticles(colTrees[FlyoverFadeIndex].BlockTransform, 0.1f);
							
							FlyoverFadeIndex++;
							
							TimeStartedFade = 0;
						}
					} else if(GuardianFadeIndex < colGuardians.Count) {
						// Guardians are revealed after all trees, with a tap sound each.
						TimeStartedFade = TimeStartedFade + Time.deltaTime;
						
						if(TimeStartedFade >= 0.05f) {
							colGuardians[GuardianFadeIndex].StartFade(1, 0.5f, false);
							
							Utilities.PlayCreateParticles(colGuardians[GuardianFadeIndex].BlockTransform, 0.1f);
							
							Utilities.PlaySound(acTap);
							
							GuardianFadeIndex++;
							
							TimeStartedFade = 0;
						}
					} else if(!FlyoverPlayerFaded) {
						TimeStartedFade = TimeStartedFade + Time.deltaTime;
						
						if(TimeStartedFade >= 0.05f) {
							// During the tour the player robot is the only robot, so it is the
							// last entry.
							colRobots[colRobots.Count - 1].StartFade(1, 1, false);
							
							Utilities.PlayCreateParticles(colRobots[colRobots.Count - 1].BlockTransform, 0.1f);
							
							Utilities.PlaySound(acTap);
							
							FlyoverPlayerFaded = true;
							
							TimeStartedFade = 0;
						}
					}
				}
				
				// animate the camera from origin to destination
				float t = (Time.time - _timeStartedFlyover) / 10f;
				
				// Eases the camera over 10 seconds. SmoothStep clamps t, so the camera reaches
				// flyoverDestination exactly.
				flyoverCamera.transform.position = Vector3.Lerp(flyoverCameraOrigin, flyoverDestination, Mathf.SmoothStep(0f, 1f, t));

				// The camera keeps looking at the primary guardian, which is entry 0.
				flyoverCamera.transform.LookAt(colGuardians[0].BlockTransform.position);

				// The flyover has arrived, start playing
				if (flyoverCamera.transform.position == flyoverDestination) {				
					// When the camera arrives, the land is completed and play begins, the same as
					// when the tour is skipped.
					FinalizeLand();
					
					ResetCamerasToPlay();
				}
			}

			//------------------------------------------------
			for (int i = 0; i < colBlocks.Count; i++) {
				// Blocks that are stretching advance one step. FinishedStretching is a one-time
				// flag that triggers dust particles 0.3 below the block and is then cleared.
				if(colBlocks[i].IsStretching) {
					colBlocks[i].StretchMe(false, false);
				}

				if(colBlocks[i].FinishedStretching) {
					Utilities.PlayCreateParticles(colBlocks[i].BlockTransform, -0.3f);
					
					colBlocks[i].FinishedStretching = false;
				}
			}
						
			// Teleport, hyperspace and land finishing each advance one step per physics step while
			// their flags are set.
			if(Teleporting) {
				TeleportPlayer();
			}
			
			if(Hyperspacing) {
				HyperspacePlayer();
			}
			
			if(LandFinishing) {
				FinishLand();
			}

			DisplayEnergyIndicator();

			// Fades advance one step for each item that reports IsFading.
			for (int i = 0; i < colTrees.Count; i++) {
				if(colTrees[i].IsFading) {
					colTrees[i].FadeMe(false);
				}
			}
			
			for (int i = 0; i < colRocks.Count; i++) {
				if(colRocks[i].IsFading) {
					colRocks[i].FadeMe(false);
				}
			}
			
			for (int i = 0; i < colRobots.Count; i++) {
				if(colRobots[i].IsFading) {
					colRobots[i].FadeMe(false);
				}
			}

			for (int i = 0; i < colMeanies.Count; i++) {
				if (colMeanies[i].IsFading) {
					colMeanies[i].FadeMe(false);
				}
			}

			for (int i = 0; i < colGuardians.Count; i++) {
				if (colGuardians[i].IsFading) {
					colGuardians[i].FadeMe(false);
				}
			}

			//==================
			for (int i = 0; i < colTrees.Count; i++) {
				if(colTrees[i].IsJumping) {
					colTrees[i].JumpMe();
				}
			}
			
			for (int i = 0; i < colBlocks.Count; i++) {
				if(colBlocks[i].IsJumping) {
					colBlocks[i].JumpMe();
				}
			}

			for (int i = 0; i < colGuardians.Count; i++) {
				if(colGuardians[i].IsJumping) {
					colGuardians[i].JumpMe();
				}
			}
			
			for (int i = 0; i < colMeanies.Count; i++) {
				if (colMeanies[i].IsJumping) {
					colMeanies[i].JumpMe();
				}
			}

			if(IsTreeJumping) {
				JumpTree();
			}

			if(IsRockJumping) {
				JumpRock();
			}

			if(IsRobotJumping) {
				JumpRobot();
			}
			
			// Rocks
			for(int i = 0; i < colRocks.Count; i++) {
				// Items whose fade-out has finished are destroyed together with their drain labels
				// and removed from their collections.
				if(colRocks[i].FinishedFadingDestroyed) {
					DestroyEnergyIndicator(colRocks[i]);
					Destroy(colRocks[i].BlockTransform.gameObject);
					colRocks.Remove(colRocks[i]);
				}
			}
			
			// Trees
			for(int i = 0; i < colTrees.Count; i++) {
				if(colTrees[i].FinishedFadingDestroyed) {
					Destroy(colTrees[i].BlockTransform.gameObject);
					colTrees.Remove(colTrees[i]);
				}
			}
			
			// Robots
			for(int i = 0; i < colRobots.Count; i++) {
				if(colRobots[i].FinishedFadingDestroyed) {
					DestroyEnergyIndicator(colRobots[i]);
					Destroy(colRobots[i].BlockTransform.gameObject);
					colRobots.Remove(colRobots[i]);
				}
			}

			// Guardians go in a different order: the flag is cleared, the object is destroyed
			// after 0.5 seconds, and the matching emitters are removed so that all three lists
			// stay matched.
			for(int i = 0; i < colGuardians.Count; i++) {
				if(colGuardians[i].FinishedFadingDestroyed) {
					Destroy(colGuardians[i].BlockTransform.gameObject, 0.5f);
					
					colGuardians[i].FinishedFadingDestroyed = false;
					
					// The primary guardian's end plays the block effect and the finishing sound.
					if(colGuardians[i].Primary) {
						psGuardianBlock.Play();
						Utilities.PlaySound(acLevelFinished, false);
					}
					
					if (lstScanLines[i] != null && lstScanLines[i].isPlaying) {
						lstScanLines[i].Stop();
					}
					
					if (lstDrainLines[i] != null && lstDrainLines[i].isPlaying) {
						lstDrainLines[i].Stop();
					}
					
					lstScanLines.Remove(lstScanLines[colGuardians.IndexOf(colGuardians[i])]);
					lstDrainLines.Remove(lstDrainLines[colGuardians.IndexOf(colGuardians[i])]);
					
					colGuardians.Remove(colGuardians[i]);
				}
			}

			// Meanies act only while the world is not balanced at 100 percent and the game is
			// still running. Their loop sound waits while the draining, game-over or finishing
			// clip is playing.
			if(colMeanies.Count > 0 && EnergyBalance() != 100 && !GameOver && !LevelComplete) {
				AudioSource audio = GameObject.Find("AudioControl").GetComponent<AudioSource>();

				if(!audio.isPlaying || 
				   (audio.clip != acDrainingGuardian 
				    && audio.clip != acGameOver 
				    && audio.clip != acLevelFinished)) {
					
					Utilities.PlaySound(acMeanie2, true);
				}

				// Each meanie makes sure it is rotating, turns one step, then looks for the
				// player.
				for (int i = 0; i < colMeanies.Count; i++) {
					if(!colMeanies[i].Rotating) {
						colMeanies[i].StartRotation();
					}

					// Rotate the meanie
					colMeanies[i].Rotate(this);
					// Look for the player
					colMeanies[i].SearchForPlayer(this);
				}
			} else {
				Utilities.StopSound(acMeanie2);
			}

			// Each guardian that has not been absorbed shows its beam, turns, looks for an
			// imbalance and drains. Once the world is balanced or the game has ended, draining
			// stops and the beams go out.
			for (int i = 0; i < colGuardians.Count; i++) {
				if(!colGuardians[i].Absorbed && EnergyBalance() != 100 && !GameOver && !LevelComplete) {
					// Create light beam
					CreateLightbeam(colGuardians[i]);

					if(!colGuardians[i].Rotating) {
						colGuardians[i].StartRotation();
					}

					// Rotate Guardian beam
					colGuardians[i].Rotate(this);
					// Find imbalance and start draining
					colGuardians[i].SearchImbalance(this);
					// Drain
					colGuardians[i].Drain(this);
				} else {
					colGuardians[i].Draining = false;
					
					DestroyLightbeam(i);
				}
			}
		}

		// Had to put pause particle control in FixedUpdate, it only worked here and not in Update {}
		if(PauseChanged) {
			// This runs even while paused, because it is outside the paused block above.
			if(Paused) {
				for (int i = 0; i < lstScanLines.Count; i++) {
					if(lstScanLines[i].isPlaying) {
						lstScanLines[i].Pause();
					}
				}
				
				for (int i = 0; i < lstDrainLines.Count; i++) {
					if(lstDrainLines[i].isPlaying) {
						lstDrainLines[i].Pause();
					}
				}
			} else {
				for (int i = 0; i < lstScanLines.Count; i++) {
					if(lstScanLines[i].isPaused) {
						lstScanLines[i].Play();
					}
				}
				
				for (int i = 0; i < lstDrainLines.Count; i++) {
					if(lstDrainLines[i].isPaused) {
						lstDrainLines[i].Play();
					}
				}
			}
		}

		// Escape pauses the game
		if (!StartLevelFlyover && !Paused && !PauseChanging && Input.GetKeyDown(KeyCode.Escape)) {
			// Returning here leaves the rest of the pause work to Update's ChangePauseButton.
			// PauseChanging stays set until the next Update, so extra physics steps in the same
			// frame do not read the same key press again.
			Paused = true;
			PauseChanged = true;
			PauseChanging = true;
			return;
		}

		// Escape closes the menu shown while paused
		if (Paused && !PauseChanging && Input.GetKeyDown(KeyCode.Escape)) {
			// MenuShown 0 is the pause menu itself, so Escape resumes the game. For any other
			// menu, CloseMenu slides it out and brings the pause menu back.
			if (MenuShown == 0) {
				Paused = false;
				PauseChanged = true;
			}

			CloseMenu(MenuShown, false);

			PauseChanging = true;
			return;
		}

		if (PlayerAttribs.ViewingMap || Paused) {
			return;
		}

		// Touch and click input is read only with the cross-hairs on, during the tour, or after
		// the game has ended.
		if (PlayerAttribs.CrossHairs || StartLevelFlyover || GameOver || LevelComplete) {
			MouseClick = false;
			ItemTouched = false;

			// Taps on UI elements do not select anything in the world.
			if (!Utilities.IsPointerOverUIObject()) {
				if (Input.touchCount == 1) {
					MouseClick = false;

					// Touches count as taps by their two end points. With Began at (100, 200) and
					// Ended at (150, 260), the differences are 50 and 60, both within 80, so the
					// touch is a tap.
					if (Input.GetTouch(0).phase == TouchPhase.Began) {
						firstTouchPoint = Input.GetTouch(0).position;
					} else if (Input.GetTouch(0).phase == TouchPhase.Ended) {
						secondTouchPoint = Input.GetTouch(0).position;
					}

					// A tap rather than a swipe
					if (Math.Abs(firstTouchPoint.x - secondTouchPoint.x) <= 80 && Math.Abs(firstTouchPoint.y - secondTouchPoint.y) <= 80) {
						ItemTouched = true;
					}
				} else if (Input.GetButtonDown("Fire1")) {
					MouseClick = true;
					ItemTouched = true;
				}
			} else {
				Debug.Log("hovering over UI object");
			}

			if (ItemTouched || Input.GetKeyDown(KeyCode.Escape)) {
				// Skip the level flyover
				if (StartLevelFlyover) {
					Utilities.PlaySound(acMenuTap);

					FinalizeLand();

					ResetCamerasToPlay();
					return;
				}

				// 'Tap to continue' after the game is over or the land is conquered
				if (GameOver || LevelComplete && SavedDataAtComplete) {
					// && binds tighter than ||, so game over alone is enough here, while a
					// completed land also needs its data saved.
					if (!LoadingScene) {
						// The first tap offers the ad when online. Without internet the offer is
						// marked as shown, so the next tap leaves. When every land is unlocked,
						// the game-complete scene is loaded instead of the level select.
						if (!VideoAdShown) {
							ApplicationModel.StartingEnergyReward = 0;
							if (Utilities.InternetAvailable()) {
								ShowMenu(20);
							} else {
								VideoAdShown = true;
							}
						} else if (!ShowingVideoAd) {
							Utilities.PlaySound(acMenuTap);

							LoadingScene = true;

							if (ApplicationModel.LandCollection.Where(a => !a.Locked).Count() == Constants.cstTotalLands) {
								SceneFade level = (SceneFade)FindObjectOfType(typeof(SceneFade));
								level.EndScene(Constants.cstScene_GameComplete, false);
							} else {
								LeaveLand();
							}
						}
					}
				}
			}

			if (ItemTouched) {
				RaycastHit hit;

				bool itemFound = false;

				Ray ray;

				// A click uses the current mouse position. A touch uses the point where it ended.
				if (MouseClick) {
					ray = playerCamera.ScreenPointToRay(Input.mousePosition);
				} else {
					ray = playerCamera.ScreenPointToRay(new Vector3(secondTouchPoint.x, secondTouchPoint.y, secondTouchPoint.z));
				}

				// Ignore the UI layer
				int layerMask = 1 << 5;
				// Layer 5 is Unity's built-in UI layer. Flipping the bits lets the ray hit every
				// other layer.
				layerMask = ~layerMask;

				if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask)) {
					// The hit object must have a Rigidbody, because its name is read through
					// hit.rigidbody. Collections are checked in turn and the first match wins:
					// blocks, then rocks, trees, robots, guardians and meanies.
					Block hitBlock = colBlocks.Where(a => a.BlockTransform.name == hit.rigidbody.gameObject.name).FirstOrDefault();

					if (hitBlock != null) {
						// A block is selectable only when it lies below the camera. Otherwise it
						// gives an error sound and a short jump, unless it is already selected or
						// jumping.
						if (ItemCanBeSelected(hitBlock)) {
							Utilities.PlaySound(acTap);
							DeselectItem();
							hitBlock.Selected = true;
							ItemSelected = hitBlock;
							itemFound = true;
						} else if (!hitBlock.Selected && !hitBlock.IsJumping) {
							Utilities.PlaySound(acErrorTap);
							hitBlock.StartJump(0.25f);
						}
					}

					if (!itemFound) {
						Rock hitRock = colRocks.Where(a => a.BlockTransform.name == hit.rigidbody.gameObject.name).FirstOrDefault();

						// Rocks and robots are selected without any height check.
						if (hitRock != null) {
							Utilities.PlaySound(acTap);
							DeselectItem();
							hitRock.Selected = true;
							ItemSelected = hitRock;
							itemFound = true;
						}
					}

					if (!itemFound) {
						Tree hitTree = colTrees.Where(a => a.BlockTransform.name == hit.rigidbody.gameObject.name).FirstOrDefault();

						if (hitTree != null) {
							if (ItemCanBeSelected(hitTree)) {
								Utilities.PlaySound(acTap);
								DeselectItem();
								hitTree.Selected = true;
								ItemSelected = hitTree;
								itemFound = true;
							} else if (!hitTree.Selected && !hitTree.IsJumping) {
								Utilities.PlaySound(acErrorTap);
								hitTree.StartJump(0.25f);
							}
						}
					}

					if (!itemFound) {
						Robot hitRobot = colRobots.Where(a => a.BlockTransform.name == hit.rigidbody.gameObject.name).FirstOrDefault();

						if (hitRobot != null) {
							Utilities.PlaySound(acTap);
							DeselectItem();
							hitRobot.Selected = true;
							ItemSelected = hitRobot;
							itemFound = true;
						}
					}

					if (!itemFound) {
						Guardian hitGuardian = colGuardians.Where(a => a.BlockTransform.name == hit.rigidbody.gameObject.name).FirstOrDefault();

						if (hitGuardian != null) {
							// A guardian's selectability depends on the block under it, using the
							// block test.
							if (ItemCanBeSelected(GetGuardianBlock(hitGuardian.BlockTransform.position))) {
								Utilities.PlaySound(acTap);
								DeselectItem();
								hitGuardian.Selected = true;
								ItemSelected = hitGuardian;
								itemFound = true;
							} else if (!hitGuardian.Selected && !hitGuardian.IsJumping) {
								Utilities.PlaySound(acErrorTap);
								hitGuardian.StartJump(0.25f);
							}
						}
					}

					// Meanies can't be selected
					if (!itemFound) {
						// A meanie only gives an error sound and jumps, and is never selected.
						Meanie hitMeanie = colMeanies.Where(a => a.BlockTransform.name == hit.rigidbody.gameObject.name).FirstOrDefault();

						if (hitMeanie != null && !hitMeanie.IsJumping) {
							Utilities.PlaySound(acErrorTap);
							hitMeanie.StartJump(0.25f);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Raises the flyover camera over 10 seconds while it looks at the centre block. On each step
	/// it starts fading out the next tree, rock, robot and meanie, and starts stretching the next
	/// block.
	/// </summary>
	void FinishLand() {
		float t = (Time.time - TimeFinishedLand) / 10f;
		
		flyoverCamera.transform.position = Vector3.Lerp(flyoverCameraOrigin, flyoverDestination, Mathf.SmoothStep(0f, 1f, t));

		flyoverCamera.transform.LookAt(CentreBlock.BlockTransform.position);

		// Each kind of item keeps its own index
		if(treeFadeIndex <= colTrees.Count - 1) {
			colTrees[treeFadeIndex].StartFade(0, 0.5f, true);
			Utilities.PlayAbsorbParticles(colTrees[treeFadeIndex].BlockTransform);
			treeFadeIndex++;
			TreeTimeStartedFade = 0;
		}
		
		if(rockFadeIndex <= colRocks.Count - 1) {
			colRocks[rockFadeIndex].StartFade(0, 0.5f, true);
			Utilities.PlayAbsorbParticles(colRocks[rockFadeIndex].BlockTransform);
			rockFadeIndex++;
			RockTimeStartedFade = 0;
		}
		
		if(robotFadeIndex <= colRobots.Count - 1) {
			colRobots[robotFadeIndex].StartFade(0, 0.5f, true);
			Utilities.PlayAbsorbParticles(colRobots[robotFadeIndex].BlockTransform);
			robotFadeIndex++;
			RobotTimeStartedFade = 0;
		}
		
		if(meanieFadeIndex <= colMeanies.Count - 1) {
			colMeanies[meanieFadeIndex].StartFade(0, 0.5f);
			Utilities.PlayAbsorbParticles(colMeanies[meanieFadeIndex].BlockTransform);
			meanieFadeIndex++;
			MeanieTimeStartedFade = 0;
		}
		
		// Blocks are stretched back one per step
		if(BlockStretchCount < colBlocks.Count) {
			colBlocks[BlockStretchCount].StartStretch(true);
			BlockStretchCount++;
		}
	}

	bool ItemCanBeSelected(Block b) {
		// Items count as selectable only when the player camera is above them. For a block, the
		// test is Position.y × BlockScale: a block 4 high has a centre y of 2, so with a scale of
		// 1 the camera must be above 2.
		if(playerCamera == null) {
			return false;
		}
		
		return playerCamera.transform.position.y > b.Position.y * BlockScale;
	}

	/// <summary>
	/// A tree must be below the camera and not selected already.
	/// </summary>
	bool ItemCanBeSelected(Tree t) {
		
		if(playerCamera == null) {
			return false;
		}
		
		return playerCamera.transform.position.y > t.Position.y && !t.Selected;
	}

	/// <summary>
	/// A rock must lie below twice its centre y, and must not be selected already.
	/// </summary>
	bool ItemCanBeSelected(Rock t) {
		
		if(playerCamera == null) {
			return false;
		}
				
		return playerCamera.transform.position.y > t.Position.y * 2 && !t.Selected;
	}

	/// <summary>
	/// A guardian must lie below twice its stored Position.y.
	/// </summary>
	bool ItemCanBeSelected(Guardian t) {
		
		if(playerCamera == null) {
			return false;
		}
		
		return playerCamera.transform.position.y > t.Position.y * 2;
	}
	
	//------------------------------------------------------------------------------------------
	void DisplayCameras() {
		// Exactly one of the two cameras is on, chosen by PlayerAttribs.ViewingMap.
		MapCamera.enabled = PlayerAttribs.ViewingMap;
		
		playerCamera.enabled = !PlayerAttribs.ViewingMap;
	}
	
	void ResetCamerasToPlay() {
		
		// Ends the tour. DisplayUIChanged makes the next Update clear the tour text and show the
		// HUD.
		StartLevelFlyover = false;
		
		flyoverCamera.enabled = false;
		
		playerCamera.enabled = true;
		
		DisplayUIChanged = true;
	}

	//------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update() {
		// Any UnityException thrown here skips the rest of this frame's work without a message.
		try {
			// Clearing this each frame lets FixedUpdate respond to Escape again.
			PauseChanging = false;

			// Keep the sign-in options current
			if (ShowingMenu && MenuShown == 2) {
				// The sign-in state can change while the achievements menu is open, so it is
				// checked on every frame.
				ConfigureSignInOptions();
			}

			if (SettingsMenuChanged) {
				if (ApplicationModel.GraphicsQuality == 0) {
					tgGraphicsLow.isOn = true;
					tgGraphicsHigh.isOn = false;
				} else {
					tgGraphicsLow.isOn = false;
					tgGraphicsHigh.isOn = true;
				}

				SettingsMenuChanged = false;

				ApplicationModel.UpdateGraphicsSettings();
			}
			
			// Don't update UI etc if we are starting the level flyover
			if(StartLevelFlyover) {
				// During the tour, Update only hides the HUD and returns.
				if(DisplayUIChanged) {
					DisplayUI(false);
				}
				
				return;
			} else {
				if(DisplayUIChanged) {
					Utilities.ShowInfo(uiInfoText, string.Empty, false);

					uiWorldLandInfo.text = string.Empty;

					DisplayUI(true);
				}
			}
			
			// Swaps the pause icon and opens or closes the pause menu to match Paused.
			if(PauseChanged) {
				ChangePauseButton();
			}
			
			// May be null when no robot has Occupied set. Later steps here read its
			// BlockTransform.
			Robot rbPlayer = GetPlayerRobot();
			
			if(CrossHairsChanged) {
				DisplayCrossHairs(false, false);
				
				CrossHairsChanged = false;
			}
			
			DisplayUIButtons();
			
			// Changing the map view switches the cameras. On return, the zoom buttons are hidden
			// and the player robot gets back the angles saved when the map opened.
			if(MapViewChanged) {
				if(PlayerAttribs.ViewingMap) {
					DisplayCrossHairs(true, false);
				} else {
					DisplayCrossHairs(false, false);
					
					// Hide the zoom buttons
					GameObject go = GameObject.Find ("btnZoomIn");
			
					go.GetComponent<Button>().enabled = false;
					
					go.GetComponent<CanvasRenderer>().SetAlpha(0);
					
					go = GameObject.Find ("btnZoomOut");
					
					go.GetComponent<Button>().enabled = false;
					
					go.GetComponent<CanvasRenderer>().SetAlpha(0);
				}
				
				DisplayCameras();
				
				MapViewChanged = false;
				
				Transform tr = rbPlayer.BlockTransform;
				
				// The pitch is set to 0 while the map is shown, so the robot sits level under the
				// map camera.
				if(PlayerAttribs.ViewingMap) {
					vctPlayerMapView = tr.eulerAngles;
					
					Vector3 v = vctPlayerMapView;
					
					v.x = 0;
					
					tr.eulerAngles = v;
				} else {
					tr.eulerAngles = vctPlayerMapView;
				}
			}
			
			// This recolours the blocks when the cross hairs are enabled or disabled only i.e. the colour can persist after the blocks have been selected and judged if in the players view
			for (int i = 0; i < colBlocks.Count; i++) {
				// With the cross-hairs on, every block the camera is above is highlighted. Blocks
				// that are not selected are unhighlighted otherwise.
				if(PlayerAttribs.CrossHairs && ItemCanBeSelected(colBlocks[i])) {
					colBlocks[i].HighlightAvailable();
				} else if(!colBlocks[i].Selected) {
					colBlocks[i].Unhighlight(this);
				}
				
				// The guardian's starting block gets the guardian highlight while a primary
				// guardian exists, and flashes after it is gone.
				if(colBlocks[i] == GuardianStartingBlock) {
					if(colGuardians.Count > 0 && GetPrimaryGuardian() != null) {
						colBlocks[i].HighlightGuardianBlock();
					} else {
						colBlocks[i].HighlightFlash(true);
					}
				}
			}
			
			for (int i = 0; i < colGuardians.Count; i++) {
				// GuardianHighlighted is tracked on each guardian, so that turning the cross-hairs
				// off unhighlights it only once.
				if(PlayerAttribs.CrossHairs && !colGuardians[i].Absorbed && ItemCanBeSelected(GetGuardianBlock(colGuardians[i].BlockTransform.position))) {
					colGuardians[i].GuardianHighlighted = true;
					
					colGuardians[i].HighlightAvailable();
				} else if(!PlayerAttribs.CrossHairs && colGuardians[i].GuardianHighlighted && !colGuardians[i].Absorbed) {
					colGuardians[i].Unhighlight(this);
					
					colGuardians[i].GuardianHighlighted = false;
				}
			}
			
			// Flash the item selected
			int matSelected = -1;
			
			Transform selectedItem = GetSelectedItem(out matSelected);
			
			if(selectedItem != null) {
				rend = selectedItem.GetComponent<Renderer>();
				
				// PingPong over 0.5 seconds, scaled to the range 0 to 1. At Time.time 0.25 it
				// gives 0.5, halfway between cyan and red.
				float t = Mathf.PingPong(Time.time, 0.5f) / 0.5f;
				
				if(ItemSelected is Block) {
					((Block)ItemSelected).HighlightFlash(ItemSelected == GuardianStartingBlock);
				} else if (ItemSelected is Rock) {
					((Rock)ItemSelected).HighlightFlash();
				} else {
					for (int i = 0; i < rend.materials.Count(); i++) {
						rend.materials[i].color = Color.Lerp(Color.cyan, Color.red, t);
					}
				}
			}
			
			bool HideEnergyWatch = false;
			
			// Hide the energy indicator for robot and rocks if they are not being absorbed
			for (int i = 0; i < colRobots.Count; i++) {
				// A drain label is hidden when no draining guardian is targeting that robot.
				if(colRobots[i].Draining && colGuardians.Where(a => a.Draining && a.GetDrainItem() == colRobots[i]).Count() == 0) {
					colRobots[i].DrainingLabel.enabled = false;
				}
			}
			
			for (int i = 0; i < colRocks.Count; i++) {
				if(colRocks[i].Draining && colGuardians.Where(a => a.Draining && a.GetDrainItem() == colRocks[i]).Count() == 0) {
					colRocks[i].DrainingLabel.enabled = false;
				}
			}
			
			// Display the % values of robots and rocks if they are being absorbed
			for (int i = 0; i < colRobots.Count; i++) {
				// A robot whose energy is below its full worth stops counting as draining.
				if(colRobots[i].EnergyLevel < Constants.cstRobotEnergyWorth) {
					colRobots[i].Draining = false;
				}
				
				// Shows drain progress only while some guardian is draining this robot and
				// DrainLevel is below 100.
				if(colRobots[i].Draining && colRobots[i].DrainLevel < 100 && colGuardians.Where(a => a.Draining && a.GetDrainItem() == colRobots[i]).Count() > 0) {
					colRobots[i].ShowDraining();
				}
			}
			
			for (int i = 0; i < colRocks.Count; i++) {
				if(colRocks[i].EnergyLevel < Constants.cstRockEnergyWorth) {
					colRocks[i].Draining = false;
				}
				
				if(colRocks[i].Draining && colRocks[i].DrainLevel < 100 && colGuardians.Where(a => a.Draining && a.GetDrainItem() == colRocks[i]).Count() > 0) {
					colRocks[i].ShowDraining();
				}
			}
			
			//--------------------------
			HideEnergyWatch = colGuardians.Where(a => a.Draining && a.GetDrainItem() != null).Count() > 0;
			
			// The draining loop plays while any guardian is draining an item and the game is still
			// running.
			if(HideEnergyWatch && !GameOver && !LevelComplete) {
				Utilities.PlaySound(acDrainingGuardian, true);
			} else {
				Utilities.StopSound(acDrainingGuardian);
			}
			
			// Check to see if player's robot is being absorbed, if so turn all meanies back into trees
			for (int i = 0; i < colGuardians.Count; i++) {
				// A guardian draining the player robot, while that robot is marked Draining, turns
				// every meanie back into a tree.
				if(colGuardians[i].Draining && colGuardians[i].GetDrainItem() == rbPlayer) {
					if(rbPlayer != null && rbPlayer.Draining) {
						RemoveAllMeanies = true;
					}
					
					break;
				}
			}
			
			// Turn all meanies back into trees
			if(RemoveAllMeanies) {
				// Runs from the end of the list, because CreateTreeFromMeanie removes each meanie
				// from colMeanies.
				for (int i = colMeanies.Count - 1; i >= 0; i--) {
					CreateTreeFromMeanie(colMeanies[i]);
				}
				
				RemoveAllMeanies = false;
			}
			
			// Revert meanies flagged to return to trees
			for (int i = 0; i < colMeanies.Count; i++) {
				// Meanies marked ReturnToTree are turned back into trees.
				if(colMeanies[i].ReturnToTree) {
					CreateTreeFromMeanie(colMeanies[i]);
				}
			}
			
			if(colMeanies.Count == 0) {
				Utilities.StopSound(acMeanie2);
			}
			//--------------------------
			DisplayPlayerEnergyInfo();

			DisplayEnergyBar(rbPlayer);

			DisplayWorldEnergyBar();
			
			// User has exited the video ad
			if (ShowingVideoAd) {
				
				// Finished shows the reward panel once. Failed or Skipped close the panel, which
				// leaves the land, and clear the reward.
				switch (AdRewardResult) {
					// Success
					case (int)Constants.AdResult.Finished:
						if (!RewardAdded) {
							ShowMenu(21);
						}
						break;
					// Failed
					case (int)Constants.AdResult.Failed:
					case (int)Constants.AdResult.Skipped:
						CloseMenu(20);
						ApplicationModel.StartingEnergyReward = 0;
						break;
				}
			}

			// After game over, the cross-hairs are hidden, the particles are stopped, and after 5
			// seconds the ad is offered or the land is left.
			if (GameOver) {
				Utilities.PlaySound(acGameOver, false);
				
				DisplayCrossHairs(false, false);

				if (!StoppedAllParticles) {
					StopAllParticles();
				}
				
				if(ShowingVideoAd) {
					uiGameComplete.text = string.Empty;
					Utilities.ShowInfo(uiInfoText, string.Empty, false);
				} else {
					
					uiGameComplete.text = "GAME OVER";

					Utilities.ShowInfo(uiInfoText, "Tap to continue", true);
				}

				TimeGameCompleted += Time.deltaTime;
				// When offline the offer is marked as shown, so the land is left on the next
				// frame.
				if (TimeGameCompleted >= 5f && !LoadingScene) {
					if (!VideoAdShown) {
						ApplicationModel.StartingEnergyReward = 0;
						if (Utilities.InternetAvailable()) {
							ShowMenu(20);
						} else {
							VideoAdShown = true;
						}
					}
					// After seeing the video, 'tap screen' to resume
					else if (!ShowingVideoAd) {
						LoadingScene = true;
						LeaveLand();
					}
				}
			}

			if (LevelComplete) {

				Utilities.PlaySound(acLevelFinished, true);

				PlayerAttribs.CrossHairs = false;
				
				DisplayCrossHairs(false, false);

				if (!StoppedAllParticles) {
					StopAllParticles();
				}

				// Energy left at completion drives the score, the unlocks and the best record.
				float RobotEnergyLeft = GetPlayerRobot().EnergyLevel;

				if (ShowingVideoAd) {
					uiGameComplete.text = string.Empty;
					uiGameCompleteExtra.text = string.Empty;
					Utilities.ShowInfo(uiInfoText, string.Empty, false);
				} else {
					uiGameComplete.text = Utilities.GetLandName(ApplicationModel.LandSelected) + " CONQUERED";
					uiGameComplete.text += Environment.NewLine + "Energy remaining: " + RobotEnergyLeft.ToString();

					// This message shows only when the energy left beats the stored best for this
					// land.
					if (RobotEnergyLeft > ApplicationModel.LandCollection[ApplicationModel.LandSelected - 1].BestEnergyLeft) {
						uiGameCompleteExtra.text = "New best energy score for Land # " + ApplicationModel.LandSelected.ToString();
					}

					if (RobotEnergyLeft > ApplicationModel.LandCollection[ApplicationModel.LandSelected - 1].BestEnergyLeft) {
						if (ApplicationModel.GPSSignedIn && Utilities.InternetAvailable()) {
							// Points are energy times land number: 12 energy on land 7 gives 84
							// points. The long cast keeps the product from overflowing int.
							uiGameCompleteExtra.text += Environment.NewLine + Environment.NewLine + RobotEnergyLeft.ToString() 
								+ " x " + ApplicationModel.LandSelected.ToString() + " = " + 
								((long)RobotEnergyLeft * ApplicationModel.LandSelected).ToString() + 
								" points";

							uiGameCompleteExtra.text += Environment.NewLine + "will be added to your Leaderboard total score";
						} else {
							uiGameCompleteExtra.text += Environment.NewLine + "Sign into the Leaderboard to post your achievements";
							uiGameCompleteExtra.text += Environment.NewLine + "online!";
						}
					}

					Utilities.ShowInfo(uiInfoText, "Tap to continue", true);
				}

				// Runs once. It records the first-finish achievement, posts the score, unlocks a
				// land further ahead by the energy left, updates the best, and saves.
				if (!SavedDataAtComplete) {
					SavedDataAtComplete = true;

					if (ApplicationModel.LandCollection[ApplicationModel.LandSelected - 1].FirstPlay) {
						ApplicationModel.GPSAchievements.AddLandFinished(ApplicationModel.GetAchievementID(-1));

						ApplicationModel.LandCollection[ApplicationModel.LandSelected - 1].FirstPlay = false;
					}

					// The score is energy left times land number, as shown in the text above.
					ApplicationModel.GPSAchievements.OnAddScoreToLeaderBoard((long)RobotEnergyLeft * ApplicationModel.LandSelected, "LEADERBOARD_ID");

					// Land 10 finished with 5 energy unlocks index 14, which is land 15. With 0
					// energy the index is the current land.
					if (ApplicationModel.LandSelected + RobotEnergyLeft - 1 < Constants.cstTotalLands) {
						ApplicationModel.LandCollection[ApplicationModel.LandSelected + (int)RobotEnergyLeft - 1].Locked = false;
					}

					// Zero energy is never stored as a best.
					if (RobotEnergyLeft > 0 && RobotEnergyLeft > ApplicationModel.LandCollection[ApplicationModel.LandSelected - 1].BestEnergyLeft) {
						ApplicationModel.LandCollection[ApplicationModel.LandSelected - 1].BestEnergyLeft = RobotEnergyLeft;
					}

					ApplicationModel.SaveLandDataFile(ApplicationModel.ConstructLandsDatafile(false));
				} else {
					TimeGameCompleted += Time.deltaTime;

					// Fifteen seconds after the save, the ad is offered. Once it is done, the
					// game-complete scene loads when every land is unlocked, or the level select
					// otherwise.
					if (TimeGameCompleted >= 15f && !LoadingScene) {
						if (!VideoAdShown) {
							ApplicationModel.StartingEnergyReward = 0;
							if (Utilities.InternetAvailable()) {
								ShowMenu(20);
							} else {
								VideoAdShown = true;
							}
						}
						// After seeing the video, 'tap screen' to resume
						else if (!ShowingVideoAd) {
							if (ApplicationModel.LandCollection.Where(a => a.Locked == false).Count() == Constants.cstTotalLands) {
								LoadingScene = true;

								SceneFade level = (SceneFade)FindObjectOfType(typeof(SceneFade));
								level.EndScene(Constants.cstScene_GameComplete, false);
							} else {
								LoadingScene = true;
								LeaveLand();
							}
						}
					}
				}
			}

			// Flash the heading text or change color during the ad
			if (ShowingVideoAd) {

				// While waiting for a result, the panel colour moves between magenta and cyan.
				// After a result the panel turns violet and the bottom text pulses between red and
				// yellow.
				float t = 0;

				// No ad reward result
				if (AdRewardResult == -1) {

					Image imgAd = animAdsMenu.GetComponent<Image>();

					// Dividing the PingPong value by 2 keeps t between 0 and 0.495, so the colour
					// never passes halfway to cyan.
					t = Mathf.PingPong(Time.time, 0.99f) / 2;

					imgAd.color = Color.Lerp(Color.magenta, Color.cyan, t);
				} else {
					Image imgAd = animAdsMenu.GetComponent<Image>();

					imgAd.color = new Color(0.48f, 0.40f, 1, 1);

					// t runs from 0 to 1.5. Color.Lerp clamps it at 1, so the text stays yellow
					// for part of each cycle.
					t = Mathf.PingPong(Time.time, 0.75f) / 0.5f;

					AdTextBottom.color = Color.Lerp(Color.red, Color.yellow, t);
				}
			}

		} catch (UnityException) {
		}
	}
		
	//------------------------------------------------------------------------------------------
	public void CameraZoomMouse(float amount) {
		// Works on Camera.main. Orthographic size has a floor of 0.5, and field of view is clamped
		// to 10 to 140, so 135 plus 10 gives 140.
		Camera c = Camera.main;
		
		if(c.orthographic) {
			c.orthographicSize += amount;
			
			c.orthographicSize = Mathf.Max(c.orthographicSize, 0.5f); 
		} else {
			c.fieldOfView += amount;
			
			c.fieldOfView = Mathf.Clamp (c.fieldOfView, 10f, 140f);
		}
	}

	//------------------------------------------------------------------------------------------
	void StopAllParticles() {
		// Stops every beam emitter and the scanning loop. StoppedAllParticles is not changed here.
		for (int i = 0; i < lstDrainLines.Count; i++) {
			if(lstDrainLines[i] != null && lstDrainLines[i].isPlaying) {
				lstDrainLines[i].Stop();
			}
		}
		
		for (int i = 0; i < lstScanLines.Count; i++) {
			if(lstScanLines[i] != null && lstScanLines[i].isPlaying) {
				lstScanLines[i].Stop();
			}

			Utilities.StopSound(acScanning);
		}
	}

	/// <summary>
	/// When paused, the play icon shows and the pause menu opens. Otherwise the pause icon shows
	/// and the current menu closes in unpausing mode. Both flags are cleared last, after
	/// CloseMenu(0) may have set PauseChanged.
	/// </summary>
	void ChangePauseButton() {
		GameObject go = GameObject.Find("btnPauseResume");
		
		RawImage ri = go.GetComponent<RawImage>();
		
		if(Paused) {
			ri.texture = imgPlay;

			ShowMenu(0);
		} else {
			ri.texture = imgPause;

			CloseMenu(MenuShown, true);
		}
		
		PauseChanging = false;

		PauseChanged = false;
	}
	
	/// <summary>
	/// Hands the scene change to the SceneFade object in the scene, which goes to the level select.
	/// </summary>
	void LeaveLand() {
		SceneFade level = (SceneFade)FindObjectOfType(typeof(SceneFade));
		level.EndScene(Constants.cstScene_LevelSelect, false);
	}
	
	/// <summary>
	/// Colour bands: above 100 is magenta, exactly 100 is green, 70 to 99 is cyan, 50 to 69 is
	/// blue, 30 to 49 is yellow, and 0 to 29 is red. A value of 85 shows cyan. A negative value
	/// keeps the last colour.
	/// </summary>
	private void DisplayWorldEnergyBar() {
		float EnergyNow = EnergyBalance();
		
		slWorld.value = EnergyNow;
		
		uiWorldEnergyText.text = "World: " + EnergyNow.ToString() + "%";
		
		if(EnergyNow > 100) {
			imgEnergyWorld.color = Color.magenta;
		} else if(EnergyNow == 100) {
			imgEnergyWorld.color = Color.green;
		} else if(EnergyNow >= 70 && EnergyNow < 100) {
			imgEnergyWorld.color = Color.cyan;
		} else if(EnergyNow >= 50 && EnergyNow < 70) {
			imgEnergyWorld.color = Color.blue;
		} else if(EnergyNow >= 30 && EnergyNow < 50) {
			imgEnergyWorld.color = Color.yellow;
		} else if(EnergyNow >= 0 && EnergyNow < 30) {
			imgEnergyWorld.color = Color.red; 
		} 
	}

	private void DisplayEnergyBar(Robot rbPlayer) {
		// The background pulses yellow while meanies are active: every 0.1 seconds when any
		// meanie's AngleToPlayer is 30 or less, otherwise every 0.5 seconds.
		float t = 0;
		//------------
		if(colMeanies.Count > 0 && EnergyBalance() != 100) {
			// pulse the background alpha
			
			if(colMeanies.Where(a => a.AngleToPlayer <= 30).ToList().Count >= 1) {
				t = Mathf.PingPong(Time.time, 0.1f) / 0.1f;
			} else {
				t = Mathf.PingPong(Time.time, 0.5f) / 0.5f;
			}

			imgEnergyBackground.color = Color.Lerp(Color.yellow, Color.clear, t);
		} else {
			bool shown = false;
			
			// With no meanies, it pulses red for any guardian not yet absorbed, faster when that
			// guardian is draining the player. It is clear when no such guardian exists.
			for (int i = 0; i < colGuardians.Count; i++) {
				
				// Pulse bar if guardian is still active
				if(!colGuardians[i].Absorbed && EnergyBalance() != 100) {
					if(colGuardians[i].Draining && colGuardians[i].GetDrainItem() == rbPlayer) {
						t = Mathf.PingPong(Time.time, 0.2f) / 0.2f;
					} else {
						t = Mathf.PingPong(Time.time, 0.8f) / 0.8f;
					}
					
					imgEnergyBackground.color = Color.Lerp(Color.red, Color.clear, t);
					
					shown = true;
				}
			}
			
			if(!shown) {
				imgEnergyBackground.color = Color.clear;
			}
		}
		
		// Set the energy bar colour limits
		// Green - above 70
		// Blue - above 50
		// Yellow - above 30
		// Red - above 0
		
		// Players energy
		imgEnergyFill.color = PlayerAttribs.EnergyColor;
		
		// Set the energy level for the player
		slEnergy.value = (rbPlayer.EnergyLevel / ApplicationModel.ThisGameStartingEnergy) * 100;
		
		// The small bar shows the player robot's drain progress directly.
		slEnergySmall.value = rbPlayer.DrainLevel;
		
		// Display the spare energy if any
		uiPlayerEnergyText.text = "Player: " + (rbPlayer.EnergyLevel).ToString();
		
		// The colour is chosen after imgEnergyFill has been set, so a change shows on the next
		// frame. Starting with 10 energy and holding 7 gives 70, which is blue, since green needs
		// more than 70.
		if(slEnergy.value > 70 && slEnergy.value <= 100) {
			PlayerAttribs.EnergyColor = Color.green;
		} else if(slEnergy.value > 50 && slEnergy.value <= 70) {
			PlayerAttribs.EnergyColor = Color.blue;
		} else if(slEnergy.value > 30 && slEnergy.value <= 50) {
			PlayerAttribs.EnergyColor = Color.yellow;
		} else if(slEnergy.value > 0 && slEnergy.value <= 30) {
			PlayerAttribs.EnergyColor = Color.red; 
		} 
	}

	/// <summary>
	/// Returns the guardian with Primary set, or null once it has been removed.
	/// </summary>
	Guardian GetPrimaryGuardian() {
		if(colGuardians.Count > 0) {
			return colGuardians.Where(a => a.Primary).FirstOrDefault();
		}

		return null;
	}

	/// <summary>
	/// Shows how many of each item the player's energy could pay for, as energy divided by (worth +
	/// 1), rounded down. With 10 energy and a worth of 1, the tree count is 5. Below worth + 1 the
	/// count is 0.
	/// </summary>
	private void DisplayPlayerEnergyInfo() {
		
		Robot rb = GetPlayerRobot();
		
		if(rb == null) {
			return;
		}
		
		float ret = rb.EnergyLevel;
		
		int rbIndex = 0, rIndex = 0, tIndex = 0;
		
		if(ret >= Constants.cstRobotEnergyWorth + 1) {
			rbIndex = Mathf.FloorToInt(ret / (Constants.cstRobotEnergyWorth + 1));
		}
		
		if(ret >= Constants.cstRockEnergyWorth + 1) {
			rIndex = Mathf.FloorToInt(ret / (Constants.cstRockEnergyWorth + 1));
		}
		
		if(ret >= Constants.cstTreeEnergyWorth + 1) {
			tIndex = Mathf.FloorToInt(ret / (Constants.cstTreeEnergyWorth + 1));
		}
		
		uiRobotCount.text = rbIndex.ToString();
		uiRockCount.text = rIndex.ToString();
		uiTreeCount.text = tIndex.ToString();
	}

	/// <summary>
	/// A percentage of the starting world energy. The player robot and the primary guardian are
	/// left out of the count. With no sentries and trees worth 1 each, 40 trees at the start and 38
	/// now give 95.
	/// </summary>
	float EnergyBalance() {

		if (LevelComplete) {
			return LastWorldEnergy;
		}

		float qty = 0;
		
		CurrentEnergyLevel = colTrees.Count * Constants.cstTreeEnergyWorth + 
			 				 colRocks.Count * Constants.cstRockEnergyWorth + 
			 				 (colRobots.Count - 1) * Constants.cstRobotEnergyWorth + 
			                 (colGuardians.Count - 1) * Constants.cstGuardianEnergyWorth;

		qty = Mathf.Round((CurrentEnergyLevel / StartingEnergyLevel) * 100);

		LastWorldEnergy = qty;
		
		return qty;
	}
	
	/// <summary>
	/// The first robot with Occupied set, or null if there is none.
	/// </summary>
	public Robot GetPlayerRobot() {
		return colRobots.Where(a => a.Occupied).FirstOrDefault();
	}
	
	/// <summary>
	/// The block whose x and z match exactly, or null when the position is not on a grid cell.
	/// </summary>
	public Block GetPlayerBlock(Vector3 rbPos) {
		return colBlocks.Where(a => a.Position.x == rbPos.x && a.Position.z == rbPos.z).ToList().FirstOrDefault();
	}
	
	/// <summary>
	/// Same matching as GetPlayerBlock, for a guardian's position.
	/// </summary>
	public Block GetGuardianBlock(Vector3 gPos) {
		return colBlocks.Where(a => a.Position.x == gPos.x && a.Position.z == gPos.z).ToList().FirstOrDefault();
	}

	/// <summary>
	/// Narrows the field of view from 179 to 25 over 0.4 seconds from the time StartHyperspace
	/// recorded. Mathf.Lerp clamps t, so the view reaches 25 exactly and ends the sequence.
	/// </summary>
	public void HyperspacePlayer() {
		float elapsedTime = (Time.time - _timeStartedTeleporting);
		
		float t = elapsedTime / 0.4f;
		
		float Hyperspace_FOV_Origin = 179;
		
		float Hyperspace_FOV_Destination = 25;

		playerCamera.fieldOfView = Mathf.Lerp(Hyperspace_FOV_Origin, Hyperspace_FOV_Destination, t);
		
		if (playerCamera.fieldOfView == Hyperspace_FOV_Destination) {
			
			Hyperspacing = false;
			
		}
	}
}
