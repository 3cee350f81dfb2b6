// Stand-in for the Unity engine (not Unity itself): Social, here a local Game Center service. Sign-in
// succeeds unless the host starts signed out; it keeps the scores and achievement progress reported during
// the run and prints what its leaderboard and achievements screens would show. Answers arrive a frame
// later, as the real service's do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's IUserProfile also declares isFriend, state and image, which this stub leaves out.
    /// </summary>
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    /// <summary>
    /// Unity's ILocalUser also has friends, underage, LoadFriends and an Authenticate overload
    /// taking Action&lt;bool, string&gt;, none of which this stub has.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    /// <summary>
    /// Unity's IScore also has leaderboardID, date, formattedValue, rank and ReportScore, and its
    /// IAchievement has completed, hidden, lastReportedDate and ReportProgress, which these stub
    /// interfaces leave out.
    /// </summary>
    public interface IScore
    {
        long value { get; }
        string userID { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }

    internal class LocalUser : ILocalUser
    {
        internal static bool SignedOut;
        public bool authenticated { get; private set; }
        public string userName { get { return authenticated ? "Player" : ""; } }
        public string id { get { return authenticated ? "G:1000001" : ""; } }

        public void Authenticate(Action<bool> callback)
        {
            Engine.Post(() =>
            {
                authenticated = !SignedOut;
                Debug.Write(authenticated ? "[game center] signed in as " + userName : "[game center] not signed in");
                if (callback != null) callback(authenticated);
            });
        }
    }

    internal class Score : IScore
    {
        public long value { get; set; }
        public string userID { get; set; }
    }

    internal class Achievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
    }
}

namespace UnityEngine
{
    public static partial class Social
    {
        static readonly LocalUser s_user = new LocalUser();
        static readonly Dictionary<string, long> s_scores = new Dictionary<string, long>();
        static readonly Dictionary<string, double> s_achievements = new Dictionary<string, double>();

        public static ILocalUser localUser { get { return s_user; } }

        static void Answer<T>(Action<T> callback, T value)
        {
            if (callback != null) Engine.Post(() => callback(value));
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (s_user.authenticated)
            {
                s_scores[board] = Math.Max(score, s_scores.TryGetValue(board, out long old) ? old : 0);
                Debug.Write("[game center] score " + score + " reported to leaderboard " + board);
            }
            Answer(callback, s_user.authenticated);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (s_user.authenticated)
            {
                s_achievements[achievementID] = Math.Max(progress, s_achievements.TryGetValue(achievementID, out double old) ? old : 0);
                Debug.Write("[game center] achievement " + achievementID + " at " + progress.ToString("0.##", CultureInfo.InvariantCulture) + "%");
            }
            Answer(callback, s_user.authenticated);
        }

        public static void LoadScores(string board, Action<IScore[]> callback)
        {
            IScore[] scores = s_user.authenticated && s_scores.TryGetValue(board, out long v)
                ? new IScore[] { new Score { value = v, userID = s_user.id } } : new IScore[0];
            Answer(callback, scores);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] list = s_user.authenticated
                ? s_achievements.Select(kv => (IAchievement)new Achievement { id = kv.Key, percentCompleted = kv.Value }).ToArray() : new IAchievement[0];
            Answer(callback, list);
        }

        public static void ShowLeaderboardUI()
        {
            if (!s_user.authenticated) { Debug.Write("[game center] not signed in"); return; }
            Debug.Write("[game center] leaderboard:" + (s_scores.Count == 0 ? " no scores" : ""));
            foreach (var kv in s_scores) Debug.Write("[game center]   " + kv.Key + ": " + s_user.userName + " " + kv.Value);
        }

        public static void ShowAchievementsUI()
        {
            if (!s_user.authenticated) { Debug.Write("[game center] not signed in"); return; }
            Debug.Write("[game center] achievements:" + (s_achievements.Count == 0 ? " none" : ""));
            foreach (var kv in s_achievements)
                Debug.Write("[game center]   " + kv.Key + " " + kv.Value.ToString("0.##", CultureInfo.InvariantCulture) + "%");
        }
    }
}
