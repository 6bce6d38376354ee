/*
 * Holds game-wide static values: save file names, scene names, energy amounts per object type,
 * level-select block highlight levels, land and world totals, and video ad result codes. The
 * fields are static but neither const nor readonly, so any code can reassign them at runtime.
 */
using UnityEngine;

public static class Constants
{
    public static string UnityAdsGameID = "UNITY_ADS_GAME_ID";

    //Code References
    public static string cstWorldLandNamesFilename = "wl";

    /// <summary>
    /// Unlike the file names below, this one starts with a slash. Path.Combine treats such a value
    /// as rooted, so passing it as the second argument returns just "/files".
    /// </summary>
    public static string cstDataFilesFolder = "/files";
    public static string cstLandsConqueredFilename = "lc.dat";
    public static string cstSettingsDataFilename = "st.dat";
    public static string cstSkyboxColorsFilename = "sb.dat";

    public static string cstScene_Title = "sentry_Title";
    public static string cstScene_LevelSelect = "sentry_LevelSelect";
    public static string cstScene_Play = "sentry";
    public static string cstScene_GameComplete = "sentry_gamecomplete";

    //Energy gain/loss worth
    public static float cstTreeEnergyWorth = 1.0f;
    public static float cstRockEnergyWorth = 2.0f;
    public static float cstRobotEnergyWorth = 3.0f;
    public static float cstMeanieEnergyWorth = 3.0f;
    public static float cstGuardianEnergyWorth = 4.0f;
    public static float cstTeleportEnergyWorth = 3.0f;
    public static float cstHyperspaceEnergyWorth = 3.0f;

    public static float cstRobotStartingEnergyLevel = 15.0f;

    //Block highlight constants
    public static float LockedBlock = 0.2f;

    /// <summary>
    /// Values rise from locked through unlocked and played to selected. SelectedBlock is the only
    /// one above 1.0.
    /// </summary>
    public static float UnlockedBlock = 0.5f;
    public static float PlayedBlock = 0.8f;
    public static float SelectedBlock = 1.3f;

    /// <summary>
    /// Kept as floats, so cstTotalLands / cstTotalWorlds gives 20.0 with no cast.
    /// </summary>
    public static float cstTotalLands = 100.0f;
    public static float cstTotalWorlds = 5.0f;

    //Video ad results, as UIButtons_LevelSelect.HandleVideoAdResult stores them
    public enum AdResult
    {
        /// <summary>
        /// Failed is the only negative value, so a sign check separates it from Finished and
        /// Skipped.
        /// </summary>
        Finished = 1,
        Skipped = 2,
        Failed = -2
    }
}
