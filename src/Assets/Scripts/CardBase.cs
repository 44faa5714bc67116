/*
 * Base asset type for cards. It carries the card's type and state, and subclasses supply its
 * colour, name, icon and description.
 */
using UnityEngine;
using UnityEngine.Serialization;

public abstract class CardBase : ScriptableObject
{
    public CardType cardType;
    public CardState cardState = CardState.idle;
        
    public enum CardType
    {
        BuildingResource,
        BuildingHouse
    }

    public enum CardState
    {
        toDiscard,
        idle,
        idle_ChooseAnewCard,
        selected_ChooseAnewCard,
        frozen
    }
    
    public abstract Color GetBackgroundColor();
    public abstract string GetName();
    public abstract Sprite GetIcon();
    public abstract string GetDescription();

    /// <summary>
    /// By default a card has no building; only overriding subclasses return one.
    /// </summary>
    public virtual BuildingData GetBuildingData()
    {
        return null;
    }
}
