/// <summary>
/// Multiplies the level-1 resource multiplier by data.value; for example, 1 × 1.5 gives 1.5.
/// </summary>
public class RessourceL1MultiplierEffect : IArtifactEffect {
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.resourceLevel1Multiplier *= data.value;
    }
}
