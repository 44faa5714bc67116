/*
 * Every frame, shows the hand size against the limit, such as "3 / 7", in red when the two are
 * equal and in black otherwise.
 */
using UnityEngine;
using TMPro;

public class HandCounter : MonoBehaviour
{
    TextMeshProUGUI text;

    void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        text.text = $"{DeckManager.Instance.handCards.Count} / {GameManager.Instance.maximumNumbersOfCardsInHand}";
        // Only exact equality turns the text red.
        if (DeckManager.Instance.handCards.Count == GameManager.Instance.maximumNumbersOfCardsInHand) {
            text.color = Color.red;
        }
        else {
            text.color = Color.black;
        }
    }
}
