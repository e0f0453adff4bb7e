using UnityEngine;

/// <summary>
/// Holds the bounce curve for the bounce eases; update is inherited unchanged, so this class alone
/// applies no easing.
/// </summary>
public class CCEaseBounce : CCActionEase
{
	/// <summary>
	/// Four parabolas: reaches 1 at t = 1/2.75, then rebounds three times, dipping to 0.75, 0.9375
	/// and 0.984375, and ends at exactly 1.
	/// </summary>
	protected float bounceTime(float time)
	{
		if (time < 1 / 2.75f)
		{
			return 7.5625f * time * time;
		}
		else if (time < 2 / 2.75f)
		{
			time -= 1.5f / 2.75f;
			return 7.5625f * time * time + 0.75f;
		}
		else if (time < 2.5f / 2.75f)
		{
			time -= 2.25f / 2.75f;
			return 7.5625f * time * time + 0.9375f;
		}

		time -= 2.625f / 2.75f;
		return 7.5625f * time * time + 0.984375f;
	}
}
