using System.Collections.Generic;

/// <summary>
/// GameManager.Instance must exist when this is constructed, since base income is read then.
/// Multipliers start at 1 so that no artifacts means no change, and effects compose by multiplying:
/// 1.5 and 2 give 3. Chances and reductions start at 0, and a step size of 0 means no reveal effect
/// has set one.
/// </summary>
public class ArtifactContext
{
    // Multiplicateurs & bonus génériques
    public float baseHouseIncome = GameManager.Instance.baseIncome;

    public float resourceLevel1Multiplier = 1f;
    public float resourceLevel2Multiplier = 1f;
    public float resourceLevel3Multiplier = 1f;
    public float resourceLevel4Multiplier = 1f;
    public float houseAdjacentWaterBonusMultiplier = 1f;
    public float houseAdjacentEmpowerBonusMultiplier = 1f;
    public float houseAdjacentCursedBonusMultiplier = 1f;
    public float houseFullySurroundedBonusMultiplier = 1f;
    public float houseNotAdjacentToHouseBonusMultiplier = 1f;
    public float houseNotOnPlainBonusMultiplier = 1f;
    public float houseOnSameLineMultiplier = 1f;
    public float houseAdjacentWaterForestMultiplier = 1f;
    public float houseBestRowIncomeBonusMultiplier = 1f;
    public float houseBuiltAfterTurn3BonusMultiplier = 1f;
    public float houseIncomeIfDeckEmptyMultiplier = 1f;
    public float houseFullDiscardMultiplier = 1f;
    public float houseNoFrozenMultiplier = 1f;
    public List<ArtifactData> usedArtifacts;
    
    // --------------------------------------
    // Actions & choix de mouvements
    // --------------------------------------
    public float actionMoveFreeChanceMultiplier = 0f;
    public float actionRerollFreeChanceMultiplier = 0f;
    public bool gameplayCursedActAsEmpowered = false;
    
    // -----------------------------
    // Main de cartes / pioche
    // -----------------------------
    // +1 carte à chaque tour de jeu
    public bool extraDrawPerTurn = false;
    // +1 carte supplémentaire si aucune défausse ce tour
    public bool extraDrawNoDiscardPerTurn = false;

    // --------------------------------------
    // Taxe : options dynamiques
    // --------------------------------------

    // Chaque carte défaussée (sans rotation) réduit la taxe de X
    public float taxReductionPerDiscardPerCard = 0f;   // ex: 0.5f (0,5 or / carte défaussée)
    public float taxReductionPerDiscardMax = 0f;       // ex: 10f (max -10 or)

    // Chaque salle révélée réduit la taxe de X
    public float taxReductionPerRevealedTile = 0f;     // ex: 0.25f
    public float taxReductionPerRevealedTileMax = 0f;  // ex: 15f
    public int revealTilesPerTaxStep = 0;              //Ex: 10 pour appliquer l'effet sur chaque palier de 10 tuiles décoovertes 

    // --------------------------------------
    // Revenus des maisons : options dynamiques
    // --------------------------------------

    // Chaque salle révélée augmente le revenu des maisons de X
    public float houseIncomePerRevealStep = 0f;     // ex: 0.1f
    public float houseIncomePerRevealStepMax = 0;
    public int revealTilesPerHouseIncomeStep = 0;   //Ex: 20 pour appliquer l'effet sur chaque palier de 20 tuiles décoovertes 
    public float taxFlatReductionFromArtifacts = 0;
}
