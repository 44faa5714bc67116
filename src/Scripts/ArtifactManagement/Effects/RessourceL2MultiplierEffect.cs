/// <summary>
/// Multiplies the level-2 resource multiplier by data.value; for example, 1 × 1.5 gives 1.5.
/// </summary>
public class RessourceL2MultiplierEffect : IArtifactEffect {
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.resourceLevel2Multiplier *= data.value;
    }
}
