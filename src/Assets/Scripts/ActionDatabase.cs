/*
 * Holds the scene's list of ActionData for lookup through Instance; Awake keeps the first instance
 * and destroys any later duplicate's GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionDatabase : MonoBehaviour
{
    public List<ActionData> actions;

    // Static instance
    public static ActionDatabase Instance { get; private set; }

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
