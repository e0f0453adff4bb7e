using UnityEngine;
using System.Collections.Generic;

#if false // a second copy: Define.cs holds ProtectionStateID
public enum ProtectionStateID
{
    AnkyProtection, DoubleProtection, RankProtection, RaidProtection, NullProtection
};
#endif

public abstract class ProtectionState
{
    private ProtectionStateID _id;
    protected StatusBar statusBar;
    protected string des;
    protected TextMeshEx protectionDes;
    protected DatabaseManager dbManager;

    public ProtectionStateID id
    {
        get { return _id; }
        set { _id = value; }
    }

    public ProtectionState(StatusBar statusBar, DatabaseManager dbManager)
    {
        this.statusBar = statusBar;
        this.protectionDes = statusBar.protectionDes;
        this.dbManager = dbManager;
    }

    /// <summary>
    /// Base entry only makes sure the shield object is active; overrides that do not call the base
    /// skip this.
    /// </summary>
    public virtual void OnEnter()
    {
		if (!statusBar.tribalShield.gameObject.activeSelf) {
			statusBar.tribalShield.gameObject.SetActive (true);
		}
    }

    public abstract bool isMatching();
    public abstract void OnExecute();
    public abstract void OnExit();
}

public class ProtectionFSM
{
    public DatabaseManager dbManager;
    public ProtectionState currentState;
    public StatusBar statusBar;

    private Dictionary<ProtectionStateID, ProtectionState> states;

    public ProtectionFSM(StatusBar statusBar, DatabaseManager dbManager)
    {
        currentState = null;
        this.dbManager = dbManager;
        this.statusBar = statusBar;
        states = new Dictionary<ProtectionStateID, ProtectionState>();
    }

    public void AddStates()
    {
        states.Add(ProtectionStateID.AnkyProtection, new AnkyProtection(statusBar, dbManager));
        states.Add(ProtectionStateID.DoubleProtection, new DoubleProtection(statusBar, dbManager));
        states.Add(ProtectionStateID.RankProtection, new RankProtection(statusBar, dbManager));
        states.Add(ProtectionStateID.RaidProtection, new RaidProtection(statusBar, dbManager));
        states.Add(ProtectionStateID.NullProtection, new NullProtection(statusBar, dbManager));
    }

    /// <summary>
    /// Sets the state without calling OnEnter or OnExit on either side.
    /// </summary>
    public void SetState(ProtectionStateID stateID)
    {
        currentState = states[stateID];
    }

    /// <summary>
    /// The first matching state wins in the dictionary's iteration order; when none match, the
    /// current state exits, NullProtection's OnEnter clears the shield, and the current state
    /// becomes null.
    /// </summary>
    public void update()
    {
        foreach (KeyValuePair<ProtectionStateID, ProtectionState> state in states)
        {
            if (state.Value.isMatching())
            {
                // OnEnter runs only on a change, while OnExecute runs on every update of the
                // matching state.
                if (currentState != state.Value)
                {
                    switchState(state.Value.id);
                }
                currentState.OnExecute();
                return;
            }
        }
        if (currentState != null)
        {
            switchState(ProtectionStateID.NullProtection);
            // Cleared after entering NullProtection so the next non-matching update does not
            // switch again.
            currentState = null;
        }
    }

    public void switchState(ProtectionStateID stateID)
    {
        if (currentState != null)
        {
            currentState.OnExit();
        }
        currentState = states[stateID];
        currentState.OnEnter();
    }
}

public class NullProtection:ProtectionState
{
    public NullProtection(StatusBar statusBar, DatabaseManager dbManager):base(statusBar, dbManager)
    {
        id = ProtectionStateID.NullProtection;
    }
    public override void OnEnter()
    {
        statusBar.tribalShield.sprite = null;
        protectionDes.setText(string.Empty);
    }

    /// <summary>
    /// Never matches, so update only reaches this state through the explicit switch when nothing
    /// else matches.
    /// </summary>
    public override bool isMatching()
    {
        return false;
    }

    public override void OnExecute()
    {
    }

    public override void OnExit()
    {
    }
}
