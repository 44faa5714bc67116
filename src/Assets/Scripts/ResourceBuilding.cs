using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Binds up to a slot cap of neighbouring consumers. It produces only when every input comes from a
/// bound, producing neighbour.
/// </summary>
public class ResourceBuilding : BuildingBase
{
    [Header("Production")]
    public bool isProducing;

    /// <summary>
    /// Slot cap: 0 off a tile, 2 when empowered-like, 0 when cursed, otherwise 1. Empowerment is
    /// checked before the curse, so it overrides it.
    /// </summary>
    private int GetCurrentMaxConsumers(ArtifactContext ctx)
    {
        if (tileNode == null)
            return 0;

        if (tileNode.IsEmpoweredLike(ctx))
            return 2;

        if (tileNode.state == TileState.Cursed)
            return 0;

        return 1;
    }

    [Header("Output Dot")]
    [SerializeField] private List<SpriteRenderer> outputDots = new List<SpriteRenderer>();

    public int GetCurrentMaxConsumers()
    {
        var ctx = ArtifactManager.Instance.BuildContext();
        return GetCurrentMaxConsumers(ctx);
    }

    [Header("Bound Consumers")]
    [SerializeField] private List<BuildingBase> boundConsumers = new();
    /// <summary>
    /// Set to the rotation start by CycleBoundConsumer, and back to -1 when bindings are cleared.
    /// </summary>
    private int currentConsumerIndex = -1;

    public int BoundConsumersCount => boundConsumers.Count;

    public bool HasBetterConsumerCandidate()
    {
        bool hasBetter;
        return TryEvaluateBetterConsumer(out hasBetter) && hasBetter;
    }

    public override void ProductionCalculationAndDisplay(List<TileNode> neighbors)
    {
        var ctx = ArtifactManager.Instance.BuildContext();

        // Not on a tile -> no production
        if (tileNode == null)
        {
            ResetInboundConnexion();
            UpdateProductionState(false);
            return;
        }

        // Cursed tiles already broke their bindings in OnCursed.
        // If somehow they're still asking for production, stop them.
        if (tileNode.state == TileState.Cursed && !tileNode.IsEmpoweredLike(ctx))
        {
            ResetInboundConnexion();
            UpdateProductionState(false);
            return;
        }

        // Enforce slot cap every turn: discard extra consumers
        int maxConsumers = GetCurrentMaxConsumers(ctx);
        if (boundConsumers.Count > maxConsumers)
        {
            // e.g. 3 bound with a cap of 1, after empowerment ends, keeps only the first.
            boundConsumers.RemoveRange(maxConsumers, boundConsumers.Count - maxConsumers);
        }

        // 1. Collect neighboring producers (producing or not, resource should still flow through the consumer)
        var neighborProducers = neighbors
            .Where(n => n.buildingGameObject != null)
            .Select(n => n.buildingGameObject.GetComponent<ResourceBuilding>())
            .Where(rb => rb != null)
            .ToList();

        // Building has no inputs -> nothing to check
        if (buildingData.inputResources == null ||
            buildingData.inputResources.Length == 0)
        {
            ResetInboundConnexion();
            UpdateProductionState(true);
            return;
        }

        // 2. Keep the producers that are valid and currently bound to me
        var boundProducers = neighborProducers
            .Where(rb =>
                rb != null &&
                rb.boundConsumers.Contains(this) &&
                rb.buildingData?.outputResources != null &&
                rb.buildingData.outputResources.Any(output => buildingData.inputResources.Contains(output))
            )
            .ToList();

        // 3. Rebuild inbound connexions state
        ResetInboundConnexion();
        // Connexions are drawn for bound producers even when they are not producing. Step 4
        // filters those out.
        foreach (var producer in boundProducers)
        {
            ActivateInboundConnexion(producer);
        }

        // 4. Check if bound producers provide everything we need
        var providedByBoundAndProducing = boundProducers
            .Where(rb => rb.isProducing && rb.buildingData?.outputResources != null)
            .SelectMany(rb => rb.buildingData.outputResources)
            .ToHashSet();

        // Every input must be covered, possibly by several producers together. e.g. inputs {A,B}
        // with bound producers giving only A means no production.
        bool canProduce = buildingData.inputResources.All(req => providedByBoundAndProducing.Contains(req));

        // 5. Update production state and output dot
        UpdateProductionState(canProduce);
        RefreshOutputIndicators();
    }

