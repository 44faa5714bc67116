/// <summary>
/// Multiplies the not-adjacent-to-house multiplier by data.value, so several such artifacts
/// compound.
/// </summary>
public class HouseNotAdjacentToHouseBonusEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseNotAdjacentToHouseBonusMultiplier *= data.value;
    }
}
