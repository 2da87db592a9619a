// Stand-in for the Play Games plugin and Unity's Social API (not the service): a local player who
// signs in at once, and boards that keep each one's best score and print it when shown.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        /// <summary>
        /// With no platform activated this throws, unlike Unity, whose default active platform is a
        /// local one.
        /// </summary>
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        /// <summary>Each board's best score.</summary>
        public readonly Dictionary<string, long> best = new Dictionary<string, long>();
        readonly LocalPlayer player = new LocalPlayer();

        public ILocalUser localUser { get { return player; } }

        public static PlayGamesPlatform Activate()
        {
            PlayGamesPlatform platform = new PlayGamesPlatform();
            UnityEngine.Social.Active = platform;
            return platform;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!player.authenticated)
            {
                callback(false);
                return;
            }
            if (!best.TryGetValue(board, out long old) || score > old) best[board] = score;
            callback(true);
        }

        public void ShowLeaderboardUI(string board)
        {
            UnityEngine.Engine.Out.WriteLine("Leaderboard " + board + ": " + (best.TryGetValue(board, out long score) ? "best " + score : "no scores"));
        }

        class LocalPlayer : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                // Sign-in succeeds at once with no account or network, unlike the plugin, where it
                // can fail.
                authenticated = true;
                callback(true);
            }
        }
    }
}
