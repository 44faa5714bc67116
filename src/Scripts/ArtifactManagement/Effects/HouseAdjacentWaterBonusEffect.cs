/// <summary>
/// Multiplies the adjacent-water multiplier by data.value, so several such artifacts compound.
/// </summary>
public class HouseAdjacentWaterBonusEffect : IArtifactEffect {
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseAdjacentWaterBonusMultiplier *= data.value;
    }
}
