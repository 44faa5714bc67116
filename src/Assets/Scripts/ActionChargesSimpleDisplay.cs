/*
 * Holds the text field for a simple display of action charges.
 */
using UnityEngine;
using TMPro;

public class ActionChargesSimpleDisplay : MonoBehaviour
{
    public TextMeshProUGUI text;
}
