/*
 * A house on the board works out its gold income from a base amount plus gold from adjacent
 * resource buildings that supply it, scaled by a product of conditional multipliers read from the
 * artifact context. ComputeGoldBreakdown fills a GoldBreakdown, calls
 * ComputeProviderIncomeWithArtifacts for the neighbour resource gold, and records which artifacts
 * took effect so they can be flashed. CalculateAndShowGoldGainCoroutine uses that breakdown to add
 * the gold to the game manager and spawn a floating popup. ProductionCalculationAndDisplay and
 * OnCursed clear and rebuild the visual inbound connections from neighbouring producers. A cursed
 * tile yields no income unless it counts as empowered in the artifact context.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Converters;

public class HouseBuilding : BuildingBase
{
    /// <summary>
    /// Instantiated under the main canvas for the gold popup; the coroutine looks for a
    /// HouseGainGold component on it.
    /// </summary>
    public UnityEngine.GameObject houseGainGoldPrefab;
    // ======= CALCUL =======
    public GoldBreakdown ComputeGoldBreakdown()
    {
        // The context is rebuilt on each call, so every multiplier reflects the artifacts held
        // right now.
        var ctx = ArtifactManager.Instance.BuildContext();
        
        GoldBreakdown b = new GoldBreakdown();
        // The list is created before the early return so callers can always read it. Because &&
        // binds tighter than ||, that return fires when tileNode is null, or when the tile is
        // cursed and not empowered-like; b then keeps its default values.
        b.usedArtifacts = new List<ArtifactId>();
        // Cancel si la maison est sur une tuile Maudite non tenant compte des artefacts
        if (tileNode == null || tileNode.state == TileState.Cursed && !tileNode.IsEmpoweredLike(ctx) ) return b;
        
        // EMPOWER
        b.empowerMultiplier = tileNode.IsEmpoweredLike(ctx) ? 1.2f : 1f;
        
        // BASE INCOME (artefact ou base)
        b.baseIncome = Mathf.RoundToInt(ctx.baseHouseIncome);
        // The flag is set whenever the rounded context base is at least the manager's base value,
        // equality included.
        if (b.baseIncome >= GameManager.Instance.baseIncome) b.usedArtifacts.Add(ArtifactId.HouseBaseIncome);
        
        // These are copied into b before the provider pass because
        // ComputeProviderIncomeWithArtifacts reads the level multipliers and empowerMultiplier
        // from b, not from ctx.
        b.resourceLevel1Multiplier = ctx.resourceLevel1Multiplier;
        b.resourceLevel2Multiplier = ctx.resourceLevel2Multiplier;
        b.resourceLevel3Multiplier = ctx.resourceLevel3Multiplier;
        b.resourceLevel4Multiplier = ctx.resourceLevel4Multiplier;
        ComputeProviderIncomeWithArtifacts(ref b, ctx);

        // ADJACENCES
        b.adjacentWaterMultiplier = tileNode.IsAdjacentToWater() ? ctx.houseAdjacentWaterBonusMultiplier : 1f;
        // Each bonus follows the same pattern: it is 1 when the condition fails and the context
        // value otherwise. Its artifact is flagged only above 1, so a context value of 1 never
        // flashes.
        if (b.adjacentWaterMultiplier > 1f) b.usedArtifacts.Add(ArtifactId.HouseAdjacentWater);
        
        b.adjacentEmpowerMultiplier = tileNode.IsAdjacentToEmpower() ? ctx.houseAdjacentEmpowerBonusMultiplier : 1f;
        if (b.adjacentEmpowerMultiplier > 1f) b.usedArtifacts.Add(ArtifactId.HouseAdjacentEmpower);
        
        b.adjacentCursedMultiplier = tileNode.IsAdjacentToCurse() ? ctx.houseAdjacentCursedBonusMultiplier : 1f;
        if (b.adjacentCursedMultiplier > 1f) b.usedArtifacts.Add(ArtifactId.HouseAdjacentCursed);
        
        b.fullySurroundedMultiplier = tileNode.IsAdjacentToXBuildings(6) ? ctx.houseFullySurroundedBonusMultiplier : 1f;
        if (b.fullySurroundedMultiplier > 1f) b.usedArtifacts.Add(ArtifactId.HouseFullySurrounded);

        // The condition is inverted, so the bonus applies when no neighbouring tile holds a house.
        b.notAdjacentToHouseMultiplier = !tileNode.IsAdjacentToHouse() ? ctx.houseNotAdjacentToHouseBonusMultiplier : 1f;
        if (b.notAdjacentToHouseMultiplier > 1f) b.usedArtifacts.Add(ArtifactId.HouseNotAdjacentToHouse);
        
        b.notOnPlainMultiplier = tileNode.tileType != TileType.Prairie ? ctx.houseNotOnPlainBonusMultiplier : 1f;
        if (b.notOnPlainMultiplier > 1f) b.usedArtifacts.Add(ArtifactId.HouseNotOnPlain);
        
        b.deckIsEmptyMultiplier = DeckManager.Instance.deckCards.Count == 0 ? ctx.houseIncomeIfDeckEmptyMultiplier : 1f;
        if (b.deckIsEmptyMultiplier > 1f) b.usedArtifacts.Add(ArtifactId.HouseDeckEmpty);
        
        // The comparison is by reference, so only other tiles on the same y row count. Unlike the
        // other bonuses, this one never adds an artifact to usedArtifacts.
        b.houseOnSameLineMultiplier =
            MapManager.Instance.graph.Values.Any(n =>
                n != null && n != tileNode &&
                n.buildingGameObject != null &&
                n.buildingGameObject.GetComponent<HouseBuilding>() != null &&
                n.cellPosition.y == tileNode.cellPosition.y) ? ctx.houseOnSameLineMultiplier : 1f;

        // Meilleure ligne (plus de maisons) avec priorité ligne inférieure en cas d’égalité
        var housesOnBoard = MapManager.Instance.graph.Values
            .Where(n => n != null && n.buildingGameObject != null &&
                        n.buildingGameObject.GetComponent<HouseBuilding>() != null)
            .ToList();

        // This house's own tile is included in the list, so while it stands on the board the count
        // is at least 1.
        if (housesOnBoard.Count > 0)
        {
            var byLine = housesOnBoard.GroupBy(n => n.cellPosition.y).ToList();
            // Example: rows y=0 and y=2 hold 2 houses each and y=1 holds 1. maxCount is 2, bestY
            // is 0, and only houses on row 0 get the bonus.
            int maxCount = byLine.Max(g => g.Count());
            // parmi les lignes ayant ce max, prendre la plus basse (plus petit Y)
            float bestY = byLine.Where(g => g.Count() == maxCount).Min(g => g.Key);
            // The check uses a tolerance because bestY is a float compared against the cell
            // coordinate.
            bool isBestRow = Mathf.Approximately(tileNode.cellPosition.y, bestY);

            b.houseOnBestRowMultiplier = isBestRow ? ctx.houseBestRowIncomeBonusMultiplier : 1f;
        }
        else
        {
            b.houseOnBestRowMultiplier = 1f;
        }

        if (b.houseOnBestRowMultiplier > 1f)
            b.usedArtifacts.Add(ArtifactId.HouseBestRow);
        
        
        // Both a forest neighbour and a water neighbour are needed.
        b.adjacentWaterForestMultiplier = tileNode.IsAdjacentToAllTileTypes(TileType.Forest, TileType.Water) ? ctx.houseAdjacentWaterForestMultiplier : 1f;
        if(b.adjacentWaterForestMultiplier > 1f) b.usedArtifacts.Add(ArtifactId.HousesAdjacentWaterForest);
        
        // PlacedOnTurn is read from the HouseBuilding on this tile's building object. The bonus
        // starts with turn 4.
        b.builtAfterTurn3Multiplier = tileNode.buildingGameObject.GetComponent<HouseBuilding>().PlacedOnTurn > 3 ? ctx.houseBuiltAfterTurn3BonusMultiplier : 1f;
        if (b.builtAfterTurn3Multiplier > 1f) b.usedArtifacts.Add(ArtifactId.HouseBuiltAfterTurn3);
        
        // In the Turn state, the discard marks on the current hand are checked. In any other
        // state, the recorded result of the last turn is used.
        if(GameManager.Instance.gameState == GameState.Turn)
            b.fullDiscardMultiplier = DeckManager.Instance.IsEntireHandMarkedForDiscard() ? ctx.houseFullDiscardMultiplier : 1f;
        else
            b.fullDiscardMultiplier = DeckManager.Instance.LastTurnAllHandWasDiscarded ? ctx.houseFullDiscardMultiplier : 1f;
        
        if (b.fullDiscardMultiplier > 1f) b.usedArtifacts.Add(ArtifactId.HouseFullDiscard);

        b.noFrozenMultiplier = CarouselManager.Instance.NoCardsMarkedForFrozen() ? ctx.houseNoFrozenMultiplier : 1f;
        if (b.noFrozenMultiplier > 1f) b.usedArtifacts.Add(ArtifactId.HouseNoFrozen);
        
        // The exploration bonus is used directly as a factor and is flagged only above 1.
        b.houseIncomeBonusFromExploration = TurnManager.Instance.GetHouseIncomeBonusFromRevealedTiles();
        if (b.houseIncomeBonusFromExploration > 1f) b.usedArtifacts.Add(ArtifactId.HouseExploreIncome);

        // Final (multiplicatif)
        float multiplier = b.adjacentWaterMultiplier
                           * b.adjacentEmpowerMultiplier
                           * b.adjacentCursedMultiplier
                           * b.fullySurroundedMultiplier
                           * b.notAdjacentToHouseMultiplier
                           * b.notOnPlainMultiplier
                           * b.deckIsEmptyMultiplier
                           * b.houseOnSameLineMultiplier
                           * b.houseOnBestRowMultiplier
                           * b.adjacentWaterForestMultiplier
                           * b.builtAfterTurn3Multiplier
                           * b.fullDiscardMultiplier
                           * b.noFrozenMultiplier
                           * b.houseIncomeBonusFromExploration
        ;
        float sum = b.baseIncome + b.resourceLevel1Gold + b.resourceLevel2Gold + b.resourceLevel3Gold + b.resourceLevel4Gold;
        float finalValue = sum * multiplier;
        // Unity rounds a .5 fraction to the even integer, so 2.5 becomes 2.
        b.finalGoldIncome = Mathf.RoundToInt(finalValue);

        // The whole breakdown is logged as indented JSON, with enum values written as names.
        Debug.Log(Newtonsoft.Json.JsonConvert.SerializeObject(b, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() //converti les liste en ArtifactId en string pour le json
            }
        }));

        // Runs on every computation, including the one inside the gold coroutine.
        ArtifactManager.Instance.FlashArtifacts(b.usedArtifacts);
        
        return b;
    }
    
    
    // ======= CALCUL =======
    private void ComputeProviderIncomeWithArtifacts(ref GoldBreakdown b, ArtifactContext ctx)
    {     
        // Keeps only neighbours whose building has a ResourceBuilding that is producing and
        // supplies this house.
        var providers = tileNode.neighbors
            .Select(n => n.buildingGameObject?.GetComponent<ResourceBuilding>())
            .Where(rb => rb != null && rb.isProducing && rb.ProvidesOutputTo(this));

        foreach (var rb in providers)
        {
            var bd = rb.buildingData;
            var res = bd?.outputResources;
            // Buildings without data or output resources add nothing.
            if (res == null) continue;

            foreach (var outRes in res)
            {
                if (outRes == null) continue;

                // A level outside 1–4 gets a multiplier of 1. The switch below has no default, so
                // that output's gold is dropped.
                float levelMultiplier = outRes.ResourceLevel switch
                {
                    1 => b.resourceLevel1Multiplier,
                    2 => b.resourceLevel2Multiplier,
                    3 => b.resourceLevel3Multiplier,
                    4 => b.resourceLevel4Multiplier,
                    _ => 1f
                };

                // Each output is rounded separately before it is added. Example: goldGain 3,
                // empower 1.2 and level multiplier 1.5 give 5.4, which rounds to 5.
                int gain = Mathf.RoundToInt(outRes.goldGain * b.empowerMultiplier * levelMultiplier);

                // accumulation par palier (base*tuile)
                switch (outRes.ResourceLevel)
                {
                    case 1: b.resourceLevel1Gold += gain; break;
                    case 2: b.resourceLevel2Gold += gain; break;
                    case 3: b.resourceLevel3Gold += gain; break;
                    case 4: b.resourceLevel4Gold += gain; break;
                }

                if (levelMultiplier > 1f)
                {
                    // utilisés pour le flash UI
                    var art = outRes.ResourceLevel switch
                    {
                        1 => ArtifactId.ResourceL1Multiplier,
                        2 => ArtifactId.ResourceL2Multiplier,
                        3 => ArtifactId.ResourceL3Multiplier,
                        4 => ArtifactId.ResourceL4Multiplier,
                        _ => ArtifactId.None
                    };
                    // Each level artifact is added once, even when several outputs share a level.
                    if (art != ArtifactId.None && !b.usedArtifacts.Contains(art))
                        b.usedArtifacts.Add(art);
                }
            }
        }
    }

    // ======= FX & COULEUR =======
    public override void ProductionCalculationAndDisplay(List<TileNode> neighbors)
    {
        // The context here serves only the empowered check.
        var ctx = ArtifactManager.Instance.BuildContext();
        
        // Cancel si la maison est sur une tuile Maudite non empowerée
        if (tileNode != null && tileNode.state == TileState.Cursed  && !tileNode.IsEmpoweredLike(ctx))
        {
            // Clearing the connections ensures a cursed house shows none.
            ResetInboundConnexion();
            Debug.Log("HouseBuilding Cancel (cursed, no artifact) → " + transform.name);
            return;
        }

        Debug.Log("HouseBuilding Calculation for: " + transform.name);
        // The reset comes before the rebuild, so connections from neighbours that no longer supply
        // the house disappear.
        ResetInboundConnexion();

        foreach (var neighbour in neighbors)
        {
            // Empty neighbour tiles are skipped.
            if (!neighbour.buildingGameObject) continue;

            var rb = neighbour.buildingGameObject.GetComponent<ResourceBuilding>();
            if (rb == null) continue;
            
            // Unlike the gold calculation, this check does not test isProducing, so idle suppliers
            // still show a connection.
            if (rb.ProvidesOutputTo(this))
                ActivateInboundConnexion(rb);
        }
    }
    /// <summary>
    /// Adds this house's income to the game's gold, shows a popup, then waits 2 seconds so a caller
    /// yielding on it can sequence houses one after another.
    /// </summary>
    public IEnumerator CalculateAndShowGoldGainCoroutine()
    {
        Debug.Log($"[House] CalculateAndShowGoldGainCoroutine START for {name}");
        var ctx = ArtifactManager.Instance.BuildContext();
        // Refus si rien n’est posé (null) ou tuile Maudite non empowerée
        if (tileNode == null)
        {
            Debug.Log("[House] tileNode is NULL → no gain");
            yield break;
        }
        // These guards exit before ComputeGoldBreakdown runs, so nothing is logged or flashed for
        // a blocked house.
        if (tileNode.state == TileState.Cursed && !tileNode.IsEmpoweredLike(ctx))
        {
            Debug.Log($"[House] tileNode is CURSED & not empowered → no gain (state={tileNode.state})");
            yield break;
        }
        GoldBreakdown breakdown = ComputeGoldBreakdown();
        Debug.Log($"[House] Breakdown finalGoldIncome = {breakdown.finalGoldIncome}");

        // Zero or negative income ends the coroutine with no gold change and no popup.
        if (breakdown.finalGoldIncome <= 0)
        {
            Debug.Log("[House] finalGoldIncome <= 0 → no gain");
            yield break;
        }

        int gain = breakdown.finalGoldIncome;
        int prevGold = GameManager.Instance.Gold;
        // The gold is added at once, before any animation plays.
        GameManager.Instance.Gold += gain;
        Debug.Log($"[House] GOLD {prevGold} -> {GameManager.Instance.Gold} (gain = {gain})");

        List<HouseGainGold> gainGolds = new();

        if (houseGainGoldPrefab && CanvasManager.Instance && CanvasManager.Instance.MainCanvas)
        {
            // position écran de la maison
            var screenPos = Camera.main.WorldToScreenPoint(transform.position);
            // Screen coordinates are assigned straight to the popup's RectTransform position, and
            // the z value is dropped.
            float anchoredX = screenPos.x;
            float anchoredY = screenPos.y;

            // The popup is parented to the main canvas without keeping its world position.
            var go = Object.Instantiate(houseGainGoldPrefab, CanvasManager.Instance.MainCanvas.transform, false);
            go.GetComponent<RectTransform>().position = new Vector3(anchoredX, anchoredY);

            var gainGold = go.GetComponent<HouseGainGold>();
            if (gainGold != null)
            {
                gainGold.ShowText(gain, null, 1.5f);
                gainGolds.Add(gainGold);
                Debug.Log("[House] Spawned HouseGainGold popup");
            }
            else
            {
                Debug.LogWarning("[House] HouseGainGold component missing on prefab");
            }
        }
        else
        {
            Debug.LogWarning("[House] No popup (houseGainGoldPrefab or CanvasManager/MainCanvas is null)");
        }

        foreach (var gainGold in gainGolds)
        {
            // The rise lasts 2.5 seconds, while the coroutine waits only 2, so the popup may still
            // be moving when it returns.
            gainGold.MoveUpInSeconds(2.5f);
        }

        yield return new WaitForSeconds(2f);
        Debug.Log("[House] CalculateAndShowGoldGainCoroutine END");
    }
    public override void OnCursed()
    {
        // tileNode peut être null, on protège
        if (tileNode == null) return;
        // The tile state is set here, before connections are cleared, so later cursed checks on
        // this tile see the new state.
        tileNode.state = TileState.Cursed;

        // Invalidation instantanée des connexions visuelles (colorés/barrés)
        ResetInboundConnexion();
        // The neighbouring connection visuals are refreshed too, not only the inbound ones.
        RefreshBoundConnectionsAround(tileNode);
    }

    /// True si au moins un fournisseur valide (non cursed) est adjacent.
    public bool HasActiveProviders()
    {
        // Unlike ComputeGoldBreakdown, a cursed tile returns false here even when it is
        // empowered-like.
        if (tileNode == null || tileNode.state == TileState.Cursed) return false;
        // NOTE: la logique exacte est "au moins un voisin produit ET le fournit"
        return tileNode.neighbors
            .Select(n =>
            {
                // Neighbours without a building map to null and are filtered out by the Any check.
                if (!n.buildingGameObject) return null;
                var rb = n.buildingGameObject.GetComponent<ResourceBuilding>();
                return rb;
            })
            .Any(rb => rb != null && rb.isProducing && rb.ProvidesOutputTo(this));
    }
}
