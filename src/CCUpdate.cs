/*
 * Runs a callback with its stored parameter on each step; the action counts as done once the
 * callback returns true.
 */
using UnityEngine;

public class CCUpdate : CCAction
{
    public delegate bool UpdateFunction(object parameter);

    protected UpdateFunction m_function;
    protected object m_parameter;
    protected bool m_isdone;

    public static CCUpdate Create(UpdateFunction function, object parameter)
    {
        CCUpdate objCCUpdate = new CCUpdate();
        objCCUpdate.m_function = function;
        objCCUpdate.m_parameter = parameter;
        objCCUpdate.m_isdone = false;

        return objCCUpdate;
    }

    public override void step(float dt)
    {
        // The latest return value replaces the last one, so a later false would mark the action as
        // not done again.
        m_isdone = m_function(m_parameter);
    }

    override public bool isDone()
    {
        return m_isdone;
    }
}
