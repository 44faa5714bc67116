/// <summary>
/// Multiplies the full-discard multiplier by data.value, so several such artifacts compound.
/// </summary>
public class HouseFullDiscardBonusEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseFullDiscardMultiplier *= data.value;
    }
}
