/*
 * Scene-wide store of every BuildingData plus a separate house entry, reached through Instance;
 * Awake keeps the first instance and destroys the GameObject of any later copy.
 */
using System.Collections.Generic;
using UnityEngine;

// Singleton
public class BuildingDatabase : MonoBehaviour
{
    public List<BuildingData> buildings;
    public BuildingData house; // special building

    // Static instance
    public static BuildingDatabase Instance { get; private set; }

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
}
