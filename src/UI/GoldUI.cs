/*
 * Shows the player's gold as a bar that fills toward the current tax target, with milestone
 * markers along it and a label that follows the fill edge. Start subscribes to gold and tax change
 * events and draws the initial state. A tax change sets barMaxGold to effective taxes times the
 * last milestone percentage, rebuilds the markers and animates the bar again. A gold change
 * animates the bar toward gold divided by that maximum and lets each marker check the new amount.
 * Each animation first stops running coroutines, so only the newest target is followed.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GoldUI : MonoBehaviour
{
    public TextMeshProUGUI goldText;           
    public Image goldBarFilled; 
    public float animationSpeed = 5f;
    
    [SerializeField] private RectTransform barContainer;
    [SerializeField] private RectTransform fillRect;
    [SerializeField] private RectTransform goldTextRect;
    [SerializeField] private float textOffset = 8f;
    [SerializeField] private float innerPad = 6f;

    [SerializeField] private GameObject milestonePrefab;
    [SerializeField] private bool clampMilestones = false;

    [SerializeField] private TextMeshProUGUI taxObjectiveText;

    private readonly List<MilestoneMarkerUI> _spawnedMilestones = new();
    /// <summary>
    /// The amount of gold that fills the bar completely. It stays at 1 until the first tax update
    /// in Start replaces it.
    /// </summary>
    private float barMaxGold = 1f;

    void Start()
    {
        GameManager.Instance.OnGoldChanged += UpdateGoldUI;
        TurnManager.Instance.OnTaxesChanged += UpdateTaxesUI;
        // Taxes are applied before gold, so barMaxGold is set when the first bar target is
        // computed.
        UpdateTaxesUI(TurnManager.Instance.Taxes, TurnManager.Instance.TaxReductionRatio);
        RefreshMilestones();
        UpdateGoldUI(GameManager.Instance.Gold);
    }

    void UpdateGoldUI(int newGold)
    {
        // fillPercent is used as the divisor only when barMaxGold is not positive. It scales the
        // base taxes, not the reduced ones.
        float fillPercent = TurnManager.Instance.Taxes * TurnManager.Instance.milestonePercentages[^1];
        float divide = barMaxGold > 0 ? barMaxGold : fillPercent;

		goldText.text = $"{newGold} G";

		StopAllCoroutines();
        // Coroutines cannot start on an inactive object. The text still updates, but the bar and
        // the marker checks wait for a later call.
        if (!isActiveAndEnabled) return;

		StartCoroutine(AnimateGoldBar(newGold / divide));

        for (int i = 0; i < _spawnedMilestones.Count; i++)
            _spawnedMilestones[i].Evaluate(newGold);
    }

    void UpdateTaxesUI(int newTaxes, float taxReductionRatio)
    {
        Debug.Log("UpdateTaxesUI");
        // Example: taxes of 200 with a ratio of 0.25 give 150 effective. If the last milestone
        // percentage is 1.5, the bar is full at 225 gold.
        int effectiveTaxes = Mathf.RoundToInt(newTaxes * (1 - taxReductionRatio));
        barMaxGold = effectiveTaxes * TurnManager.Instance.milestonePercentages[^1];

        goldText.text = $"{GameManager.Instance.Gold} G";

        float reductionPercent = taxReductionRatio * 100f;
        taxObjectiveText.text = $"Tax: <b>{effectiveTaxes} G</b> <size=65%>(-{reductionPercent:0.0}%)</size>";

        RefreshMilestones();

        StopAllCoroutines();
        if (!isActiveAndEnabled) return;
        StartCoroutine(AnimateGoldBar(GameManager.Instance.Gold / barMaxGold));
    }
    
    IEnumerator AnimateGoldBar(float targetFill)
    {
        float start = goldBarFilled.fillAmount;
        float t = 0;

        // t grows by animationSpeed per second, so at speed 5 the lerp takes about 0.2 seconds.
        // The assignment after the loop snaps exactly to the target.
        while (t < 1f)
        {
            t += Time.deltaTime * animationSpeed;
            goldBarFilled.fillAmount = Mathf.Lerp(start, targetFill, t);
            // ➜ placement du texte à chaque frame : il bouge avec la barre
            PositionTextAtFillInside();
            yield return null;
        }

        goldBarFilled.fillAmount = targetFill;
        PositionTextAtFillInside();
    }

    void PositionTextAtFillInside()
    {
        // largeur actuelle du texte
        float txtW = goldText.preferredWidth;
        goldTextRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, txtW);

        float barW = fillRect.rect.width;
        // These are the bar edges in the fill rect's local space. With a width of 300 and a pivot
        // x of 0.5, left is -150 and right is 150.
        float left = -barW * fillRect.pivot.x;
        float right = left + barW;

        // fraction actuelle (0–1) — simple et fiable
        float tFill = Mathf.Clamp01(goldBarFilled.fillAmount);
        float fillX = left + barW * tFill;

        // alignement droit du texte sur le fill
        goldTextRect.pivot = new Vector2(1f, 0.5f);

        // bornes : pas à gauche, pas à droite
        float minX = left + innerPad + txtW;
        float maxX = right - innerPad;
        // The right-pivoted text ends innerPad to the left of the fill edge but is clamped inside
        // the bar. With innerPad 6, a text width of 40 and the fill at 0, posX becomes left + 46.
        float posX = Mathf.Clamp(fillX - innerPad, minX, maxX);
        
        goldTextRect.anchoredPosition = new Vector2(posX, goldTextRect.anchoredPosition.y);
    }
    
    [ContextMenu("RefreshMilestones")]
    public void RefreshMilestones()
    {
        // clear current markers
        foreach (var ms in _spawnedMilestones)
            if (ms) Destroy(ms.gameObject);
        _spawnedMilestones.Clear();

        // Old markers are removed first so repeated refreshes do not stack them. Without a prefab
        // or fill rect, the bar gets no markers.
        if (!milestonePrefab || !fillRect) return;

        // World-independent geometry
        float barW   = fillRect.rect.width;                                // pixels
        float left   = fillRect.anchoredPosition.x - fillRect.pivot.x * barW;
        float right  = left + barW;

        // Gold target from current state
        int baseTaxes   = TurnManager.Instance.Taxes;
        float reduction = TurnManager.Instance.TaxReductionRatio;
        int   target    = Mathf.RoundToInt(baseTaxes * (1f - reduction));

        // 📌 IMPORTANT — use the same source as the progress bar
        float[] percents = TurnManager.Instance.milestonePercentages;

        // No markers are made when there are no percentages or effective taxes round to zero or
        // below, which also keeps maxGold from being zero in the division.
        if (percents.Length == 0 || target <= 0) return;

        // use the same max as the animator
        float maxGold = target * percents[^1];

        foreach (float p in percents)
        {
            // target * p / maxGold reduces to p divided by the last percentage. With percentages
            // {0.5, 1, 1.5}, markers sit at one third, two thirds and the right end.
            float t = Mathf.Clamp01(target * p / maxGold);       // same formula
            float x = Mathf.Lerp(left, right, t);

            GameObject go = Instantiate(milestonePrefab, barContainer);
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.anchorMin = rt.anchorMax = fillRect.anchorMin;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = new Vector2(x, fillRect.anchoredPosition.y);

            MilestoneMarkerUI mk = go.GetComponent<MilestoneMarkerUI>();
            // Each marker gets its gold threshold and a label. A target of 150 with p = 0.5 gives
            // 75 gold, labelled 50%.
            float goldAtP = target * p;
            mk.Init(goldAtP, $"{Mathf.RoundToInt(p * 100f)}%");

            _spawnedMilestones.Add(mk);
        }
    }
    
    /// <summary>
    /// Unsubscribes only from managers that still exist, because they may already be destroyed
    /// during teardown.
    /// </summary>
    private void OnDestroy()
    {
        if (GameManager.Instance != null)
            GameManager.Instance.OnGoldChanged -= UpdateGoldUI;

        if (TurnManager.Instance != null)
            TurnManager.Instance.OnTaxesChanged -= UpdateTaxesUI;
    }
    
    /// <summary>
    /// Uses the same order as Start: the tax update sets barMaxGold before the gold update computes
    /// the fill and the markers check the current amount.
    /// </summary>
    public void ForceRefresh()
    {
        RefreshMilestones();
        UpdateTaxesUI(TurnManager.Instance.Taxes, TurnManager.Instance.TaxReductionRatio);
        UpdateGoldUI(GameManager.Instance.Gold);
    }
}
