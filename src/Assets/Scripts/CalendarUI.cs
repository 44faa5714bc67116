/*
 * Builds the calendar strip: it destroys the existing icon children, then creates one CalendarIcon
 * per entry in TurnManager's turn list, in order. Instance lets other code call Generate again to
 * redraw the strip, and Start draws it once.
 */
using UnityEngine;

public class CalendarUI : MonoBehaviour
{
    public GameObject CalendarIconPrefab;
    public GameObject iconContainer;

    // Static instance
    public static CalendarUI Instance { get; private set; }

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

    public void Generate()
    {
        Debug.Log("Generate Calendar");

        // Clear existing icons
        foreach (Transform t in iconContainer.transform)
        {
            // Destroy is deferred to the end of the frame, so removing children while iterating
            // the transform does not skip any of them.
            Destroy(t.gameObject);
        }

        // Generate
        int currentTurnInd = TurnManager.Instance.currentNumberTurn;
        int index = 0;

        foreach (TurnType tt in TurnManager.Instance.turns)
        {
            // The turn index is zero-based but labels are one-based: if currentNumberTurn is 2,
            // the third icon, labelled "3", gets the outline.
            bool currentTurn = (currentTurnInd == index);
            GameObject go = Instantiate(CalendarIconPrefab, iconContainer.transform);
            go.GetComponent<CalendarIcon>().Generate(tt, currentTurn, (1 + index).ToString());
            index++;
        }
    }

    private void Start()
    {
        Generate();
    }
}
