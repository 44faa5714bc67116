/*
 * Asset, creatable from the editor menu, that describes one resource: name, icon, raw-material
 * flag, gold gain and a level of at least 1.
 */
using UnityEngine;


[CreateAssetMenu(menuName = "Data/ResourceData", fileName = "NewResource")]
public class ResourceData: ScriptableObject
{
    public string resourceName;
    public Sprite resourceIcon;

    public bool rawMaterial;

    public int goldGain;

    public int ResourceLevel { get => resourceLevel; }
    [SerializeField]
    [Min(1)]
    private int resourceLevel = 1;
}
