/*
 * Runs the per-frame display for one player-built tower on the home map: its coin bubble, the two
 * capacity bars, the construction sign and animation, the damage bubble, the new-building ribbon
 * and a blinking upgrade hint. initialize must run first, because it caches the managers, binds
 * the tower model and sets up each child widget; Update returns early until then. Profit is never
 * stored per frame; getCurrentProfit derives it from the tower's banked profit plus the time since
 * profitStartTime. harvest and changeProfitSpeed both fold that derived value back into the model.
 */
using UnityEngine;
using System.Collections;

public class SLGTower : MonoBehaviour
{
	const float upgradeableHintBlinkDelay = 0.5f;

	DatabaseManager dbManager;
	WindowManager windowManager;
	public SLGHouseManager slgHouseManager;

	[SerializeField]
	HarvestCoinBubble			harvestCoinBubble		= null;
	[SerializeField]
	PeopleNumberBar				peopleNumberBar			= null;
	[SerializeField]
	SoulNumberBar				soulNumberBar			= null;
	[SerializeField]
	ConstructionSign			constructionSign		= null;
	[SerializeField]
	ConstructionAnimation		constructionAnim		= null;
	[SerializeField]
	DamagedInfoBubble			damagedInfoBubble		= null;
	[SerializeField]
	Renderer			newConstructedHint		= null;
	[SerializeField]
	Animator			newConstructedAnim		= null;
	/// <summary>
	/// Hash of the ribbon animator's "go" trigger, cached once in initialize so each tap avoids a
	/// string lookup.
	/// </summary>
	int			ribbonGoHash;

	float upgradeableTimer;
	bool upgradeableHintIsLit = true;
	[SerializeField]
	SpriteRenderer		upgradeableHint			= null;
	public Sprite		upgradeableLight;
	public Sprite		upgradeableDark;

	public Tower tower;

	public void initialize (Tower parent)
	{
		dbManager = DatabaseManager.getRuntime();
		windowManager = WindowManager.getRuntime();
		slgHouseManager = GameObject.Find("Managers").GetComponent<SLGHouseManager>();
		ribbonGoHash = Animator.StringToHash("go");

		transform.parent = parent.transform;
		tower = parent;

		// add bumper
		GetComponent<HouseBumper>().initialize( tower.avatar );

		UIEventListener uiel = GetComponent<UIEventListener>();
		// Tap and press-end both route to the same handler, so either gesture opens the dialog or
		// cuts the ribbon.
		uiel.OnTapDelegateList += openTowerEditDlg;
		uiel.OnPressEndDelegateList += openTowerEditDlg;

		harvestCoinBubble.initialize(getCurrentProfit());
		peopleNumberBar.initialize(tower);
		soulNumberBar.initialize(tower);
		constructionSign.initialize();
		newConstructedHint.enabled = false;
		upgradeableHint.enabled = false;
		damagedInfoBubble.initialize (this);

		// A tower still under construction starts with its avatar hidden, and the construction
		// animation resumes from the stored start time.
		if (constructionSign.updateTimeLeft() > 0) {
			tower.hideHosueAvatar ();
			constructionAnim.begin(tower.profitStartTime, tower.profitStartTime);
		}
	}

	void Update ()
	{
		// dbManager is set only in initialize, so this guard keeps Update idle until the tower is
		// bound.
		if (dbManager == null) {
			return;
		}

		bool isConstructing = constructionSign.updateTimeLeft() > 0;

		harvestCoinBubble.updateProfit(getCurrentProfit());
		// While the model still reports the constructing profit type, the bars stay hidden until
		// the sign's remaining time reaches zero; then finishBuilding runs and the widgets are
		// refreshed.
		if (tower.profitType == (int)DatabaseManager.ProfitType.constructing) {
			//SLG塔
			if (false == isConstructing) {
				slgHouseManager.finishBuilding (this);
				harvestCoinBubble.show ();
				soulNumberBar.updateInfo ();
				peopleNumberBar.updateInfo ();
				updateCapacityBars ();
			} else {
				harvestCoinBubble.hide();
				peopleNumberBar.hide();
				soulNumberBar.hide();
			}
		} else {
			soulNumberBar.updateInfo();
			peopleNumberBar.updateInfo();
			updateCapacityBars();
		}

		if( tower.newConstructed && false == newConstructedHint.enabled )
		{
			newConstructedHint.enabled	= true;
		}

		if (slgHouseManager.isUpgradable(tower)) {
			if (false == upgradeableHint.enabled) {
				upgradeableHint.enabled = true;
			}
			// Blink timing: once more than 0.5 s has accumulated, the sprite swaps between light
			// and dark and the timer restarts, so the hint toggles about twice a second.
			upgradeableTimer += Time.deltaTime;
			if (upgradeableTimer > upgradeableHintBlinkDelay) {
				upgradeableHint.sprite = upgradeableHintIsLit ? upgradeableDark : upgradeableLight;
				upgradeableHintIsLit = !upgradeableHintIsLit;

				upgradeableTimer = 0;
			}
		} else if (upgradeableHint.enabled) {
			upgradeableHint.enabled = false;
		}

		tower.updateDamagedAnime ();
	}

