/// <summary>
/// Copies data.booleanValue into the flag that makes cursed tiles act as empowered.
/// </summary>
public class GameplayCursedActAsEmpowerEffect : IArtifactEffect
{
    public void Apply(ArtifactData data, ArtifactContext ctx)
    {
        ctx.gameplayCursedActAsEmpowered = data.booleanValue;
    }
}
