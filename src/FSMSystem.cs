/*
 * Keeps a table of UI display states keyed by ID and drives one current state. Each update call
 * runs that state's transition check and then its execute hook. switchState and performTransition
 * exit the old state, record its ID in preStateID and enter the new one. The first state added
 * becomes current without its enter hook running. After leave exits and clears the current state,
 * update does nothing until setState or switchState picks a state again.
 */
using System.Collections.Generic;
using UnityEngine;

public class FSMSystem
{
    private Dictionary<FSMStateID, UIDisplayState> states;

    public UIDisplayState currentState;
    public FSMStateID preStateID;

    public FSMSystem()
    {
        currentState = null;
        preStateID = FSMStateID.NullStateID;
        states = new Dictionary<FSMStateID, UIDisplayState>();
    }

    public void addState(UIDisplayState state)
    {

        if (state == null)
        {
            Debug.LogWarning("FSM ERROR : Null is not allowed");
            return;
        }

        if (states.ContainsKey(state.ID))
        {
            Debug.LogError("FSM ERROR : State " + state.ID.ToString() + " already exist");
            return;
        }

        if (states.Count == 0)
        {
            currentState = state;
        }

        states.Add(state.ID, state);
    }

    public void update()
    {
        if (currentState == null)
        {
            return;
        }

        currentState.checkTransition();
        currentState.onExcute();
    }

    public void setState(FSMStateID stateID)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown ID, which is why
        // switchState checks existence first. This method neither exits the old state nor updates
        // preStateID.
        currentState = states[stateID];
        currentState.onEnter();
    }

    public void switchState(FSMStateID stateID)
    {
        if (isStateExist(stateID))
        {
            if (currentState != null)
            {
                // preStateID is captured before the exit hook runs, so it names the state being
                // left.
                preStateID = currentState.ID;
                currentState.onExit();
            }
            setState(stateID);
        }
    }

    public void performTransition(UITransition trans)
    {
        if (trans == UITransition.NullTransition)
        {
            Debug.LogWarning("FSMState ERROR: NullTransition is not allowed for a real transition");
            return;
        }

        // A current state must exist here. A transition the state has no mapping for yields
        // NullStateID, and the call then leaves the machine where it is.
        FSMStateID id = currentState.GetState(trans);

        if (id == FSMStateID.NullStateID)
        {
            return;
        }

        switchState(id);
    }

    public void leave()
    {
        if (currentState == null)
        {
            return;
        }
        currentState.onExit();
        currentState = null;
    }

    private bool isStateExist(FSMStateID stateID)
    {
        if (states.ContainsKey(stateID))
        {
            return true;
        }
        Debug.Log("stateID is not found ");
        return false;
    }
}
