/// <summary>
/// Multiplies the adjacent water-and-forest multiplier by data.value, so several such artifacts
/// compound.
/// </summary>
public class HousesAdjacentWaterForestEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseAdjacentWaterForestMultiplier *= data.value;
    }
}
