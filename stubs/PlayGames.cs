// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): a local player that signs in and out; scores, achievements and shown screens kept in memory.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform _instance;
        bool _authenticated;
        PlayGamesClientConfiguration _configuration;

        // Host hooks: what was shown and reported.
        public List<string> ShownUI = new List<string>();
        public Dictionary<string, long> Scores = new Dictionary<string, long>();
        public Dictionary<string, double> Achievements = new Dictionary<string, double>();

        public static PlayGamesPlatform Instance => _instance ?? (_instance = new PlayGamesPlatform());
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance._configuration = configuration;
        public static PlayGamesPlatform Activate() => Instance;

        public void Authenticate(Action<bool> callback, bool silent)
        {
            _authenticated = true;
            callback?.Invoke(true);
        }
        public bool IsAuthenticated() => _authenticated;
        public void SignOut() => _authenticated = false;

        // As the real platform, the screens open and reports go through only for a signed-in player.
        public void ShowLeaderboardUI(string leaderboardId) { if (_authenticated) ShownUI.Add("leaderboard:" + leaderboardId); }
        public void ShowAchievementsUI() { if (_authenticated) ShownUI.Add("achievements"); }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (_authenticated) Scores[board] = score;
            callback?.Invoke(_authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (_authenticated) Achievements[achievementID] = progress;
            callback?.Invoke(_authenticated);
        }
    }
}
