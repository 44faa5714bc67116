/*
 * Singleton panel that shows details for the card passed to Generate. Each call first hides the
 * info container, the chain viewer and the main-node slot, then fills them according to the card's
 * runtime type. Resource building cards get a title, colours and a SimpleChainViewer built from
 * their BuildingData. House cards get a title, colours and an icon. A card of neither type leaves
 * everything hidden.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CardDetails : MonoBehaviour
{
    public BuildingData buildingData;
    public CardBase Card;

    public GameObject CardTitleReference;
    public GameObject CardTitleBgReference;
    public GameObject CardDescriptionReference;
    public GameObject SimpleChainViewer;
    public GameObject CardInfoContainer;
    public GameObject mainNodeBuildingOrAction;
    public GameObject mainNodeBuildingOrActionImage;
    public GameObject Description;

    public static CardDetails Instance { get; private set; }

    void Awake()
    {
        // A second instance destroys its own GameObject, so only the first one stays reachable
        // through Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    public void Generate(CardBase Card) {


        // We first hide the containers
        CardInfoContainer.SetActive(false);
        // Hiding everything first stops a previous card's chain or icon from remaining when the
        // new card has none.
        SimpleChainViewer.GetComponent<SimpleChainViewer>().Hide();

        mainNodeBuildingOrAction.SetActive(false);

        // Resource building card
        CardBuildingResource castedCardRessourceBuilding = Card as CardBuildingResource;
        if (castedCardRessourceBuilding != null)
        {
            CardInfoContainer.SetActive(true);

            // Stored in the public field and not cleared for other card types, so it holds the
            // last resource building shown.
            buildingData = castedCardRessourceBuilding.buildingData;
            CardTitleReference.GetComponent<TextMeshProUGUI>().text = buildingData.buildingName;
            SimpleChainViewer.GetComponent<SimpleChainViewer>().SetUp(buildingData);
            CardInfoContainer.GetComponent<Image>().color = Constants.COLOR_RESOURCE_BUILDING;
            CardTitleBgReference.GetComponent<Image>().color = Constants.COLOR_RESOURCE_BUILDING;
        }

        // House building card
        CardBuildingHouse castedCardHouseBuilding = Card as CardBuildingHouse;
        if (castedCardHouseBuilding != null)
        {
            CardInfoContainer.SetActive(true);

            CardTitleReference.GetComponent<TextMeshProUGUI>().text = castedCardHouseBuilding.GetName();
            CardInfoContainer.GetComponent<Image>().color = Constants.COLOR_HOUSE_BUILDING;
            CardTitleBgReference.GetComponent<Image>().color = Constants.COLOR_HOUSE_BUILDING;
            mainNodeBuildingOrActionImage.GetComponent<Image>().sprite = castedCardHouseBuilding.GetIcon();
            mainNodeBuildingOrAction.SetActive(true);
        }

    }

    /// <summary>
    /// Hides only the info container and leaves the fields set by Generate as they are.
    /// </summary>
    public void Close() {
        CardInfoContainer.SetActive(false);
    }
}
