/// <summary>
/// Multiplies the empty-deck income multiplier by data.value, so several such artifacts compound.
/// </summary>
public class HouseIncomeIfDeckEmptyEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseIncomeIfDeckEmptyMultiplier *= data.value;
    }
}
