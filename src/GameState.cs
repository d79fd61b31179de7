using System.Collections.Generic;
using UnityEngine;

public class GameState : MonoBehaviour
{
    public GameStates startState;

    private GameStates state;
    private Stack<GameStates> history = new Stack<GameStates>();

    internal static GameState Instance { get; set; }

    private void Awake()
    {
        Instance = this;
        state = startState;
    }

    internal GameStates GetState()
    {
        return state;
    }

    /// <summary>
    /// SetState(state) is a popup's state: the current one is pushed, and SetPreviousState() pops
    /// back to it, so popups nest (info popup, then disclaimer, then close, close). SetState(state,
    /// true) is a screen of its own, not closed by SetPreviousState: it clears that history.
    /// </summary>
    internal void SetState(GameStates newState, bool clearHistory = false)
    {
        if (clearHistory)
            history.Clear();
        else
            history.Push(state);
        state = newState;
    }

    internal void SetPreviousState()
    {
        if (history.Count > 0)
            state = history.Pop();
    }
}
