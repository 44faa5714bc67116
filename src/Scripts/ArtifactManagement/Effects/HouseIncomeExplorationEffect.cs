/// <summary>
/// Stores the per-step house income and its cap from the asset, with the step size fixed at 20
/// revealed tiles.
/// </summary>
public class HouseIncomeExplorationEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.houseIncomePerRevealStep = data.value;
        ctx.houseIncomePerRevealStepMax = data.maxValue;
        ctx.revealTilesPerHouseIncomeStep = 20;
    }
}
