/*
 * Swaps the type and state of two revealed tiles that have no building. The first valid click
 * highlights a tile, and the second calls Execute. Execute repaints both tiles, refreshes
 * consumption and reports to ActionManager. Cancel clears both picks and the highlight.
 */
using UnityEngine;

// Map action: swaps the type and state of two revealed tiles without a building
public class MoveTile : ICommand
{
    private TileNode first;
    private TileNode second;

    // MapClickHandler, in ActionMoveTile
    public void OnTileClicked(TileNode node)
    {
        // Clicking the first tile again does nothing, so a tile is never swapped with itself.
        if (node.isHidden || node.buildingGameObject != null || node == first) return;

        if (first == null)
        {
            first = node;
            MapManager.Instance.tilemap.SetColor(node.cellPosition, MapManager.Instance.highlightColor);
            Debug.Log($"[MoveTile] First tile {node.cellPosition}");
            return;
        }
        second = node;
        Execute();
    }

    public void Execute()
    {
        if (first == null || second == null) return;

        (first.tileType, second.tileType) = (second.tileType, first.tileType);
        (first.state, second.state) = (second.state, first.state);
        // PaintTile also retints each node, so the swapped states show at once.
        MapManager.Instance.PaintTile(first.tileType, first.cellPosition);
        MapManager.Instance.PaintTile(second.tileType, second.cellPosition);
        TurnManager.Instance.RefreshAllTilesConsumption(true);
        Debug.Log($"[MoveTile] Swapped {first.cellPosition} and {second.cellPosition}");

        ActionManager.Instance.ConfirmCommandExecuted(this);
    }

    public void Cancel()
    {
        first = null;
        second = null;
        MapManager.Instance.ClearHighlight();
    }
}
