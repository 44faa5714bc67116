/*
 * Holds one map cell and answers neighbour questions over the neighbour list that
 * MapManager.UpdateGraph fills, so each check sees at most six adjacent nodes. Production is
 * handed to the BuildingBase on the tile's building.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A cell of the hex map, with its building and its neighbours (filled by MapManager.UpdateGraph)
public class TileNode
{
    public Vector3Int cellPosition;
    public Vector3 position; // world centre of the cell
    public TileType tileType;
    public TileState state = TileState.Idle;
    public bool isHidden;
    public GameObject buildingGameObject;
    public List<TileNode> neighbors = new List<TileNode>();

    public void ProductionCalculationAndDisplay()
    {
        // A tile without a building has no GameObject to ask, so this throws there.
        buildingGameObject.GetComponent<BuildingBase>().ProductionCalculationAndDisplay(neighbors);
    }

    public bool IsEmpoweredLike(ArtifactContext ctx)
    {
        // A cursed tile counts as empowered only when the artifact context's flag is set.
        return state == TileState.Empowered || (state == TileState.Cursed && ctx.gameplayCursedActAsEmpowered);
    }

    public bool IsAdjacentToWater() => neighbors.Any(n => n.tileType == TileType.Water);

    public bool IsAdjacentToEmpower() => neighbors.Any(n => n.state == TileState.Empowered);

    public bool IsAdjacentToCurse() => neighbors.Any(n => n.state == TileState.Cursed);

    public bool IsAdjacentToHouse() => neighbors.Any(n => n.buildingGameObject != null && n.buildingGameObject.GetComponent<HouseBuilding>() != null);

    /// <summary>
    /// Counts neighbours that hold any building; a count of 0 is always met.
    /// </summary>
    public bool IsAdjacentToXBuildings(int count) => neighbors.Count(n => n.buildingGameObject != null) >= count;

    /// <summary>
    /// Each listed type needs a neighbour with exactly that type, compared with == rather than as
    /// flags; an empty list gives true.
    /// </summary>
    public bool IsAdjacentToAllTileTypes(params TileType[] types) => types.All(t => neighbors.Any(n => n.tileType == t));
}
