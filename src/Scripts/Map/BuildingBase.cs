using System.Collections.Generic;
using UnityEngine;

// Base of the buildings placed on the map (ResourceBuilding, HouseBuilding)
public abstract class BuildingBase : MonoBehaviour
{
    [Header("Placement")]
    public TileNode tileNode;
    public BuildingData buildingData;
    public int PlacedOnTurn { get; private set; } // calendar turn number (1-based)

    [Header("Inbound")]
    [SerializeField] private List<ResourceBuilding> inboundProducers = new List<ResourceBuilding>(); // producers bound to it, producing or not

    public abstract void ProductionCalculationAndDisplay(List<TileNode> neighbors);

    public virtual void OnPostSpawn() { }

    public virtual void OnEmpowered() { }

    public virtual void OnCursed() { }

    public void ResetInboundConnexion()
    {
        inboundProducers.Clear();
    }

    public void ActivateInboundConnexion(ResourceBuilding producer)
    {
        // A producer is kept once, however often it activates the connection.
        if (!inboundProducers.Contains(producer))
            inboundProducers.Add(producer);
    }

    // Recomputes the production of the buildings around that node
    public void RefreshBoundConnectionsAround(TileNode node)
    {
        // A null node does nothing; below, neighbours without a building are skipped.
        if (node == null) return;
        foreach (var neighbor in node.neighbors)
        {
            if (neighbor.buildingGameObject != null)
                neighbor.ProductionCalculationAndDisplay();
        }
    }

    public static BuildingBase Spawn(Vector3Int cell, BuildingData bd, TileNode node)
    {
        GameObject go = Instantiate(bd.buildingPrefab, MapManager.Instance.tilemap.GetCellCenterWorld(cell), Quaternion.identity, MapManager.Instance.transform);
        go.name = bd.buildingName;

        // The prefab must carry a BuildingBase component, or GetComponent gives null and the next
        // line throws.
        BuildingBase building = go.GetComponent<BuildingBase>();
        building.buildingData = bd;
        building.tileNode = node;
        // One past the turn counter, so a building placed while currentNumberTurn is 0 records
        // turn 1.
        building.PlacedOnTurn = TurnManager.Instance.currentNumberTurn + 1;
        node.buildingGameObject = go;

        // Cursed wins over Empowered; both hooks run with buildingData and tileNode already set,
        // and before OnPostSpawn.
        if (node.state == TileState.Cursed) building.OnCursed();
        else if (node.state == TileState.Empowered) building.OnEmpowered();
        building.OnPostSpawn();

        // The building is registered only after its hooks have run.
        TurnManager.Instance.RegisterBuiltThisYear(building);
        Debug.Log($"[BuildingBase] {bd.buildingName} built at {cell} (turn {building.PlacedOnTurn})");
        return building;
    }
}
