using UnityEngine;
using System.Linq;

[CreateAssetMenu(fileName = "NewBuilding", menuName = "Data/BuildingData")]
public class BuildingData : ScriptableObject
{
    [Header("Building Data")]

    /// <summary>
    /// Name of the building.
    /// </summary>
    public string buildingName;

    /// <summary>
    /// Where this building can be placed :
    /// 0001 Water
    /// 0010 Mountain
    /// 0100 Forest
    /// 1000 Meadow
    /// so for example it can be placed on Water (0001) and Mountain (0010), but not Forest or Meadow? that would be B0011
    /// </summary>
    public TileType allowedTileTypes;

    /// <summary>
    /// What type of tile needs to be neighboring this building placement so this building can function.
    /// </summary>
    public TileType requiredNeighborTileType;

    // Prefab with everything needed
    public GameObject buildingPrefab;
    public Sprite buildingIcon;

    public string description;
    public ResourceData[] inputResources;
    public ResourceData[] outputResources;

    /// <summary>
    /// Counts the flags set in allowedTileTypes from its binary digits; e.g. Water and Mountain,
    /// 0011, give 2.
    /// </summary>
    public int CountAllowedTileTypes()
    {
        string binary = System.Convert.ToString((int)allowedTileTypes, 2);
        return binary.Count(c => c == '1');
    }

    /// <summary>
    /// Same count for requiredNeighborTileType; a single required type gives 1.
    /// </summary>
    public int CountRequiredNeighborTileType()
    {
        string binary = System.Convert.ToString((int)requiredNeighborTileType, 2);
        return binary.Count(c => c == '1');
    }
}
