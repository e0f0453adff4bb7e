/*
 * Runs the guild altar reward chest: a Spine chest plays its opening clip, then each pending
 * reward pops out of the spawn point one at a time and waits for a tap before the next. initialize
 * must run first; it caches the database lists, hooks the touch handlers and hides the chest.
 * receivingRewardsAnimation drives the sequence, consuming the reward list from its head. The
 * touch handlers shrink the chest on press and, on release, turn on the trigger that getNextReward
 * waits for.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;

public class GuildTreasureControl : UIIcon
{
	public enum AnimationType
	{
		First,
		Idle,
		Tap
	}

	private DatabaseManager dbManager;
	public Transform spawnPos;
	public SkeletonAnimation templeChest;
	public UIIcon getIcon;
	public Transform rewardDisplayPrefab;

	/// <summary>
	/// Captured in initialize; a press shrinks the chest to 90% of this and the reward loop
	/// restores it.
	/// </summary>
	private Vector3 originalScale;

	/// <summary>
	/// Pending rewards, consumed from index 0; removals change the list taken from the database
	/// manager.
	/// </summary>
	private List<GuildReceiveRewardInfoObject> altarReceiveRewardList;
	private List<GuildStaticAltarDevoteGifts> altarDevoteGifts;
	/// <summary>
	/// Set by setAnimationType and cleared only by the Spine end handler or templeChestInit;
	/// setAnimationType spins while it is true.
	/// </summary>
	private bool isAnimating = false;

	/// <summary>
	/// Turned on by onPressedUp; getNextReward polls it to advance to the next reward.
	/// </summary>
	public CoroutineUtility.Trigger next = new CoroutineUtility.Trigger();

	//---------------------------------------------------
	//---------------------------------------------------

	public void initialize() 
	{
		// Without a chest nothing is cached or hooked, so the other methods rely on this having
		// succeeded.
		if (templeChest == null)
			return;

		dbManager = DatabaseManager.getRuntime();
		altarReceiveRewardList = dbManager.guildReceiveRewardList;
		altarDevoteGifts = dbManager.guildStaticAltarDevoteInfo.altarDevoteGifts;
		this.originalScale = transform.localScale;
		UIEventListener listener = GetComponent<UIEventListener>();
		// A tap and the end of a press both count as a release.
		listener.OnTapDelegateList += onPressedUp;
		listener.OnPressEndDelegateList += onPressedUp;
		listener.OnTouchStartDelegateList += onPressed;
		// Leaves the chest paused and transparent until the reward sequence starts.
		hide();
	}

	//---------------------------------------------------
	//---------------------------------------------------

	private IEnumerator getNextReward()
	{
		// Taps are accepted only while waiting here; onPressedUp disables the collider again, so
		// one release advances one reward.
		if (collider2D != null)
			collider2D.enabled = true;

		while (true)
		{
			if (next.isOn())
				break;

			yield return null;
		}
	}

	public IEnumerator receivingRewardsAnimation(System.Action<int> status)
	{
		// With nothing to receive, status is never invoked.
		if (altarReceiveRewardList.Count == 0)
			yield break;

		SFXspeaker.play(this.gameObject, "dinoroar005_0", 1f);
		yield return StartCoroutine(setAnimationType(AnimationType.First));		

		Transform g = createItem();
		int result = -1;

		while (true)
		{
			GuildReceiveRewardInfoObject curReward = altarReceiveRewardList[0];
			setItem(g, curReward);			
			
			SFXspeaker.play(this.gameObject, "templeChest_open", 0.5f);
			// Not awaited: the tap clip plays alongside the reveal and then chains into the
			// looping idle.
			StartCoroutine(setAnimationType(AnimationType.Tap));
			
			yield return new WaitForSeconds(0.1f);
			
			g.GetComponent<UIIcon>().show();
			// setItem left the item at zero scale on the spawn point, so it grows to full size
			// while rising to local y 1.4.
			iTween.ScaleTo(g.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "islocal", true, "time", .5f, "easetype", iTween.EaseType.easeOutBack));
			iTween.MoveTo(g.gameObject, iTween.Hash("y", 1.4f, "islocal", true, "time", .5f, "easetype", iTween.EaseType.easeOutBack));
		
			yield return new WaitForSeconds(0.5f);
		
			g.GetComponent<RewardDisplay>().showNameAtReceiving();
			getIcon.transform.localScale = Vector3.zero;
			getIcon.show();
			iTween.ScaleTo(getIcon.gameObject, iTween.Hash("scale", Vector3.one * 0.75f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeOutElastic, "delay", 0.1f));
	
			// Blocks until the player releases a tap on the chest.
			yield return StartCoroutine(getNextReward());
			
			altarReceiveRewardList.RemoveAt(0);
			// Undoes the 90% press shrink from onPressed.
			iTween.ScaleTo(this.gameObject, iTween.Hash("scale", this.originalScale, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.easeOutBack));
			yield return new WaitForSeconds(0.1f);
	
			// After the last reward the shared item is destroyed; the loop only exits this way, so
			// status always receives 2.
			if (altarReceiveRewardList.Count == 0)
			{
				iTween.Stop(g.gameObject);
				Destroy(g.gameObject);
				result = 2;
				break;
			}
		
			// More rewards remain: hide the reused item and replay the opening clip before showing
			// the next one.
			g.GetComponent<UIIcon>().hide();
			getIcon.hide();
			SFXspeaker.play(this.gameObject, "dinoroar005_0", 1f);			
			yield return StartCoroutine(setAnimationType(AnimationType.First));

			yield return null;
		}
		
		status(result);
	}

	//---------------------------------------------------
	//---------------------------------------------------

	private Transform createItem()
	{
		Transform g = (Transform)GameObject.Instantiate(this.rewardDisplayPrefab);
		g.transform.parent = this.spawnPos;
		g.GetComponent<ItemDisplay>().initialize(false, false);

		return g;
	}

	//---------------------------------------------------	
	//---------------------------------------------------

	private IEnumerator setAnimationType(AnimationType type)
	{
		switch (type)
		{
			case AnimationType.First:
				// Only the opening clip hooks End; its completion clears isAnimating and releases
				// the wait below.
				templeChest.state.SetAnimation(0, "chest_first", false).End += onSpineEndEvent;
				break;

			case AnimationType.Tap:
				// Tap is followed by idle looping with zero delay; no end handler is attached on
				// this path.
				templeChest.state.SetAnimation(0, "chest_tap", false);
				templeChest.state.AddAnimation(0, "chest_idle", true, 0.0f);
				break;
		}
		
		isAnimating = true;
		// Reverses the paused, transparent state set by templeChestInit.
		templeChest.timeScale = 1.0f;
		templeChest.skeleton.A = 1f;
		
		while (isAnimating)
		{
			yield return null;
		}
	}

	private void onSpineEndEvent(Spine.AnimationState state, int trackIndex)
	{
		isAnimating = false;
	}

	//---------------------------------------------------
	//---------------------------------------------------

	private	void setItem(Transform g, GuildReceiveRewardInfoObject rewardInfo)
	{		
		// Merges the static devote ids matched by serial number with the rewards actually
		// received; the displayed name comes from the first reward's type.
		GuildStaticAltarDevoteGifts staticDevoteGifts = new GuildStaticAltarDevoteGifts(rewardInfo.sn, altarDevoteGifts.Find(item => item.sn == rewardInfo.sn).devoteIds, rewardInfo.rewards);		
		string itemName = dbManager.getItemName(staticDevoteGifts.rewards[0].type);

		g.GetComponent<RewardDisplay>().setItemName(itemName);
		g.GetComponent<RewardDisplay>().setItem(staticDevoteGifts);
		g.GetComponent<RewardDisplay>().show();

		// Reset to the spawn point at zero scale so the grow tween in the reward loop starts from
		// nothing.
		g.position = spawnPos.position;
		g.localScale = Vector3.zero;
	}	

	//---------------------------------------------------
	//---------------------------------------------------

	private void templeChestInit()
	{
		// Parks the chest on the opening clip with timeScale 0 and alpha 0, so it is frozen and
		// invisible.
		isAnimating = false;
		templeChest.state.SetAnimation(0, "chest_first", false);
		templeChest.timeScale = 0;
		templeChest.skeleton.A = 0;
	}

	//---------------------------------------------------
	//---------------------------------------------------
	public override void hide()
	{
		getIcon.hide();
		templeChestInit();
		base.hide();
	}
	
	//---------------------------------------------------
	//---------------------------------------------------
	private void onPressed(GameObject go)
	{
		// Stops any running scale tween before shrinking to 90% as press feedback.
		iTween.Stop(this.gameObject);
		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", originalScale * 0.9f, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.easeOutCubic));
	}

	private void onPressedUp(GameObject go)
	{
		// Stops the press shrink; the original scale is restored in the reward loop after the tap
		// is handled.
		iTween.Stop(this.gameObject);
		
		if (collider2D != null)
			collider2D.enabled = false;
		
		next.turnOn();
	}	
}
