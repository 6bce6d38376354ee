/*
 * Button handlers for the level-select screen that pass each tap to the Setup_LevelControl
 * component on the same object. Play only plays a tap sound and sets a flag. ShowVideoAd resets
 * the ad state, records the selected block as the one to unlock and, if the ad zone is ready,
 * shows a video whose callback stores an outcome code in AdRewardResult.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using Assets.Scripts;

public class UIButtons_LevelSelect : MonoBehaviour {

    public string zoneID;

    public void GoBack()
    {
        Setup_LevelControl cs_setup;

        cs_setup = GetComponent<Setup_LevelControl>();
        cs_setup.GoBack();
    }

    public void Play()
    {
        Setup_LevelControl cs_setup;

        cs_setup = GetComponent<Setup_LevelControl>();

        // Play a sound
        Utilities.PlaySound(cs_setup.acMenuTap);

        // Setup to load the level the user has selected
        cs_setup.PlaySelected = true;
    }

    public void ShowVideoAd()
    {
        Setup_LevelControl  cs_setup;

        cs_setup = GetComponent<Setup_LevelControl>();

        // These resets run before the readiness check, so if no ad is ready, ShowingVideoAd stays
        // false and AdRewardResult stays -1.
        cs_setup.ShowingVideoAd = false;
        cs_setup.AdRewardResult = -1;
        cs_setup.BlockToUnlock = cs_setup.SelectedBlock;

        // Check if we are ready to go with video ads
        if (Advertisement.IsReady(zoneID))
        {
            cs_setup.ShowingVideoAd = true;

            Utilities.AddAnalyticsVideoAdStarted(0);

            ShowOptions Options = new ShowOptions();
            Options.resultCallback = HandleVideoAdResult;

            Advertisement.Show(zoneID, Options);
        }
    }


    void HandleVideoAdResult(ShowResult result)
    {
        Setup_LevelControl cs_setup;

        cs_setup = GetComponent<Setup_LevelControl>();

        // There is no default case, so any other result leaves AdRewardResult at the -1 set in
        // ShowVideoAd, and that value is what gets logged.
        switch (result)
        {
            case ShowResult.Finished:
                cs_setup.AdRewardResult = (int)Constants.AdResult.Finished;
                break;

            case ShowResult.Skipped:
                cs_setup.AdRewardResult = (int)Constants.AdResult.Skipped;
                break;

            case ShowResult.Failed:
                cs_setup.AdRewardResult = (int)Constants.AdResult.Failed;
                break;
        }

        Utilities.AddAnalyticsVideoAdResult(0, cs_setup.AdRewardResult);
    }


    // Camera Zoom In and Out
    public void ZoomIn()
    {
        Setup_LevelControl cs_setup;

        cs_setup = GetComponent<Setup_LevelControl>();

        cs_setup.CameraZoomMouse(-3.0f);
    }

    public void ZoomOut()
    {
        Setup_LevelControl cs_setup;

        cs_setup = GetComponent<Setup_LevelControl>();

        cs_setup.CameraZoomMouse(3.0f);
    }
}
