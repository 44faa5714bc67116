/// <summary>
/// Multiplies the same-line multiplier by data.value, so several such artifacts compound.
/// </summary>
public class HouseSameLineEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseOnSameLineMultiplier *= data.value;
    }
}
