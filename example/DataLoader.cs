/*
 * Builds the game's databases from game.json in the engine's data folder. Resources are filled
 * first, because each building looks up its input and output resources by name among them.
 * Artifacts and tile sprites follow. Each database list or dictionary is replaced whole rather
 * than merged.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AYellowpaper.SerializedCollections;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Fills the databases from Data/game.json, as the Unity inspector would.
public static class DataLoader
{
    public static void Load(BuildingDatabase buildings, ResourceDatabase resources, ArtifactsDatabase artifacts, TileDatabase tiles, GameObject resourceBuildingPrefab, GameObject housePrefab)
    {
        JObject data = JObject.Parse(File.ReadAllText(Path.Combine(Engine.DataDir, "game.json")));
        // resourceLevel is reached by reflection as a non-public instance field. GetField gives
        // null if ResourceData has no such field, and the SetValue below would then throw.
        FieldInfo level = typeof(ResourceData).GetField("resourceLevel", BindingFlags.NonPublic | BindingFlags.Instance);

        resources.resources = data["resources"].Select(j =>
        {
            var r = ScriptableObject.CreateInstance<ResourceData>();
            // The object name, the resource name and the icon's sprite name all come from the JSON
            // resourceName.
            r.name = r.resourceName = (string)j["resourceName"];
            r.resourceIcon = new Sprite(r.name);
            r.goldGain = (int)j["goldGain"];
            level.SetValue(r, (int)j["resourceLevel"]);
            // rawMaterial is derived from the level just written through reflection: a level-1
            // resource is raw.
            r.rawMaterial = r.ResourceLevel == 1;
            return r;
        }).ToList();

        // Every listed building shares the resource-building prefab; only the house gets the house
        // prefab.
        buildings.buildings = data["buildings"].Select(j => Building(j, resources, resourceBuildingPrefab)).ToList();
        buildings.house = Building(data["house"], resources, housePrefab);

        artifacts.artifacts = data["artifacts"].Select(j =>
        {
            var a = ScriptableObject.CreateInstance<ArtifactData>();
            // Enum.Parse throws ArgumentException for an id that is not an ArtifactId member. The
            // display name is the parsed member's name.
            a.id = Enum.Parse<ArtifactId>((string)j["id"]);
            a.name = a.displayName = a.id.ToString();
            a.value = j.Value<float>("value");
            a.maxValue = j.Value<float>("maxValue");
            a.booleanValue = j.Value<bool>("booleanValue");
            a.rarity = j.Value<int>("rarity");
            return a;
        }).ToList();

        tiles.tilesSprites = new SerializedDictionary<TileType, Sprite>();
        // Each tile name keys a sprite named tile_ plus that name, and a repeated name overwrites
        // the earlier entry.
        foreach (string t in data["tiles"])
            tiles.tilesSprites[Enum.Parse<TileType>(t)] = new Sprite("tile_" + t);
    }

    static BuildingData Building(JToken j, ResourceDatabase db, GameObject prefab)
    {
        var b = ScriptableObject.CreateInstance<BuildingData>();
        b.name = b.buildingName = (string)j["buildingName"];
        // Enum.Parse also accepts comma-separated names and combines them, so one string can allow
        // several tile types.
        b.allowedTileTypes = Enum.Parse<TileType>((string)j["allowedTileTypes"]);
        b.requiredNeighborTileType = Enum.Parse<TileType>((string)j["requiredNeighborTileType"]);
        b.buildingPrefab = prefab;
        b.buildingIcon = new Sprite(b.name);
        // First throws InvalidOperationException when a name matches no resource, and a name
        // listed twice yields the same ResourceData twice.
        b.inputResources = j["inputResources"].Select(n => db.resources.First(r => r.resourceName == (string)n)).ToArray();
        b.outputResources = j["outputResources"].Select(n => db.resources.First(r => r.resourceName == (string)n)).ToArray();
        return b;
    }
}