    private void UpdateProductionState(bool canProduce)
    {
        isProducing = canProduce;
        RefreshOutputIndicators();
    }

    private void RefreshOutputIndicators()
    {
        var ctx = ArtifactManager.Instance.BuildContext();

        if (outputDots == null || outputDots.Count == 0)
            return;

        // Never on a tile, or actually cursed (and not artefact Empowered): hide all dots.
        if (tileNode == null)
        {
            foreach (var dot in outputDots)
                if (dot != null) dot.gameObject.SetActive(false);
            return;
        }

        if (tileNode.state == TileState.Cursed && !tileNode.IsEmpoweredLike(ctx))
        {
            foreach (var dot in outputDots)
            { 
                if (dot != null)
                    dot.gameObject.SetActive(false);
            }
            
            return;
        }

        int maxConsumers = GetCurrentMaxConsumers(ctx);
        // Green dots are min(bound, cap) and appear only while producing, so a stalled building
        // shows every slot gray.
        int activeConnections = isProducing ? boundConsumers.Count : 0;
        activeConnections = Mathf.Min(activeConnections, maxConsumers);

        for (int i = 0; i < outputDots.Count; i++)
        {
            var dot = outputDots[i];
            if (dot == null) continue;

            // Only the first cap dots are shown. If there are fewer dots than the cap, the extra
            // slots are not drawn.
            bool slotExists = i < maxConsumers;
            dot.gameObject.SetActive(slotExists);

            if (slotExists)
            {
                dot.transform.localScale = Vector3.one;
                dot.color = (i < activeConnections) ? Color.green : Color.gray;
            }
        }

        if (!isProducing || maxConsumers <= 0)
            return;

        bool hasBetterCandidate;
        if (!TryEvaluateBetterConsumer(out hasBetterCandidate) || !hasBetterCandidate)
            return;

        // Yellow marks where a better candidate would go: the first free slot, or the last active
        // one when full.
        if (activeConnections < maxConsumers)
        {
            int freeSlot = activeConnections;
            if (freeSlot >= 0 && freeSlot < outputDots.Count && outputDots[freeSlot] != null)
            {
                outputDots[freeSlot].color = Color.yellow;
            }
        }
        else
        {
            // e.g. cap 2 with 2 active gives slot 1. The clamp keeps it within 0..cap-1.
            int replaceSlot = Mathf.Clamp(activeConnections - 1, 0, maxConsumers - 1);
            if (replaceSlot >= 0 && replaceSlot < outputDots.Count && outputDots[replaceSlot] != null)
            {
                outputDots[replaceSlot].color = Color.yellow;
            }
        }
    }

    /// <summary>
    /// Returns false when no comparison is possible: not producing, no slots, no candidates, or all
    /// candidates already bound. hasBetter is true only when an unbound candidate outranks every
    /// bound one.
    /// </summary>
    private bool TryEvaluateBetterConsumer(out bool hasBetter)
    {
        hasBetter = false;

        if (!isProducing || tileNode == null)
            return false;

        var ctx = ArtifactManager.Instance.BuildContext();
        int maxConsumers = GetCurrentMaxConsumers(ctx);

        if (tileNode.state == TileState.Cursed && !tileNode.IsEmpoweredLike(ctx))
            return false;

        if (maxConsumers <= 0)
            return false;

        var possibleConsumers = GetPossibleConsumers(tileNode.neighbors)
            .Where(c => c != null)
            .Distinct()
            .ToList();

        if (possibleConsumers.Count == 0)
            return false;

        // With nothing bound the baseline is 0. Houses rank 0, so they never count as better.
        int boundMaxPriority = 0;
        if (boundConsumers.Count > 0)
        {
            boundMaxPriority = boundConsumers.Max(c => GetConsumerPriority(c));
        }

        var unboundCandidates = possibleConsumers
            .Where(c => !boundConsumers.Contains(c))
            .ToList();

        if (unboundCandidates.Count == 0)
            return false;

        int unboundMaxPriority = unboundCandidates.Max(c => GetConsumerPriority(c));
        hasBetter = unboundMaxPriority > boundMaxPriority;
        return true;
    }


