/// <summary>
/// Stores the per-card discard tax reduction and its maximum from the asset, overwriting any
/// earlier values.
/// </summary>
public class TaxReductionByDiscardEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.taxReductionPerDiscardPerCard = data.value;
        ctx.taxReductionPerDiscardMax = data.maxValue;
    }
}
