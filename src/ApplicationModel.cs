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
		ApplicationModel.SkyBoxes = new List<Material>();
		ApplicationModel.SkyBoxes.Add(sky1);
		ApplicationModel.SkyBoxes.Add(sky2);
		ApplicationModel.SkyBoxes.Add(sky3);
		ApplicationModel.SkyBoxes.Add(sky4);
	}
	public static void SetSkyboxColors(Color sky1, Color sky2, Color sky3, Color sky4)
	{
		ApplicationModel.SkyboxColors = new List<Color>();
		ApplicationModel.SkyboxColors.Add(sky1);
		ApplicationModel.SkyboxColors.Add(sky2);
		ApplicationModel.SkyboxColors.Add(sky3);
		ApplicationModel.SkyboxColors.Add(sky4);
	}
	public static void InitHeightMap(Texture2D hm, int width, int height, int LandCount = 1)
	{
		ApplicationModel.HeightMapTexture = hm;
		ApplicationModel.HeightMap = new float[LandCount, width, height];
	}
	public static void SetupHeightMap(int LevelNumber, int LevelHeight, int LevelWidth)
	{
		if (ApplicationModel.LastLandPlayed == LevelNumber)
		{
			return;
		}
		ApplicationModel.LastLandPlayed = LevelNumber;
		ApplicationModel.HeightMapGenerated = true;
		for (int i = LevelNumber - 1; i < LevelNumber; i++)
		{
			for (int j = 0; j < LevelHeight; j++)
			{
				for (int k = 0; k < LevelWidth; k++)
				{
					int num = i % 10 * Convert.ToInt32(LevelWidth) + k;
					int num2 = Mathf.FloorToInt(Convert.ToSingle(i) / 10f) * Convert.ToInt32(LevelHeight) + j;
					float grayscale = ApplicationModel.HeightMapTexture.GetPixel(num, num2).grayscale;
					ApplicationModel.HeightMap[0, k, j] = 10f * grayscale;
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
					int num = i % 10 * Convert.ToInt32(LevelWidth) + k;
					int num2 = Mathf.FloorToInt(Convert.ToSingle(i) / 10f) * Convert.ToInt32(LevelHeight) + j;
					float grayscale = ApplicationModel.HeightMapTexture.GetPixel(num, num2).grayscale;
					ApplicationModel.HeightMap[i, k, j] = 10f * grayscale;
				}
			}
		}
	}
	public static string GetAchievementID(int worldID = -1)
	{
		string result = string.Empty;
		int num = (worldID == -1) ? ApplicationModel.WorldSelected : worldID;
		switch (num)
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
		string text = ApplicationModel.ReadSettingsDataFile();
		if (text == null)
		{
			text = "0|1|1|1|0";
			ApplicationModel.SaveSettingsDataFile(text);
		}
		string[] array = text.Split(new char[]
		{
			'|'
		});
		ApplicationModel.WasSignedIntoGPS = Convert.ToBoolean(Convert.ToInt16(array[0]));
		ApplicationModel.GraphicsQuality = Convert.ToInt16(array[1]);
		ApplicationModel.PlayMusic = Convert.ToBoolean(Convert.ToInt16(array[2]));
		ApplicationModel.PlayAudio = Convert.ToBoolean(Convert.ToInt16(array[3]));
		ApplicationModel.StartingEnergyReward = Convert.ToInt16(array[4]);
		ApplicationModel.AlreadyReadSettings = true;
	}
	public static string ConstructSettingsData()
	{
		string[] value = new string[]
		{
			ApplicationModel.GPSSignedIn ? "1" : "0",
			ApplicationModel.GraphicsQuality.ToString(),
			ApplicationModel.PlayMusic ? "1" : "0",
			ApplicationModel.PlayAudio ? "1" : "0",
			ApplicationModel.StartingEnergyReward.ToString()
		};
		return string.Join("|", value);
	}
	private static string ReadLandDataFile()
	{
		Files files = new Files();
		return files.readStringFromFile(Constants.cstLandsConqueredFilename);
	}
	public static void ReadLands()
	{
		ApplicationModel.LandCollection.Clear();
		string text = ApplicationModel.ReadLandDataFile();
		if (text == null)
		{
			text = ApplicationModel.ConstructLandsDatafile(true);
			ApplicationModel.SaveLandDataFile(text);
		}
		string[] array = text.Split(new char[]
		{
			'~'
		});
		for (int i = 0; i < array.GetUpperBound(0); i++)
		{
			int lNumber = Convert.ToInt16(array[i].Substring(0, array[i].IndexOf("|")));
			int num = Convert.ToInt16(array[i].Substring(array[i].IndexOf("|") + 1, 1));
			int num2 = Convert.ToInt16(array[i].Substring(array[i].IndexOf("?") + 1, 1));
			int num3 = Convert.ToInt16(array[i].Substring(array[i].IndexOf("!") + 1, 1));
			float bestEnergy = (float)Convert.ToDouble(array[i].Substring(array[i].IndexOf(":") + 1));
			ApplicationModel.LandCollection.Add(new Land
			{
				LandNumber = lNumber,
				Locked = ((num == 1) ? true : false),
				Played = ((num2 == 1) ? true : false),
				FirstPlay = ((num3 == 1) ? true : false),
				BestEnergyLeft = bestEnergy
			});
		}
		ApplicationModel.AlreadyReadWorlds = true;
	}
	public static string ConstructLandsDatafile(bool Initialize)
	{
		string text = string.Empty;
		int num = 0;
		if (Initialize)
		{
			for (int i = 0; i < Constants.cstTotalLands; i++)
			{
				num = ((i == 0) ? 0 : 1);
				text = text + (i + 1).ToString() + "|" + num.ToString() + "?0!1:0~";
			}
		}
		else
		{
			for (int i = 0; i < Constants.cstTotalLands; i++)
			{
				text = text + (i + 1).ToString() + "|" + (ApplicationModel.LandCollection[i].Locked ? "1" : "0") + "?" + (ApplicationModel.LandCollection[i].Played ? "1" : "0") + "!" + (ApplicationModel.LandCollection[i].FirstPlay ? "1" : "0") + ":" + ApplicationModel.LandCollection[i].BestEnergyLeft.ToString() + "~";
			}
		}
		return text;
	}
	public static void ShowLeaderboardGPS()
	{
		ApplicationModel.GPSAchievements.OnShowLeaderBoard("LEADERBOARD_ID");
	}
	public static void ShowAchievementsGPS()
	{
		ApplicationModel.GPSAchievements.OnShowAchievements();
	}
	public static void SignInGPS(bool Silent)
	{
		if (!ApplicationModel.GPSAchievements.IsAuthenticated())
		{
			ApplicationModel.GPSAchievements.Start();
			ApplicationModel.GPSAchievements.LogIn(Silent);
			ApplicationModel.GPSSignedIn = true;
		}
		else
		{
			ApplicationModel.GPSAchievements.OnLogOut();
			ApplicationModel.GPSSignedIn = false;
		}
	}
	public static void UpdateGraphicsSettings()
	{
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 30;
		QualitySettings.shadowDistance = 10f;
		if (ApplicationModel.GraphicsQuality == 0)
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
		ApplicationModel.LandCollection[LandNumber].Locked = false;
	}
	public static void ReadWorldLandNames()
	{
		TextAsset textAsset = (TextAsset)Resources.Load(Constants.cstWorldLandNamesFilename, typeof(TextAsset));
		ApplicationModel._colWorldNames.Clear();
		ApplicationModel._colLandNames.Clear();
		string[] array = textAsset.text.Split(new char[]
		{
			'~'
		});
		string[] array2 = null;
		for (int i = 0; i < array.GetUpperBound(0); i++)
		{
			ApplicationModel._colWorldNames.Add(array[i].Substring(0, array[i].IndexOf("|")));
			array2 = array[i].Substring(array[i].IndexOf("|") + 1).Split(new char[]
			{
				','
			});
			for (int j = 0; j <= array2.GetUpperBound(0); j++)
			{
				ApplicationModel._colLandNames.Add(array2[j]);
			}
		}
	}
}
