/*
 * A singleton popup that offers reroll targets. ShowAtWorldPosition builds one button per tile
 * type other than All and the clicked tile's own type, then places the panel just above the tile
 * on screen. A button click passes its type to the active RerollTile command, executes it through
 * ActionManager and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class RerollTilesUI : MonoBehaviour
{
    public static RerollTilesUI Instance { get; private set; }

    [Header("UI")]
    [SerializeField] private RectTransform canvas;
    [SerializeField] private GameObject rerollTileUiButtonPrefab;

    [Header("Refs")]
    [SerializeField] private Canvas rootCanvas;

    [SerializeField] private float yOffset = 40f;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }
    public void ShowAtWorldPosition(Vector3 worldPos, TileNode tile)
    {
        // Efface les anciens boutons
        foreach (Transform child in canvas)
            Destroy(child.gameObject);
        foreach (var pair in TileDatabase.Instance.GetTilesExcluding(TileType.All, tile.tileType))
        {
            var go = Instantiate(rerollTileUiButtonPrefab, canvas);
            var img = go.GetComponent<Image>();
            img.sprite = pair.Value;

            // Copied into a local so that each button's listener keeps the type of its own entry.
            var selectedType = pair.Key;
            go.GetComponent<Button>().onClick.AddListener(() => OnTileTypeClicked(selectedType));
        }
        // The panel is hidden while its position is computed, then shown at the new spot.
        canvas.gameObject.SetActive(false); // pour éviter qu'on voit le panel au mauvais endroit

        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPos);
        // Moves the point up in screen pixels, 40 by default, so the panel sits above the tile.
        screenPos.y += yOffset;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                rootCanvas.transform as RectTransform,
                screenPos,
                rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : rootCanvas.worldCamera,
                out var localPoint))
        {
            // When the conversion fails, the panel keeps its last position.
            canvas.anchoredPosition = localPoint;
        }
        canvas.gameObject.SetActive(true);
    }

    public void Hide()
    {
        canvas.gameObject.SetActive(false);
    }

    void OnTileTypeClicked(TileType type)
    {
        Debug.Log($"Reroll vers le type {type}");
        if (ActionManager.Instance.CurrentCommand is RerollTile rerollCmd)
        {
            rerollCmd.SetTargetType(type);
            ActionManager.Instance.ExecuteCurrentCommand();
        }
        // Hides the panel even when the current command is not a RerollTile, in which case the
        // click does nothing else.
        Hide();
    }
}
