using UnityEngine;
using UnityEngine.EventSystems;

// Reads the clicks on the map: builds the selected card, or hands the tile to the current map action
public class MapClickHandler : MonoBehaviour
{
    public static MapClickHandler Instance { get; private set; }

    public CardUI cardSelected; // set by CardUI

    private Vector3 mouseDownPosition;
    private (int year, int turn) carouselBuiltOn = (-1, -1); // one carousel card a turn

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void Update()
    {
        GameState state = GameManager.Instance.gameState;

        // A right click (or leaving Idle) drops the selected card
        if (cardSelected != null && (Input.GetMouseButtonDown(1) || state != GameState.Idle))
            DropCard();

        if (Input.GetMouseButtonDown(0))
            mouseDownPosition = Input.mousePosition;

        // A click, not a camera drag, and not over the UI
        if (!Input.GetMouseButtonUp(0)) return;
        Vector3 moved = Input.mousePosition - mouseDownPosition;
        if (Mathf.Abs(moved.x) + Mathf.Abs(moved.y) > 10f) return;
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) return;

        Vector3Int cell = MapManager.Instance.tilemap.WorldToCell(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        if (!MapManager.Instance.graph.TryGetValue(cell, out TileNode node)) return;

        ICommand command = ActionManager.Instance.CurrentCommand;
        if (state == GameState.ActionMoveTile && command is MoveTile moveTile)
            moveTile.OnTileClicked(node);
        else if (state == GameState.ActionReroll && command is RerollTile rerollTile)
            rerollTile.OnTileClicked(node);
        else if (state == GameState.Idle && cardSelected != null)
            TryBuild(node);
    }

    private void TryBuild(TileNode node)
    {
        CardUI card = cardSelected;
        BuildingData bd = card.Card.GetBuildingData();
        var turn = (TurnManager.Instance.year, TurnManager.Instance.currentNumberTurn);

        if (!MapManager.Instance.CanPlaceHere(bd, node)) return;
        if (card.isCarouselCard && carouselBuiltOn == turn)
        {
            Debug.Log("[MapClickHandler] A carousel card was already built this turn");
            return;
        }

        BuildingBase.Spawn(node.cellPosition, bd, node);
        MapManager.Instance.RevealAround(node);
        TurnManager.Instance.RefreshAllTilesConsumption(true);
        card.PlayFromCarousel();

        if (CarouselManager.Instance.housesCards.Remove(card))
        {
            Destroy(card.gameObject);
        }
        else if (card.isCarouselCard)
        {
            // Face down until the next turn's reroll fills it again
            carouselBuiltOn = turn;
            card.Unfreeze();
            card.ShowFaceDown();
        }

        DropCard();
    }

    private void DropCard()
    {
        cardSelected = null;
        DeckManager.Instance.mousePreviewBuilding.SetActive(false);
        MapManager.Instance.ClearHighlight();
    }
}
