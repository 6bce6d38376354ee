using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
///  Handles logic for the level select scene. 
/// </summary>
public class Setup_LevelControl : MonoBehaviour
{
    public GameObject imgUnlock;
    private bool AdsAvailable;
    bool ShowingUnlockButton;
    public int SelectedBlock;
    public int BlockToUnlock;
    public Animator animMovieUnlock;
    public Text txtMovieUnlock;
    public bool ShowingVideoAd;
    public int AdRewardResult = -1;

    public AudioClip acTitleMusic, acTap, acMenuTap;
    public Transform imgLocked, imgPlayed, imgUnlocked;
    public Material SkyboxChanger;
    public Light SunLight, MoonLight;
    public bool ProcessingTouch;
    System.Random rnd = new System.Random();     //for random numbers(if needed)
    //UI
    public Transform BlockText;
    public Canvas canvas;
    //uiInfoText - used to display hints about current tile.
    public Text uiInfoText;
    //btnPlay - the Play button on the UI.
    public Button btnPlay;

    public Camera levelSelectCamera = null; //Our camera that flies over the level select screen.
    public Text uiScreenTitle;

    //Camera's position when the final camera move starts.
    private Vector3 CamFinalRot;
    //Camera's position once animation is completed
    private Vector3 CamFinalRotZero = Vector3.zero;
    //Time the final camera move started.
    private float CamFinalTime;
    //Lets us know if the icons above the blocks are being faded in.
    private bool FinalizingImages;
    public Text uiLandTitle;
    //Lets us know if the camera is moving to its final position.
    private bool FinalizingLand;
    public Text WorldText;
    public GameObject BackButton;
    public GameObject PlayButton;
    public Transform block;
    //Mode the selection screen is in
    private int _selectionMode;
    //The highest unlocked land in the game.
    private int HighestSelectedLand;
    //The selected land.
    private int _landSelectedNumber;

    public int LevelNumber;

    public int LandSelectedNumber
    {
        get { return _landSelectedNumber; }
        set { _landSelectedNumber = value; }
    }

    //Used as original colours for each element (never changes)
    private List<ItemColour> Block_OriginalColours { get; set; }
    //The starting position of the flyover animation.
    private Vector3 levelSelectCameraOrigin;
    //The finish position of the flyover animation.
    private Vector3 flyoverDestination;
    //Game state controller (how game should be playing)
    public int SelectionMode
    {
        get { return _selectionMode; }
        set { _selectionMode = value; }
    }

    public Transform WorldSelected { get; set; }
    public Transform WorldSelectedText { get; set; }

    //Time the selecting started
    public float TimeStartedSelecting
    {
        get { return _timeStarted; }
        set { _timeStarted = value; }
    }

    //Lets us know when the camera is flying over
    private bool Flyover;
    //The last touch/click position in the level select scene.
    private Vector3 firstTouchPoint;
    //The current touch/click position in the level select scene.
    private Vector3 secondTouchPoint;

    //Counts up blocks to be scaled after a land is selected.
    private int BlockSizeCount;
    //Used to elongate blocks
    private float TimeStartedStretching;

    //Lets us know if the world is being selected.
    public bool SelectingWorld;
    //Lets us know if the world is being unselected.
    public bool UnselectingWorld;
    //The final position of the selected item when tapped/clicked.      
    private Vector3 SelectedWorldDestination;
    //The final position of the selected text when tapped/clicked (the name of the selected item).
    public Vector3 SelectedWorldTextDestination;
    //The original position of the selected item when tapped/clicked.
    public Vector3 SelectedWorldOrigin;
    //The original position of the selected text when tapped/clicked (the name of the selected item).
    public Vector3 SelectedWorldTextOrigin;
    //Lets us know if this world is to be played.
    public bool PlaySelected;

    //Game state controller (did playmode change?)
    public bool ModeChanged;

    //Extra variables to manage this control
    private bool LoadingScene;
    private float _timeStarted;

    private int _worldSelectedNumber;
    public int WorldSelectedNumber
    {
        get { return _worldSelectedNumber; }
        set { _worldSelectedNumber = value; }
    }

    public float LevelWidth;
    public float LevelHeight;

    private List<Block> colBlocks = new List<Block>();
    private List<Tree> colTrees = new List<Tree>();

