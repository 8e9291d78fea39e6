// Stand-in for the Unity engine's Social API: a settable local user, by default the sign-in stand-in's player, and leaderboards kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; set; } = new LocalPlayer();

        // Per leaderboard, each player's best score, as the platform keeps it.
        static readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

        // Reports for the signed-in local user; fails when nobody is signed in. Answers on the next frame.
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = localUser.authenticated;
            if (ok)
            {
                Dictionary<string, long> scores;
                if (!boards.TryGetValue(board, out scores))
                    boards[board] = scores = new Dictionary<string, long>();
                long best;
                if (!scores.TryGetValue(localUser.id, out best) || score > best)
                    scores[localUser.id] = score;
            }
            PluginDispatcher.Post(() => { if (callback != null) callback(ok); });
        }

        // The leaderboard's scores, best first, ranked from 1; empty for a board nobody reported to.
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            Dictionary<string, long> scores;
            IScore[] list = boards.TryGetValue(leaderboardID, out scores)
                ? scores.OrderByDescending(s => s.Value).Select((s, i) => (IScore)new Score(leaderboardID, s.Key, s.Value, i + 1)).ToArray()
                : new IScore[0];
            PluginDispatcher.Post(() => { if (callback != null) callback(list); });
        }

        class Score : IScore
        {
            public Score(string board, string user, long value, int rank)
            {
                leaderboardID = board;
                userID = user;
                this.value = value;
                this.rank = rank;
                date = DateTime.Now;
            }

            public string leaderboardID { get; set; }
            public long value { get; set; }
            public DateTime date { get; private set; }
            public string formattedValue { get { return value.ToString(); } }
            public string userID { get; private set; }
            public int rank { get; private set; }

            public void ReportScore(Action<bool> callback)
            {
                Social.ReportScore(value, leaderboardID, callback);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        IUserProfile[] friends { get; }
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
    }

    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
        int rank { get; }
        void ReportScore(Action<bool> callback);
    }
}
