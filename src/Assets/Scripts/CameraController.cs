/*
 * Pans an orthographic camera by left-drag and zooms it with the scroll wheel. Both inputs are
 * ignored while the pointer is over UI. Drag state lives in isDragging and lastMousePosition, both
 * set on mouse-down. After every move or zoom the camera x and y are clamped to moveLimitMin and
 * moveLimitMax.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraController : MonoBehaviour
{
    [Header("Zoom")]
    public Camera cam;

    [Header("Movement")]
    public float dragSpeed = 0.5f;
    public Vector2 moveLimitMin = new Vector2(-50f, -50f);
    public Vector2 moveLimitMax = new Vector2(50f, 50f);
    public float zoomSpeed = 5f;
    public float minZoom = 5f;
    public float maxZoom = 20f;
    
    private Vector3 lastMousePosition;
    private bool isDragging = false;

    private void Update()
    {
        // ---------------- DRAG ----------------
        // Start dragging on left click only
        HandleDrag();

        // ---------------- ZOOM ----------------
        HandleZoom();
    }

    private void HandleDrag()
    {
        // The UI check happens only on the press, so a drag that began on the map keeps going when
        // the cursor later crosses a panel.
        if (Input.GetMouseButtonDown(0))
        {
            // Only start dragging if not over UI
            if (!IsPointerOverUI())
            {
                isDragging = true;
                // This is stored in world units, not pixels, so the pan follows the map at any
                // zoom level.
                lastMousePosition = cam.ScreenToWorldPoint(Input.mousePosition);
            }
            else
            {
                isDragging = false;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            isDragging = false;
        }

        if (isDragging && Input.GetMouseButton(0))
        {
            Vector3 currentMousePos = cam.ScreenToWorldPoint(Input.mousePosition);
            // The offset is last minus current, so the camera moves against the cursor and the map
            // appears to follow it. With dragSpeed 0.5 the map moves at half the cursor's speed.
            Vector3 difference = lastMousePosition - currentMousePos;
            Vector3 newPos = transform.position + difference * dragSpeed;

            newPos.x = Mathf.Clamp(newPos.x, moveLimitMin.x, moveLimitMax.x);
            newPos.y = Mathf.Clamp(newPos.y, moveLimitMin.y, moveLimitMax.y);

            transform.position = newPos;
            // The point is re-sampled after the camera has moved, because the same screen position
            // now maps to a different world point.
            lastMousePosition = cam.ScreenToWorldPoint(Input.mousePosition);
        }
    }
    
    private void HandleZoom()
    {
        // Do not zoom if pointer is over UI
        if (IsPointerOverUI()) return;

        // A positive scroll shrinks orthographicSize, which zooms in. For example, 0.1 × zoomSpeed
        // 5 lowers the size by 0.5, kept between minZoom and maxZoom.
        float scroll = Input.GetAxis("Mouse ScrollWheel");

        if (Mathf.Abs(scroll) > 0f)
        {
            // --- Keep the point under the mouse stable ---
            Vector3 mouseWorldPosBefore = cam.ScreenToWorldPoint(Input.mousePosition);

            // Apply zoom
            cam.orthographicSize = Mathf.Clamp(cam.orthographicSize - scroll * zoomSpeed, minZoom, maxZoom);

            // Camera position after zoom
            Vector3 mouseWorldPosAfter = cam.ScreenToWorldPoint(Input.mousePosition);

            // Shift camera so mouse stays on same world spot
            transform.position += (mouseWorldPosBefore - mouseWorldPosAfter);

            // Clamp camera so it never goes outside move limits
            Vector3 clampedPos = transform.position;
            // Near the limits this clamp can cancel part of the shift, so the point under the
            // cursor may drift.
            clampedPos.x = Mathf.Clamp(clampedPos.x, moveLimitMin.x, moveLimitMax.x);
            clampedPos.y = Mathf.Clamp(clampedPos.y, moveLimitMin.y, moveLimitMax.y);
            transform.position = clampedPos;
        }
    }

    /// <summary>
    /// Returns false when there is no EventSystem. If IsPointerOverGameObject misses, a raycast
    /// through every raycaster counts any hit at all as UI.
    /// </summary>
    private bool IsPointerOverUI()
    {
        if (EventSystem.current == null) return false;
        
        if (EventSystem.current.IsPointerOverGameObject()) return true;

        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;
        var results = new System.Collections.Generic.List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        return results.Count > 0;
    }
}
