/// <summary>
/// Multiplies the built-after-turn-3 multiplier by data.value, so several such artifacts compound.
/// </summary>
public class HouseBuiltAfterTurn3BonusEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseBuiltAfterTurn3BonusMultiplier *= data.value;
    }
}
