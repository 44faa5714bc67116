/*
 * Maps each tile type to its sprite in a single scene instance and can return a filtered copy of
 * that map.
 */
using System.Linq;
using AYellowpaper.SerializedCollections;
using UnityEngine;

public class TileDatabase : MonoBehaviour
{
    public SerializedDictionary<TileType, Sprite> tilesSprites;
    
	public static TileDatabase Instance { get; private set; }

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
	}
	/// <summary>
	/// Builds a new dictionary, so the stored map is not changed. Excluding one type from a
	/// three-entry map returns the other two, and passing no types copies every entry.
	/// </summary>
	public SerializedDictionary<TileType, Sprite> GetTilesExcluding(params TileType[] excludedTypes)
	{
		SerializedDictionary<TileType, Sprite> filtered = new SerializedDictionary<TileType, Sprite>();
		foreach (var kvp in tilesSprites)
		{
			if (!excludedTypes.Contains(kvp.Key))
			{
				filtered.Add(kvp.Key, kvp.Value);
			}
		}
		return filtered;
	}
}
