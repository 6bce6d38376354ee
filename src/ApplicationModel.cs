/*
 * Holds game-wide state in static fields shared across scenes: settings, skybox materials and
 * colours, per-land progress records, world and land names, and a heightmap sampled from a texture
 * atlas. Settings and land progress are saved as delimited strings through Files. ReadSettings and
 * ReadLands parse those strings, writing defaults first when the read returns null, and
 * ConstructSettingsData and ConstructLandsDatafile build the strings again for saving.
 * InitHeightMap has to run before either heightmap setup method, because both read
 * HeightMapTexture and write into the array it allocates. The sign-in and leaderboard calls go
 * through GPSAchievements, which must be assigned first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ApplicationModel
{
	public static List<Material> SkyBoxes;
	public static Achievements GPSAchievements;
	public static List<Color> SkyboxColors;
	private static List<string> _colWorldNames = new List<string>();
	private static List<string> _colLandNames = new List<string>();
	private static List<Land> _colLands = new List<Land>();
	public static float[,,] HeightMap
	{
		get;
		set;
	}
	public static Texture2D HeightMapTexture
	{
		get;
		set;
	}
	public static List<string> WorldNames
	{
		get
		{
			return _colWorldNames;
		}
		set
		{
			_colWorldNames = value;
		}
	}
	public static List<string> LandNames
	{
		get
		{
			return _colLandNames;
		}
		set
		{
			_colLandNames = value;
		}
	}
	public static List<Land> LandCollection
	{
		get
		{
			return _colLands;
		}
		set
		{
			_colLands = value;
		}
	}
	public static string ApplicationID = "GPGS_APPLICATION_ID";
	public static int LastLandPlayed = 0;
	public static bool HeightMapGenerated = false;
	public static bool GPSSignedIn = false;
	public static bool WasSignedIntoGPS = false;
	public static bool AlreadyReadSettings = false;
	public static bool AlreadyReadWorlds = false;
	public static int WorldSelected = 1;
	public static int LandSelected = 1;
	public static bool ShowLightingFX = true;
	public static bool LightingDay = false;
	public static bool LightingNight = false;
	public static int GraphicsQuality = 1;
	public static bool PlayAudio = true;
	public static bool PlayMusic = true;
	public static int StartingEnergyReward = 0;
	public static int ThisGameStartingEnergy = 0;
	public static string TopScore = "???";
	public static bool TitleLoaded
	{
		get;
		set;
	}
	public static void SetSkyboxes(Material sky1, Material sky2, Material sky3, Material sky4)
	{
		SkyBoxes = new List<Material>();
		SkyBoxes.Add(sky1);
		SkyBoxes.Add(sky2);
		SkyBoxes.Add(sky3);
		SkyBoxes.Add(sky4);
	}
	public static void SetSkyboxColors(Color sky1, Color sky2, Color sky3, Color sky4)
	{
		SkyboxColors = new List<Color>();
		SkyboxColors.Add(sky1);
		SkyboxColors.Add(sky2);
		SkyboxColors.Add(sky3);
		SkyboxColors.Add(sky4);
	}
	public static void InitHeightMap(Texture2D hm, int width, int height, int LandCount = 1)
	{
		HeightMapTexture = hm;
		// The first dimension is LandCount. SetupHeightMap only writes index 0, while
		// SetupHeightMapGC writes every land index below Constants.cstTotalLands, so that path
		// needs LandCount to be at least that total.
		HeightMap = new float[LandCount, width, height];
	}
	public static void SetupHeightMap(int LevelNumber, int LevelHeight, int LevelWidth)
	{
		// Requesting the same land again keeps the samples already taken. Since LastLandPlayed
		// starts at 0, a first call with LevelNumber 0 also returns at once.
		if (LastLandPlayed == LevelNumber)
		{
			return;
		}
		LastLandPlayed = LevelNumber;
		HeightMapGenerated = true;
		// This loop runs exactly once, with i set to the zero-based index of the requested land.
		for (int i = LevelNumber - 1; i < LevelNumber; i++)
		{
			for (int j = 0; j < LevelHeight; j++)
			{
				for (int k = 0; k < LevelWidth; k++)
				{
					// The texture is an atlas of land tiles laid out ten per row, so land i sits
					// in tile column i % 10 and tile row i / 10. Example: LevelNumber 13 with
					// 20x20 tiles gives i = 12, so x spans 40..59 and y spans 20..39.
					int x = i % 10 * LevelWidth + k;
					int y = Mathf.FloorToInt(Convert.ToSingle(i) / 10f) * LevelHeight + j;
					float grayscale = HeightMapTexture.GetPixel(x, y).grayscale;
					// Grayscale in 0..1 becomes a height in 0..10, stored as [land, x within tile,
					// y within tile].
					HeightMap[0, k, j] = 10f * grayscale;
				}
			}
		}
	}
	public static void SetupHeightMapGC(int LevelHeight, int LevelWidth)
	{
		for (int i = 0; i < Constants.cstTotalLands; i++)
		{
			for (int j = 0; j < LevelHeight; j++)
			{
				for (int k = 0; k < LevelWidth; k++)
				{
					int x = i % 10 * LevelWidth + k;
					int y = Mathf.FloorToInt(Convert.ToSingle(i) / 10f) * LevelHeight + j;
					float grayscale = HeightMapTexture.GetPixel(x, y).grayscale;
					HeightMap[i, k, j] = 10f * grayscale;
				}
			}
		}
	}
	public static string GetAchievementID(int worldID = -1)
	{
		string result = string.Empty;
		// Passing -1 means the currently selected world. Any world other than 1 to 3 falls through
		// to the world 4 ID.
		int world = (worldID == -1) ? WorldSelected : worldID;
		switch (world)
		{
		case 1:
			result = "ACHIEVEMENT_ID_WORLD_1";
			break;
		case 2:
			result = "ACHIEVEMENT_ID_WORLD_2";
			break;
		case 3:
			result = "ACHIEVEMENT_ID_WORLD_3";
			break;
		default:
			result = "ACHIEVEMENT_ID_WORLD_4";
			break;
		}
		return result;
	}
	public static void SaveLandDataFile(string landData)
	{
		Files files = new Files();
		files.writeStringToFile(landData, Constants.cstLandsConqueredFilename);
	}
	public static void SaveSettingsDataFile(string settingsData)
	{
		Files files = new Files();
		files.writeStringToFile(settingsData, Constants.cstSettingsDataFilename);
	}
	private static string ReadSettingsDataFile()
	{
		Files files = new Files();
		return files.readStringFromFile(Constants.cstSettingsDataFilename);
	}
	public static void ReadSettings()
	{
		string settingsData = ReadSettingsDataFile();
		if (settingsData == null)
		{
			// The defaults are: not signed in, quality 1, music on, audio on, energy reward 0. The
			// field order must match ConstructSettingsData.
			settingsData = "0|1|1|1|0";
			SaveSettingsDataFile(settingsData);
		}
		string[] settings = settingsData.Split('|');
		// Flags are stored as "0" or "1", so they are parsed as integers first, and any nonzero
		// value becomes true.
		WasSignedIntoGPS = Convert.ToBoolean(Convert.ToInt16(settings[0]));
		GraphicsQuality = Convert.ToInt16(settings[1]);
		PlayMusic = Convert.ToBoolean(Convert.ToInt16(settings[2]));
		PlayAudio = Convert.ToBoolean(Convert.ToInt16(settings[3]));
		StartingEnergyReward = Convert.ToInt16(settings[4]);
		AlreadyReadSettings = true;
	}
	public static string ConstructSettingsData()
	{
		string[] settings = new string[]
		{
			GPSSignedIn ? "1" : "0",
			GraphicsQuality.ToString(),
			PlayMusic ? "1" : "0",
			PlayAudio ? "1" : "0",
			StartingEnergyReward.ToString()
		};
		return string.Join("|", settings);
	}
	private static string ReadLandDataFile()
	{
		Files files = new Files();
		return files.readStringFromFile(Constants.cstLandsConqueredFilename);
	}
	public static void ReadLands()
	{
		// The list is cleared first so that a repeated read does not append duplicate lands.
		LandCollection.Clear();
		string landData = ReadLandDataFile();
		if (landData == null)
		{
			landData = ConstructLandsDatafile(true);
			SaveLandDataFile(landData);
		}
		string[] lands = landData.Split('~');
		// Each record ends in '~', so splitting leaves an empty last element, and stopping before
		// GetUpperBound skips it. Example: "1|0?0!1:0~2|1?0!1:0~" splits into three elements, and
		// only indices 0 and 1 are parsed.
		for (int i = 0; i < lands.GetUpperBound(0); i++)
		{
			// The record layout is number|locked?played!firstPlay:bestEnergy. Each flag is the
			// single character after its marker, and bestEnergy is everything after ':'.
			int lNumber = Convert.ToInt16(lands[i].Substring(0, lands[i].IndexOf("|")));
			int locked = Convert.ToInt16(lands[i].Substring(lands[i].IndexOf("|") + 1, 1));
			int played = Convert.ToInt16(lands[i].Substring(lands[i].IndexOf("?") + 1, 1));
			int firstPlay = Convert.ToInt16(lands[i].Substring(lands[i].IndexOf("!") + 1, 1));
			float bestEnergy = (float)Convert.ToDouble(lands[i].Substring(lands[i].IndexOf(":") + 1));
			LandCollection.Add(new Land
			{
				LandNumber = lNumber,
				Locked = locked == 1,
				Played = played == 1,
				FirstPlay = firstPlay == 1,
				BestEnergyLeft = bestEnergy
			});
		}
		AlreadyReadWorlds = true;
	}
	public static string ConstructLandsDatafile(bool Initialize)
	{
		string landData = string.Empty;
		int locked = 0;
		if (Initialize)
		{
			for (int i = 0; i < Constants.cstTotalLands; i++)
			{
				// On initialization only land 1 starts unlocked. Every land starts unplayed,
				// marked as a first play, with a best energy of 0.
				locked = ((i == 0) ? 0 : 1);
				landData = landData + (i + 1).ToString() + "|" + locked.ToString() + "?0!1:0~";
			}
		}
		else
		{
			for (int i = 0; i < Constants.cstTotalLands; i++)
			{
				// This reads LandCollection[i] for every i below cstTotalLands, so the collection
				// must already hold at least that many lands, in land order.
				landData = landData + (i + 1).ToString() + "|" + (LandCollection[i].Locked ? "1" : "0") + "?" + (LandCollection[i].Played ? "1" : "0") + "!" + (LandCollection[i].FirstPlay ? "1" : "0") + ":" + LandCollection[i].BestEnergyLeft.ToString() + "~";
			}
		}
		return landData;
	}
	public static void ShowLeaderboardGPS()
	{
		GPSAchievements.OnShowLeaderBoard("LEADERBOARD_ID");
	}
	public static void ShowAchievementsGPS()
	{
		GPSAchievements.OnShowAchievements();
	}
	/// <summary>
	/// This toggles the sign-in: it logs in when not authenticated and logs out otherwise.
	/// GPSSignedIn is set as soon as LogIn is called, not from the outcome of the login.
	/// </summary>
	public static void SignInGPS(bool Silent)
	{
		if (!GPSAchievements.IsAuthenticated())
		{
			GPSAchievements.Start();
			GPSAchievements.LogIn(Silent);
			GPSSignedIn = true;
		}
		else
		{
			GPSAchievements.OnLogOut();
			GPSSignedIn = false;
		}
	}
	public static void UpdateGraphicsSettings()
	{
		// Vsync is turned off so that the 30 fps targetFrameRate takes effect.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 30;
		QualitySettings.shadowDistance = 10f;
		// The quality level moves three steps from its current position rather than to a fixed
		// level, so each call shifts it again until the ends of the quality list stop it.
		if (GraphicsQuality == 0)
		{
			QualitySettings.DecreaseLevel(false);
			QualitySettings.DecreaseLevel(false);
			QualitySettings.DecreaseLevel(false);
		}
		else
		{
			QualitySettings.IncreaseLevel(false);
			QualitySettings.IncreaseLevel(false);
			QualitySettings.IncreaseLevel(false);
		}
	}
	public static void UnlockLand(int LandNumber)
	{
		// LandNumber is used as a zero-based index here, while the stored LandNumber values start
		// at 1.
		LandCollection[LandNumber].Locked = false;
	}
	public static void ReadWorldLandNames()
	{
		// The resource text has the form World|land,land,...~ for each world. The land names of
		// all worlds go into one flat list, in file order.
		TextAsset textAsset = (TextAsset)Resources.Load(Constants.cstWorldLandNamesFilename, typeof(TextAsset));
		_colWorldNames.Clear();
		_colLandNames.Clear();
		string[] worlds = textAsset.text.Split('~');
		string[] landNames = null;
		// As in ReadLands, the upper bound skips the empty element left after the trailing '~'.
		for (int i = 0; i < worlds.GetUpperBound(0); i++)
		{
			_colWorldNames.Add(worlds[i].Substring(0, worlds[i].IndexOf("|")));
			landNames = worlds[i].Substring(worlds[i].IndexOf("|") + 1).Split(',');
			// This uses <= so that every comma-separated name in the world is kept.
			for (int j = 0; j <= landNames.GetUpperBound(0); j++)
			{
				_colLandNames.Add(landNames[j]);
			}
		}
	}
}
