/*
 * Prices the parent card at the summed goldGain of its building's outputs (2 and 3 give "Buy
 * (5)"). Buy, valid only after Setup, spends that gold, adds the card to the deck and destroys the
 * card object.
 */
using UnityEngine;
using TMPro;

public class CardUIBuyButton : MonoBehaviour
{
    public GameObject buyButton;
    private CardUI cardUI;
    private int price;

    public void Setup()
    {
        cardUI = GetComponentInParent<CardUI>();
        price = 0;

        foreach (var resource in cardUI.Card.GetBuildingData().outputResources)
        {
            price += resource.goldGain;
        }

        buyButton.GetComponentInChildren<TextMeshProUGUI>().text = $"Buy ({price})";
    }

    public void Buy()
    {
        if (GameManager.Instance.Gold >= price)
        {
            GameManager.Instance.Gold -= price;
            DeckManager.Instance.AddToDeck(cardUI.Card);
            Destroy(cardUI.gameObject);
        }
    }
}
