/*
 * Walks a villager away from the Transform passed as param[0], farther for higher neuroticism, and
 * queues a short AIhesitate. It ends once the target is reached or the villager is in the air.
 */
using UnityEngine;

public class AIescape : AIbase
{
	private SLGwalker		slgWalker;

	public AIescape() : base() {}

	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);

		float direction = Mathf.Sign(transform.position.x - (param[0] as Transform).position.x);
		// For example, neuroticism 5 gives 1 + 1.5 × 1 = 2.5 units.
		float distance = 1.0f + 1.5f * aiCtrl.neuroticism * 0.2f;

		slgWalker = slgPeople.slgWalker;
		slgWalker.setTarget(transform.position.x + direction * distance, 3);

		aiCtrl.addAI("AIhesitate", Random.Range(0.1f, 0.6f));
	}

	protected override void applyMood()
	{
		// Adds 5 to disgust and 2 plus a tenth of neuroticism to tension, then recomputes the
		// mood.
		aiCtrl.disgustLevel += 1.0f * 5;
		aiCtrl.tensionLevel += 1.0f * (2 + 1.0f * aiCtrl.neuroticism * 0.1f);
		aiCtrl.updateMoods();
	}

	private void	Update()
	{
		if (aiCtrl == null)
			return;

		if (slgPeople.isInAir() == true)
			ending();

		if (slgWalker.isReachTarget == true)
			ending();
	}
}
