using UnityEngine;

/** @brief Base class for CCAction objects.
*/
public class CCAction
{
    /// <summary>
    /// Subclasses read m_pTarget directly; stop() clears it.
    /// </summary>
    protected GameObject m_pTarget;
    protected int m_nTag;
    protected bool m_bIgnoreTimeScale;

    /** returns YES if the action has finished. */
    virtual public bool isDone()
    {
        // With no override, an action counts as finished at once.
        return true;
    }

    /** Called before the action start. It will also set the target. */
    public virtual void startWithTarget(GameObject target)
    {
        m_pTarget = target;
    }

    /** Called after the action has finished. It will set the 'target' to nil.
    IMPORTANT: You should never call "[action stop]" manually. Instead, use: "[target stopAction:action]";
    */
    public virtual void stop()
    {
        m_pTarget = null;
    }

    /** Called every frame with it's delta time. DON'T override unless you know what you are doing.
    */
    public virtual void step(float dt)
    {
    }

    /** Called once per frame. time a value between 0 and 1

    For example:
    * 0 means that the action just started
    * 0.5 means that the action is in the middle
    * 1 means that the action is over
    */
    public virtual void update(float time)
    {
    }

    public GameObject target
    {
        get { return m_pTarget; }
        set { m_pTarget = value; }
    }

    public int tag
    {
        get { return m_nTag; }
        set { m_nTag = value; }
    }

    public bool ignoreTimeScale
    {
        get { return m_bIgnoreTimeScale; }
        set { m_bIgnoreTimeScale = value; }
    }
}
