/*
 * An artifact effect applies its data to the given artifact context.
 */
using UnityEngine;

public interface IArtifactEffect
{
    void Apply(ArtifactData data, ArtifactContext ctx);
}
