/// <summary>
/// Multiplies the no-frozen multiplier by data.value, so several such artifacts compound.
/// </summary>
public class HouseNoFrozenBonusEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseNoFrozenMultiplier *= data.value;
    }
}
