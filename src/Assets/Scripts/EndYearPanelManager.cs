/*
 * Shows the end-of-year panel with the year's score breakdown and holds the calling coroutine
 * until the continue button calls Continue. A won year gets a localized title with the share of
 * taxes paid. A lost year tracks the run end, submits the running score to the leaderboard, then
 * lists the top ten entries with the local player highlighted. Continue either hides the panel and
 * resets mana, or reloads the active scene to restart. ShowAndWait and Continue share choiceMade
 * and yearWon, so Continue is meant to follow a ShowAndWait call.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Unity.Services.Authentication;
using Unity.Services.Leaderboards.Models;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
public class EndYearPanelManager : MonoBehaviour
{
    public static EndYearPanelManager Instance;

    public GameObject panel;

    [Header("UI Refs")]
    public TextMeshProUGUI title;

    public TextMeshProUGUI goldValueText;
    public TextMeshProUGUI diversityValueText;
    public TextMeshProUGUI efficiencyValueText;
    public TextMeshProUGUI chainMaxValueText;
    public TextMeshProUGUI yearScoreValueText;
    public TextMeshProUGUI totalScoreValueText;
    public GameObject actionsCarried;
    public GameObject actionsToGain;


    public TextMeshProUGUI leaderboardText;

    [Header("Continue")]
    [SerializeField] private Button continueButton;

    /// <summary>
    /// Set by Continue. ShowAndWait resets it and then waits on it.
    /// </summary>
    private bool choiceMade;
    /// <summary>
    /// Remembers which branch ShowAndWait showed, so Continue knows whether to resume or restart.
    /// </summary>
    private bool yearWon;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    public IEnumerator ShowAndWait(YearScoreResult r, bool _yearWon = false)
    {
        // Reset first so a choice made in a previous year does not end this wait immediately.
        choiceMade = false;
        yearWon = _yearWon;

        panel.SetActive(true);

        goldValueText.text = r.GoldPaid.ToString();
        // The factors show up to two decimals (1.256 shows as 1.26, 1.5 as 1.5). The chain factor
        // keeps three.
        diversityValueText.text = r.DiversityFactor.ToString("0.##");
        efficiencyValueText.text = r.EfficiencyFactor.ToString("0.##");
        chainMaxValueText.text = r.ChainFactor.ToString("0.###");
        yearScoreValueText.text = r.YearScore.ToString();
        totalScoreValueText.text = string.Format("{0}", ScoreManager.Instance.actualScore);

        GoldUI goldUI = panel.GetComponentInChildren<GoldUI>();
        if (goldUI != null)
        {
            goldUI.ForceRefresh();
        }

        if (yearWon)
        {
            string wellDone = LocalizationSettings.StringDatabase.GetLocalizedString("general_ui", "end_year_panel_well_done");

            int targetPaid = TurnManager.Instance.Taxes;
            // Percent of the year's tax target that was paid. Paying 450 against 300 in taxes
            // gives 150, and a zero target gives 0 rather than dividing by zero.
            float ratio = targetPaid > 0 ? (float)r.GoldPaid / targetPaid : 0f;
            int percent = Mathf.RoundToInt(ratio * 100f);
            string summaryTemplate = LocalizationSettings.StringDatabase.GetLocalizedString("general_ui", "end_year_panel_summary");
            string summaryLine = string.Format(summaryTemplate, r.Year, percent);
            title.text = wellDone + "\n" + summaryLine;

            continueButton.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationSettings.StringDatabase.GetLocalizedString("general_ui", "continue");
        }
        else
        {
            title.text = "<size=150%><color=red>You lose</color></size>";
            continueButton.GetComponentInChildren<TextMeshProUGUI>().text = "Restart";
            GameAnalyticsManager.Instance.TrackRunEnd("death");

            leaderboardText.gameObject.SetActive(true);
            leaderboardText.text = "Loading leaderboard...";

            // The leaderboard work runs as a separate coroutine, so the panel waits for the
            // player's choice without blocking on the network.
            StartCoroutine(SubmitThenLoadLeaderboardRoutine(10));
        }

        yield return new WaitUntil(() => choiceMade);
    }

    /// <summary>
    /// Polls each task once per frame instead of awaiting it, which keeps the work inside Unity's
    /// coroutine loop. A submit failure stops before fetching, and ranks follow the page order
    /// starting at 1.
    /// </summary>
    private IEnumerator SubmitThenLoadLeaderboardRoutine(int limit)
    {
        int currentScore = ScoreManager.Instance.actualScore;

        System.Threading.Tasks.Task submitTask = LeaderboardManager.Instance.SubmitScoreAsync(currentScore);
        while (!submitTask.IsCompleted)
            yield return null;

        if (submitTask.Exception != null)
        {
            Debug.LogError(submitTask.Exception);
            leaderboardText.text = "Failed to submit score.";
            yield break;
        }

        System.Threading.Tasks.Task<LeaderboardScoresPage> getTask = LeaderboardManager.Instance.GetTopScoresAsync(limit);
        while (!getTask.IsCompleted)
            yield return null;

        if (getTask.Exception != null)
        {
            Debug.LogError(getTask.Exception);
            leaderboardText.text = "Failed to load leaderboard.";
            yield break;
        }

        LeaderboardScoresPage page = getTask.Result;
        if (page == null || page.Results == null || page.Results.Count == 0)
        {
            leaderboardText.text = "No scores yet.";
            yield break;
        }

        StringBuilder stringBuilder = new StringBuilder();
        int rank = 1;
        // The entry whose id matches the signed-in player's is bolded and marked as the player's
        // own.
        string myPlayerId = AuthenticationService.Instance.PlayerId;

        foreach (LeaderboardEntry entry in page.Results)
        {
            if (entry.PlayerId == myPlayerId)
                stringBuilder.AppendLine(string.Format("{0}. <b>{1} (you)</b> - <b>{2}</b>", rank, entry.PlayerName, entry.Score));
            else
                stringBuilder.AppendLine(string.Format("{0}. {1} - {2}", rank, entry.PlayerName, entry.Score));

            rank++;
        }

        leaderboardText.text = stringBuilder.ToString();
    }

    /// <summary>
    /// Called by the continue button. Setting choiceMade releases the wait in ShowAndWait.
    /// </summary>
    public void Continue()
    {
        choiceMade = true;

        if (yearWon)
        {
            panel.SetActive(false);
            GameManager.Instance.ResetMana();
        }
        else
        {
            // Reloading the active scene by name restarts the run from scratch.
            Scene current = SceneManager.GetActiveScene();
            SceneManager.LoadScene(current.name);
        }
    }
}
