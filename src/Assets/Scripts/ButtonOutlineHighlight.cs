/*
 * Swaps an Outline's colour and thickness while the pointer is over the object. When the pointer
 * leaves, it puts back the values read in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Outline))]
public class ButtonOutlineHighlight : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Color highlightColor = Color.yellow;
    [SerializeField] private float highlightThickness = 3f;

    private Outline outline;
    private Color originalColor;
    private Vector2 originalDistance;

    void Awake()
    {
        outline = GetComponent<Outline>();
        originalColor = outline.effectColor;
        originalDistance = outline.effectDistance;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        outline.effectColor = highlightColor;
        // The thickness becomes an equal offset on both axes, e.g. 3 gives (3, 3).
        outline.effectDistance = new Vector2(highlightThickness, highlightThickness);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        outline.effectColor = originalColor;
        outline.effectDistance = originalDistance;
    }
}
