/*
 * Sets the label once, at start, to the application version with a "v" in front.
 */
using TMPro;
using UnityEngine;

public class VersionDisplay : MonoBehaviour
{
    void Start()
    {
        GetComponent<TextMeshProUGUI>().text = "v" + Application.version;
    }
}
