/*
 * Runs a villager's social chat. Once its walker reaches the target and it is on the ground, it
 * alternates every 1.5–3 seconds between showing a random emote bubble and clearing it, and it
 * ends after duration seconds of such time. A partner set through setTargetPeople becomes the
 * follower: it faces its target and starts silent, so the two sides speak out of step.
 */
using UnityEngine;

public class AIsocial : AIbase
{
	private SLGwalker slgWalker;
	private SLGtalker slgTalker;
	private bool slave;
	private Villager targetVillager;
	private bool silent;
	private float chatTimer;
	/// <summary>
	/// Starting at -1 makes the first chat call fire on its first frame.
	/// </summary>
	private float chatTimerMax = -1f;

	public AIsocial()
	{
	}

	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);

		slgWalker = slgPeople.slgWalker;
		slgTalker = slgPeople.slgTalker;

		StartCoroutine(AIidle.idleAnim(slgPeople, new string[] { "action_happy_02", "action_happy_01", "action_happy_04", "action_happy_05" }, -1f));
	}

	protected override void applyMood()
	{
		float extraEmotion = aiCtrl.likeableLevel(AIcontroller.EmotionTargetType.social);
		aiCtrl.disgustLevel -= extraEmotion;
		// Tension drops by a tenth of neuroticism; for example, neuroticism 0.5 lowers it by 0.05.
		aiCtrl.tensionLevel -= 1f * aiCtrl.neuroticism * 0.1f;

		aiCtrl.updateMoods();
	}

	public void setTargetPeople(SLGpeople targetSLGpeople)
	{
		this.targetVillager = targetSLGpeople.villager;
		slave = true;
		silent = true;

		// Queues a short AIhesitate with a random 0.1–0.6 s delay.
		aiCtrl.addAI("AIhesitate", Random.Range(0.1f, 0.6f), new object[0]);
	}

	public override void ending()
	{
		slgTalker.say(string.Empty, -1f);
		base.ending();
	}

	void Update()
	{
		if (aiCtrl == null)
			return;

		if (slgPeople.isInAir())
			return;

		if (!slgWalker.isReachTarget)
			return;

		if (slave)
			socialSlave();
		else
			socialMaster();

		// time's up ?
		timer += Time.deltaTime;
		// The timer only advances on frames that pass the checks above, so time spent walking or
		// in the air doesn't count toward duration.
		if (timer > duration)
			ending();
	}

	void socialSlave()
	{
		if (targetVillager == null)
			return;

		faceToTarget(targetVillager.transform);
		chat();
	}

	void socialMaster()
	{
		chat();
	}

	void chat()
	{
		// talk mechanism
		chatTimer += Time.deltaTime;
		if (chatTimer > chatTimerMax)
		{
			if (silent)
				slgTalker.say(string.Empty, -1f);
			else
				saySomething();

			// Flipping here makes speaking and clearing alternate; a follower that starts silent
			// clears first, then speaks.
			silent = !silent;
			rollChatTimer();
			chatTimer = 0f;
		}
	}

	void rollChatTimer()
	{
		chatTimerMax = Random.Range(1.5f, 3f);	
	}

	void saySomething()
	{
		string[] bubblePlates = new string[] { "Gossiping1", "Gossiping2", "Gossiping3", "HappyBubble1", "HappyBubble2" };
		int nrBubblePlates = bubblePlates.Length;
		int plateIndex = Random.Range(0, nrBubblePlates);
		slgTalker.say("emote:" + bubblePlates[plateIndex], -1f);
	}

}
