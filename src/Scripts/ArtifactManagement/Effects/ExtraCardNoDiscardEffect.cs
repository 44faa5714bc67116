/// <summary>
/// Copies data.booleanValue into the extra-draw-without-discard flag, overwriting any earlier
/// value.
/// </summary>
public class ExtraCardNoDiscardEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.extraDrawNoDiscardPerTurn = data.booleanValue;
    }
}
