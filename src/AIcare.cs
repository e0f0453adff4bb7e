/*
 * Walks this villager next to another one and keeps it facing that villager with hello gestures,
 * ending when it is in the air.
 */
using UnityEngine;

public class AIcare : AIbase
{
	private SLGpeople target;

	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		this.target = param[0] as SLGpeople;

		float posX = target.villager.transform.position.x;
		float stopLimit;
		// Stops 0.6 units short, on this villager's side of the target; the sign of stopLimit
		// follows that side.
		if (posX > slgPeople.villager.transform.position.x) {
			posX -= 0.6f;
			stopLimit = -500f;
		} else {
			posX += 0.6f;
			stopLimit = 500f;
		}
		posX = slgPeopleManager.getNearestAvailablePosition(posX, stopLimit);
		slgPeople.slgWalker.setTarget(posX, 2);

		StartCoroutine(AIidle.idleAnim(slgPeople, new string[] { "action_hello" }, -1f));
	}

	void Update()
	{
		if (aiCtrl == null) {
			return;
		}
		if (slgPeople.isInAir()) {
			ending();
		}
		faceToTarget(target.villager.transform);
	}
}
