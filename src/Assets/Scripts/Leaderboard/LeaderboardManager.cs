/*
 * Initializes Unity Gaming Services on the production environment, signs in anonymously, and wraps
 * leaderboard score submission and top-score queries. The instance survives scene loads, and
 * duplicates destroy themselves. Debug builds use a separate profile name, so they get a distinct
 * anonymous player, while release builds use the environment name as the profile.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using Unity.Services.Leaderboards;
using Unity.Services.Leaderboards.Models;
using UnityEngine;

public class LeaderboardManager : MonoBehaviour
{
    private const string LeaderboardId = "LeaderBoard";
    private const string EnvironmentName = "production";

    public string debugProfile = "player1";

    public static LeaderboardManager Instance { get; private set; }

    /// <summary>
    /// Being async void, initialization runs without anyone awaiting it. Calls made before sign-in
    /// finishes find IsSignedIn false.
    /// </summary>
    private async void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        await InitializeAsync();
    }

    private async Task InitializeAsync()
    {
        InitializationOptions options = new InitializationOptions().SetEnvironmentName(EnvironmentName);
        options.SetProfile(Debug.isDebugBuild ? debugProfile : EnvironmentName);
        await UnityServices.InitializeAsync(options);
        await SignInAnonymouslyAsync();
    }

    public async Task SignInAnonymouslyAsync()
    {
        // These handlers are added on every call, so calling this more than once logs each sign-in
        // more than once.
        AuthenticationService.Instance.SignedIn += () =>
            Debug.Log("[Leaderboard] Signed in as: " + AuthenticationService.Instance.PlayerId);
        AuthenticationService.Instance.SignInFailed += err =>
            Debug.LogError("[Leaderboard] Sign-in failed: " + err);

        await AuthenticationService.Instance.SignInAnonymouslyAsync();
    }

    /// <summary>
    /// Only warns when not signed in. Failures are logged and swallowed, so the returned task
    /// completes without an exception.
    /// </summary>
    public async Task SubmitScoreAsync(int score)
    {
        if (!AuthenticationService.Instance.IsSignedIn)
        {
            Debug.LogWarning("[Leaderboard] Not signed in, cannot submit score.");
            return;
        }

        try
        {
            LeaderboardEntry entry = await LeaderboardsService.Instance.AddPlayerScoreAsync(LeaderboardId, score);
            Debug.Log("[Leaderboard] Score submitted: " + JsonConvert.SerializeObject(entry));
        }
        catch (System.Exception ex)
        {
            Debug.LogError("[Leaderboard] SubmitScore failed: " + ex);
        }
    }

    /// <summary>
    /// Returns up to limit entries starting at offset 0, or null on any failure instead of
    /// throwing.
    /// </summary>
    public async Task<LeaderboardScoresPage> GetTopScoresAsync(int limit = 20)
    {
        try
        {
            return await LeaderboardsService.Instance.GetScoresAsync(
                LeaderboardId,
                new GetScoresOptions
                {
                    Offset = 0,
                    Limit = limit
                });
        }
        catch (System.Exception ex)
        {
            Debug.LogError("[Leaderboard] GetTopScoresAsync failed: " + ex);
            return null;
        }
    }
}
