/*
 * Card asset wrapping one resource BuildingData. Its colour is fixed, and its name, icon,
 * description and building all come from that data.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Cards/Building Resource")]
public class CardBuildingResource : CardBase
{
    public BuildingData buildingData;

    /// <summary>
    /// Each getter below dereferences buildingData, so it must be set here or in the inspector
    /// first.
    /// </summary>
    public void Init(BuildingData _buildingData)
    {
        buildingData = _buildingData;
    }

    void OnEnable()
    {
        cardType = CardType.BuildingResource;
    }

    public override Color GetBackgroundColor()
    {
        return Constants.COLOR_RESOURCE_BUILDING;
    }

    public override string GetName()
    {
        return buildingData.buildingName;
    }

    public override Sprite GetIcon()
    {
        return buildingData.buildingIcon;
    }
    
    public override BuildingData GetBuildingData()
    {
        return buildingData;
    }

    public override string GetDescription()
    {
        return buildingData.description;
    }
}
