/// <summary>
/// Adds data.value to the flat tax reduction, so several such artifacts stack additively.
/// </summary>
public class TaxGlobalReduction : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.taxFlatReductionFromArtifacts += data.value;
    }
}