    // Use this for initialization
    void Start()
    {
        //Remove Windows buttons to avoid user confusion.
        GameObject Button = GameObject.Find("btnZoomIn");
        // The zoom buttons are hidden with alpha and disabled rather than deactivated, because
        // GameObject.Find only finds active objects and ShowWindowsButtons looks them up again.
        Button.GetComponent<Button>().enabled = false;
        Button.GetComponent<CanvasRenderer>().SetAlpha(0f);
        Button = GameObject.Find("btnZoomOut");
        Button.GetComponent<Button>().enabled = false;
        Button.GetComponent<CanvasRenderer>().SetAlpha(0f);

        //Switch screen on to stop sleep mode while scene is active.
        Assets.Scripts.Utilities.StopScreenDim();

        Assets.Scripts.Utilities.PlaySound(acTitleMusic, true);
        AdsAvailable = Assets.Scripts.Utilities.UnityAdsStart();

        ShowingUnlockButton = false;

        if (ApplicationModel.ShowLightingFX)
        {
            Assets.Scripts.Utilities.SetupLightTime(SunLight, MoonLight);
        }

        //Reset startup variables
        BlockSizeCount = 0;
        _selectionMode = 0;

        //Selected world vars
        SelectingWorld = false;
        SelectedWorldDestination = new Vector3(2.7f, 1.2f, -7f);

        //Playing / leaving
        PlaySelected = false;

        ModeChanged = true;
        LoadingScene = false;

        // The loops build 4 x 5 x 5 = 100 blocks in LandCollection order. Block i always stands
        // for LandCollection[i] and land number i + 1, so LandCollection needs at least 100
        // entries.
        int WorldCount = 4;     //4
        int LandPerWorldCount = 5;   //5
        int LandCountPerContainer = 5;   //5
        int LandCounter = 1;
        float _blockSize = 0f;
        int ItteratorVertical = 0;
        int ItteratorHorizontal = 0;

        for (int worldCounter = 0; worldCounter < WorldCount; worldCounter++)
        {
            for (int rowCounter = 0; rowCounter < LandPerWorldCount; rowCounter++)
            {
                for (int columnCounter = 0; columnCounter < LandCountPerContainer; columnCounter++)
                {
                    //Determine which column in the library to use for this block's height.
                    if (ApplicationModel.LandCollection[LandCounter - 1].Locked == true)
                    {
                        _blockSize = Constants.LockedBlock;
                    }
                    else if (ApplicationModel.LandCollection[LandCounter - 1].Played == true)
                    {
                        _blockSize = Constants.PlayedBlock;
                    }
                    else
                    {
                        _blockSize = Constants.UnlockedBlock;
                    }

                    colBlocks.Add(new Block
                    {
                        Position = new Vector3((columnCounter + 0.05f * (columnCounter + 0) + 6 * ItteratorHorizontal),
                            (-1 * (rowCounter + 0.05f * (rowCounter + 0))) + (6 * ItteratorVertical), 0),
                        Height = _blockSize,
                        Worldnumber = worldCounter + 1,
                        Landnumber = LandCounter
                    });
                    LandCounter++;
                }
            }
            //Add 6 spacing between worlds.
            //Works as a zigzag to create spaced out grids. Jumps between rows every second world.
            ItteratorHorizontal++;
            if (ItteratorHorizontal > 1)
            {
                ItteratorHorizontal = 0;
                ItteratorVertical--;
            }
        }

        //Create physical items in the scene (blocks, land name text, small icons above blocks).
        Transform newT, _uiText, imgCreated = null;
        Transform prefab;
        for (int i = 0; i < colBlocks.Count; i++)
        {
            prefab = block;
            // This sets the scale on the block reference itself before cloning, so every instance
            // starts almost flat (y 0.01) and is grown later by the stretch cascade.
            prefab.transform.localScale = new Vector3(1f, 0.01f, 1f);
            //Create block model
            newT = (Transform)Instantiate(prefab, colBlocks[i].Position, Quaternion.identity);
            newT.Rotate(new Vector3(90, 0, 0));

            //Number the blocks in inspector.
            newT.name = "x" + colBlocks[i].Position.x + "y" + colBlocks[i].Position.y + "z" + colBlocks[i].Position.z;
            //Add objects to game array.
            colBlocks[i].BlockTransform = newT;

            // Only the first block's material colours are kept; every block is assumed to share
            // them.
            if (Block_OriginalColours == null)
            {
                Block_OriginalColours = GetColours(newT);
            }

            //Create land name text
            _uiText = (Transform)Instantiate(BlockText, Camera.main.WorldToScreenPoint(colBlocks[i].Position), Quaternion.identity);
            _uiText.name = "_block_land" + i;
            Text _uiTextText = _uiText.GetComponent<Text>();
            _uiTextText.text = Assets.Scripts.Utilities.GetLandName(i + 1);
            _uiText.parent = canvas.transform;
            _uiText.SetAsFirstSibling();
            colBlocks[i].LabelTransform = _uiText;

            //Create small icons above blocks.
            if (ApplicationModel.LandCollection[i].Locked == true)
            {
                imgCreated = (Transform)Instantiate(imgLocked, Camera.main.WorldToScreenPoint(colBlocks[i].Position), Quaternion.identity);
            }
            else if (ApplicationModel.LandCollection[i].Locked == false && ApplicationModel.LandCollection[i].Played == false)
            {
                imgCreated = (Transform)Instantiate(imgUnlocked, Camera.main.WorldToScreenPoint(colBlocks[i].Position), Quaternion.identity);
            }
            else if (ApplicationModel.LandCollection[i].Played == true)
            {
                imgCreated = (Transform)Instantiate(imgPlayed, Camera.main.WorldToScreenPoint(colBlocks[i].Position), Quaternion.identity);
            }

            //Scale, move and rename the icon gameobject.
            imgCreated.localScale = new Vector3(.8f, .8f, .8f);
            imgCreated.name = "_img_land" + i;
            imgCreated.parent = canvas.transform;
            imgCreated.SetAsFirstSibling();
            colBlocks[i].ImageExtraTransform = imgCreated;

            colBlocks[i].ResetExtrasToHidden();


        }   //end for (create blocks etc)

        HighestSelectedLand = GetHighestLandUnlocked();
        //set currently showing world (puzzle) data from title screen.
        _worldSelectedNumber = Assets.Scripts.Utilities.GetWorldNumber(HighestSelectedLand);
        _landSelectedNumber = HighestSelectedLand;
        ApplicationModel.LandSelected = _landSelectedNumber;
        ApplicationModel.WorldSelected = _worldSelectedNumber;

        //Highlight highest land block
        colBlocks[HighestSelectedLand - 1].Selected = true;
        colBlocks[HighestSelectedLand - 1].Height = Constants.SelectedBlock;

        //Reset timer, start stretching.
        TimeStartedStretching = 0;

        //Start Flyover
        ResetCameras();

        // The skybox colours follow the selected land and are refreshed again whenever a new land
        // is tapped.
        Assets.Scripts.Utilities.UpdateSkyboxColours(Camera.main);

    }   //end void Start()

