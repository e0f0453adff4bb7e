/*
 * Base for a finite-state-machine state: it carries an ID, optional per-tick transition and
 * execute hooks, and required enter and exit callbacks.
 */
using UnityEngine;

public abstract class FSMState
{
    private FSMStateID id;
    public FSMStateID ID
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    public virtual void checkTransition()
    {

    }

    public virtual void onExcute()
    {

    }

    public abstract void onEnter();
    public abstract void onExit();

}
