/// <summary>
/// Multiplies the level-4 resource multiplier by data.value; for example, 1 × 1.5 gives 1.5.
/// </summary>
public class RessourceL4MultiplierEffect : IArtifactEffect {
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.resourceLevel4Multiplier *= data.value;
    }
}
