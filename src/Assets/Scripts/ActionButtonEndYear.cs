/*
 * Holds the text field for an end-of-year action button's charges.
 */
using UnityEngine;
using TMPro;

public class ActionButtonEndYear : MonoBehaviour
{
    public TextMeshProUGUI charges; 
}
