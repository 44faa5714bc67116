/*
 * Holds global run state: the current GameState with its history, gold and mana, whose changes
 * raise events, and debug readouts for state, seed and elapsed time. Awake registers the singleton
 * and seeds GameRng. Start waits for the help panel to close and for the map to be ready before
 * starting TurnManager.BeginGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class GameManager : MonoBehaviour
{
    public GameState gameState;
    public GameObject prefabMainText;

    [Header("BUILD OPTION")]
    public bool BUILD_showHelp = true;
    public bool BUILD_showFirstBeginYear = true;

    public int baseIncome = 5;
    public int minDeckSize = 7;

    [Header("BALACING OPTION")]
    public int maximumNumbersOfCardsInHand;

    [Header("DEBUG")]
    public TextMeshProUGUI DEBUG_GAMESTATE;
    public TextMeshProUGUI DEBUG_SEED;
    public TextMeshProUGUI DEBUG_CHRONOMETER;

    [Header("Gold")]
    public int gold;

    // Event triggered anytime gold changes
    public event Action<int> OnGoldChanged;

    // Gold accessor with automatic UI notification
    public int Gold
    {
        get => gold;
        // The event fires only when the value actually changes, so setting the same amount raises
        // nothing.
        set
        {
            if (gold != value)
            {
                gold = value;
                OnGoldChanged?.Invoke(gold);
            }
        }
    }

    [Header("Mana")]
    [SerializeField] private int currentMana = 100;
    [SerializeField] private int maxMana = 100;

    // Multiplier applied to the mana cost of actions
    public float actionManaMultiplier = 1;

    public int CurrentMana
    {
        get => currentMana;
        private set => currentMana = value;
    }

    public int MaxMana
    {
        get => maxMana;
        private set => maxMana = value;
    }

    // Predicate: “do we have enough for this cost?”
    public bool HasEnoughMana(int cost) { return CurrentMana >= cost; }
    public event Action<int, int> OnManaChanged; // (current, max)

    // Atomic spend: does nothing if not enough.
    public bool TrySpendMana(int cost)
    {
        // A cost of zero or less counts as paid without changing mana or raising OnManaChanged; a
        // cost above the current mana changes nothing and returns false.
        if (cost <= 0) return true;
        if (CurrentMana < cost) return false;

        CurrentMana -= cost;
        OnManaChanged?.Invoke(CurrentMana, MaxMana);
        return true;
    }

    public List<GameState> stateHistory = new();

    float timer;

    public static GameManager Instance { get; private set; }
    /// <summary>
    /// Finds every ActionButtonUi in the scene and refreshes it, which is costly to call often.
    /// </summary>
    public static void RefreshAllButtons()
    {
        var buttons = FindObjectsByType<ActionButtonUi>(FindObjectsSortMode.None);
        foreach (var b in buttons) b.RefreshUI();
    }

    /// <summary>
    /// Refills mana to the maximum, notifies listeners, then sets the multiplier back to 1, which
    /// in turn refreshes all buttons.
    /// </summary>
    public void ResetMana()
    {
        currentMana = maxMana;
        OnManaChanged?.Invoke(CurrentMana, MaxMana);
        ChangeActionManaMultiplier(1f);
    }

    public void ChangeActionManaMultiplier(float _actionManaMultiplier)
    {
        actionManaMultiplier = _actionManaMultiplier;
        RefreshAllButtons();
    }

    private void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;

        // The seed used is shown on screen.
        int seed = GameRng.ReseedFromTime();
        DEBUG_SEED.text = $"Seed : {seed}";

        // Needed when we use SetResolution to update resolution
        Application.targetFrameRate = 60;
    }

    private void Update()
    {
        // TimeSpan.Hours is the hour part of the time and rolls over after 24 hours. Example: 3725
        // s shows 01:02:05.
        timer += Time.deltaTime;

        TimeSpan time = TimeSpan.FromSeconds(timer);
        string timeString = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
        DEBUG_CHRONOMETER.text = timeString;
    }

    void Start()
    {
        StartCoroutine(ShowHelpThenHide());
    }

    private IEnumerator ShowHelpThenHide()
    {
        // When help is shown, waits until its panel is closed, then another 0.5 s.
        if (BUILD_showHelp)
        {
            HelpPanelManager.Instance.Display();
            yield return new WaitUntil(() => !HelpPanelManager.Instance.panel.activeSelf);
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitUntil(() => MapManager.Instance != null && MapManager.Instance.IsReady);

        // NOW start the game (draw, map, etc.)
        StartCoroutine(TurnManager.Instance.BeginGame());

        yield return null;
    }

    public void ChangeState(GameState gameState)
    {
        // Only real changes are stored in stateHistory; asking for the current state again adds
        // nothing.
        if (this.gameState != gameState)
        {
            this.gameState = gameState;
            stateHistory.Add(gameState);

            switch (gameState)
            {
                case GameState.Idle:
                    break;
                case GameState.AddACardToDeck:
                    break;
                case GameState.DrawCardFromDeck:
                    break;
                case GameState.DiscardCardFromHands:
                    break;
            }
        }

        // The debug label updates even when the state did not change, and is skipped when none is
        // assigned.
        if (DEBUG_GAMESTATE)
            DEBUG_GAMESTATE.text = $"{gameState}";
    }

    public IEnumerator DisplayMainText(string text, Color color, float duration)
    {
        // Spawns the text under the main canvas and waits for its Display coroutine to finish.
        GameObject mainTextGO = Instantiate(prefabMainText, CanvasManager.Instance.MainCanvas.transform);
        yield return StartCoroutine(mainTextGO.GetComponent<MainText>().Display(text, duration, color));
    }
}
