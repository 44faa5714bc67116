/// <summary>
/// Multiplies the not-on-plain multiplier by data.value, so several such artifacts compound.
/// </summary>
public class HouseNotOnPlainBonusEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseNotOnPlainBonusMultiplier *= data.value;
    }
}
