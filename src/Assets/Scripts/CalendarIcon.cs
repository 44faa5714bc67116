/*
 * Drives one calendar cell for one turn. It tints the cell's background by turn type, outlines it
 * when it is the current turn and shows its label. It also shows a localized tooltip key on hover
 * and hides the tooltip on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class CalendarIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image icon;
    public Sprite iconBuilding;
    public Sprite iconTaxes;
    public TextMeshProUGUI text;
    TurnType turntype;

    /// <summary>
    /// Called once per cell by CalendarUI right after instantiation. The chosen turn type is stored
    /// because the pointer handlers read it later. Every branch clears the icon sprite, so only the
    /// background color tells the turn types apart.
    /// </summary>
    public void Generate(TurnType _turntype, bool currentTurn, string _text)
    {
        turntype = _turntype;
        switch (_turntype)
        {
            case TurnType.ResourceBuilding:
                icon.sprite = null;
                transform.GetComponent<Image>().color = Constants.COLOR_RESOURCE_BUILDING;
                break;
            case TurnType.Taxes:
                icon.sprite = null;
                transform.GetComponent<Image>().color = Constants.COLOR_TAXES;
                break;
            case TurnType.HouseBuilding:
                transform.GetComponent<Image>().color = Constants.COLOR_HOUSE_BUILDING;
                icon.sprite = null;
                break;
            case TurnType.Reward:
                transform.GetComponent<Image>().color = Constants.COLOR_REWARD;
                icon.sprite = null;
                break;
        }

        // The Outline is only switched on here, never off. A cell that stops being current is
        // expected to be destroyed and rebuilt by CalendarUI rather than updated.
        if (currentTurn)
        {
            transform.GetComponent<Outline>().enabled = true;
        }

        text.text = _text;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // HouseBuilding turns fall to default, so hovering them shows no tooltip.
        switch (turntype)
        {
            case TurnType.ResourceBuilding:
                SimpleTooltipManager.Instance.ShowTooltip("turntip_resource");
                break;
            case TurnType.Taxes:
                SimpleTooltipManager.Instance.ShowTooltip("turntip_taxes");
                break;
            case TurnType.Reward:
                SimpleTooltipManager.Instance.ShowTooltip("turntip_reward");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Hides the tooltip for every turn type, including HouseBuilding turns whose enter handler
    /// showed nothing.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        SimpleTooltipManager.Instance.HideTooltip();
    }
}
