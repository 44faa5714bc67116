/*
 * Indexes every building in BuildingDatabase by resource. One map lists the buildings that take a
 * resource as input, the other the buildings that output it. The maps are built in Start and are
 * null until then. The two Find methods skip the maps, rescan the building list directly and log
 * every match.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResourceBuildingDatabase : MonoBehaviour
{
    public Dictionary<ResourceData, List<BuildingData>> buildingsUsingResource;
    public Dictionary<ResourceData, List<BuildingData>> buildingsGeneratingResource;

    // Static instance
    public static ResourceBuildingDatabase Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Start runs after every Awake, so BuildingDatabase.Instance is already assigned here.
    /// </summary>
    void Start()
    {
        InitializeResourceDictionaries();
    }

    /// <summary>
    /// Each call replaces both dictionaries. A resource that no building uses or outputs gets no
    /// key, so lookups must use TryGetValue or ContainsKey.
    /// </summary>
    private void InitializeResourceDictionaries()
    {
        buildingsUsingResource = new Dictionary<ResourceData, List<BuildingData>>();
        buildingsGeneratingResource = new Dictionary<ResourceData, List<BuildingData>>();

        foreach (var building in BuildingDatabase.Instance.buildings)
        {
            // INPUT: Populate buildingsUsingResource
            foreach (var resource in building.inputResources)
            {
                // Null slots in a resource array are skipped rather than used as keys.
                if (resource == null)
                    continue;

                // The list is created on the first sighting of a resource. If one building lists
                // the same resource twice, it is added to that list twice.
                if (!buildingsUsingResource.ContainsKey(resource))
                    buildingsUsingResource[resource] = new List<BuildingData>();

                buildingsUsingResource[resource].Add(building);
            }

            // OUTPUT: Populate buildingsGeneratingResource
            foreach (var resource in building.outputResources)
            {
                if (resource == null)
                    continue;

                if (!buildingsGeneratingResource.ContainsKey(resource))
                    buildingsGeneratingResource[resource] = new List<BuildingData>();

                buildingsGeneratingResource[resource].Add(building);
            }
        }

        Debug.Log("Dictionaries initialized successfully!");
    }

    /// <summary>
    /// Returns a new list in BuildingDatabase order, empty when nothing matches. Unlike the
    /// dictionary, a building appears here at most once even if it lists the resource twice.
    /// </summary>
    public List<BuildingData> FindBuildingsUsingResource(ResourceData resource)
    {
        List<BuildingData> results = BuildingDatabase.Instance.buildings
            .Where(building => building.inputResources.Contains(resource))
            .ToList();

        Debug.Log($"Buildings using {resource.resourceName}:");
        foreach (var building in results)
        {
            Debug.Log("- " + building.buildingName);
        }

        return results;
    }

    /// <summary>
    /// Mirror of FindBuildingsUsingResource that matches outputResources instead of inputResources,
    /// with the same ordering and logging.
    /// </summary>
    public List<BuildingData> FindBuildingsGeneratingResource(ResourceData resource)
    {
        List<BuildingData> results = BuildingDatabase.Instance.buildings
            .Where(building => building.outputResources.Contains(resource))
            .ToList();

        Debug.Log($"Buildings generating {resource.resourceName}:");
        foreach (var building in results)
        {
            Debug.Log("- " + building.buildingName);
        }

        return results;
    }
}