	/// <summary>
	/// Places the soul bar and the people bar side by side, centred on the tower. Example: soul
	/// length 0.66 and people length 0.3 give a half width of 0.48, so the soul centre is 0.33 −
	/// 0.48 = −0.15 and the people centre is 0.66 + 0.15 − 0.48 = 0.33; the two bars meet at 0.18.
	/// </summary>
	void updateCapacityBars ()
	{
		const float spaceBetweenTwoBars = 0;
		float soulNumberBar_length = soulNumberBar.getLength();
		float peopleNumberBar_length = peopleNumberBar.getLength();
		soulNumberBar.transform.localPosition = Vector3.right * (soulNumberBar_length / 2f - (soulNumberBar_length + peopleNumberBar_length + spaceBetweenTwoBars) / 2f);
		peopleNumberBar.transform.localPosition = Vector3.right * (soulNumberBar_length + spaceBetweenTwoBars + peopleNumberBar_length / 2f - (soulNumberBar_length + peopleNumberBar_length + spaceBetweenTwoBars) / 2f);
	}

	public void harvest(GameObject go)
	{
		// The amount is floored twice, once before and once after the multipliers. Example: profit
		// 37.8 gives 37; with a guild effect of 0.2 and statusDown 1, 37 × 1.2 = 44.4, which
		// floors to 44. A result below 1 sends no request.
		int harvestAmount = Mathf.FloorToInt(getCurrentProfit());
		if (harvestAmount > 0) {
			const int staticSkillEnforceddropRate = 1;
			harvestAmount = Mathf.FloorToInt (harvestAmount * (staticSkillEnforceddropRate + GuildStaticSkillInfoObject.getGuildStaticSkillInfo (GuildSkillList.CoinCollection, dbManager, dbManager.guildSummary).effect) * tower.statusDown);
			StartCoroutine (harvestCoin (harvestAmount));
		}
	}

