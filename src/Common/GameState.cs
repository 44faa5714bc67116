/*
 * Names game modes: idle, deck and hand steps, tile actions, menu and reward screens, and year and
 * turn transitions.
 */
using UnityEngine;

public enum GameState
{
    Idle,
    AddACardToDeck,
    DrawCardFromDeck,
    DiscardCardFromHands,
    ViewDeck,
    ActionMoveTile,
    ActionDeleteBuilding,
    ActionNextCardAddToDeckIsAddToHand,
    ActionEmpower,
    ActionReroll,
    ViewMenu,
    EndGame,
    MerchantUI,
    ChoiceCardUI,
    EndYearUI,
    BeginYearUI,
    ChoiceArtifactUI,
    Turn,
    EndTurn
}
