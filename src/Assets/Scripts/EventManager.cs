/*
 * Keeps a list of random year events, each pairing a localization key with an action on the map,
 * mana, turn or action managers. TriggerRandomEvent picks one while trying not to repeat the
 * previous pick, runs its action, and returns the coroutine that shows a localized header plus the
 * event text. Start replaces any serialized list with a fixed set of seven events, so triggering
 * before Start has run does not use that set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class EventManager : MonoBehaviour
{
    [SerializeField] private List<GameEvent> events;

    private GameEvent lastEvent;
    public static EventManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void Start()
    {
        events = new List<GameEvent>
        {
            new GameEvent("event_frontier_mountain", () => MapManager.Instance.PaintFrontierInRandomDirection(TileType.Mountain)),
            new GameEvent("event_frontier_water",    () => MapManager.Instance.PaintFrontierInRandomDirection(TileType.Water)),
            new GameEvent("event_mana_20",              () => GameManager.Instance.ChangeActionManaMultiplier(1.2f)),
            new GameEvent("event_two_random_cursed_empty", () => MapManager.Instance.CurseRandomEmptyTiles(2)),
            new GameEvent("event_block_exploration",    () => TurnManager.Instance.explorationBlockedThisYear = true),
            new GameEvent("event_hide_3_empty_tiles",    () => MapManager.Instance.HideRandomEmptyTiles(3)),

            new GameEvent("event_block_action", () =>
            {
                // Picks one registered action at random and blocks it with a count of 2. With no
                // registered actions the event does nothing.
                List<string> actionKeys = new List<string>(ActionButtonUi.Registry.Keys);
                if (actionKeys.Count == 0) return;

                string target = actionKeys[GameRng.Next(actionKeys.Count)];
                ActionManager.Instance.blockedActions[target] = 2;

                Debug.Log("[Event] Action blocked for 2 turns: " + target);
            })
        };
    }

    /// <summary>
    /// Has no yield, so the body runs as soon as the method is called. It returns the display
    /// routine for the caller to run. The list is reshuffled up to ten times until its first entry
    /// differs from the last event, after which a repeat is accepted.
    /// </summary>
    public IEnumerator TriggerRandomEvent()
    {
        GameEvent chosen = null;

        for (int safety = 0; safety < 10; safety++)
        {
            GameRng.Shuffle(events);
            chosen = events[0];
            if (chosen != lastEvent) break;
        }

        lastEvent = chosen;

        Debug.Log("[DEBUG] Triggering event: " + chosen.key);

        chosen.action?.Invoke();

        string header = LocalizationSettings.StringDatabase.GetLocalizedString("events", "milestone_reached");
        string body = LocalizationSettings.StringDatabase.GetLocalizedString("events", chosen.key);
        string finalText = header + " " + body;

        return GameManager.Instance.DisplayMainText(finalText, Color.black, 3f);
    }
}

/// <summary>
/// The key doubles as the entry name in the "events" localization table.
/// </summary>
public class GameEvent
{
    public string key;
    public System.Action action;

    public GameEvent(string key, System.Action action)
    {
        this.key = key;
        this.action = action;
    }
}
