/*
 * Changes one revealed, unbuilt tile to a chosen type in two steps. A click picks and highlights
 * the tile and opens RerollTilesUI at it; the UI then sets the type and runs Execute. Execute does
 * nothing until both the tile and the type are set.
 */
using UnityEngine;

// Map action: gives a revealed tile without a building a new type, chosen in RerollTilesUI
public class RerollTile : ICommand
{
    private TileNode target;
    private TileType targetType = TileType.None;

    // MapClickHandler, in ActionReroll
    public void OnTileClicked(TileNode node)
    {
        if (node.isHidden || node.buildingGameObject != null) return;

        // A later click replaces the target. The old highlight is cleared first, so only one tile
        // stays highlighted.
        target = node;
        MapManager.Instance.ClearHighlight();
        MapManager.Instance.tilemap.SetColor(node.cellPosition, MapManager.Instance.highlightColor);
        Debug.Log($"[RerollTile] Tile {node.cellPosition}");
        RerollTilesUI.Instance.ShowAtWorldPosition(node.position, node);
    }

    // RerollTilesUI, before it executes the command
    public void SetTargetType(TileType type)
    {
        targetType = type;
    }

    public void Execute()
    {
        if (target == null || targetType == TileType.None) return;

        // Only the type changes, through PaintTile, which also updates the node; the tile's state
        // is kept.
        MapManager.Instance.PaintTile(targetType, target.cellPosition);
        TurnManager.Instance.RefreshAllTilesConsumption(true);
        Debug.Log($"[RerollTile] {target.cellPosition} -> {targetType}");

        ActionManager.Instance.ConfirmCommandExecuted(this);
    }

    public void Cancel()
    {
        target = null;
        targetType = TileType.None;
        RerollTilesUI.Instance.Hide();
        MapManager.Instance.ClearHighlight();
    }
}
