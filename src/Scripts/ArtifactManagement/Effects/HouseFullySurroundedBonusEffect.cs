/// <summary>
/// Multiplies the fully-surrounded multiplier by data.value, so several such artifacts compound.
/// </summary>
public class HouseFullySurroundedBonusEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseFullySurroundedBonusMultiplier *= data.value;
    }
}
