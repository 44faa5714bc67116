/*
 * Scene singleton exposing the designer-filled list of all artifact assets; any later duplicate
 * instance destroys itself in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArtifactsDatabase : MonoBehaviour
{
    public List<ArtifactData> artifacts;
    
    public static ArtifactsDatabase Instance { get; private set; }
    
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
