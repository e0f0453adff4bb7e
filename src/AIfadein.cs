/*
 * Fades a villager from transparent to opaque over 0.3 seconds with dragging locked, then forces
 * full alpha and unlocks drag when it ends.
 */
using UnityEngine;

public class AIfadein : AIbase
{
	private const float rate = 0.3f;
	private Villager villager;
	private float alpha;

	public AIfadein() : base() {}

	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);

		villager = slgPeople.villager;
		alpha = 0;

		villager.setAlpha(0);
		villager.sAnim.state.SetAnimation(0, "idle_village", true);
		slgPeople.slgDrager.dragLock = true;
	}

	private void	Update()
	{
		if (aiCtrl == null)
			return;

		// alpha rises by deltaTime / 0.3 each frame and may overshoot 1, which ending corrects by
		// setting 1.
		alpha += Time.deltaTime / rate;

		villager.setAlpha(alpha);

		if (alpha >= 1)
		{
			ending();
		}
	}

	public override void ending()
	{
		villager.setAlpha(1);
		slgPeople.slgDrager.dragLock = false;

		base.ending();
	}

}
