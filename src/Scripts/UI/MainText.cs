using System.Collections;
using TMPro;
using UnityEngine;

public class MainText : MonoBehaviour
{
    [Header("Reference")]
    public TextMeshProUGUI text;

    // Shows the text in that colour for that long, then destroys its object
    public IEnumerator Display(string message, float duration, Color color)
    {
        text.text = message;
        text.color = color;
        yield return new WaitForSeconds(duration);
        // The whole object goes, so one MainText shows one message only.
        Destroy(gameObject);
    }
}
