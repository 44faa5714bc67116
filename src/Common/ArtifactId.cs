/*
 * Lists artifact identifiers as an enum with fixed integer values, grouped by what they affect:
 * house income conditions, resource level multipliers, tax reductions, extra draws, free action
 * chances and a cursed tile rule.
 */
using UnityEngine;
public enum ArtifactId
{
    /// <summary>
    /// Zero is the default value of any unset ArtifactId field.
    /// </summary>
    None = 0,
    HouseBaseIncome = 1,
    HouseAdjacentWater = 2,
    HousesAdjacentWaterForest = 3,
    HouseAdjacentEmpower = 4,
    HouseAdjacentCursed = 5,
    HouseFullySurrounded = 6,
    HouseNotAdjacentToHouse = 7,
    HouseNotOnPlain = 8,
    HouseSameLine = 9,
    HouseBestRow = 10,
    HouseBuiltAfterTurn3 = 11,
    HouseDeckEmpty = 12,
    HouseFullDiscard = 13,
    HouseNoFrozen = 14,
    HouseExploreIncome = 15,

    ResourceL1Multiplier = 16,
    ResourceL2Multiplier = 17,
    ResourceL3Multiplier = 18,
    ResourceL4Multiplier = 19,

    TaxFlatReduction = 20,
    TaxPerDiscard = 21,
    TaxPerReveal = 22,

    ExtraDrawPerTurn = 23,
    ExtraDrawIfNoDiscard = 24,

    ActionMoveFreeChance = 25,
    ActionRerollFreeChance = 26,

    GameplayCursedActAsEmpowered = 27,

}
