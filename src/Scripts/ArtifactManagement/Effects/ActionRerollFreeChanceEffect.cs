/// <summary>
/// Sets the reroll free-chance field to data.value, replacing any earlier value.
/// </summary>
public class ActionRerollFreeChanceEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.actionRerollFreeChanceMultiplier = data.value;
    }
}
