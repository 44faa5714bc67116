/// <summary>
/// Sets the move free-chance field to data.value, replacing any earlier value.
/// </summary>
public class ActionMoveFreeChanceEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.actionMoveFreeChanceMultiplier = data.value;
    }
}
