/*
 * Holds the resource data list in one scene instance; duplicates created later destroy themselves
 * in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceDatabase : MonoBehaviour
{
    public List<ResourceData> resources;

    public static ResourceDatabase Instance { get; private set; }

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
	}
}
