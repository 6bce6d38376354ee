/*
 * Wraps Google Play Games services: Start configures and activates the platform, then LogIn
 * authenticates and the other methods sign out, show the leaderboard or achievements screens, and
 * report achievement progress or scores. Each callback only logs whether the call succeeded, so
 * failures are never retried.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

// Google Play Games sign-in, leaderboard and achievements
public class Achievements
{
    public void Start()
    {
        // The configuration goes in before Activate so that the activated platform uses it.
        PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
        PlayGamesPlatform.Activate();
    }

    public void LogIn(bool silent)
    {
        // With silent set, sign-in is tried without showing a prompt.
        PlayGamesPlatform.Instance.Authenticate((bool success) => Debug.Log("Signed in: " + success), silent);
    }

    public void OnLogOut()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    public bool IsAuthenticated()
    {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    public void OnShowLeaderBoard(string leaderboardId)
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId);
    }

    public void OnShowAchievements()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    // Unlock the achievement for finishing a land of a world
    public void AddLandFinished(string achievementId)
    {
        // Reporting 100 percent unlocks the achievement in one call.
        PlayGamesPlatform.Instance.ReportProgress(achievementId, 100.0, (bool success) => Debug.Log("Achievement reported: " + success));
    }

    public void OnAddScoreToLeaderBoard(long score, string leaderboardId)
    {
        PlayGamesPlatform.Instance.ReportScore(score, leaderboardId, (bool success) => Debug.Log("Score reported: " + success));
    }
}
