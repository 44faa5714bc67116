/*
 * Holds one artifact's designer-set data as a ScriptableObject asset; its effect is looked up by
 * id on every access rather than stored in the asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Artifact Data", menuName = "Data/ArtifactData")]
public class ArtifactData : ScriptableObject
{
    [Header("UI")]
    public ArtifactId id;
    public string displayName;
    public string description;
    
    [Header("GamePlay")]
    public float value;
    public float maxValue;
    public bool booleanValue;
    
    [Header("Effect from factory")]
    public IArtifactEffect Effect => ArtifactEffectFactory.Get(id);
    
    [Header("Rarity")]
    public int rarity = 1;
}
