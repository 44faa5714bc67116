// Stand-in for Unity Gaming Services: Core, Authentication, Leaderboards, Analytics (Unity services, not served by any registry).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Leaderboards.Models;
using UnityEngine;

namespace Unity.Services.Core
{
    public class InitializationOptions
    {
        public string EnvironmentName, Profile;
    }

    public static class UnityServices
    {
        /// <summary>
        /// Completes at once and does nothing, and the options are ignored; Unity's call
        /// initializes the installed service packages.
        /// </summary>
        public static Task InitializeAsync(InitializationOptions options = null) => Task.CompletedTask;
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        public static InitializationOptions SetEnvironmentName(this InitializationOptions o, string name) { o.EnvironmentName = name; return o; }
    }
}

namespace Unity.Services.Authentication
{
    public static class AuthenticationExtensions
    {
        public static InitializationOptions SetProfile(this InitializationOptions o, string profile) { o.Profile = profile; return o; }
    }

    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();
        public event Action SignedIn;
        public event Action<Exception> SignInFailed;
        public bool IsSignedIn => PlayerId != null;
        public string PlayerId { get; private set; }
        public string PlayerName { get; private set; }

        // Each sign-in is a new anonymous player.
        public Task SignInAnonymouslyAsync()
        {
            // No server is contacted and SignInFailed is never raised here, unlike Unity
            // Authentication, which can fail and signs a profile back in to its cached anonymous
            // account.
            PlayerId = Guid.NewGuid().ToString("N");
            PlayerName = "Player#" + System.Random.Shared.Next(10000).ToString("D4");
            SignedIn?.Invoke();
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Leaderboards.Models
{
    public class LeaderboardEntry
    {
        public string PlayerId { get; set; }
        public string PlayerName { get; set; }
        public int Rank { get; set; }
        public double Score { get; set; }
    }

    public class LeaderboardScoresPage
    {
        public int Offset { get; set; }
        public int Limit { get; set; }
        public int Total { get; set; }
        public List<LeaderboardEntry> Results { get; set; }
    }
}

namespace Unity.Services.Leaderboards
{
    public class GetScoresOptions
    {
        public int? Offset { get; set; }
        public int? Limit { get; set; }
    }

    public class LeaderboardsService
    {
        public static LeaderboardsService Instance { get; } = new LeaderboardsService();

        static string FilePath(string id) => Path.Combine(Engine.SaveDir, "leaderboard_" + id + ".json");

        // Best first; equal scores keep the order they were reached in. Rank is 0-based.
        static List<LeaderboardEntry> Ranked(IEnumerable<LeaderboardEntry> entries)
        {
            var list = entries.OrderByDescending(e => e.Score).ToList();
            for (int i = 0; i < list.Count; i++) list[i].Rank = i;
            return list;
        }

        static List<LeaderboardEntry> Load(string id) =>
            File.Exists(FilePath(id)) ? JsonConvert.DeserializeObject<List<LeaderboardEntry>>(File.ReadAllText(FilePath(id))) : new();

        /// <summary>
        /// Scores are kept in a JSON file under Engine.SaveDir, not on the Unity Leaderboards
        /// service, and here only a higher score replaces the player's entry.
        /// </summary>
        public Task<LeaderboardEntry> AddPlayerScoreAsync(string leaderboardId, double score)
        {
            var auth = AuthenticationService.Instance;
            if (!auth.IsSignedIn) throw new InvalidOperationException("Not signed in");
            var list = Ranked(Load(leaderboardId));
            var entry = list.Find(e => e.PlayerId == auth.PlayerId);
            if (entry == null || score > entry.Score)
            {
                list.Remove(entry);
                list.Add(entry = new LeaderboardEntry { PlayerId = auth.PlayerId, PlayerName = auth.PlayerName, Score = score });
                File.WriteAllText(FilePath(leaderboardId), JsonConvert.SerializeObject(Ranked(list)));
            }
            return Task.FromResult(entry);
        }

        public Task<LeaderboardScoresPage> GetScoresAsync(string leaderboardId, GetScoresOptions options = null)
        {
            var list = Ranked(Load(leaderboardId));
            int offset = options?.Offset ?? 0, limit = options?.Limit ?? 10;
            return Task.FromResult(new LeaderboardScoresPage
            {
                Offset = offset, Limit = limit, Total = list.Count, Results = list.Skip(offset).Take(limit).ToList()
            });
        }
    }
}

namespace Unity.Services.Analytics
{
    public class CustomEvent : Dictionary<string, object>
    {
        public string Name { get; }
        public CustomEvent(string name) { Name = name; }
    }

    public class AnalyticsService
    {
        public static AnalyticsService Instance { get; } = new AnalyticsService();
        readonly List<CustomEvent> pending = new();
        bool collecting;

        public void StartDataCollection() { collecting = true; }
        public void RecordEvent(string name) { RecordEvent(new CustomEvent(name)); }
        public void RecordEvent(CustomEvent e) { if (collecting) pending.Add(e); }

        // Appends the recorded events to <SaveDir>/analytics.jsonl as {"name":..., "params":{...}} lines.
        public void Flush()
        {
            // Unity Analytics uploads the batch; here nothing leaves the machine.
            if (pending.Count == 0) return;
            File.AppendAllLines(Path.Combine(Engine.SaveDir, "analytics.jsonl"),
                pending.Select(e => JsonConvert.SerializeObject(new { name = e.Name, @params = e })));
            pending.Clear();
        }
    }
}
