using UnityEngine;

/// <summary>
/// This script is responsible for listening and triggering certain actions that
/// should be accomplished via hot keys.
/// </summary>
public class ShortcutManager : MonoBehaviour
{
    void Update()
    {

        // Both keys are checked independently, so pressing E and D in the same frame triggers both
        // actions.
        if (Input.GetKeyDown(KeyCode.E))
        {
            TurnManager.Instance.EndTurn();
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            DeckManager.Instance.ShowDeck();
        }
    }
}
