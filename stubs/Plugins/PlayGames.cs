// Stand-in for the sign-in and leaderboard plug-in (Google Play Games) and the Google Play services
// types that the game's interfaces name. Service-free: sign-in succeeds for a local user, each board
// keeps its best score, and the leaderboard screens print the boards.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        class LocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                Host.Log("[sign-in] signed in as the local player");
                // The callback gets true at once, before Authenticate returns; the plug-in answers
                // later and can report failure.
                callback(true);
            }
        }

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        readonly Dictionary<string, long> best = new Dictionary<string, long>();
        public ILocalUser localUser { get; } = new LocalUser();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!best.TryGetValue(board, out long old) || score > old) best[board] = score;
            Host.Log("[leaderboard] " + board + " <- " + score);
            // Success is reported every time, even when the score is not kept as best; the plug-in
            // passes false when a submission fails.
            callback?.Invoke(true);
        }

        public void ShowLeaderboardUI()
        {
            Host.Log("[leaderboard] all boards:" + (best.Count == 0 ? " (no scores)" : ""));
            foreach (var pair in best) Host.Log("[leaderboard]   " + pair.Key + ": " + pair.Value);
        }

        public void ShowLeaderboardUI(string board) =>
            Host.Log("[leaderboard] " + board + ": " + (best.TryGetValue(board, out long s) ? s.ToString() : "(no score)"));

        /// <summary>The best score kept for a board, or null.</summary>
        public long? BestScore(string board) => best.TryGetValue(board, out long s) ? s : (long?)null;
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes { Success = 0, Error = 13 }
    public class PlayerStats { }
    public struct PlayGamesClientConfiguration { }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration { }
    public class TokenClient { }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class GoogleApiClient { }
    public class PendingResult<R> where R : Result { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats { }
    public abstract class Stats_LoadPlayerStatsResultObject : Stats_LoadPlayerStatsResult
    {
        public abstract Com.Google.Android.Gms.Common.Api.Status getStatus();
        public abstract PlayerStats getPlayerStats();
    }
}