    // ---------- Lifecycle ----------

    public override void OnPostSpawn()
    {
        // At spawn, automatically binds to all willing neighbors up to maxConsumers
        AutoBindLocalConsumers(tileNode.neighbors);
        RefreshOutputIndicators();
    }

    public override void OnEmpowered()
    {
        if (tileNode != null)
            tileNode.state = TileState.Empowered;

        AutoBindLocalConsumers(tileNode.neighbors);

        // Empowered changes capacity (1 -> 2), so unbound neighbors
        // may now be able to bind. Refresh inbound connexions around
        // immediately rather than waiting for the next turn.
        RefreshBoundConnectionsAround(tileNode);

        RefreshOutputIndicators();
    }

    // ---------- Auto bind ----------

    public void AutoBindLocalConsumers(List<TileNode> neighbors)
    {
        var ctx = ArtifactManager.Instance.BuildContext();
        int maxConsumers = GetCurrentMaxConsumers(ctx);

        var possibleConsumers = GetPossibleConsumers(neighbors);

        // Remove dead or invalid bindings first
        for (int i = boundConsumers.Count - 1; i >= 0; i--)
        {
            // Drops consumers that left, changed, or became cursed without empowerment.
            if (!possibleConsumers.Contains(boundConsumers[i]))
                boundConsumers.RemoveAt(i);
        }

        // If slots shrank (e.g. artefact removed), drop the overflow
        if (boundConsumers.Count > maxConsumers)
        {
            boundConsumers.RemoveRange(maxConsumers, boundConsumers.Count - maxConsumers);
        }

        // Fill remaining slots with new willing consumers
        foreach (var consumer in possibleConsumers)
        {
            if (boundConsumers.Count >= maxConsumers) break;
            if (!boundConsumers.Contains(consumer))
                boundConsumers.Add(consumer);
        }

        RefreshOutputIndicators();
    }

    /// <summary>
    /// Rotates bindings one step through the candidates. The new window starts just after the
    /// current first bound consumer.
    /// </summary>
    public void CycleBoundConsumer()
    {
        var ctx = ArtifactManager.Instance.BuildContext();
        int maxConsumers = GetCurrentMaxConsumers(ctx);

        // Build current list of willing consumers first
        var candidates = GetPossibleConsumers(tileNode.neighbors)
            .Where(c => c != null)
            .Distinct()
            .ToList();

        // If no candidates or no slots, clear all bindings
        if (maxConsumers <= 0 || candidates.Count == 0)
        {
            boundConsumers.Clear();
            currentConsumerIndex = -1;
            // Bindings feed every downstream building, so the whole grid's consumption is
            // recomputed.
            TurnManager.Instance.RefreshAllTilesConsumption(true);
            RefreshOutputIndicators();
            return;
        }

        // Filter bindings down to still-valid candidates
        boundConsumers = boundConsumers.Where(c => c != null && candidates.Contains(c)).ToList();

        // Advance start index based on current bound head
        int start;
        if (boundConsumers.Count > 0)
        {
            // e.g. candidates [A,B,C], cap 1, bound [B] gives start 2 and binds C. The next call
            // wraps to A. If the head is not found, FindIndex returns -1 and start becomes 0.
            start = (candidates.FindIndex(c => c == boundConsumers[0]) + 1) % candidates.Count;
        }
        else
        {
            start = 0;
        }

        // Fill up to maxConsumers slots starting at the new head
        int count = Mathf.Min(maxConsumers, candidates.Count);
        boundConsumers.Clear();
        for (int i = 0; i < count; i++)
        {
            int idx = (start + i) % candidates.Count;
            boundConsumers.Add(candidates[idx]);
        }

        currentConsumerIndex = start;
        Debug.Log($"[{name}] Bound -> {string.Join(", ", boundConsumers.Select(b => b.name))}");

        TurnManager.Instance.RefreshAllTilesConsumption(true);
        RefreshOutputIndicators();
    }

