/*
 * Writes the given string into this object's TextMeshPro UI text.
 */
using TMPro;
using UnityEngine;

public class TextDebug : MonoBehaviour
{
    public void Generate(string text)
    {
        GetComponent<TextMeshProUGUI>().text = text;
    }
}
