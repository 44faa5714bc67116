/// <summary>
/// Multiplies the best-row income multiplier by data.value, so several such artifacts compound.
/// </summary>
public class HouseBestRowBonusEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseBestRowIncomeBonusMultiplier *= data.value;
    }
}
