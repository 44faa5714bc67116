/*
 * Holds the one command the player is currently carrying out and broadcasts each stage of its
 * life. A command is set, then executed, and then either confirmed or cancelled. Confirming fires
 * OnCommandExecuted, logs action_used and returns the game to Idle. Cancelling, which a right
 * click also triggers, calls Cancel, fires OnCommandCancelled and returns to Idle.
 * RunInstantAndWait lets a coroutine wait until a given command reaches either end. blockedActions
 * maps action keys to remaining turns, and TickBlockedActions counts them down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The negative order runs Awake before default-order scripts, so Instance is set before they look
/// it up.
/// </summary>
[DefaultExecutionOrder(-200)]
public class ActionManager : MonoBehaviour
{
    [Header("Event")]
    public Dictionary<string, int> blockedActions = new Dictionary<string, int>();
    
    [Header("DEBUG VIEW")]
    [TextArea(4,10)]
    public string debugBlockedActions;

    public static ActionManager Instance { get; private set; }
    public ICommand CurrentCommand { get; private set; }
    public event Action<ICommand> OnCommandSet;
    public event Action<ICommand> OnCommandExecuted;
    public event Action<ICommand> OnCommandCancelled;
    
    public ICommand GetCurrentCommand()
    {
	    return CurrentCommand;
    }

    private void Awake()
    {
	    if (Instance != null && Instance != this)
	    {
		    Destroy(gameObject);
		    return;
	    }
	    Instance = this;
	}
    
    void Update()
    {
        if (Input.GetMouseButtonDown(1))
        {
            CancelCurrentAction();
        }
        
        // This text is rebuilt every frame so the Inspector can show the blocked actions, because
        // Unity does not serialize a Dictionary.
        debugBlockedActions = "";
        foreach (var kvp in blockedActions)
            debugBlockedActions += $"{kvp.Key} : {kvp.Value}\n";
    }

    public void RunInstantCommand(ICommand cmd, bool autoConfirm = true)
    {
        SetCommand(cmd);
        cmd.Execute();
        // With autoConfirm false, something must later call ConfirmCommandExecuted, or the command
        // stays current.
        if (autoConfirm) ConfirmCommandExecuted(cmd);
    }
    
    public void SetCommand(ICommand command)
    {
        CurrentCommand = command;
        OnCommandSet?.Invoke(command);
        
        Debug.Log($"SetCommand {command}");
    }

    public void ExecuteCurrentCommand()
    {
        Debug.Log($"Execute command {CurrentCommand}");
        CurrentCommand?.Execute();
    }

    public void ClearAction()
    {
        CurrentCommand = null;
    }

    public void CancelCurrentAction()
    {
        Debug.Log("CancelCurrentAction");
        if (CurrentCommand == null) return;

        CurrentCommand.Cancel();
        OnCommandCancelled?.Invoke(CurrentCommand);

        CurrentCommand = null;
        GameManager.Instance.ChangeState(GameState.Idle);
    }

    public void ConfirmCommandExecuted(ICommand command)
    {
        Debug.Log($"ConfirmCommandExecuted {command}");
        if (command == null) return;

        // A confirmation for a command that is no longer current is ignored. A late confirm after
        // a cancel or a replacement therefore fires no event and leaves the state alone.
        if (command == CurrentCommand)
        {
            OnCommandExecuted?.Invoke(command);
            GameAnalyticsManager.Instance.TrackActionUsed(command.GetType().Name);

            ClearAction();
            GameManager.Instance.ChangeState(GameState.Idle);
        }
    }
    

    public IEnumerator RunInstantAndWait(ICommand cmd)
    {
        bool done = false;
        // The handler removes itself from both events once cmd finishes either way, so it runs
        // only once. It subscribes before the command runs, so a confirm made inside Execute is
        // not missed.
        void Handler(ICommand executed)
        {
            if (executed == cmd)
            {
                done = true;
                OnCommandExecuted -= Handler;
                OnCommandCancelled -= Handler;
            }
        }

        OnCommandExecuted += Handler;
        OnCommandCancelled += Handler;
        RunInstantCommand(cmd, autoConfirm: false);

        yield return new WaitUntil(() => done);
    }
    
    public bool IsActionBlocked(string key)
    {
        return blockedActions.TryGetValue(key, out int remainingTurns) && remainingTurns > 0;
    }

    /// <summary>
    /// The keys are copied first because the loop changes and removes dictionary entries. For
    /// example, a key at 3 drops to 2, and a key at 1 is removed.
    /// </summary>
    public void TickBlockedActions()
    {
        var keys = new List<string>(blockedActions.Keys);
        foreach (var key in keys)
        {
            blockedActions[key]--;
            if (blockedActions[key] <= 0)
            {
                blockedActions.Remove(key);
            }
        }
    }

}