    int GetHighestLandUnlocked()
    {
        // Max throws InvalidOperationException if no land is unlocked. The result is used as a
        // 1-based index into colBlocks, so LandNumber must equal list position + 1.
        return ApplicationModel.LandCollection.Where(a => a.Locked == false).Max(a => a.LandNumber);
    }

    /// <summary>
    /// These objects are looked up by name on every call, so they must stay active in the scene.
    /// Hiding uses alpha for this reason.
    /// </summary>
    void DisplayUI(bool visible)
    {
        GameObject playButton;
        playButton = GameObject.Find("btnPlay");

        GameObject backButton;

        backButton = GameObject.Find("btnBack");

        GameObject lockedImage, unlockedImage, playedImage;
        GameObject lockedIconText, unlockedIconText, playedIconText;
        lockedImage = GameObject.Find("LockedImage");
        lockedIconText = GameObject.Find("LockedIconText");
        unlockedImage = GameObject.Find("UnlockedImage");
        unlockedIconText = GameObject.Find("UnlockedIconText");
        playedImage = GameObject.Find("PlayedImage");
        playedIconText = GameObject.Find("PlayedIconText");

        playButton.GetComponent<Button>().enabled = visible;
        backButton.GetComponent<Button>().enabled = visible;

        playButton.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1.0f : 0f);
        backButton.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1.0f : 0f);
        lockedImage.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1.0f : 0f);
        unlockedImage.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1.0f : 0f);
        playedImage.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1.0f : 0f);
        lockedIconText.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1.0f : 0f);
        unlockedIconText.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1.0f : 0f);
        playedIconText.GetComponent<CanvasRenderer>().SetAlpha(visible ? 1.0f : 0f);
    }

    /// <summary>
    /// Called after the level select screen loads. This function
    /// positions the camera for a fly-over and sets the destination
    /// based on last puzzle selected.
    /// </summary>
    void ResetCameras()
    {
        Flyover = true;
        _timeStartedFlyover = Time.time;

        Block highland = colBlocks[HighestSelectedLand - 1];
        Block lowestland = colBlocks[colBlocks.Count - 1];

        // Translate uses the camera's own axes by default. The offset is therefore relative to the
        // camera's current orientation, not to world axes.
        levelSelectCamera.transform.Translate(new Vector3(lowestland.BlockTransform.position.x + 15,
            lowestland.BlockTransform.position.y - 6,
            lowestland.BlockTransform.position.z - 10));

        levelSelectCameraOrigin = new Vector3(levelSelectCamera.transform.position.x, levelSelectCamera.transform.position.y, levelSelectCamera.transform.position.z);
        // The flyover ends 6 units in front of the highest unlocked block, and that point is also
        // where a skipped flyover lands.
        flyoverDestination = new Vector3(highland.BlockTransform.position.x, highland.BlockTransform.position.y, highland.BlockTransform.position.z - 6);

    }

    private float _timeStartedFlyover;  //Time the flyover started

    /// <summary>
    /// Returns the global (universal) colours for the gameObject passed in
    /// </summary>
    /// <param name="tr">The object's transform to check for colours.</param>
    /// <returns>List of colours used by the object.</returns>
    public List<ItemColour> GetColours(Transform tr)
    {
        List<ItemColour> _ItemColours = new List<ItemColour>();
        Renderer rend = tr.GetComponent<Renderer>();
        for (int i = 0; i < rend.materials.Count(); i++)
        {
            _ItemColours.Add(new ItemColour
            {
                itemColour = (Color32)rend.materials[i].color
            });
        }
        return _ItemColours;
    }
    /// <summary>
    /// Fades image to the value given in parameters.
    /// Used when fading from one world to another.
    /// </summary>
    /// <param name="tr">Object to fade</param>
    /// <param name="fadeAmount">Amount to fade by.</param>
    private void FadeItem(Transform tr, float fadeAmount)
    {
        WorldController WC = tr.GetComponent<WorldController>();
        WC.StartFade(fadeAmount);
    }

    /// <summary>
    /// All physics and movement logic in this function.
    /// </summary>
    void FixedUpdate()
    {
        if (Flyover == false)
        {
            Block Blk = colBlocks.Where(a => a.Selected == true).FirstOrDefault();
            string _text = Assets.Scripts.Utilities.GetLandName(_landSelectedNumber);
            // colBlocks and LandCollection share indexes, so the selected block's index finds its
            // land data. A block is always selected after Start.
            float _energyLeft = ApplicationModel.LandCollection[colBlocks.IndexOf(Blk)].BestEnergyLeft;
            //Only show land stats if the land has been played and has a best energy left.
            if (ApplicationModel.LandCollection[colBlocks.IndexOf(Blk)].Played == true && _energyLeft > 0f)
            {
                // Stats are added only for played lands with energy above zero.
                _text = _text + Environment.NewLine + "Best energy:" + Convert.ToString(_energyLeft);
            }
            uiLandTitle.text = "Land: " + _text;
            Vector3 LandPos = Blk.BlockTransform.position;
            uiLandTitle.transform.position = Camera.main.WorldToScreenPoint(LandPos);
        }

        //Move land names above blocks.
        for (int i = 0; i < colBlocks.Count; i++)
        {
            colBlocks[i].LabelTransform.position = Camera.main.WorldToScreenPoint(colBlocks[i].BlockTransform.position);
        }

        //Move active icons above blocks.
        Vector3 SetImagePos = Vector3.zero;
        for (int i = 0; i < colBlocks.Count; i++)
        {
            // The icon is placed 0.3 below the block in world space before projecting to the
            // screen.
            SetImagePos = new Vector3(colBlocks[i].BlockTransform.position.x,
            colBlocks[i].BlockTransform.position.y - 0.3f,
            colBlocks[i].BlockTransform.position.z);
            if (colBlocks[i].ImageExtraTransform != null)
            {
                colBlocks[i].ImageExtraTransform.position = Camera.main.WorldToScreenPoint(SetImagePos);
            }
        }

        // BlockSizeCount and TimeStartedStretching are shared with the image fade-in below.
        // FinalizeLand resets both to zero, which restarts this cascade alongside the fade-in.
        Block item;
        //Start stretching the blocks one at a time, tallest first.
        //Wait a moment between each block.
        if (BlockSizeCount < colBlocks.Count)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
            TimeStartedStretching += Time.deltaTime;
            if (TimeStartedStretching >= 0.1f)
            {
                item = colBlocks.OrderByDescending(a => a.Height).ToList()[BlockSizeCount];
                item.StartStretch();
                item.StartFadeLabel(1f, 1f);
                BlockSizeCount += 1;
                TimeStartedStretching = 0f;
            }
        }

        for (int i = 0; i < colBlocks.Count; i++)
        {
            if (colBlocks[i].IsStretching == true)
            {
                colBlocks[i].StretchMe(false, true);
            }
            if (colBlocks[i].IsFading == true)
            {
                colBlocks[i].FadeLabel(false);
            }
            if (colBlocks[i].imgIsFading == true)
            {
                colBlocks[i].FadeImage(false);
            }
        }

        //Make sure the selected block is stretched to its selected height.
        Block _NormLand = colBlocks.Where(a => a.Selected == true).FirstOrDefault();
        if (_NormLand != null)
        {
            if (_NormLand.Height != Constants.SelectedBlock)
            {
                _NormLand.StartStretch();
            }
        }

        //If we're flying over from the start of the level
        if (Flyover == true)
        {
            ShowInfo("Tap to skip", true);


            //Animate the flyover.
            float _timeElapsed = (Time.time - _timeStartedFlyover) / 5;
            levelSelectCamera.transform.position = Vector3.Lerp(levelSelectCameraOrigin, flyoverDestination, Mathf.SmoothStep(0, 1f, _timeElapsed));
            levelSelectCamera.transform.LookAt(colBlocks[HighestSelectedLand - 1].BlockTransform.position);
            //Set end game state (as part of the flyover transition).
            if (levelSelectCamera.transform.position == flyoverDestination)
            {
                FinalizeLand();
                Flyover = false;
                ShowInfo(string.Empty, false);
                Block _SelectedLand = colBlocks.Where(a => a.Selected == true).FirstOrDefault();
                Text _uiText = _SelectedLand.LabelTransform.GetComponent<Text>();
                // The selected block's own label is hidden because uiLandTitle shows its name and
                // stats instead.
                _uiText.enabled = false;
            }
        }

        if (FinalizingLand == true)
        {
            //Animate the camera move to new position from land flyover.
            float _timeElapsed = (Time.time - CamFinalTime) / 0.5f;
            levelSelectCamera.transform.position = Vector3.Lerp(CamFinalRot, CamFinalRotZero, Mathf.SmoothStep(0, 1f, _timeElapsed));
            if (levelSelectCamera.transform.position == CamFinalRotZero)
            {
                FinalizingLand = false;
            }
        }

        if (FinalizingImages == true)
        {
            //Start fading in the images one at a time.
            //Wait a moment between each image.
            if (BlockSizeCount < colBlocks.Count)
            {
                TimeStartedStretching += Time.deltaTime;
                if (TimeStartedStretching >= 0.1f)
                {
                    item = colBlocks.OrderByDescending(a => a.Height).ToList()[BlockSizeCount];
                    item.StartFadeImage(1f, 1f);
                    BlockSizeCount += 1;
                    TimeStartedStretching = 0f;
                }
            }
            else
            {
                FinalizingImages = false;
            }
        }

    }   //end FixedUpdate

    private void ShowWindowsButtons()
    {
        // With _visible false, this always hides and disables both zoom buttons.
        bool _visible = false;

        GameObject Button = GameObject.Find("btnZoomIn");
        Button.GetComponent<Button>().enabled = _visible;
        Button.GetComponent<CanvasRenderer>().SetAlpha(_visible == true ? 1.0f : 0f);
        Button = GameObject.Find("btnZoomOut");
        Button.GetComponent<Button>().enabled = _visible;
        Button.GetComponent<CanvasRenderer>().SetAlpha(_visible == true ? 1.0f : 0f);
    }

    private void DeselectPreviousItem()
    {
        Block _SelectedLand = colBlocks.Where(a => a.Selected == true).FirstOrDefault();

        _SelectedLand.Selected = false;
        // Played takes precedence over unlocked here, restoring the height the block had before
        // selection.
        if (ApplicationModel.LandCollection[colBlocks.IndexOf(_SelectedLand)].Played == true)
        {
            _SelectedLand.Height = Constants.PlayedBlock;
        }
        else if (ApplicationModel.LandCollection[colBlocks.IndexOf(_SelectedLand)].Locked == false)
        {
            _SelectedLand.Height = Constants.UnlockedBlock;
        }
        else
        {
            _SelectedLand.Height = Constants.LockedBlock;
        }
        _SelectedLand.StartStretch();

        Text _uiText = _SelectedLand.LabelTransform.GetComponent<Text>();
        _uiText.enabled = true;
    }

    private void ResetCamerasToSelect()
    {
        Flyover = false;
        //Reset to Spawn the Level select screen
        levelSelectCamera.transform.position = flyoverDestination;
        levelSelectCamera.transform.LookAt(colBlocks[HighestSelectedLand - 1].BlockTransform.position);

        ShowInfo(string.Empty, false);
    }

    /// <summary>
    /// Completes the land select camera fly over once the player taps or clicks anywhere.
    /// </summary>
    /// <param name="PlayerSkipped">True to skip the flyover.</param>
    private void FinalizeLand(bool PlayerSkipped = false)
    {
        //Start stretching all blocks at once.
        for (int i = 0; i < colBlocks.Count; i++)
        {
            colBlocks[i].StretchMe(true, true);
            colBlocks[i].StartFadeLabel(1f, 1f);
            colBlocks[i].StartFadeImage(1f, 1f);
        }

        // When skipping, the camera jumps to the flyover end first, so the final move always
        // starts from the same point.
        if (PlayerSkipped == true)
        {
            levelSelectCamera.transform.position = flyoverDestination;
        }

        CamFinalRot = levelSelectCamera.transform.position;
        // The final camera position is clamped to x 0.9..9.3 and y -9.9..-0.2 at z -6. For
        // example, a camera at x 10.2 settles at x 9.3.
        CamFinalRotZero = new Vector3(Mathf.Clamp(levelSelectCamera.transform.position.x, .9f, 9.3f),
            Mathf.Clamp(levelSelectCamera.transform.position.y, -9.9f, -0.2f),
            -6);
        //sets the end state of the screen.
        FinalizingLand = true;
        CamFinalTime = Time.time;
        //Add the text and images 1 -> 1.
        FinalizingImages = true;
        BlockSizeCount = 0; //reset stretching counter
        Flyover = false;
        ShowWindowsButtons();
    }

    /// <summary>
    /// Used for Unity universal controls, such as the back button on Android.
    /// </summary>
    void Update()
    {
        // This retries ad start-up every frame until it reports success.
        if (AdsAvailable == false)
        {
            AdsAvailable = Assets.Scripts.Utilities.UnityAdsStart();
        }

        //Mark blocks with ads icons ready for 'pay to play' blocks.
        for (int i = 0; i < ApplicationModel.LandCollection.Count; i++)
        {
            // IndexOf returns the first equal entry, which is i as long as LandCollection entries
            // are distinct.
            colBlocks[ApplicationModel.LandCollection.IndexOf(ApplicationModel.LandCollection[i])].ShowLocked(ApplicationModel.LandCollection[i].Locked);
        }
        //Show stars above blocks for each played land.
        for (int i = 0; i < ApplicationModel.LandCollection.Count; i++)
        {
            if (ApplicationModel.LandCollection[i].Played == true)
            {
                colBlocks[ApplicationModel.LandCollection.IndexOf(ApplicationModel.LandCollection[i])].ShowPlayed();
            }
        }

        //If there's a land selected, start pulsing the block text.
        Block _SelectedLand = colBlocks.Where(a => a.Selected == true).FirstOrDefault();
        SelectedBlock = colBlocks.IndexOf(_SelectedLand);
        colBlocks[colBlocks.IndexOf(_SelectedLand)].HighlightFlash(false);

        //Setup for processing player input.
        bool LeftMouseButtonClicked = false;
        ProcessingTouch = false;
        bool TouchCompleted = false;

        //Stop blocks responding to taps if Ad buttons pressed.
        List<RaycastResult> _uiElements = Assets.Scripts.Utilities.GetPointerOverUIObjects();
        // Taps over the named buttons are left to the UI, so they never select a block behind
        // them.
        if (_uiElements.Count == 0 || _uiElements.Where(a => a.gameObject.name == "btnMovieUnlock" || a.gameObject.name == "btnZoomOut" || a.gameObject.name == "btnZoomIn" || a.gameObject.name == "btnPlay" || a.gameObject.name == "btnBack").ToList().Count == 0)
        {
            if (Input.touchCount == 1)
            {
                LeftMouseButtonClicked = false;
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // firstTouchPoint is a field so it survives the frames between Began and
                    // Ended.
                    firstTouchPoint = Input.GetTouch(0).position;
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    secondTouchPoint = Input.GetTouch(0).position;
                    TouchCompleted = true;
                }
                // A touch counts as a tap only if it moved 30 pixels or less on each axis between
                // Began and Ended. Larger movements are treated as drags and ignored.
                if (TouchCompleted == true && Math.Abs(firstTouchPoint.x - secondTouchPoint.x) <= 30 && Math.Abs(firstTouchPoint.y - secondTouchPoint.y) <= 30)
                {
                    ProcessingTouch = true;
                }
            }
            else if (Input.GetButtonDown("Fire1"))  //Input for PC mouse. 
            {
                LeftMouseButtonClicked = true;
                ProcessingTouch = true;
            }
        }

        //If the game is still in welcome screen mode,
        //stop processing the following if player touches 'back' key.
        //Also resets land select screen for the player after preview fly over has been completed.
        if (Flyover == true)
        {
            // During the flyover, a tap or Escape only skips to the select view. The early return
            // stops the same tap from also selecting a block.
            if (ProcessingTouch == true || Input.GetKeyDown(KeyCode.Escape))
            {
                //Skip this fly over and move to land select for puzzle mode.
                Assets.Scripts.Utilities.PlaySound(acMenuTap);
                FinalizeLand(true);
                ResetCamerasToSelect();
                return;
            }
        }
        else if (Flyover == false)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                GoBack();
                return;
            }
        }

        //Select a land (only if not touch processed previous to this point).
        if (ProcessingTouch == true)
        {
            Ray _ray;
            if (LeftMouseButtonClicked == true)
            {
                //mouse only processes one position, so use the current mouse position.
                _ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            }
            else
            {
                _ray = Camera.main.ScreenPointToRay(new Vector3(secondTouchPoint.x, secondTouchPoint.y, secondTouchPoint.z));
            }

            RaycastHit hit;
            if (Physics.Raycast(_ray, out hit))
            {
                // Matching uses the name of the hit Rigidbody's object, so a block's collider
                // needs a Rigidbody. Names follow the pattern set in Start.
                Block _newLand = colBlocks.Where(a => a.BlockTransform.name == hit.rigidbody.gameObject.name || a.LabelTransform.name == hit.rigidbody.gameObject.name).FirstOrDefault();

                if (_newLand != null)
                {
                    // This must run before the new block is marked Selected, because it finds the
                    // old block by its Selected flag. Tapping the already-selected block deselects
                    // and reselects it.
                    DeselectPreviousItem();

                    _newLand.Selected = true;
                    _newLand.Height = Constants.SelectedBlock;
                    _newLand.StartStretch();
                    Text _uiText = _newLand.LabelTransform.GetComponent<Text>();
                    _uiText.enabled = false;

                    //Save stats for later.
                    _worldSelectedNumber = _newLand.Worldnumber;
                    _landSelectedNumber = _newLand.Landnumber;
                    ApplicationModel.WorldSelected = _worldSelectedNumber;
                    ApplicationModel.LandSelected = _landSelectedNumber;

                    Assets.Scripts.Utilities.UpdateSkyboxColours(Camera.main);

                    Assets.Scripts.Utilities.PlaySound(acTap);
                }
            }
        }

        //Set UI stats (world).
        uiScreenTitle.text = "World: " + Assets.Scripts.Utilities.GetWorldName(_worldSelectedNumber);

        //Turn off UI items when on preview screen
        if (Flyover == true)
        {
            DisplayUI(false);
        }
        else
        {
            DisplayUI(true);
        }

        if (Flyover == false)
        {
            if (ApplicationModel.LandCollection[colBlocks.IndexOf(_SelectedLand)].Locked == true)
            {
                btnPlay.enabled = false;
                btnPlay.gameObject.GetComponent<CanvasRenderer>().SetAlpha(.5f);

                if (AdsAvailable == true)
                {
                    //now process the movie-unlock button.
                    Image _movieUnlockImage = animMovieUnlock.GetComponent<Image>();
                    // PingPong over 0.5 s, divided by 0.5, gives t from 0 to 1 and back each
                    // second. For example, at time 0.25 t is 0.5 and at time 0.75 t is 0.5 on the
                    // way down.
                    float t = Mathf.PingPong(Time.time, .5f) / .5f;
                    _movieUnlockImage.color = Color.Lerp(Color.yellow, Color.clear, t);
                    RawImage _unlockImage = imgUnlock.GetComponent<RawImage>();
                    Color _unlockColour = _unlockImage.color;
                    _unlockImage.color = Color.Lerp(new Color(_unlockColour.r, _unlockColour.g, _unlockColour.b, 0f), new Color(_unlockColour.r, _unlockColour.g, _unlockColour.b, 1f), t);

                    txtMovieUnlock.enabled = true;
                    Assets.Scripts.Utilities.FlashUnlockText(txtMovieUnlock);

                    // ShowingUnlockButton makes each slide animation play once per change between
                    // locked and unlocked lands, not every frame.
                    if (ShowingUnlockButton == false)
                    {
                        animMovieUnlock.Play("MovieUnlock_Slidein");
                        animMovieUnlock.enabled = true;
                        ShowingUnlockButton = true;
                    }
                }
            }
            else
            {
                btnPlay.enabled = true;
                btnPlay.gameObject.GetComponent<CanvasRenderer>().SetAlpha(1f);

                if (ShowingUnlockButton == true)
                {
                    ShowingUnlockButton = false;
                    animMovieUnlock.Play("MovieUnlock_Slideout");
                    animMovieUnlock.enabled = true;
                }
            }
        }

        //Handle Ad Reward.
        if (ShowingVideoAd == true)
        {
            // Results other than Finished, Failed or Skipped leave ShowingVideoAd set, so the
            // check repeats next frame.
            switch (AdRewardResult)
            {
                case (int)Constants.AdResult.Finished:
                    ShowingVideoAd = false;
                    //process Ad reward.
                    ApplicationModel.LandCollection[BlockToUnlock].Locked = false;
                    //Save the data so the land remains unlocked each time the game loads.
                    ApplicationModel.SaveLandDataFile(ApplicationModel.ConstructLandsDatafile(false));

                    //Change padlock to unlock graphic above locked land.
                    Destroy(colBlocks[BlockToUnlock].ImageExtraTransform.gameObject);
                    Transform _UnlockImageTransform = (Transform)Instantiate(imgUnlocked, Camera.main.WorldToScreenPoint(colBlocks[BlockToUnlock].Position), Quaternion.identity);
                    _UnlockImageTransform.localScale = new Vector3(.8f, .8f, .8f);
                    _UnlockImageTransform.name = "_img_land" + BlockToUnlock;
                    _UnlockImageTransform.parent = canvas.transform;
                    _UnlockImageTransform.SetAsFirstSibling();
                    _SelectedLand.ImageExtraTransform = _UnlockImageTransform;

                    break;
                case (int)Constants.AdResult.Failed:
                case (int)Constants.AdResult.Skipped:
                    ShowingVideoAd = false;
                    break;
            }
        }

        if (PlaySelected == true)
        {
            // LoadingScene makes sure the scene change is requested only once, even though
            // PlaySelected stays true on later frames.
            if (LoadingScene == false)
            {
                LoadingScene = true;
                LeaveScene(Constants.cstScene_Play);
            }
        }

        // This clears the flag so it never carries over to the next frame.
        ProcessingTouch = false;

    }   //end void Update()

    /// <summary>
    /// Goes back to the start screen.
    /// </summary>
    public void GoBack()
    {
        Assets.Scripts.Utilities.PlaySound(acMenuTap);

        SceneFade _Fader = FindObjectOfType<SceneFade>();
        _Fader.EndScene(Constants.cstScene_Title, false);
    }

    private void LeaveScene(string SceneToLoad)
    {
        SceneFade _Fader = FindObjectOfType<SceneFade>();
        _Fader.EndScene(SceneToLoad, false);
    }

    /// <summary>
    /// Function used to zoom camera when mouse wheel moves.
    /// </summary>
    /// <param name="amount">Mouse scrollwheel intensity.</param>
    public void CameraZoomMouse(float amount)
    {
        Camera _cam = Camera.main;

        if (_cam.orthographic == true)
        {
            _cam.orthographicSize += amount;
            // Orthographic size is kept at 0.5 or more, and field of view stays within 20 to 40
            // degrees.
            _cam.orthographicSize = Mathf.Max(_cam.orthographicSize, 0.5f);
        }
        else
        {
            _cam.fieldOfView += amount;
            _cam.fieldOfView = Mathf.Clamp(_cam.fieldOfView, 20f, 40f);
        }
    }

    private void ShowInfo(string textToShow, bool FlashText = false)
    {
        // An empty string hides the info text instead of showing a blank line.
        if (textToShow == string.Empty)
        {
            uiInfoText.enabled = false;
        }
        else
        {
            uiInfoText.enabled = true;
            uiInfoText.text = textToShow;

            if (FlashText == true)
            {
                Assets.Scripts.Utilities.FlashText(uiInfoText);
            }
            else
            {
                Assets.Scripts.Utilities.ResetFlashText(uiInfoText);
            }
        }
    }
}
