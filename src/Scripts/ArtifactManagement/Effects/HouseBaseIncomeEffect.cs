/// <summary>
/// Adds data.value to the base house income that the context starts from GameManager.
/// </summary>
public class HouseBaseIncomeEffect : IArtifactEffect {
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.baseHouseIncome += data.value;
    }
}
