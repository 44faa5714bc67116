/*
 * Runs the turn cycle and the yearly tax loop, as a single instance shared across the scene.
 * BeginGame shows the opening panels and then calls StartTurnCoroutine, which fills the carousel.
 * EndTurn starts EndTurnCoroutine, but only from Idle. That coroutine recomputes map production,
 * plays house gold gains and checks milestone events. It then either moves to the next turn or, on
 * a Taxes turn, scores the year, raises taxes, resets gold and per-year state, and opens a new
 * year. Tax reduction has a persistent artifact part and a yearly part earned from discards and
 * reveals; both are summed into TaxReductionRatio, and OnTaxesChanged is raised when either
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Random = UnityEngine.Random;

/// <summary>
/// An order of -200 runs this Awake before scripts on the default order, so Instance is already set
/// when they read it.
/// </summary>
[DefaultExecutionOrder(-200)]
public class TurnManager : MonoBehaviour
{
    [Header("Taxes")]
    [SerializeField] public float[] milestonePercentages = new float[] { 1f, 1.25f, 1.5f };
    /// <summary>
    /// Base tax before any reduction; outside this class it changes through Taxes so that listeners
    /// are notified.
    /// </summary>
    [SerializeField] private int taxes = 100;
    /// <summary>
    /// Multiplies Taxes at each year end; for example, 100 with a factor of 1.2 becomes 120.
    /// </summary>
    public float taxeEvolutionFactor = 1.0f;

    [Header("Year")]
    public int year = 1;
    private float lastEventTime;

    /// <summary>
    /// Buildings registered through RegisterBuiltThisYear, grouped by year; CalculateScore reads
    /// the current year's list.
    /// </summary>
    private Dictionary<int, List<BuildingBase>> builtByYear = new();

    /// <summary>
    /// Turn types for one year, indexed by currentNumberTurn. The index only returns to 0 after a
    /// Taxes turn, so indexing past the list's end throws.
    /// </summary>
    public List<TurnType> turns;
    public int currentNumberTurn = 0;
    /// <summary>
    /// Rebuilt by RefreshAllTilesConsumption and walked by HouseGoldGainAndAnimation, so the
    /// refresh has to run first.
    /// </summary>
    public List<TileNode> houseBuildingNodes;

    [SerializeField, Range(0f, 1f)]
    private float persistentTaxReduction = 0f; // ce qu'on garde d'une année à l'autre

    [SerializeField, Range(0f, 1f)]
    private float yearlyTaxReduction = 0f; // ce qu'on gagne pendant l'année en cours

    [SerializeField] private TextMeshProUGUI displayYear;
    public CardBuildingHouse houseCard;

    [Header("Event")]
    public bool nextRewardHasOneLessCard = false;
    /// <summary>
    /// Highest milestone fraction already rewarded this year; reset to 0 at year end so each
    /// milestone can fire again.
    /// </summary>
    [SerializeField] private float lastMilestoneRewardPercent;
    public bool explorationBlockedThisYear = false; // for specific event

    public static TurnManager Instance { get; private set; }

    public event Action<int, float> OnTaxesChanged;

    /// <summary>
    /// Clamped sum of both reductions; for example, 0.3 persistent plus 0.8 yearly gives 1, which
    /// means no tax.
    /// </summary>
    public float TaxReductionRatio => Mathf.Clamp01(persistentTaxReduction + yearlyTaxReduction);

    /// <summary>
    /// For example, taxes of 100 with a ratio of 0.25 give 75, and a ratio of 0.333 gives 66.7,
    /// which rounds to 67.
    /// </summary>
    public int EffectiveTaxes => Mathf.RoundToInt(taxes * (1f - TaxReductionRatio));
    
    public int Taxes
    {
        get => taxes;
        set
        {
            // Returning early keeps OnTaxesChanged from firing when the value is unchanged.
            if (taxes == value) return;
            taxes = value;
            OnTaxesChanged?.Invoke(taxes, TaxReductionRatio);
        }
    }

    private void Awake()
    {
        // The first instance stays; a later duplicate destroys its whole GameObject. Destroy is
        // deferred, so the rest of Awake still runs on the duplicate.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }

        houseCard = ScriptableObject.CreateInstance<CardBuildingHouse>();
    }

    #region Generate and deal cards
    /// <summary>
    /// Builds a starting deck of nbHouse house cards plus up to targetCount building cards. It
    /// picks two random placeable level-1 producers, then one level-2 building fed by their
    /// outputs, then fills the rest at random. The forced picks count toward targetCount, so 10
    /// with 3 forced leaves 7 random cards.
    /// </summary>
    private void GenerateCardsWithRNGManipulation(int nbHouse = 1, int targetCount = 10)
    {
        // One fresh instance is created here, and that same instance is added nbHouse times.
        houseCard = ScriptableObject.CreateInstance<CardBuildingHouse>();

        for (int i = 0; i < nbHouse; i++)
        {
            //Card placed Automatically
            DeckManager.Instance.AddToDeck(houseCard);
        }

        var allBuildings = BuildingDatabase.Instance.buildings.ToList();

        // L1s that can be placed somewhere on the map
        List<BuildingData> l1sPlaceable = allBuildings
            .Where(b => IsPureL1(b) && IsPlaceable(b)).ToList();
        // Shuffling first makes the first two placeable level-1 buildings a random pick.
        Shuffle(l1sPlaceable);

        // 2 L1 randoms
        var forced = new List<BuildingData>();
        foreach (var b in l1sPlaceable)
        {
            if (forced.Count >= 2) break;
            forced.Add(b);
            // Removing the pick from allBuildings keeps the random fill from drawing it again.
            allBuildings.Remove(b);
        }
        if (forced.Count < 2)
            Debug.LogWarning($"[GenerateCardsWithRNGManipulation] Seulement {forced.Count} L1 plaçable(s).");

        //  1 building that can be placed from the output of the previous L1
        BuildingData l2FedByL1 = null;
        if (forced.Count > 0)
        {
            // Collects every non-null output of the forced level-1 buildings, so the candidates
            // below can test their input against it.
            var l1Outputs = new HashSet<ResourceData>(
                forced.Where(b => b.outputResources != null)
                    .SelectMany(b => b.outputResources)
                    .Where(r => r != null));

            // A candidate has exactly one input, a level-2 output, an input found in l1Outputs,
            // and at least one valid map node.
            List<BuildingData> candidates = allBuildings
                .Where(b => IsPureMono(b)
                            && b.inputResources.Any(inp => inp != null && l1Outputs.Contains(inp))
                            && IsPlaceable(b))
                .ToList();
            Shuffle(candidates);

            if (candidates.Count > 0)
            {
                l2FedByL1 = candidates[0];
                forced.Add(l2FedByL1);
                allBuildings.Remove(l2FedByL1);
            }
        }

        // Fill randomly
        Shuffle(allBuildings);

        // Assemble
        var pool = new List<BuildingData>();
        pool.AddRange(forced); // 2 L1 randoms + 1 L2 fed by one of them
        foreach (var b in allBuildings)
        {
            // Stops once pool reaches targetCount, with the forced entries already counted.
            if (pool.Count >= targetCount) break;
            pool.Add(b);
        }

        // Instantiation dans le deck via Init
        foreach (var b in pool)
        {
            var card = ScriptableObject.CreateInstance<CardBuildingResource>();
            card.Init(b);
            DeckManager.Instance.AddToDeck(card);
        }

        Debug.Log($"[DeckInit] House + {pool.Count} cards -> " +
                  string.Join(", ", pool.Select(b => b.buildingName)));
    }

    /// <summary>
    /// Génère des cartes building uniques pour le carousel.
    /// </summary>
    public CardBuildingResource[] GetCarouselCards(int count = 4)
    {
        // Null entries are dropped before shuffling. The first take entries are then turned into
        // cards, for example 4 requested from 3 buildings gives 3 cards.
        var all = BuildingDatabase.Instance.buildings
            .Where(b => b != null)
            .ToList();

        if (all.Count == 0)
        {
            Debug.LogWarning("[TurnManager] No buildings available for carousel.");
            // An empty database yields an empty array instead of failing.
            return Array.Empty<CardBuildingResource>();
        }

        GameRng.Shuffle(all);

        int take = Mathf.Min(count, all.Count);
        var cards = new CardBuildingResource[take];
        for (int i = 0; i < take; i++)
        {
            var card = ScriptableObject.CreateInstance<CardBuildingResource>();
            card.Init(all[i]);
            cards[i] = card;
        }
        return cards;
    }

    #endregion

    #region Game Flow
    public IEnumerator BeginGame()
    {
        // The begin-year panel only shows when this flag is set. Either way the state becomes
        // Idle, because StartTurnCoroutine exits unless the game is Idle.
        if (GameManager.Instance.BUILD_showFirstBeginYear)
        {
            GameManager.Instance.ChangeState(GameState.BeginYearUI);
            yield return BeginYearPanelManager.Instance.ShowAndWait();
            CardDetails.Instance.Close();
        }

        GameManager.Instance.ChangeState(GameState.Idle);

        yield return StartTurnCoroutine(true);
        // The first artifact choice comes only after the first turn's carousel has been drawn.
        yield return ArtifactChoiceFirstManager.Instance.ShowAndWait();
    }

    public IEnumerator StartTurnCoroutine( bool firstTurn = false )
    {
        Debug.Log("StartTurnCoroutine firstTurn : " + firstTurn);
        // Any state other than Idle aborts the whole turn start.
        if (GameManager.Instance.gameState != GameState.Idle) yield break;

        CardDetails.Instance.Close();
        CalendarUI.Instance.Generate();

        yield return new WaitForSeconds(0.3f);

        // DrawCardFromDeck is held while the carousel animates; the state goes back to Idle at the
        // end.
        GameManager.Instance.ChangeState(GameState.DrawCardFromDeck);

        // The first turn draws the house and a fresh carousel; later turns reroll only the
        // unfrozen cards already in place.
        if (firstTurn)
        {
            // Produce the first house + random cards from database
            GameRng.Shuffle(BuildingDatabase.Instance.buildings.ToList());
            yield return CarouselManager.Instance.DrawHouseWithWaitingTime();
            yield return CarouselManager.Instance.DrawCardsWithWaitingTime(GetCarouselCards());
        }
        else
        {
            // Tours suivants : reroll uniquement les cartes non gelées dans le carousel
            yield return CarouselManager.Instance.RerollNonFrozenCardsInPlace();
        }

        GameManager.Instance.ChangeState(GameState.Idle);
    }

    public void EndTurn()
    {
        Debug.Log($"[TurnManager] EndTurn() called, state = {GameManager.Instance.gameState}");

        // EndTurnCoroutine immediately leaves Idle, so a second call during the same end of turn
        // is ignored here.
        if (GameManager.Instance.gameState == GameState.Idle)
        {
            StartCoroutine(EndTurnCoroutine());
        }
        else
        {
            Debug.LogWarning("[TurnManager] EndTurn ignoré, gameState != Idle");
        }
    }

    public IEnumerator EndTurnCoroutine()
    {
        GameManager.Instance.ChangeState(GameState.EndTurn);

        Debug.Log("EndTurnCoroutine");

        CardDetails.Instance.Close();

        // The discard reduction is applied before income and milestones, so EffectiveTaxes already
        // includes it.
        ApplyDiscardTaxReductionFromArtifacts();

        // A full rebind and production pass also rebuilds houseBuildingNodes, which the gold
        // animation walks next.
        RefreshAllTilesConsumption(true);

        yield return HouseGoldGainAndAnimation();

        var currentTurnType = turns[currentNumberTurn];

        // Milestone events are only checked on non-tax turns, and only while gold is still below
        // EffectiveTaxes.
        if(currentTurnType != TurnType.Taxes) if (GameManager.Instance.Gold < EffectiveTaxes)
            {
                yield return CheckMilestone(GameManager.Instance.Gold);
            }

        // Taxes gère le tracking dans sa branche (avec le verdict réel UI)
        if (currentTurnType != TurnType.Taxes)
        {
            GameAnalyticsManager.Instance.TrackTurnEnd(currentTurnType, "normal");
        }

        switch (currentTurnType)
        {
            case TurnType.Reward:
                yield return ArtifactChoiceManager.Instance.ShowAndWait();

                // Advancing the turn counter, ticking blocked actions and setting Idle must all
                // happen before StartTurnCoroutine, which needs Idle. It is started as a separate
                // coroutine, so this one ends without waiting for it.
                currentNumberTurn++;
                ActionManager.Instance.TickBlockedActions();
                GameManager.Instance.ChangeState(GameState.Idle);
                StartCoroutine(StartTurnCoroutine());
                break;
            case TurnType.ResourceBuilding:
                currentNumberTurn++;
                ActionManager.Instance.TickBlockedActions();
                GameManager.Instance.ChangeState(GameState.Idle);
                StartCoroutine(StartTurnCoroutine());
                break;
            case TurnType.Taxes:
                GameManager.Instance.ChangeState(GameState.EndYearUI);

                // Score and the pass verdict are read before gold is reset, because CalculateScore
                // uses current gold as the amount paid.
                var result = CalculateScore();
                bool taxPassed = GameManager.Instance.Gold >= EffectiveTaxes;

                GameAnalyticsManager.Instance.TrackTurnEnd(TurnType.Taxes, taxPassed ? "tax_pass" : "tax_fail");

                yield return EndYearPanelManager.Instance.ShowAndWait(result, taxPassed);

                // The setter fires OnTaxesChanged while the old yearly reduction still applies;
                // the second invoke below reports the ratio after that reduction is cleared.
                Taxes = Mathf.RoundToInt(Taxes * taxeEvolutionFactor);
                // Gold goes back to zero every year, whether or not the tax was met.
                GameManager.Instance.Gold = 0;
                year++;

                displayYear.text = $"Y{year}";

                currentNumberTurn = 0;

                // L'effet de la taxe reste pour l'année entière
                yearlyTaxReduction = 0f;
                OnTaxesChanged?.Invoke(taxes, TaxReductionRatio);

                lastMilestoneRewardPercent = 0f;
                GameManager.Instance.ResetMana();
                explorationBlockedThisYear = false;

                CalendarUI.Instance.Generate();

                GameManager.Instance.ChangeState(GameState.BeginYearUI);

                yield return BeginYearPanelManager.Instance.ShowAndWait();
                CardDetails.Instance.Close();
                GameManager.Instance.ChangeState(GameState.Idle);

                // Carousel : reroll uniquement au changement d'année
                yield return CarouselManager.Instance.DrawHouseWithWaitingTime();
                StartCoroutine(StartTurnCoroutine());

                yield break;
        }
    }

    #endregion

    #region Turn
    /// <summary>
    /// The base draw is the last discard count plus one, and artifact bonuses apply only if they
    /// fit in the hand. For example, a hand of 5 with a maximum of 8 leaves space 3. With no
    /// discards the count is 1, the extra draw raises it to 2, and the +2 bonus fails because 4
    /// &gt; 3, so the result is 2.
    /// </summary>
    private int GetNumbersOfCardToDraw()
    {
        var ctx = ArtifactManager.Instance.BuildContext();
        int currentHand = DeckManager.Instance.handCards.Count;
        int maxHand = GameManager.Instance.maximumNumbersOfCardsInHand;
        int space = maxHand - currentHand;

        int count = DeckManager.Instance.LastDiscardedCount + 1;
        var firedNow = new List<ArtifactId>();

        if (ctx.extraDrawPerTurn && count < space)
        {
            count += 1;
            firedNow.Add(ArtifactId.ExtraDrawPerTurn);
        }
        if (DeckManager.Instance.LastDiscardedCount == 0 && ctx.extraDrawNoDiscardPerTurn && count + 2 <= space)
        {
            count += 2;
            firedNow.Add(ArtifactId.ExtraDrawIfNoDiscard);
        }

        // Only artifacts whose bonus was actually applied are flashed.
        ArtifactManager.Instance.FlashArtifacts(firedNow);
        return Mathf.Min(space, count);
    }
    #endregion

    #region Consum
    public void RefreshAllTilesConsumption( bool globalRebind = true)
    {
        if (houseBuildingNodes == null)
            houseBuildingNodes = new List<TileNode>();
        // Cleared on every call so the list only holds houses that are on the map now.
        houseBuildingNodes.Clear();

        // Without braces, this if only governs the rebind loop that follows; the level grouping
        // below always runs.
        if (globalRebind)
        foreach (var kvp in MapManager.Instance.graph)
        {
            var node = kvp.Value;
            if (node.buildingGameObject == null) continue;
            var rb = node.buildingGameObject.GetComponent<ResourceBuilding>();
            if (rb != null)
            {
                rb.AutoBindLocalConsumers(rb.tileNode.neighbors);
            }
        }

        // Node categories by level
        var buildingsByLevel = new Dictionary<int, List<TileNode>>();

        // Resource buildings are grouped by their highest input level, 0 when they have no inputs.
        // Production is then computed from the lowest level up, so suppliers are done before their
        // consumers; houses come last.
        foreach (var kvp in MapManager.Instance.graph)
        {
            var node = kvp.Value;
            if (node.buildingGameObject == null) continue;

            var buildingBase = node.buildingGameObject.GetComponent<BuildingBase>();
            if (buildingBase is ResourceBuilding rb)
            {
                int level = 0;
                if (rb.buildingData.inputResources != null && rb.buildingData.inputResources.Length > 0)
                {
                    // For example, inputs of level 1 and level 2 put the building at level 2.
                    level = rb.buildingData.inputResources.Max(res => res.ResourceLevel);
                }

                if (!buildingsByLevel.ContainsKey(level))
                    buildingsByLevel[level] = new List<TileNode>();

                buildingsByLevel[level].Add(node);
            }
            else if (buildingBase is HouseBuilding)
            {
                houseBuildingNodes.Add(node);
            }
        }

        // Processing level by level
        var sortedLevels = buildingsByLevel.Keys.OrderBy(level => level).ToList();

        foreach (var level in sortedLevels)
        {
            foreach (var node in buildingsByLevel[level])
            {
                Debug.Log($"Processing ResourceBuilding at level {level}: {node.cellPosition}");
                node.ProductionCalculationAndDisplay();
            }
        }

        // We can treat Houses once production is calculated :)
        foreach (var node in houseBuildingNodes)
        {
            Debug.Log($"Processing HouseBuilding at {node.position}");
            node.ProductionCalculationAndDisplay();
        }
    }

    #endregion

    #region Animation
    private IEnumerator HouseGoldGainAndAnimation()
    {
        Debug.Log($"[TurnManager] HouseGoldGainAndAnimation, houses count = {houseBuildingNodes?.Count ?? 0}");
        // Houses are processed one after another; each gold coroutine finishes before the next
        // house starts.
        foreach (var node in houseBuildingNodes)
        {
            if (node.buildingGameObject == null) continue;

            var houseBuilding = node.buildingGameObject.GetComponent<HouseBuilding>();
            if (houseBuilding != null)
            {
                Debug.Log($"[TurnManager] Trigger gold gain for house at {node.cellPosition}");
                yield return houseBuilding.CalculateAndShowGoldGainCoroutine();
            }
        }
    }
    #endregion

    #region Score
    /// <summary>
    /// Year score is gold paid times diversity, efficiency and chain factors. For example, 200 paid
    /// with 10 built, 6 distinct names and 8 active gives factors 1.25 and 1.12. A chain of 2
    /// against a target of 4 with a bonus of 0.5 gives 1.25, and 200 × 1.25 × 1.12 × 1.25 = 350.
    /// </summary>
    public YearScoreResult CalculateScore()
    {
        int paid = GameManager.Instance.Gold;

        var built = GetBuiltInYear(year);
        int totalBuilt = built.Count;

        int diversity = built
            .Select(b => b.buildingData ? b.buildingData.buildingName : b.name)
            .Distinct().Count();

        int activeNow = built.Count(IsBuildingActiveThisTurn);

        float efficiency = totalBuilt > 0 ? (float)activeNow / totalBuilt : 0f;

        // Each distinct name beyond the first adds 0.05, up to 1.25, which is reached at 6
        // distinct names. With no buildings the term clamps to 0, giving 1.
        float diversityFactor = 1f + Mathf.Clamp01((diversity - 1) * 0.05f);
        diversityFactor = Mathf.Min(diversityFactor, 1.25f);

        float efficiencyFactor = Mathf.Lerp(0.8f, 1.2f, efficiency);

        int maxChain = GetMaxConsumedLevelThisTurn();
        // Max(1, …) prevents division by zero when the target chain length is 0 or less.
        float chainNorm = Mathf.Clamp01((float)maxChain / Mathf.Max(1, ScoreManager.Instance.targetChainLength));
        float chainFactor = 1f + (chainNorm * ScoreManager.Instance.chainMaxBonus);

        int yearScore = Mathf.RoundToInt(paid * diversityFactor * efficiencyFactor * chainFactor);
        // The run score is incremented on every call, so each call adds another year score.
        ScoreManager.Instance.IncrementRunScore(yearScore);

        return new YearScoreResult
        {
            Year = year,
            GoldPaid = paid,
            TotalBuilt = totalBuilt,
            DiversityCount = diversity,
            ActiveCount = activeNow,
            Efficiency = efficiency,
            DiversityFactor = diversityFactor,
            EfficiencyFactor = efficiencyFactor,
            ChainFactor = chainFactor,
            MaxChainLevel = maxChain,
            YearScore = yearScore
        };
    }

    /// <summary>
    /// Returns the highest resource level actually flowing this turn. For houses, it takes the
    /// output levels of producing neighbours that supply the house. For producing resource
    /// buildings, it takes each input level met by a producing neighbour that supplies it and
    /// outputs that resource. It returns 0 when nothing flows or there is no map.
    /// </summary>
    private int GetMaxConsumedLevelThisTurn()
    {
        int max = 0;

        if (MapManager.Instance == null || MapManager.Instance.graph == null)
            return max;

        foreach (var kv in MapManager.Instance.graph)
        {
            var node = kv.Value;
            if (node?.buildingGameObject == null) continue;

            var go = node.buildingGameObject;

            if (go.TryGetComponent<HouseBuilding>(out var house))
            {
                if (house.HasActiveProviders())
                {
                    foreach (var neigh in node.neighbors)
                    {
                        if (neigh == null || neigh.buildingGameObject == null) continue;

                        var prod = neigh.buildingGameObject.GetComponent<ResourceBuilding>();
                        if (prod == null || !prod.isProducing || !prod.ProvidesOutputTo(house)) continue;

                        var outs = prod.buildingData?.outputResources;
                        if (outs != null)
                        {
                            foreach (var r in outs)
                            {
                                if (r == null) continue;
                                max = Mathf.Max(max, r.ResourceLevel);
                            }
                        }
                    }
                }
                // The continue keeps a house node from also being tested as a resource building.
                continue;
            }

            if (go.TryGetComponent<ResourceBuilding>(out var rb) && rb.isProducing)
            {
                var reqs = rb.buildingData?.inputResources;
                if (reqs != null && reqs.Length > 0)
                {
                    var neigh = node.neighbors;
                    foreach (var req in reqs)
                    {
                        if (req == null) continue;

                        bool satisfied = neigh
                            .Where(n => n != null && n.buildingGameObject != null)
                            .Select(n => n.buildingGameObject.GetComponent<ResourceBuilding>())
                            .Any(prod =>
                                prod != null && prod.isProducing && prod.ProvidesOutputTo(rb) &&
                                prod.buildingData?.outputResources != null &&
                                prod.buildingData.outputResources.Contains(req));

                        if (satisfied)
                        {
                            max = Mathf.Max(max, req.ResourceLevel);
                        }
                    }
                }
            }
        }

        return max;
    }

    #endregion

    #region Built this year check
    public void RegisterBuiltThisYear(BuildingBase b)
    {
        // The Unity null check also rejects destroyed objects; a building already in the list is
        // not added twice.
        if (!b) return;
        if (!builtByYear.ContainsKey(year))
        {
            builtByYear[year] = new List<BuildingBase>();
        }

        if (!builtByYear[year].Contains(b))
        {
            builtByYear[year].Add(b);
        }
    }

    public List<BuildingBase> GetBuiltInYear(int y)
    {
        if (!builtByYear.TryGetValue(y, out var list)) return new List<BuildingBase>();
        // Destroyed entries are pruned from the stored list in place, and that same list is
        // returned, so callers see and can change the stored data.
        list.RemoveAll(x => x == null || !x.tileNode.buildingGameObject);
        return list;
    }

    private bool IsBuildingActiveThisTurn(BuildingBase b)
    {
        if (b == null || b.tileNode == null) return false;
        // A building on a cursed tile never counts as active, even if it is producing.
        if (b.tileNode.state == TileState.Cursed) return false; // status 'cursed'

        if (b is ResourceBuilding rb)
            return rb.isProducing;

        if (b is HouseBuilding hb)
            return hb.HasActiveProviders();

        return false;
    }
    #endregion

    #region Tax Reduction
    public void ApplyDiscardTaxReductionFromArtifacts()
    {
        var ctx = ArtifactManager.Instance.BuildContext();
        // The reduction is the per-card rate times the number of discards, capped by the
        // artifact's maximum. For example, 0.02 × 3 added to 0.05 gives 0.11, which is capped to
        // 0.1.
        if (ctx.taxReductionPerDiscardPerCard <= 0f) return; // pas d'artefact
        
        int discarded = DeckManager.Instance.LastDiscardedCount; // défaussées ce dernier tick
        if (discarded <= 0) return; // rien à faire

        float delta = ctx.taxReductionPerDiscardPerCard * discarded; // % gagné ce tick
        float newReduction = Mathf.Min(yearlyTaxReduction + delta, ctx.taxReductionPerDiscardMax); // cap annuel

        if (!Mathf.Approximately(newReduction, yearlyTaxReduction))
        {
            yearlyTaxReduction = Mathf.Clamp01(newReduction);
            OnTaxesChanged?.Invoke(taxes, TaxReductionRatio);
        }

        // The flash fires even when the cap leaves the reduction unchanged.
        ArtifactManager.Instance.FlashArtifacts(new[] { ArtifactId.TaxPerDiscard });
    }

    public void ApplyRevealTaxReduction(int tilesRevealed)
    {
        var ctx = ArtifactManager.Instance.BuildContext();
        if (ctx.revealTilesPerTaxStep <= 0) return;
        if (ctx.taxReductionPerRevealedTile <= 0f) return;
        if (tilesRevealed <= 0) return;

        // Integer division drops the leftover tiles; for example, 7 revealed with a step of 3
        // gives 2 steps, and 1 tile counts for nothing.
        int steps = tilesRevealed / ctx.revealTilesPerTaxStep;
        if (steps <= 0) return;

        float delta = steps * ctx.taxReductionPerRevealedTile;

        float current = yearlyTaxReduction;
        float cap = ctx.taxReductionPerRevealedTileMax;
        // A cap of 0 or less means no artifact cap; the result is still clamped to 1.
        float newReduction = cap > 0f ? Mathf.Min(current + delta, cap) : current + delta;
        newReduction = Mathf.Clamp01(newReduction);

        if (!Mathf.Approximately(newReduction, current))
        {
            yearlyTaxReduction = newReduction;
            OnTaxesChanged?.Invoke(taxes, TaxReductionRatio);
            ArtifactManager.Instance.FlashArtifacts(new[] { ArtifactId.TaxPerReveal });
        }
    }


    public float GetHouseIncomeBonusFromRevealedTiles()
    {
        var ctx = ArtifactManager.Instance.BuildContext();
        if (ctx.revealTilesPerHouseIncomeStep <= 0) return 1f;
        // The factor compounds per step; for example, 10 revealed with a step of 4 gives 2 steps,
        // 1.1² = 1.21, and a maximum of 1.2 caps it at 1.2. A rate of 1 or less returns the
        // neutral 1.
        if (ctx.houseIncomePerRevealStep <= 1f) return 1f; 

        int revealed = MapManager.Instance.RevealedTilesThisYear;
        if (revealed <= 0) return 1f;

        int steps = revealed / ctx.revealTilesPerHouseIncomeStep;
        if (steps <= 0) return 1f;

        float factor = Mathf.Pow(ctx.houseIncomePerRevealStep, steps);
        if (ctx.houseIncomePerRevealStepMax > 0f)
            factor = Mathf.Min(factor, ctx.houseIncomePerRevealStepMax);

        return factor;
    }


    public void RecomputePersistentTaxReductionFromArtifacts()
    {
        var ctx = ArtifactManager.Instance.BuildContext();
        // Replaces the persistent reduction with the artifact total instead of adding to it.
        persistentTaxReduction = Mathf.Clamp01(ctx.taxFlatReductionFromArtifacts);
        OnTaxesChanged?.Invoke(taxes, TaxReductionRatio);
    }
    #endregion

    #region Workflow
    public IEnumerator CheckMilestone(int currentGold)
    {
        Debug.Log("CheckMilestoneReward");

        int effective = EffectiveTaxes; // cible actuelle des taxes
        // A zero effective tax, for example at full reduction, exits before the division below.
        if (effective <= 0) yield break;

        float pct = currentGold / (float)effective;

        // Each milestone other than 1 fires one event when gold crosses it, with a tolerance of
        // 1e-4. With ascending milestones of 0.5 and 0.75 and gold at 80 of 100, both fire in one
        // call. In descending order only 0.75 fires, since lastMilestoneRewardPercent is then
        // already above 0.5.
        foreach (float m in milestonePercentages)
        {
            // Exclure 100% / 100%
            if (Mathf.Approximately(m, 1f)) continue;

            // On n’a jamais déclenché ce pourcentage sur une frontière
            bool hadNotReachedThis = lastMilestoneRewardPercent + 1e-4f < m;
            bool justReachedThis = pct + 1e-4f >= m;

            Debug.Log(hadNotReachedThis);
            Debug.Log(justReachedThis);

            if (hadNotReachedThis && justReachedThis)
            {
                yield return EventManager.Instance.TriggerRandomEvent();

                lastMilestoneRewardPercent = m; // mémorise la frontière atteinte
            }
        }
    }
    #endregion

    #region Shuffle
    internal static bool IsPureL1(BuildingData b)
    {
        // True when any output is level 1; the inputs are not checked.
        return b != null && b.outputResources != null && b.outputResources.Any(r => r != null && r.ResourceLevel == 1);
    }

    internal static bool IsPureMono(BuildingData b)
    {
        // Needs a level-2 output and exactly one input entry.
        return b != null && b.outputResources != null
            && b.outputResources.Any(r => r != null && r.ResourceLevel == 2)
            && b.inputResources != null && b.inputResources.Length == 1;
    }

    internal static bool IsPlaceable(BuildingData b)
    {
        // Scans the whole graph until some node accepts the building, so the cost grows with map
        // size.
        foreach (var kvp in MapManager.Instance.graph)
            if (MapManager.Instance.CanPlaceHere(b, kvp.Value)) return true;
        return false;
    }

    internal static void Shuffle<T>(IList<T> list)
    {
        // Fisher–Yates shuffle in place, using GameRng rather than UnityEngine.Random.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = GameRng.Next(i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
    #endregion
}
