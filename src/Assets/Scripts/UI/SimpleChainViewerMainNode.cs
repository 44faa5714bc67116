/*
 * Fills the central node of the chain viewer from a BuildingData or a ResourceData. The icon,
 * neighbour and level children are hidden first and re-enabled only when the data has something
 * for them. Buildings get a tile-sprite background, an optional neighbour tile marker and their
 * name. Resources get the fixed resource background, their name and, unless they are raw, a level
 * label. The name text is turned on at pointer enter and off at exit.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SimpleChainViewerMainNode : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject text;
    public GameObject image;
    public GameObject level;
    public GameObject neighbor;
    public Sprite resourceBackground;

    public void SetUp(object nodeData)
    {
        image.SetActive(false);
        neighbor.SetActive(false);
        level.SetActive(false);

        BuildingData castType = nodeData as BuildingData;
        if (castType != null)
        {
            // Background
            if (castType.CountAllowedTileTypes() == 1)
            {
                // A single allowed tile type is used directly as the key into the sprite table;
                // any other count falls back to the TileType.All sprite.
                GetComponent<Image>().sprite = TileDatabase.Instance.tilesSprites[castType.allowedTileTypes];
            }
            else
            {
                GetComponent<Image>().sprite = TileDatabase.Instance.tilesSprites[TileType.All];
            }

            // Neighbor tile type
            if (castType.CountRequiredNeighborTileType() == 1)
            {
                neighbor.SetActive(true);
                // The neighbour marker appears only when exactly one neighbour tile type is
                // required.
                neighbor.GetComponent<Image>().sprite = TileDatabase.Instance.tilesSprites[castType.requiredNeighborTileType];
            }
            

            // Structure
            if (castType.buildingIcon != null)
            {
                image.SetActive(true);
                image.GetComponent<Image>().sprite = castType.buildingIcon;
            }

            // Text
            text.GetComponent<TextMeshProUGUI>().text = castType.buildingName;
        }

        ResourceData resourceCastType = nodeData as ResourceData;
        if (resourceCastType != null)
        {
            // Resources always use the serialized background sprite instead of a tile sprite.
            GetComponent<Image>().sprite = resourceBackground;

            // Structure
            if (resourceCastType.resourceIcon != null)
            {
                image.SetActive(true);
                image.GetComponent<Image>().sprite = resourceCastType.resourceIcon;
            }

            // Text
            text.GetComponent<TextMeshProUGUI>().text = resourceCastType.resourceName;

            // Level
            if (!resourceCastType.rawMaterial) {
                level.SetActive(true);
                // A level-2 processed resource reads "2*". Raw materials show no level.
                level.GetComponent<TextMeshProUGUI>().text = resourceCastType.ResourceLevel.ToString() + "*";
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        text.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        text.SetActive(false);
    }

}
