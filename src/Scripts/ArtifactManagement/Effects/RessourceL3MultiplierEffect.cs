/// <summary>
/// Multiplies the level-3 resource multiplier by data.value; for example, 1 × 1.5 gives 1.5.
/// </summary>
public class RessourceL3MultiplierEffect : IArtifactEffect {
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.resourceLevel3Multiplier *= data.value;
    }
}
