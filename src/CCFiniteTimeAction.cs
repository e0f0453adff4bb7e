using UnityEngine;

/** @brief Base class actions that do have a finite time duration.
 Possible actions:
 - An action with a duration of 0 seconds
 - An action with a duration of 35.5 seconds

 Infinite time actions are valid
 */
public class CCFiniteTimeAction : CCAction
{
    //! duration in seconds of the action
    protected float m_fDuration;

    /// <summary>
    /// Stored as given, in seconds; zero or negative values are not checked.
    /// </summary>
    public float duration
    {
        get { return m_fDuration; }
        set { m_fDuration = value; }
    }
}
