/// <summary>
/// Multiplies the adjacent-cursed multiplier by data.value, so several such artifacts compound.
/// </summary>
public class HouseAdjacentCursedBonusEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseAdjacentCursedBonusMultiplier *= data.value;
    }
}
