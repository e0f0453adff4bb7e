/*
 * Keeps a villager in the "idle_village" loop and, at random intervals, plays a one-shot fidget
 * animation before returning to idle. begin starts the update coroutine. That coroutine keeps
 * rerunning the static idleAnim with three fixed animation names, and calls ending once a positive
 * duration has passed. idleAnim breaks out as soon as the villager is in the air or walking.
 * getWinkDelay sets each interval from the controller's neuroticism. playWinkAnim queues the
 * chosen animation, any extra repeats and the return to idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIidle : AIbase
{
	public AIidle() {}
	
	private const float baseWinkDelay = 5f;
	
	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		
		// Started by name so that ending can stop it with StopCoroutine("update").
		StartCoroutine("update");
	}
	
	private IEnumerator update()
	{
		float endTime = Time.time + this.duration;
		while (true) {
			// With duration <= 0, idleAnim only returns when the villager moves, and this loop
			// then restarts it.
			yield return StartCoroutine(idleAnim(slgPeople, new string[] {"action_scratch_ass", "action_drink", "action_hitten"}, duration));
			
			// to prevent overTimeDialog issued when the behavior ends
			if (duration > 0 && Time.time > endTime) {
				break;
			}
		}
		
		ending();
	}
	
	public override void ending()
	{
		this.StopCoroutine("update");
		base.ending();
	}
	
	public static IEnumerator idleAnim(SLGpeople slgPeople, string[] winkAnimationNames, float duration)
	{
		SkeletonAnimation sAnim = slgPeople.villager.sAnim;
		
		float timer = 0;
		
		float winkDelay = getWinkDelay(slgPeople.aiCtrl.neuroticism);
		float winkTimer = 0f;
		// Holds the last fidget played; while track 0 still shows this name, the fidget is treated
		// as running.
		string winkingAnim = string.Empty;
		if (winkAnimationNames.Length == 0)
			winkAnimationNames = new string[] {"action_scratch_ass"};
		
		while (true) {
			if (slgPeople.isInAir() || slgPeople.isWalking()) {
				break;
			} else if (sAnim.state.GetCurrent(0) != null && sAnim.state.GetCurrent(0).ToString() == winkingAnim) {
				yield return null;
				continue;
			}
			
			winkTimer += Time.deltaTime;
			if (winkTimer > winkDelay) {
				winkingAnim = playWinkAnim(sAnim, winkAnimationNames);
				winkDelay = getWinkDelay(slgPeople.aiCtrl.neuroticism);
				winkTimer = 0;
				yield return null;
				continue;
			}
			
			if (duration > 0) {
				timer += Time.deltaTime;
				if (timer > duration) {
					break;
				}
			}
			
			// Restores the idle loop only when track 0 is empty or shows something else, so it is
			// not restarted every frame.
			if (sAnim.state.GetCurrent(0) == null || sAnim.state.GetCurrent(0).ToString() != "idle_village")
				sAnim.state.SetAnimation(0, "idle_village", true);
			
			yield return null;
		}
	}
	
	private static float getWinkDelay(float neuroticism)
	{
		float randomNumber = AIcontroller.normalRoll(0, 0, 1f, -3f);
		// Example: neuroticism 3 and a roll of 0.5 give 5 + 3 - 2.5 + 0.5 = 6 seconds.
		return baseWinkDelay + neuroticism - 2.5f + randomNumber;
	}
	
	private static string playWinkAnim(SkeletonAnimation sAnim, string[] animNames)
	{
		// The int overload excludes the upper bound, so every index is valid.
		int index = Random.Range(0, animNames.Length);
		
		sAnim.state.SetAnimation(0, animNames[index], false);
		// Two extra copies are queued, so these play three times in a row.
		if (animNames[index] == "action_happy_02") { // appreciate
			sAnim.state.AddAnimation(0, animNames[index], false, 0f);
			sAnim.state.AddAnimation(0, animNames[index], false, 0f);
		} else if (animNames[index] == "action_happy_05") { // dancing
			sAnim.state.AddAnimation(0, animNames[index], false, 0f);
			sAnim.state.AddAnimation(0, animNames[index], false, 0f);
		} else if (animNames[index] == "action_hitten") { // sore
			// The negative delay lets the repeat start before the first play finishes.
			sAnim.state.AddAnimation(0, animNames[index], false, -0.5f);
		}
		
		// Idle is queued last so the villager falls back to it; the returned name is what idleAnim
		// watches.
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		
		return animNames[index];
	}
}
