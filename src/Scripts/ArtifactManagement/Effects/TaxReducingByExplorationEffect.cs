/// <summary>
/// Stores the per-step tax reduction and its cap from the asset, with each step fixed at ten
/// revealed tiles.
/// </summary>
public class TaxReducingByExplorationEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.taxReductionPerRevealedTile = data.value;
        ctx.taxReductionPerRevealedTileMax = data.maxValue;
        ctx.revealTilesPerTaxStep = 10;
    }
}
