using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System;

/// <summary>
/// Shows a large button that plays a video ad, then a message button announcing the energy reward.
/// </summary>
public class UnityAdsButton : MonoBehaviour {

    public string zoneId;
    public int rewardQty = 250;

    public Texture imgGetEnergy;

    bool ShowingResult = false;
    int RewardResult = -1;


    void OnGUI()
    {
        if (string.IsNullOrEmpty(zoneId)) { zoneId = null; }

        // Centred rect with a 50-pixel margin on each side; on 1920x1080 it is x=50, y=50,
        // 1820x980.
        Rect buttonRect = new Rect(Screen.width / 2 - (Screen.width - 100) / 2,
                                   Screen.height / 2 - (Screen.height - 100) / 2,
                                   Screen.width - 100, Screen.height - 100);

        GUIContent content = new GUIContent();
        GUIStyle style = new GUIStyle();

        // Define the video Ads options
        var options = new ShowOptions();
        options.resultCallback = HandleShowResult;

        // If we are not displaying the energy rewarded message
        if (ShowingResult == false)
        {
            // Check if a videoAd has been made for the zoneId and display it
            if (Advertisement.IsReady(zoneId))
            {
                // If a ZoneID is set and a button it clicked, show the video ad with play control
                if (GUI.Button(buttonRect, imgGetEnergy))
                {
                    // Set before Show so the reward message replaces the ad button;
                    // HandleShowResult clears it again on Skipped or Failed.
                    ShowingResult = true;
                    Advertisement.Show(zoneId, options);
                }
            }
        } else
        {
            // If we are displaying the energy rewarded message, provide a button to clear it
            content.text = "Congratulations!" +
                Environment.NewLine +
                "You've earned an extra " +
                rewardQty +
                " starting energy units" +
                Environment.NewLine +
                "for your next game!";

            style.fontSize = 40;

            // Clear the message when the button is clicked
            if (GUI.Button(buttonRect, content, style))
            {
                ShowingResult = false;
            }
        }
    }

    /// <summary>
    /// Finished leaves ShowingResult true, so the reward message stays until the player clicks it.
    /// </summary>
    void HandleShowResult (ShowResult result)
    {
        switch (result)
        {
            // The video was played until the end
            case ShowResult.Finished:
                RewardResult = 1;
                break;

            // The user exited the video early
            case ShowResult.Skipped:
                RewardResult = 2;
                ShowingResult = false;
                break;

            // Something failed, reset the reward state
            case ShowResult.Failed:
                RewardResult = -1;
                ShowingResult = false;
                break;
        }
    }
}
