/*
 * Binds a UI button to a command class chosen by name in the Inspector, and builds that command
 * through a cached reflection factory. A click checks game state and mana, creates a command, then
 * either runs it at once or hands it to ActionManager and switches game state. The created command
 * is remembered in pendingFromThisButton. Mana is spent only when ActionManager reports that same
 * command as executed, and a cancel just forgets it. Update re-evaluates every frame whether the
 * button is usable, and the static Registry maps each lowercased command name to its button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class ActionButtonUi : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Binding")]
    [Tooltip("Nom de la classe qui implémente ICommand (ex: MakeWitchPact, DeleteBuildingOnMap)")]
    [SerializeField] private string commandTypeName;
    
    /// <summary>
    /// Holds the command this button last created. HandleExecuted and HandleCancelled compare
    /// incoming events against it by reference, so commands created by other buttons are ignored.
    /// </summary>
    private ICommand pendingFromThisButton;

    [Header("Flow")]
    [SerializeField] private GameState requiredState;
    [SerializeField] private GameState nextState;
    /// <summary>
    /// When true, OnClick runs the command right away and neither calls SetCommand nor changes
    /// state, so nextState is not used.
    /// </summary>
    [SerializeField] private bool instantCommand = false;
    [Header("Mana")]
    [Min(0), SerializeField] private int manaCost = 1;
    /// <summary>
    /// When false, executing the command costs no mana, yet Update and OnClick still require
    /// manaCost to be available.
    /// </summary>
    [SerializeField] private bool consumeOnClick = true;
    
    [Header("Optional text")]
    [TextArea, SerializeField] private string messageOnClick;
    [TextArea, SerializeField] private string textOnHover;
    [SerializeField] private TextMeshProUGUI manaCostLabel;

    [Header("UI")]
    [SerializeField] private Button button;
    [SerializeField] private CanvasGroup canvasGroup;

    /// <summary>
    /// Null when commandTypeName is blank or cannot be resolved to an ICommand with a parameterless
    /// constructor; Update then keeps the button disabled.
    /// </summary>
    private Func<ICommand> factory;

    /// <summary>
    /// Keyed by commandTypeName lowercased, so a later button with the same name replaces an
    /// earlier one.
    /// </summary>
    public static readonly Dictionary<string, ActionButtonUi> Registry = new();
    /// <summary>
    /// Shared by all buttons and keyed by the exact typeName string. Failed lookups are stored as
    /// null, so the reflection search and its error log happen once per name.
    /// </summary>
    private static readonly Dictionary<string, Func<ICommand>> FactoryCache = new();

    void Awake()
    {
        if (!button) button = GetComponent<Button>();
        if (button) button.onClick.AddListener(OnClick);

        factory = GetOrCreateFactory(commandTypeName);

        if (!string.IsNullOrEmpty(commandTypeName))
        {
            string key = commandTypeName.ToLower();
            Registry[key] = this;
        }
        RefreshUI();
    }
    void Start()
    {
        RefreshUI();
    }

    void OnEnable()
    {
        RefreshUI();
        // Subscribed here and removed in OnDisable, so a disabled button does not react to
        // executions.
        ActionManager.Instance.OnCommandExecuted += HandleExecuted;
        ActionManager.Instance.OnCommandCancelled += HandleCancelled;
    }

    void HandleExecuted(ICommand executed)
    {
        Debug.Log("HandleExecuted");
        Debug.Log(executed);
        Debug.Log(pendingFromThisButton);
        // Uses reference comparison, so only the command this button created triggers a charge.
        if (executed == pendingFromThisButton)
        {
            if (consumeOnClick)
            {
                bool chargeConsumed = true;
                // MoveTile and RerollTile can be free. With a chance of 0.25 from the artifact
                // context, a roll of 0.10 keeps the mana and a roll of 0.60 spends it.
                if (commandTypeName == "MoveTile" && executed is MoveTile)
                {
                    var context = ArtifactManager.Instance.BuildContext();
                    float chance = context.actionMoveFreeChanceMultiplier;
                    Debug.Log(context.actionMoveFreeChanceMultiplier);
                    if (chance > 0f)
                    {
                        double roll = GameRng.NextDouble();
                        if (roll < chance)
                        {
                            Debug.Log($"[ActionButtonUi] MoveTile charge preserved (roll={roll:0.00}, freeChance={chance:0.00}).");
                            chargeConsumed = false;
                        }
                    }
                }

                if (commandTypeName == "RerollTile" && executed is RerollTile)
                {
                    float freeChance = ArtifactManager.Instance.BuildContext().actionRerollFreeChanceMultiplier;
                    if (freeChance > 0f)
                    {
                        double roll = GameRng.NextDouble();
                        if (roll < freeChance)
                        {
                            Debug.Log($"[ActionButtonUi] RerollTile charge preserved (roll={roll:0.00}, freeChance={freeChance:0.00}).");
                            chargeConsumed = false;
                        }
                    }
                }

                if (chargeConsumed)
                {
                    // The charge is scaled by the global multiplier and rounded, e.g. manaCost 2
                    // with multiplier 1.5 spends 3.
                    GameManager.Instance.TrySpendMana(Mathf.RoundToInt(manaCost * GameManager.Instance.actionManaMultiplier));
                }
                else
                {
                    SimpleTooltipManager.Instance.ShowTooltip("free_action");
                }
            }
            // Cleared after charging, so later events no longer match this command.
            pendingFromThisButton = null;
            RefreshUI();
        }
    }

    void HandleCancelled(ICommand cancelled)
    {
        // A cancelled command costs nothing; the button simply forgets it.
        if (cancelled == pendingFromThisButton)
            pendingFromThisButton = null;
    }
    void Update()
    {
        bool blocked = false;
        // A positive count in blockedActions under the lowercased command name disables the
        // button, whatever the state and mana.
        if (ActionManager.Instance.blockedActions.TryGetValue(commandTypeName.ToLower(), out int n) && n > 0) blocked = true;
        bool can = !blocked && GameManager.Instance && GameManager.Instance.gameState == requiredState && GameManager.Instance.HasEnoughMana(manaCost) && factory != null;
        if (button) button.interactable = can;

        if (canvasGroup)
        {
            // Disabled buttons are drawn at half opacity and stop receiving raycasts.
            canvasGroup.alpha = can ? 1f : 0.5f;
            canvasGroup.blocksRaycasts = can;
            canvasGroup.interactable = can;
        }
    }

    void OnClick()
    {
        // Repeats the checks made in Update, except the blockedActions count. No mana is spent at
        // click time.
        if (factory == null) return;
        if (!GameManager.Instance || !ActionManager.Instance) return;
        if (GameManager.Instance.gameState != requiredState) return;
        if (!GameManager.Instance.HasEnoughMana(manaCost)) return;
        ICommand cmd = factory();
        if (cmd == null) return;

        if (instantCommand)
        {
            // Exécution immédiate de la commande (bypass du mode)
            pendingFromThisButton = cmd;
            // pendingFromThisButton is set before running, so an execution event raised during
            // RunInstantCommand already matches it.
            ActionManager.Instance.RunInstantCommand(cmd, true);

        }
        else
        {
            // The command is stored in ActionManager and the game moves to nextState; mana is
            // charged later, when the command executes.
            ActionManager.Instance.SetCommand(cmd);
            GameManager.Instance.ChangeState(nextState);
            pendingFromThisButton = cmd;
        }

        if (!String.IsNullOrEmpty(messageOnClick))
            SimpleTooltipManager.Instance.ShowTooltip(messageOnClick);
    }


    public void RefreshUI()
    {
        // Shows the scaled cost that execution will charge, or 0 when the base cost is 0.
        if (manaCostLabel)
            manaCostLabel.text = manaCost > 0 ? $"{Mathf.RoundToInt(manaCost * GameManager.Instance.actionManaMultiplier)}" : "0";
    }
    // --------- Factory & Reflection ---------

    private static Func<ICommand> GetOrCreateFactory(string typeName)
    {
        // A blank name yields no factory, and nothing is cached.
        if (string.IsNullOrWhiteSpace(typeName)) return null;

        if (FactoryCache.TryGetValue(typeName, out var cached))
            return cached;

        Type type = ResolveTypeByName(typeName);
        if (type == null)
        {
            Debug.LogError($"[CommandButton] Type '{typeName}' introuvable. Vérifie le nom de classe et qu'elle implémente ICommand.");
            FactoryCache[typeName] = null;
            return null;
        }
        if (!typeof(ICommand).IsAssignableFrom(type))
        {
            Debug.LogError($"[CommandButton] Type '{typeName}' n'implémente pas ICommand.");
            FactoryCache[typeName] = null;
            return null;
        }

        // GetConstructor with Type.EmptyTypes finds only a public parameterless instance
        // constructor.
        ConstructorInfo ctor = type.GetConstructor(Type.EmptyTypes);
        if (ctor == null)
        {
            Debug.LogError($"[CommandButton] Type '{typeName}' n'a pas de constructeur sans paramètre.");
            FactoryCache[typeName] = null;
            return null;
        }

        // Each call of the factory builds a new command instance.
        Func<ICommand> f = () => (ICommand)ctor.Invoke(null);
        FactoryCache[typeName] = f;
        return f;
    }

    private static Type ResolveTypeByName(string typeName)
    {
        // Type.GetType finds the name only when it is assembly-qualified or lives in the calling
        // assembly or core library; otherwise every loaded assembly is scanned.
        Type t = Type.GetType(typeName);
        if (t != null) return t;

        var all = AppDomain.CurrentDomain.GetAssemblies();
        foreach (var asm in all)
        {
            try
            {
                // Matches either the full or the simple name, ignoring case. The first assembly in
                // load order with a match wins.
                var match = asm.GetTypes().FirstOrDefault(x =>
                    string.Equals(x.FullName, typeName, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(x.Name,     typeName, StringComparison.OrdinalIgnoreCase));
                if (match != null) return match;
            }
            catch (ReflectionTypeLoadException e)
            {
                // When an assembly fails to load fully, the types that did load are still
                // searched, skipping the null entries.
                var match = e.Types?.FirstOrDefault(x => x != null &&
                    (string.Equals(x.FullName, typeName, StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(x.Name, typeName, StringComparison.OrdinalIgnoreCase)));
                if (match != null) return match;
            }
        }
        return null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!String.IsNullOrEmpty(textOnHover))
            SimpleTooltipManager.Instance.ShowTooltip(textOnHover);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // The tooltip is hidden on exit even if none was shown on enter.
        SimpleTooltipManager.Instance.HideTooltip();
    }
    void OnDisable()
    {
        if (ActionManager.Instance == null) return;
        ActionManager.Instance.OnCommandExecuted -= HandleExecuted;
        ActionManager.Instance.OnCommandCancelled -= HandleCancelled;
    }
}
