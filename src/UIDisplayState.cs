/*
 * A concrete FSM state whose enter, exit, execute and transition-check behaviour comes from
 * optional delegates, each skipped when null. It also maps a UITransition to a target state ID,
 * which FSMSystem.performTransition reads through GetState.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class UIDisplayState : FSMState
{
    /// <summary>
    /// Holds at most one target per transition; the first mapping added wins.
    /// </summary>
    protected Dictionary<UITransition, FSMStateID> map = new Dictionary<UITransition, FSMStateID>();

    protected System.Action _onEnter;
    protected System.Action _onExcute;
    protected System.Action _onExit;
    protected System.Action _checkTransition;

    public UIDisplayState(FSMStateID ID, System.Action onEnter = null, System.Action onExit = null, System.Action onExcute = null)
    {
        this.ID = ID;
        _onEnter = onEnter;
        _onExit = onExit;
        _onExcute = onExcute;
    }

    public void addTransition(UITransition trans, FSMStateID id)
    {

        // Null values are only logged and are still stored; only a duplicate transition is
        // rejected.
        if (trans == UITransition.NullTransition)
        {
            Debug.LogError("FSMState ERROR: Null is not allowed for a real transition");
        }

        if (id == FSMStateID.NullStateID)
        {
            Debug.LogError("FSMState ERROR: Null is not allowed for a real ID");
        }

        if (map.ContainsKey(trans))
        {
            Debug.LogError("FSMState ERROR: State " + id.ToString() + " already has transition " + trans.ToString());
            return;
        }

        map.Add(trans, id);
    }

    public FSMStateID GetState(UITransition trans)
    {
        if (map.ContainsKey(trans))
        {
            return map[trans];
        }

        // performTransition treats this as staying in the current state.
        return FSMStateID.NullStateID;
    }

    /// <summary>
    /// Set apart from the constructor. FSMSystem.update calls it before the execute hook.
    /// </summary>
    public void setTransition(System.Action transition)
    {
        _checkTransition = transition;
    }

    public override void checkTransition()
    {
        if (_checkTransition == null)
        {
            return;
        }
        _checkTransition();
    }

    public override void onExcute()
    {
        if (_onExcute == null)
        {
            return;
        }
        _onExcute();
    }

    public override void onEnter()
    {
        if (_onEnter == null)
        {
            return;
        }

        _onEnter();
    }

    public override void onExit()
    {
        if (_onExit == null)
        {
            return;
        }
        _onExit();
    }
}
