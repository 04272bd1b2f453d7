// Stand-in for Google Play Games (GooglePlayGames): Activate makes Social use it, sign-in
// succeeds, and reported scores and progress are kept per board and shown by the board UIs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }
        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public readonly Dictionary<string, double> Progress = new Dictionary<string, double>();
        readonly LocalUser user = new LocalUser();

        public static PlayGamesPlatform Activate()
        {
            Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!Scores.TryGetValue(board, out long best) || score > best) Scores[board] = score;
            Engine.Report("leaderboard post " + board + " " + score);
            if (callback != null) callback(user.authenticated);
        }

        public void ReportProgress(string id, double progress, Action<bool> callback)
        {
            Progress[id] = progress;
            Engine.Report("achievement progress " + id + " " + progress);
            if (callback != null) callback(user.authenticated);
        }

        public void ShowLeaderboardUI()
        {
            Engine.Report("leaderboard shown: " + string.Join(", ", Scores.Select(p => p.Key + "=" + p.Value)));
        }

        public void ShowAchievementsUI()
        {
            Engine.Report("achievements shown: " + string.Join(", ", Progress.Select(p => p.Key + "=" + p.Value)));
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Engine.Report("signed in");
                if (callback != null) callback(true);
            }
        }
    }
}
