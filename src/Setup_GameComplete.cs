/*
 * Plays the game-complete screen, in which the camera drifts along −x over terrain built from
 * per-land height maps and then fades to the title scene. Start builds the first land.
 * SetupFlyover turns a height map into Block records, and the InstantiateBlocks coroutine spawns
 * one block per frame, attaching a fading label to one of them. Each frame Update moves the
 * camera, fades labels in and starts each new block's particles. When the camera passes the newest
 * land's trigger block, Update builds the next land down, or ends the scene after land 0.
 * LoadingLand blocks a new trigger until the coroutine finishes, and LoadingScene makes sure the
 * title scene is requested only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;


public class Setup_GameComplete : MonoBehaviour
{
    // audio
    public AudioClip acGameComplete;
    public AudioClip acMenuTap;

    public Material sky1;
    public Material sky2;
    public Material sky3;
    public Material sky4;

    public Color sky1Color;
    public Color sky2Color;
    public Color sky3Color;
    public Color sky4Color;
    private int StretchCount;
    public Text uiCongratsText;
    public Text uiGCText;
    public Text uiInfoText;

    #region TreeParameters
    public Transform tree;
    #endregion TreeParameters

    #region HeightMapParameters
    public float LevelWidth;
    public float LevelHeight;
    public Texture2D Heightmap;
    #endregion HeightMapParameters

    public Transform block;
    public Transform BlockText;

    public Canvas canvas;

    private bool Regen;
    private bool FirstBlock;

    /// <summary>
    /// Holds every block still in the scene, oldest land first. New lands are appended at the end
    /// and RemoveBlocks drops entries from the front, so stored indices shift after each removal.
    /// </summary>
    private List<Block> colBlocks = new List<Block>();
    /// <summary>
    /// Captured once, from the first block spawned, and kept for the rest of the scene.
    /// </summary>
    private List<ItemColour> Block_OriginalColours { get; set; }
    private bool LoadingLand;
    private bool RemovedBlocks;
    /// <summary>
    /// Index in colBlocks where the newest land's blocks start. InstantiateBlocks begins spawning
    /// from here.
    /// </summary>
    private int CreateBlockStartIndex;

    /// <summary>
    /// Block whose x position triggers the next land once the camera passes it. InstantiateBlocks
    /// resets it to 50 past the newest land's start.
    /// </summary>
    private int SetupNewLandIndex = 72;
    private int treeFadeIndex;
    private float TreeTimeStartedFade;

    private Vector3 camOrigin;
    private Vector3 camDestination;
    private float _timeStartedFlyover;
    private float TimeStartedStretching;
    private float TimeTicker;
    private int BlockSizeCount;

    private bool LoadingScene;
    /// <summary>
    /// Holds the last placed block's position, and the next land begins 10 units beyond its x along
    /// −x.
    /// </summary>
    private Vector3 LandPosition;
    private bool FirstPopulation = true;

    private int LandNumber = 99;
    /// <summary>
    /// Counted down by one for each new land. Labels, land names and the selected land all use
    /// CurrentLand + 1.
    /// </summary>
    private int CurrentLand = 99;
    void Start() {
        ApplicationModel.SetSkyboxes(sky1, sky2, sky3, sky4);
        ApplicationModel.SetSkyboxColors(sky1Color, sky2Color, sky3Color, sky4Color);
        LoadingScene = false;
        Utilities.PlaySound(acGameComplete, true);
        if (!ApplicationModel.AlreadyReadWorlds) {
            ApplicationModel.ReadWorldLandNames();
            ApplicationModel.ReadLands();
        }

        FirstPopulation = true;
        RemovedBlocks = false;
        // set map pars first
        ApplicationModel.InitHeightMap(Heightmap, (int)LevelWidth, (int)LevelHeight, 100);
        ApplicationModel.SetupHeightMapGC((int)LevelHeight, (int)LevelWidth);
        ApplicationModel.AlreadyReadWorlds = false; // force this to go get the land names again
        // StartCoroutine runs InstantiateBlocks up to its first yield at once, so the first block
        // exists before Start returns.
        SetupFlyover(CurrentLand);

        Camera.main.transform.position = new Vector3(10, 11f, 6);

        camDestination = new Vector3(-1 * 100000, 11f, 6);
        _timeStartedFlyover = Time.time;
        TimeTicker = Time.time;
    }

    private void SetupFlyover(int LandNumber) {
        // RemoveBlocks needs at least 144 spawned entries in colBlocks, so this call depends on
        // that list already being filled.
        if (CurrentLand + 2 < Constants.cstTotalLands) {
            RemovedBlocks = true;
            RemoveBlocks();
        }
        BlockSizeCount = 0;
        float HeightToUse = 0f;
        // Read after any removal, so this index points at the first block appended below.
        CreateBlockStartIndex = colBlocks.Count();
        for (int w = 0; w < (int)LevelWidth; w++) // create columns
        {
            for (int l = 0; l < (int)LevelHeight; l++) // create rows
            {
                HeightToUse = ApplicationModel.HeightMap[LandNumber, w, l];
                colBlocks.Add(new Block {
                    GameObjectCreated = false,
                    Position = new Vector3(LandPosition.x - 10 - (w + 0.05f * w), 0.0f + HeightToUse / 2, l),
                    Height = HeightToUse,
                });
            }
        }
        // The final entry is the last column and row, which becomes the starting point for the
        // next land.
        LandPosition = new Vector3(colBlocks[colBlocks.Count - 1].Position.x, colBlocks[colBlocks.Count - 1].Position.y, colBlocks[colBlocks.Count - 1].Position.z);
        StartCoroutine("InstantiateBlocks");
        FirstPopulation = false;
    }
    public List<ItemColour> GetColours(Transform tr) {
        List<ItemColour> colColours = new List<ItemColour>();
        int count;
        var ioRenderer = tr.GetComponent<Renderer>();
        for (count = 0; count < ioRenderer.materials.Count(); count++) {
            colColours.Add(new ItemColour() {
                itemColour = (Color32)ioRenderer.materials[count].color,
            });
        }
        return colColours;
    }

    private void Update() {
        TimeTicker += Time.deltaTime;
        for (int c = 0; c < colBlocks.Count; c++) {
            if (colBlocks[c].LabelTransform != null) {
                // get the textmesh and update its colour
                Transform trLabel = colBlocks[c].LabelTransform;
                TextMesh txtLabel = trLabel.GetComponent<TextMesh>();
                // Color.Lerp clamps t to 0..1, so the label goes from clear to solid yellow over
                // 0.2 s; 0.1 s after fading starts, alpha is 0.5.
                float fadeTime = (Time.time - colBlocks[c].LabelTimeStartedFading) / 0.2f;
                txtLabel.color = Color.Lerp(new Color(1.000f, 1.000f, 0.000f, 0.0f), new Color(1.000f, 1.000f, 0.000f, 1f), fadeTime);
            }
            // PlayedParticles makes the particles play once per block, on the first frame after
            // its transform exists.
            if (colBlocks[c].BlockTransform != null && !colBlocks[c].PlayedParticles) {
                colBlocks[c].PlayedParticles = true;
                Utilities.PlayCreateParticles(colBlocks[c].BlockTransform, -0.3f);
            }
        }

        bool Tapped = false;
        if (Input.touchCount == 1 || Input.GetButtonDown("Fire1")) {
            Tapped = true;
        }
        if (Tapped || Input.GetKeyDown(KeyCode.Escape)) {
            if (!LoadingScene) {
                LoadingScene = true;
                Utilities.PlaySound(acMenuTap);
                SceneFade sceneFade = FindObjectOfType<SceneFade>();
                sceneFade.EndScene(Constants.cstScene_Title, false);
            }
        }

        ApplicationModel.WorldSelected = Utilities.GetWorldNumber(CurrentLand + 1);
        ApplicationModel.LandSelected = CurrentLand + 1;
        Utilities.UpdateSkyboxColours(Camera.main);
        Utilities.ShowInfo(uiInfoText, "Tap to skip", true);
        float LerpTime = 0f;
        // PingPong moves between 0 and 0.5, so t reaches 1 after 0.3 s of rising and holds the
        // second colour until it falls below 0.3 again.
        LerpTime = Mathf.PingPong(Time.time, 0.5f) / 0.3f;
        uiCongratsText.color = Color.Lerp(new Color(1f, 0f, 0f, 1.0f), new Color(0f, 1f, 0f, 1f), LerpTime);
        uiGCText.color = Color.Lerp(new Color(0.25f, 0.75f, 1.0f, 1f), new Color(0.8f, 1.0f, 0f, 1f), LerpTime);
        // The step is per frame, not per second, so flyover speed follows the frame rate.
        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x - 0.13f, Camera.main.transform.position.y, Camera.main.transform.position.z);
        if (colBlocks.Count > SetupNewLandIndex)
            if (colBlocks[SetupNewLandIndex].BlockTransform != null) {
                // LoadingLand stays true until InstantiateBlocks finishes, so a land is only
                // triggered after the previous one is fully built.
                if ((Camera.main.transform.position.x <= colBlocks[SetupNewLandIndex].BlockTransform.position.x) && (!LoadingLand)) {
                    LoadingLand = true;
                    if (CurrentLand >= 1) {
                        CurrentLand--;
                        SetupFlyover(CurrentLand);
                        BlockSizeCount = CreateBlockStartIndex;
                        TimeTicker = 0f;
                    } else {
                        // we are done here...next scene
                        if (!LoadingScene) {
                            LoadingScene = true;
                            ApplicationModel.HeightMapGenerated = false;
                            ApplicationModel.AlreadyReadSettings = false;
                            SceneFade sceneFade = FindObjectOfType<SceneFade>();
                            sceneFade.EndScene(Constants.cstScene_Title, false);
                        }
                    }
                }
            }
    }

    private void FixedUpdate() {
    }

    void RemoveBlocks() {
        // Always removes 144 entries from the front, the oldest land's blocks, stopping any
        // playing particle system before destroying each one.
        for (int i = 0; i < 144; i++) {
            ParticleSystem ps = colBlocks[0].BlockTransform.GetComponent<ParticleSystem>();
            if (ps != null) {
                if (ps.isPlaying) {
                    ps.Stop();
                }
            }
            Destroy(colBlocks[0].BlockTransform.gameObject);
            colBlocks.RemoveAt(0);
        }

        RemovedBlocks = false;
    }
    IEnumerator InstantiateBlocks() {
        Transform tr = null;
        Transform trLabel = null;
        string LandName = string.Empty;
        int AddedCount = 0;
        // The trigger index sits 50 blocks into the land being built, and it is set before the
        // first yield so Update never reads an index shifted by the removal.
        SetupNewLandIndex = CreateBlockStartIndex + 50;
        for (int t = CreateBlockStartIndex; t < colBlocks.Count; t++) {
            AddedCount++;
            colBlocks[t].GameObjectCreated = true;

            // Scaling the template before each Instantiate gives the clone that height, while the
            // template itself keeps the last height set.
            block.transform.localScale = new Vector3(1, colBlocks[t].Height, 1);
            tr = (Transform)Instantiate(block, colBlocks[t].Position, Quaternion.identity);
           
            tr.name = "x" + colBlocks[t].Position.x.ToString() + "y" + colBlocks[t].Position.y.ToString() + "z" + colBlocks[t].Position.z.ToString();
            colBlocks[t].BlockTransform = tr;

            if (Block_OriginalColours == null) {
                Block_OriginalColours = GetColours(tr);
            }
            // Only the 66th block of each land gets the name and best-energy label.
            if (AddedCount == 66) {
                trLabel = (Transform)Instantiate(BlockText, Camera.main.WorldToScreenPoint(colBlocks[t].Position), Quaternion.identity);
                LandName = Utilities.GetLandName(CurrentLand + 1);
                trLabel.name = "LandInfo_" + LandName;
                TextMesh txt = trLabel.GetComponent<TextMesh>();
                //pass land energy left
                txt.text = "Land " + (CurrentLand + 1).ToString() + " - " + LandName + Environment.NewLine + "Conquered energy: " + ApplicationModel.LandCollection[CurrentLand].BestEnergyLeft.ToString();
                trLabel.parent = colBlocks[t].BlockTransform;
                // Once the label is parented to the block and zeroed, its screen-point spawn
                // position is replaced by the block's centre.
                trLabel.localPosition = new Vector3(0, 0, 0);
                trLabel.Rotate(0f, 270f, 0f);
                colBlocks[t].LabelTransform = trLabel;
                colBlocks[t].LabelTimeStartedFading = Time.time;
            }
            // Yielding here spawns one block per frame, so a land builds up gradually as the
            // camera moves.
            yield return null;
        }
        // Clearing this lets Update trigger the next land again.
        LoadingLand = false;
    }
}
