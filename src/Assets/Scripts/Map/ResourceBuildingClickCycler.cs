/*
 * Clicking the building cycles which consumer its ResourceBuilding feeds, but only while the game
 * state is Idle.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class ResourceBuildingClickCycler : MonoBehaviour
{
    private ResourceBuilding rb;

    void Awake()
    {
        rb = GetComponent<ResourceBuilding>();
    }

    void OnMouseUpAsButton()
    {
        if (rb != null && GameManager.Instance.gameState == GameState.Idle)
        {
            rb.CycleBoundConsumer();
        }
    }
}
