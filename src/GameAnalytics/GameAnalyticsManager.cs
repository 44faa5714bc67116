/*
 * Records gameplay telemetry through Unity Analytics, tagging every event with one identifier per
 * launch. Awake keeps a single live instance, creates a fresh GUID as RunId, then starts Unity
 * Services and data collection. Every public Track method builds a payload of game context and
 * passes it to SendEvent, which adds run_id, records the event and flushes at once. Context values
 * come from the TurnManager, DeckManager and GameManager singletons through the Safe helpers,
 * which return -1 when a singleton is absent. On quit, a session_length event reports the seconds
 * since initialization finished.
 */
using System;
using System.Collections.Generic;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;

public class GameAnalyticsManager : MonoBehaviour
{
    public static GameAnalyticsManager Instance { get; private set; }
    public string RunId { get; private set; }

    /// <summary>
    /// Time.time read after the service await completes. If the game quits before that, the value
    /// is still 0, so the duration covers the whole time since startup.
    /// </summary>
    private float sessionStartTime;
    
    /// <summary>
    /// Unity calls this without awaiting it, so the method returns at the await and the rest runs
    /// later. A duplicate instance destroys its GameObject before any RunId is made.
    /// </summary>
    private async void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        
        // RunId is set before the await, so Track calls made while services are still starting
        // already carry it.
        RunId = Guid.NewGuid().ToString();
        Debug.Log($"[Analytics] New RunId = {RunId}");
        
        await UnityServices.InitializeAsync();
        AnalyticsService.Instance.StartDataCollection();