    // ---------- Curse ----------

    public override void OnCursed()
    {
        Debug.Log("ResourceBuilding OnCursed");

        if (tileNode == null)
            return;

        // Set before the empowered check, so the tile stays cursed even when an artefact shields
        // it.
        tileNode.state = TileState.Cursed;

        var ctx = ArtifactManager.Instance.BuildContext();

        // Artifact Empowered shield overrides the cursed shut-down: behave
        // like OnEmpowered (1 -> 2 slots, keep bindings, restore consumption)
        // instead of zeroing everything out.
        if (tileNode.IsEmpoweredLike(ctx))
        {
            TurnManager.Instance.RefreshAllTilesConsumption(false);
            RefreshOutputIndicators();
            return;
        }

        // Bindings are cleared before neighbours refresh, so they see the link as gone.
        boundConsumers.Clear();
        ResetInboundConnexion();
        UpdateProductionState(false);

        // Tell downstream consumers that this link is broken
        RefreshBoundConnectionsAround(tileNode);

        // Penalty cascade: production stop propagates through the grid
        TurnManager.Instance.RefreshAllTilesConsumption(false);
    }

    // ---------- Helpers ----------

    private List<BuildingBase> GetPossibleConsumers(List<TileNode> neighbors)
    {
        // Houses always qualify. Resource buildings qualify only if an input matches one of this
        // building's outputs. Order follows neighbors, and duplicates are not removed here.
        var result = new List<BuildingBase>();

        var ctx = ArtifactManager.Instance.BuildContext();

        foreach (var neighbor in neighbors)
        {
            if (neighbor.buildingGameObject == null)
                continue;

            var building = neighbor.buildingGameObject.GetComponent<BuildingBase>();
            if (building == null || building == this)
                continue;

            if (building.tileNode != null &&
                building.tileNode.state == TileState.Cursed &&
                !building.tileNode.IsEmpoweredLike(ctx))
                continue; // cursed consumers are skipped unless a neighboring artefact shields them

            if (building is HouseBuilding)
            {
                result.Add(building);
                continue;
            }

            if (building is ResourceBuilding resourceB)
            {
                if (resourceB.buildingData?.inputResources == null)
                    continue;

                if (buildingData?.outputResources != null &&
                    resourceB.buildingData.inputResources.Any(req =>
                        buildingData.outputResources.Contains(req)))
                {
                    result.Add(building);
                }
            }
        }

        return result;
    }

    // No side effects here - pure query.
    public bool ProvidesOutputTo(BuildingBase consumer)
    {
        // False while not producing, even if bound, so consumers lose this input as soon as
        // production stops.
        return isProducing && consumer != null && boundConsumers.Contains(consumer);
    }

    /// <summary>
    /// Non-resource consumers such as houses rank 0. e.g. a consumer outputting levels 1 and 3
    /// ranks 3.
    /// </summary>
    private int GetConsumerPriority(BuildingBase consumer)
    {
        if (consumer == null)
            return 0;

        if (consumer is ResourceBuilding rb)
        {
            if (rb.buildingData?.outputResources == null || rb.buildingData.outputResources.Length == 0)
                return 0;

            // Priority = highest output level of this consuming resource building
            return rb.buildingData.outputResources.Max(r => r.ResourceLevel);
        }

        return 0;
    }
}
