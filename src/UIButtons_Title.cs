using UnityEngine;
using Com.Google.Android.Gms.Common.Api;
using Assets.Scripts;

public class UIButtons_Title : MonoBehaviour {

    private enum MenuType {
        Settings = 1,
        Achievements = 2,
        Instructions = 3,
        Credits = 4
    };

    // Shows a menu
    public void ShowMenu(int menuType) {
        Setup_Title cs_setup;

        cs_setup = GetComponent<Setup_Title>();
        cs_setup.ShowMenu(menuType);
    }


    // Handlers for the Instructions Menu

    // Loads the Youtube video
    public void ViewTutorial()
    {
        Application.OpenURL("https://youtu.be/q8zWn1sDdj0");
    }

    // Loads the Youtube video
    public void ViewGameplay()
    {
        Application.OpenURL("https://youtu.be/oTKZ-Oqy--g");
    }


    // Handlers for the Settings Menu

    //Toggle Audio Sounds
    public void Settings_ToggleAudio()
    {
        Setup_Title cs_setup;

        cs_setup = GetComponent<Setup_Title>();

        // Do not allow any more settings changes after the first one to prevent flooding of taps and sounds
        if (cs_setup.SettingsMenuChanged == true)
            return;

        cs_setup.SettingsMenuChanged = true;

        Utilities.PlaySound(cs_setup.acTap);

        ApplicationModel.PlayAudio = !ApplicationModel.PlayAudio;

        if (ApplicationModel.PlayAudio == true)
        {
            Utilities.PlaySound(cs_setup.acTitleMusic);
        } else
        {
            Utilities.StopSound(cs_setup.acTitleMusic);
        }
    }

    //Toggle Music
    public void Settings_ToggleMusic()
    {
        Setup_Title cs_setup;

        cs_setup = GetComponent<Setup_Title>();

        // Do not allow any more settings changes after the first one to prevent flooding of taps and sounds
        if (cs_setup.SettingsMenuChanged == true)
            return;

        cs_setup.SettingsMenuChanged = true;

        Utilities.PlaySound(cs_setup.acTap);

        ApplicationModel.PlayMusic = !ApplicationModel.PlayMusic;
    }

    //Set Graphics Level
    public void Settings_SetGraphicsLevel(int level)
    {
        Setup_Title cs_setup;

        cs_setup = GetComponent<Setup_Title>();

        // Do not allow any more settings changes after the first one to prevent flooding of taps and sounds
        if (cs_setup.SettingsMenuChanged == true)
            return;

        Utilities.PlaySound(cs_setup.acTap);

        ApplicationModel.GraphicsQuality = level;

        cs_setup.SettingsMenuChanged = true;
    }


    // Handlers for the Achievements Menu

    //Sign In
    public void Achievements_SignIn()
    {
        Setup_Title cs_setup;

        cs_setup = GetComponent<Setup_Title>();
        Utilities.PlaySound(cs_setup.acTap);

        ApplicationModel.SignInGPS(false);
        ApplicationModel.SaveSettingsDataFile(ApplicationModel.ConstructSettingsData());
    }

    //View Leaderboard
    public void Achievements_ViewLeaderboard()
    {
        Setup_Title cs_setup;

        cs_setup = GetComponent<Setup_Title>();
        Utilities.PlaySound(cs_setup.acTap);

        ApplicationModel.ShowLeaderboardGPS();
    }

    // Load GPS Achievements
    public void Achievements_ViewAchievements()
    {
        Setup_Title cs_setup;

        cs_setup = GetComponent<Setup_Title>();
        Utilities.PlaySound(cs_setup.acTap);

        ApplicationModel.ShowAchievementsGPS();
    }


    // Next Land
    public void Title_NextLand()
    {
        Setup_Title cs_setup;

        cs_setup = GetComponent<Setup_Title>();

        if (cs_setup.LevelNumber == 100)
        {
            cs_setup.LevelNumber = 1;
        } else
        {
            cs_setup.LevelNumber++;
        }
    }

    // Previous Land
    public void Title_PreviousLand()
    {
        Setup_Title cs_setup;

        cs_setup = GetComponent<Setup_Title>();

        if (cs_setup.LevelNumber == 1)
        {
            cs_setup.LevelNumber = 100;
        }
        else
        {
            cs_setup.LevelNumber--;
        }
    }


    // Quit the Application
    public void QuitQame()
    {
        Application.Quit();
    }
}
