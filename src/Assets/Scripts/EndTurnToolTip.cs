/*
 * Shows a tooltip while the pointer is over the end-turn control. When the hand is full it shows a
 * hand-limit warning that includes the limit; otherwise it shows the shortcut hint. The tooltip is
 * hidden on pointer exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EndTurnToolTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        Debug.Log("[EndTurnTooltip] PointerEnter");
        // Uses >= so a hand above the limit also gets the warning.
        if (DeckManager.Instance.handCards.Count >= GameManager.Instance.maximumNumbersOfCardsInHand) {
            SimpleTooltipManager.Instance.ShowTooltipFormatted("hand_limit_warning",GameManager.Instance.maximumNumbersOfCardsInHand);
        }
        else {
            SimpleTooltipManager.Instance.ShowTooltip("end_turn_shortcut");
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("[EndTurnTooltip] OnPointerExit");
        SimpleTooltipManager.Instance.HideTooltip();
    }
}
