using UnityEngine;

/// <summary>
/// An action with no duration: its one step runs update(1) and it is done at once.
/// </summary>
public class CCActionInstant : CCFiniteTimeAction
{
	public override bool isDone()
	{
		return true;
	}

	public override void step(float dt)
	{
		update(1);
	}
}