	IEnumerator harvestCoin (int profit)
	{
		ResponseType response = null;

		SystemDialog.showConnectingSplash(0.1f);

		yield return StartCoroutine (dbManager.harvestCoin (tower.id, profit, delegate(ResponseType responseData) {
			response = responseData;
		}));
		// A response type of 201 skips the local credit: ranks are reloaded while the splash is
		// still up, and then a sync dialog is shown.
		if (response.type == 201) {
			yield return StartCoroutine (dbManager.readRank ());
		}

		SystemDialog.hideConnectingSplash();

		if (response.type == 201) {
			yield return StartCoroutine (SystemDialog.confirmDialog (dbManager.localeString (new object[]{ "dialogs", "tower", "sync" }), string.Empty));
		} else {
			// On any other response the coins are added locally and the profit clock restarts from
			// zero at the current time.
			tower.tribalManager.tribe.coin += profit;
			tower.profitStartTime = DatabaseManager.now;
			tower.profit = 0;

			dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderGetCoin, 1);
		}
	}

	/// <summary>
	/// Banks the profit earned so far, floored, and restarts the clock, so a rate change affects
	/// only time from now on and not time already elapsed.
	/// </summary>
	public void changeProfitSpeed ()
	{
		tower.profit = Mathf.FloorToInt(getCurrentProfit());
		tower.profitStartTime = DatabaseManager.now;
	}

	public float getCurrentProfit ()
	{
		// Only these four house types earn; every other type reports zero profit.
		if (tower.type != (int)HouseType.voodooTower && tower.type != (int)HouseType.arrowTower && tower.type != (int)HouseType.eggTower && tower.type != (int)HouseType.wall) {
			return 0;
		}

		long interval = (DatabaseManager.now - tower.profitStartTime);

		// The integer division truncates to whole seconds before converting to minutes; for
		// example, 90 500 ms becomes 90 s, which is 1.5 minutes.
		float elapsedTime = interval / 1000 / 60f;
		float peopleCount = 0;
		foreach (int p in tower.defendedAreaPeopleSequence) {
			if (p > 0) {
				peopleCount++;
			}
		}

		// Each positive entry in the defended area adds one share on top of the tower's own.
		// Example: 2 people, basis 5 and a blessing of 0.1 give 3 × 5 × 1.1 = 16.5 per minute, so
		// 1.5 minutes adds 24.75 to the banked profit before the profitLimit cap.
		float profitPerMinute = (peopleCount + 1) * tower.profitBasis * (1f + TribalInfoObject.getBlessingParameter (tower.tribalManager.tribe, dbManager, DatabaseManager.BlessingEffect.houseProfit, 0, 0));
		float currentProfit = tower.profit + elapsedTime * profitPerMinute;

		if (currentProfit > tower.profitLimit) {
			currentProfit = tower.profitLimit;
		}

		return currentProfit;
	}

	public IEnumerator upgradeAnimation ()
	{	
		tower.hideHosueAvatar ();

		// begin returns a finish time in milliseconds; the difference from now, divided by 1000,
		// is the wait in seconds.
		long finishTime = constructionAnim.begin (DatabaseManager.now, -1);
		float eta = (finishTime - DatabaseManager.now) / 1000.0f;
		yield return new WaitForSeconds(eta);

		yield return null;

		tower.showHosueAvatar ();
		// The trailing 0.4 s pause delays callers that yield on this coroutine until the avatar
		// has been visible briefly.
		yield return new WaitForSeconds (.4f);
	}

	public void finishConstructionAnim ()
	{
		tower.showHosueAvatar ();

		constructionAnim.reset ();

		showPeopleNumberBar();
	}

	public void hideHarvestUI()
	{
		if (tower.type != 6) {
			harvestCoinBubble.hide ();
		}
	}

	public void updateHarvestUI()
	{
		if (tower.type != 6) {
			harvestCoinBubble.updateInfo ();
		}
	}

	public void showHarvestUI()
	{
		if (tower.type != 6) {
			harvestCoinBubble.show ();
		}
	}

	public void hideDamagedInfoUI()
	{
		damagedInfoBubble.hide ();
	}

	public void showDamagedInfoUI()
	{
		if (tower.dynamicData.damaged && tower.type != 6) {
			damagedInfoBubble.show ();
		}
	}

	public void hidePeopleNumberBar()
	{
		peopleNumberBar.hide();
		soulNumberBar.hide();
	}

	public void showPeopleNumberBar()
	{
		if (tower.profitType != (int)DatabaseManager.ProfitType.constructing) {
			soulNumberBar.show ();
			peopleNumberBar.show ();
			updateCapacityBars ();
		}
	}

	public void hideNewConstructedHint ()
	{
		newConstructedHint.enabled	= false;
	}

	public void showNewConstructedHint ()
	{
		newConstructedHint.enabled	= tower.newConstructed;
	}

	public void openTowerEditDlg(GameObject go)
	{
		// The first tap on a newly built tower only cuts the ribbon and clears the flag; a later
		// tap opens the house dialog.
		if (tower.newConstructed) {
			tower.newConstructed = false;
			newConstructedAnim.SetTrigger( ribbonGoHash );

			SFXspeaker.play(gameObject, "building_cut_ribbon", 0.5f);
		} else {
			windowManager.open ("houseDialogs", new object[]{tower});
		}

		// Whichever branch ran, a visible repair dialog receives this tower as its target.
		if (false == windowManager.houseDialogs.towerRepairDialog.isHiding ()) {
			windowManager.houseDialogs.towerRepairDialog.onSelectTarget(this);
		}
	}
}
