/*
 * Maps each ArtifactId to one shared IArtifactEffect instance, built once when the class is first
 * used. Every ArtifactData with the same id receives the same effect object. The effects shown
 * hold no fields and read all their numbers from the ArtifactData passed to Apply, so sharing one
 * instance per id is enough. Lookups come through the Effect property on ArtifactData each time it
 * is read.
 */
using System.Collections.Generic;

public static class ArtifactEffectFactory
{
    /// <summary>
    /// A new ArtifactId needs an entry here before any asset using that id can have its effect
    /// applied.
    /// </summary>
    private static Dictionary<ArtifactId, IArtifactEffect> map = new Dictionary<ArtifactId, IArtifactEffect>
    {
        { ArtifactId.HouseBaseIncome, new HouseBaseIncomeEffect() },
        { ArtifactId.ResourceL1Multiplier, new RessourceL1MultiplierEffect() },
        { ArtifactId.ResourceL2Multiplier, new RessourceL2MultiplierEffect() },
        { ArtifactId.ResourceL3Multiplier, new RessourceL3MultiplierEffect() },
        { ArtifactId.ResourceL4Multiplier, new RessourceL4MultiplierEffect() },
        { ArtifactId.HouseAdjacentWater, new HouseAdjacentWaterBonusEffect() },
        { ArtifactId.HouseAdjacentEmpower, new HouseAdjacentEmpowerBonusEffect() },
        { ArtifactId.HouseAdjacentCursed, new HouseAdjacentCursedBonusEffect() },
        { ArtifactId.HouseFullySurrounded, new HouseFullySurroundedBonusEffect() },
        { ArtifactId.HouseNotAdjacentToHouse, new HouseNotAdjacentToHouseBonusEffect() },
        { ArtifactId.HouseNotOnPlain, new HouseNotOnPlainBonusEffect() },
        { ArtifactId.HouseDeckEmpty, new HouseIncomeIfDeckEmptyEffect() },
        { ArtifactId.HouseBuiltAfterTurn3, new HouseBuiltAfterTurn3BonusEffect() },
        { ArtifactId.HouseFullDiscard, new HouseFullDiscardBonusEffect() },
        { ArtifactId.HouseNoFrozen, new HouseNoFrozenBonusEffect() },
        { ArtifactId.ActionMoveFreeChance, new ActionMoveFreeChanceEffect() },
        { ArtifactId.ActionRerollFreeChance, new ActionRerollFreeChanceEffect() },
        { ArtifactId.GameplayCursedActAsEmpowered, new GameplayCursedActAsEmpowerEffect() },
        { ArtifactId.HouseSameLine, new HouseSameLineEffect() },
        { ArtifactId.HousesAdjacentWaterForest, new HousesAdjacentWaterForestEffect() },
        { ArtifactId.ExtraDrawPerTurn, new ExtraCardEffect() },
        { ArtifactId.ExtraDrawIfNoDiscard, new ExtraCardNoDiscardEffect() },
        { ArtifactId.TaxFlatReduction, new TaxGlobalReduction() },
        { ArtifactId.TaxPerDiscard, new TaxReductionByDiscardEffect() },
        { ArtifactId.TaxPerReveal, new TaxReducingByExplorationEffect() },
        { ArtifactId.HouseBestRow, new HouseBestRowBonusEffect() },
        { ArtifactId.HouseExploreIncome, new HouseIncomeExplorationEffect() },
    };

    /// <summary>
    /// Indexing a Dictionary throws KeyNotFoundException for an id with no entry rather than
    /// returning null.
    /// </summary>
    public static IArtifactEffect Get(ArtifactId id)
    {
        return map[id];
    }
}
