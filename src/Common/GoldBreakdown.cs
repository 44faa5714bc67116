/*
 * Records how one gold income figure was built: base gold and gold per resource level, a float
 * multiplier for each bonus condition, the artifacts used, and the final whole-number income.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct GoldBreakdown
{
    /// <summary>
    /// In a default-constructed struct this list is null until one is assigned.
    /// </summary>
    public List<ArtifactId> usedArtifacts;
    public int baseIncome;
    public int resourceLevel1Gold;
    public int resourceLevel2Gold;
    public int resourceLevel3Gold;
    public int resourceLevel4Gold;
    /// <summary>
    /// Floats in a new struct start at zero, not one, so an unset multiplier reads as zero.
    /// </summary>
    public float empowerMultiplier;
    public float adjacentWaterMultiplier;
    public float adjacentEmpowerMultiplier;
    public float adjacentCursedMultiplier;
    public float fullySurroundedMultiplier;
    public float notAdjacentToHouseMultiplier;
    public float notOnPlainMultiplier;
    public float houseOnSameLineMultiplier;
    public float houseOnBestRowMultiplier;
    public float adjacentWaterForestMultiplier;
    public float builtAfterTurn3Multiplier;
    public float deckIsEmptyMultiplier;
    public float fullDiscardMultiplier;
    public float noFrozenMultiplier;
    public float resourceLevel1Multiplier;
    public float resourceLevel2Multiplier;
    public float resourceLevel3Multiplier;
    public float resourceLevel4Multiplier;

    public float houseIncomeBonusFromExploration;

    public int finalGoldIncome;
}
