/*
 * Exposes the main Canvas through a single instance; any later duplicate destroys its own
 * GameObject in Awake.
 */
using UnityEngine;

public class CanvasManager : MonoBehaviour
{   
    public Canvas MainCanvas;
    public static CanvasManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