        sessionStartTime = Time.time;
    }

    private void OnApplicationQuit()
    {
        // Time.time is in seconds, so a duration of 125.5 means about two minutes after
        // initialization.
        float duration = Time.time - sessionStartTime;

        var evt = new CustomEvent("session_length")
        {
            {"run_id", RunId},
            {"duration", duration}
        };

        AnalyticsService.Instance.RecordEvent(evt);
        // Flush asks the service to send queued events now instead of waiting for its next
        // scheduled upload.
        AnalyticsService.Instance.Flush();
    }

    /// <summary>
    /// This is where every Track method ends up. A null payload becomes an empty one so run_id is
    /// still sent. A caller's dictionary is changed in place, and any run_id key already in it is
    /// overwritten. Each pair is copied onto the CustomEvent, then the event is recorded and
    /// flushed once per call.
    /// </summary>
    public void SendEvent(string eventName, Dictionary<string, object> payload)
    {
        if (payload == null) payload = new Dictionary<string, object>();

        payload["run_id"] = RunId;
        
        var evt = new CustomEvent(eventName);
        foreach (var kvp in payload)
            evt.Add(kvp.Key, kvp.Value);

        AnalyticsService.Instance.RecordEvent(evt);
        AnalyticsService.Instance.Flush();
    }

    /// <summary>
    /// The card and artifact offered, chosen and deleted events share one payload: item id, source,
    /// year, turn and deck size. A value of -1 marks a manager that is missing.
    /// </summary>
    public void TrackCardOffered(string cardId, string source)
    {
        SendEvent("card_offered", new Dictionary<string, object>
        {
            { "card_id", cardId },
            { "source",  source },
            { "year",     SafeYear() },
            { "turn",     SafeTurn() },
            { "deck_sz",  SafeDeckSize() }
        });
    }

    public void TrackCardChosen(string cardId, string source)
    {
        SendEvent("card_chosen", new Dictionary<string, object>
        {
            { "card_id", cardId },
            { "source",  source },
            { "year",     SafeYear() },
            { "turn",     SafeTurn() },
            { "deck_sz",  SafeDeckSize() }
        });
    }

    public void TrackCardDeleted(string cardId, string source)
    {
        SendEvent("card_deleted", new Dictionary<string, object>
        {
            { "card_id", cardId },
            { "source",  source },
            { "year",     SafeYear() },
            { "turn",     SafeTurn() },
            { "deck_sz",  SafeDeckSize() }
        });
    }

    /// <summary>
    /// Skips carry no item id, so only the source and the game context are sent.
    /// </summary>
    public void TrackCardSkipped(string source)
    {
        SendEvent("card_skipped", new Dictionary<string, object>
        {
            { "source",  source },
            { "year",     SafeYear() },
            { "turn",     SafeTurn() },
            { "deck_sz",  SafeDeckSize() }
        });
    }
    
    public void TrackArtifactOffered(string artifactId, string source)
    {
        SendEvent("artifact_offered", new Dictionary<string, object>
        {
            { "artifact_id", artifactId },
            { "source", source },
            { "year", SafeYear() },
            { "turn", SafeTurn() },
            { "deck_sz", SafeDeckSize() }
        });
    }

    public void TrackArtifactChosen(string artifactId, string source)
    {
        SendEvent("artifact_chosen", new Dictionary<string, object>
        {
            { "artifact_id", artifactId },
            { "source", source },
            { "year", SafeYear() },
            { "turn", SafeTurn() },
            { "deck_sz", SafeDeckSize() }
        });
    }

    public void TrackArtifactDeleted(string artifactId, string source)
    {
        SendEvent("artifact_deleted", new Dictionary<string, object>
        {
            { "artifact_id", artifactId },
            { "source", source },
            { "year", SafeYear() },
            { "turn", SafeTurn() },
            { "deck_sz", SafeDeckSize() }
        });
    }

    public void TrackArtifactSkipped(string source)
    {
        SendEvent("artifact_skipped", new Dictionary<string, object>
        {
            { "source", source },
            { "year", SafeYear() },
            { "turn", SafeTurn() },
            { "deck_sz", SafeDeckSize() }
        });
    }
    
    /// <summary>
    /// The event carries only the run_id that SendEvent adds.
    /// </summary>
    public void TrackArtifactReroll()
    {
        SendEvent("artifact_reroll", new Dictionary<string, object>());
    }

    /// <summary>
    /// ActionManager passes the command's type name as actionId.
    /// </summary>
    public void TrackActionUsed(string actionId)
    {
        SendEvent("action_used", new Dictionary<string, object>
        {
            { "action_id", actionId },
            { "year",       SafeYear() },
            { "turn",       SafeTurn() },
            { "deck_sz",    SafeDeckSize() }
        });
    }
    
    /// <summary>
    /// The inline checks match SafeGold, SafeEffectiveTaxes, SafeYear and SafeTurn, so each field
    /// is -1 when its manager is null.
    /// </summary>
    public void TrackRunEnd(string deathReason)
    {
        int finalGold   = GameManager.Instance != null ? GameManager.Instance.Gold : -1;
        int taxGoal     = TurnManager.Instance != null ? TurnManager.Instance.EffectiveTaxes : -1;
        int yearsPlayed = TurnManager.Instance != null ? TurnManager.Instance.year : -1;
        int totalTurns  = TurnManager.Instance != null ? TurnManager.Instance.currentNumberTurn : -1;
        int deckSize    = SafeDeckSize();

        SendEvent("run_end", new Dictionary<string, object>
        {
            { "years_played", yearsPlayed },
            { "turns_played", totalTurns },
            { "death_reason", deathReason },
            { "final_gold", finalGold },
            { "tax_goal", taxGoal },
            { "deck_sz", deckSize }
        });
    }
    
    /// <summary>
    /// turnType is sent as its enum name, and result is "normal" unless the caller gives another
    /// value.
    /// </summary>
    public void TrackTurnEnd(TurnType turnType, string result = "normal")
    {
        SendEvent("turn_end", new Dictionary<string, object>
        {
            { "year",        SafeYear() },
            { "turn",        SafeTurn() },
            { "turn_type",   turnType.ToString() },
            { "gold",        SafeGold() },
            { "taxes_eff",   SafeEffectiveTaxes() },
            { "deck_sz",     SafeDeckSize() },
            { "result",      result }
        });
    }
    
    public void TrackCardDiscarded(string cardId, string source)
    {
        var payload = new Dictionary<string, object>
        {
            { "card_id", cardId },
            { "source",  source },
            { "year",     SafeYear() },
            { "turn",     SafeTurn() },
            { "deck_sz",  SafeDeckSize() }
        };

        // The Safe helpers are called again for this log line, so the logged values are read
        // separately from the ones in the payload.
        Debug.Log($"[Analytics] card_discarded → card_id={cardId}, source={source}, year={SafeYear()}, turn={SafeTurn()}, deck_sz={SafeDeckSize()}, run={RunId}");
        SendEvent("card_discarded", payload);
    }

    /// <summary>
    /// Each Safe helper returns -1 when its singleton is null, so a missing manager yields -1
    /// instead of a null dereference.
    /// </summary>
    private int SafeYear()
    {
	    return TurnManager.Instance != null ? TurnManager.Instance.year : -1;
    }
    
    private int SafeTurn()
    {
	    return TurnManager.Instance != null ? TurnManager.Instance.currentNumberTurn : -1;
    }
    
    private int SafeDeckSize()
    {
	    return DeckManager.Instance != null ? DeckManager.Instance.GetTotalCardCount() : -1;
    }
    
    private int SafeGold()
    {
	    return GameManager.Instance != null ? GameManager.Instance.Gold : -1;
    }
    
    private int SafeEffectiveTaxes()
    {
	    return TurnManager.Instance != null ? TurnManager.Instance.EffectiveTaxes : -1;
    }
}
