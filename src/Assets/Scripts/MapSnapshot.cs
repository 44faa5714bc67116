/*
 * Saves and restores the map as plain serializable data. CaptureCurrentMap writes one TileEntry
 * per graph node, storing tile type and state as enum names and the building as a name.
 * ApplyMapSnapshot removes buildings, tiles and graph, then repaints tiles and rebuilds the graph.
 * It then reapplies states, respawns buildings from BuildingDatabase by name, rebuilds the graph
 * once more and finally recomputes tile consumption.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class MapSnapshot
{
    public List<TileEntry> tiles = new();
}

[System.Serializable]
public class TileEntry
{
    public int x, y, z;
    public string tileType;      // Enum->string
    public string tileState;     // Enum->string
    public string buildingName;  // "" si aucun
}

public static class MapSnapshotUtility
{
    // --------- CAPTURE ----------
    public static MapSnapshot CaptureCurrentMap()
    {
        var snap = new MapSnapshot();
        foreach (var kvp in MapManager.Instance.graph)
        {
            var pos = kvp.Key;
            var node = kvp.Value;

            var te = new TileEntry 
            {
                x = pos.x, y = pos.y, z = pos.z,
                tileType = node.tileType.ToString(),
                tileState = node.state.ToString()
            };

            // Bâtiment ?
            if (node.buildingGameObject)
            {
                var bb = node.buildingGameObject.GetComponent<BuildingBase>();
                // Falls back to the GameObject's name when there is no BuildingBase or data. Such
                // a name is restored only if some BuildingData has the same buildingName.
                te.buildingName = bb?.buildingData?.buildingName ?? node.buildingGameObject.name;
            }
            else te.buildingName = "";

            snap.tiles.Add(te);
        }
        return snap;
    }

    // --------- APPLY ----------
    public static void ApplyMapSnapshot(MapSnapshot snap)
    {
        // 1) purge nœuds existants
        foreach (var kvp in MapManager.Instance.graph)
        {
            var go = kvp.Value.buildingGameObject;
            // DestroyImmediate removes buildings now rather than at frame end, before the graph
            // that references them is cleared.
            if (go) Object.DestroyImmediate(go);
        }
        MapManager.Instance.tilemap.ClearAllTiles();
        MapManager.Instance.graph.Clear();

        // 2) peindre tiles + nœuds
        foreach (var te in snap.tiles)
        {
            var pos = new Vector3Int(te.x, te.y, te.z);
            // Entries whose stored type name does not parse to a TileType are not painted.
            if (System.Enum.TryParse(te.tileType, out TileType type))
                MapManager.Instance.PaintTile(type, pos);
        }
        // States are set in a second pass, after UpdateGraph, on whatever nodes the graph then
        // holds; positions missing from it are skipped.
        MapManager.Instance.UpdateGraph();
        foreach (var te in snap.tiles)
        {
            var pos = new Vector3Int(te.x, te.y, te.z);
            if (MapManager.Instance.graph.TryGetValue(pos, out var node))
            {
                if (System.Enum.TryParse(te.tileState, out TileState st))
                    node.state = st;
            }
        }
        // 3) bâtiments
        foreach (var te in snap.tiles)
        {
            if (string.IsNullOrEmpty(te.buildingName)) continue;

            var pos = new Vector3Int(te.x, te.y, te.z);
            if (!MapManager.Instance.graph.TryGetValue(pos, out var node)) continue;

            // Retrouve le BuildingData par nom dans la database
            var db = BuildingDatabase.Instance;
            // The house is checked first, then the first entry in buildings with the same name.
            // Names must match exactly.
            var bd = (db.house && db.house.buildingName == te.buildingName)
                     ? db.house
                     : db.buildings.FirstOrDefault(b => b && b.buildingName == te.buildingName);

            if (bd) BuildingBase.Spawn(pos, bd, node);
            else Debug.LogWarning($"[Snapshot] BuildingData introuvable: {te.buildingName}");
        }

        // 3.bis) s'assurer que childNodes des bâtiments sont à jour avant conso
        MapManager.Instance.UpdateGraph();

        // 4) UNE seule fois: recalcule la conso maintenant que les childNodes sont bons
        TurnManager.Instance.RefreshAllTilesConsumption(true);
    }
}
