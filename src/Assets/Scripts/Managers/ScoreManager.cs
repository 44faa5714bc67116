/*
 * Turns the gold paid each year into a score using three percentage bonuses, adds it to a running
 * total and saves a new best score to PlayerPrefs when the total beats it.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager Instance { get; private set; }

    [Header("Scoring Settings")]
    [Range(0f, 1f)] public float diversityPerType = 0.10f;
    [Range(0f, 2f)] public float diversityMaxBonus = 0.80f;

    [Range(0f, 2f)] public float efficiencyMaxBonus = 0.40f;

    [Range(0f, 2f)] public float chainMaxBonus = 0.50f;

    [Min(1)] public int targetChainLength = 4;

    public int actualScore;
    public int bestScore;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        bestScore = PlayerPrefs.GetInt("BestScore", 0);

        Debug.Log($"Retrieve best score : {bestScore}");
    }

    /// <summary>
    /// The bonuses are added into one multiplier. Example with defaults: 100 gold, 3 types (0.3), 6
    /// of 8 active (0.75 × 0.4 = 0.3), chain 2 of 4 (0.5 × 0.5 = 0.25) gives 1.85, so 185.
    /// </summary>
    public int CalculateAnnualScore(int goldPaid, int diversityCount, int activeBuildings, int totalBuildings, int maxChainLength)
    {
        // Gold (base)
        float goldScore = Mathf.Max(0, goldPaid);

        // Diversity % bonus: 0..1 * maxBonus (10% per type up to 80%)
        float diversityBonus = Mathf.Clamp01(diversityCount * diversityPerType);
        // The diversity bonus is clamped to 1, then capped by diversityMaxBonus, so with defaults
        // 8 or more types give 0.8.
        diversityBonus = Mathf.Min(diversityBonus, diversityMaxBonus);

        // Efficiency % bonus: ratio 0..1 * maxBonus  (capped by efficiencyMaxBonus 40%)
        float efficiency = (totalBuildings > 0) ? (float)activeBuildings / totalBuildings : 0f;
        float efficiencyBonus = efficiency * efficiencyMaxBonus;

        // Chain % bonus: maxChain / target (0..1) * chainMaxBonus (50%)
        float chainRatio = Mathf.Clamp01((float)maxChainLength / Mathf.Max(1, targetChainLength));
        float chainBonus = chainRatio * chainMaxBonus;

        // Combine as a single multiplier: 1 + sum(bonuses)
        float multiplier = 1f + diversityBonus + efficiencyBonus + chainBonus;

        return Mathf.RoundToInt(goldScore * multiplier);
    }

    public void IncrementRunScore(int score)
    {
        actualScore += score;
        // A save is tried after each increment, but PlayerPrefs is written only when the run total
        // beats the stored best.
        SaveScore();
    }

    public void SaveScore()
    {
        if (actualScore > bestScore)
        {
            bestScore = actualScore;
            PlayerPrefs.SetInt("BestScore", actualScore);
            PlayerPrefs.Save();
            Debug.Log($"Saving new best score : {actualScore}");
        }
    }

}
