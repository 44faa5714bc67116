/// <summary>
/// Multiplies the adjacent-empowered multiplier by data.value, so several such artifacts compound.
/// </summary>
public class HouseAdjacentEmpowerBonusEffect : IArtifactEffect {
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseAdjacentEmpowerBonusMultiplier *=data.value;
    }
}
