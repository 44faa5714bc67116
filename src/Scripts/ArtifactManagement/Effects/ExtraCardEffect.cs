/// <summary>
/// Copies data.booleanValue into the context's per-turn extra-draw flag, overwriting any earlier
/// value.
/// </summary>
public class ExtraCardEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.extraDrawPerTurn = data.booleanValue;
    }
}
