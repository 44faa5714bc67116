using UnityEngine;

public class MousePreviewBuilding : MonoBehaviour
{
    void Update()
    {
        if (Camera.main != null)
        {
            // Récupère la position écran de la souris et la convertit en position monde
            Vector3 mouseScreenPos = Input.mousePosition;
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(mouseScreenPos);
            // The converted point carries the camera's depth; setting z to zero puts the preview
            // on the 2D plane.
            worldPos.z = 0f; // 2D

            transform.position = worldPos;
        }
        else
        {
            Debug.LogWarning("Pas de caméra principale trouvée dans la scène.");
        }
    }
}
