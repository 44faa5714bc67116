/*
 * Keeps one scene-wide instance, and later duplicates destroy themselves in Awake. Display and
 * Hide show or hide the assigned panel GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllBuildingsPanelManager : MonoBehaviour
{
    public GameObject panel;
    
    public static AllBuildingsPanelManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    public void Display()
    {
	    panel.SetActive(true);
    }

    public void Hide()
    {
	    panel.SetActive(false);
    }
}
