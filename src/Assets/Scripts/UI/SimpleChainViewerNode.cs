/*
 * One outer slot of the chain viewer. It shows a resource or building on its button and, when
 * clicked, re-centres the SimpleChainViewer on that item. Its setup mirrors the main node but has
 * no neighbour marker, and the level label for processed resources also carries the gold gain. The
 * node keeps the data in a public field and binds the button click to the same value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SimpleChainViewerNode : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject text;
    public GameObject image;
    public GameObject button;
    public GameObject level;

    /// <summary>
    /// The last item passed to SetUp. The click listener captures this same value.
    /// </summary>
    public object nodeData;

    public GameObject SimpleChainViewer;
    public Sprite resourceBackground;

    public void SetUp(object nodeData)
    {
        this.nodeData = nodeData;

        
        image.SetActive(false);
        level.SetActive(false);

        ResourceData resourceCastType = nodeData as ResourceData;
        if (resourceCastType != null)
        {
            button.GetComponent<Image>().sprite = resourceBackground;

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
                // For a level-2 resource with goldGain 5, the label reads "2* (5G)".
                level.GetComponent<TextMeshProUGUI>().text = resourceCastType.ResourceLevel.ToString() + @"* (" + resourceCastType.goldGain.ToString()  + @"G)";
            }
        }

        BuildingData castType = nodeData as BuildingData;
        if (castType != null)
        {
            // Background
            if (castType.CountAllowedTileTypes() == 1)
            {
                button.GetComponent<Image>().sprite = TileDatabase.Instance.tilesSprites[castType.allowedTileTypes];
            }
            else
            {
                button.GetComponent<Image>().sprite = TileDatabase.Instance.tilesSprites[TileType.All];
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

        // Old listeners are cleared first because SetUp runs again on every re-centre. Without
        // this, a single click would fire every earlier binding.
        button.GetComponent<Button>().onClick.RemoveAllListeners();
        
        button.GetComponent<Button>().onClick.AddListener(() => OnButtonClick(nodeData));
    }

    void OnButtonClick(object node)
    {
        Debug.Log("OnButtonClick");
        // Calling SetUp on the viewer rebuilds all five slots, including this one, around the
        // clicked item.
        SimpleChainViewer.GetComponent<SimpleChainViewer>().SetUp(node);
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
