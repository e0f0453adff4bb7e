/*
 * Shows the zoo-expansion sign and lets the player build a new zoo from it. After initialize
 * caches the managers, sets the labels and wires tap and press-end to build, Update polls wood,
 * stone and tribal level and calls updateInfo only when one of them changed. updateInfo puts the
 * sign into one of three states: hidden, buildable with a cost panel, or locked with the level
 * that raises the zoo limit. Only the buildable state lets build start buildZoo, which confirms
 * the cost, starts construction through the zoo manager and pans the camera.
 */
using UnityEngine;
using System.Collections;

public class BuildZooSign : MonoBehaviour
{
	#region CachedComponents
	private DatabaseManager dbManager;
	private WindowManager windowManager;

	private TribalManager tribalManager;
	private ZooManager zooManager;

	public SpriteRenderer sign;
	public TextMeshEx titleLbl;
	public TextMeshEx levelRequireLbl;

	public UIIcon resourcePanel;
	public UILabel curWoodLbl;
	public UILabel curStoneLbl;
	public UILabel reqWoodLbl;
	public UILabel reqStoneLbl;

	public Transform avatar;
	#endregion

	bool isAvailable = false;
	/// <summary>
	/// Starting at -1 makes the first poll after initialize refresh the sign, unless all three
	/// values are -1.
	/// </summary>
	int prvWood = -1;
	int prvStone = -1;
	int prvTribalLv = -1;

	public void initialize(TribalManager tribalManager) {
		dbManager = DatabaseManager.getRuntime();
		windowManager = WindowManager.getRuntime();

		this.tribalManager = tribalManager;
		zooManager = tribalManager.zooManager;
		titleLbl.setText(dbManager.localeString("dialogs", "tribel", "expansionZoo"));

		resourcePanel.transform.Find("HaveRes/HaveResText").GetComponent<TextMeshEx>()
			.setText(dbManager.localeString("dialogs", "peopleInfo", "haveRes"));
		resourcePanel.transform.Find("NeedRes/NeedResText").GetComponent<TextMeshEx>()
			.setText(dbManager.localeString("dialogs", "peopleInfo", "costRes"));

		GetComponent<HouseBumper>().initialize(transform);	// to make sure windows don't block this house

		var evtLsnr = GetComponent<UIEventListener>();
		evtLsnr.OnTapDelegateList += build;
		evtLsnr.OnPressEndDelegateList += build;
	}

	void Update() {
		// Update does nothing until initialize has run, because every field it reads is set there.
		if (dbManager == null) return;

		if (dbManager.tribeInfo.wood != prvWood ||
		    dbManager.tribeInfo.stone != prvStone ||
		    dbManager.tribeInfo.tribalLevel != prvTribalLv
		) {
			prvWood = dbManager.tribeInfo.wood;
			prvStone = dbManager.tribeInfo.stone;
			prvTribalLv = dbManager.tribeInfo.tribalLevel;
			updateInfo();
		}
	}

	public void updateInfo() {
		var tribalLv = dbManager.tribeInfo.tribalLevel;

		var currZoo = zooManager.zoos.Count;
		var currZooLimit = dbManager.buildLimit[tribalLv].dinoZoo;
		var nextZooLimitLv = getNextBuildLimitLevel();

		// The cost comes from the same house-settings entry that buildZoo checks, so the panel and
		// the confirmation show the same numbers.
		var requireWood = dbManager.houseSettings[(int)HouseType.dinoZoo][1].requiredWood;
		var requireStone = dbManager.houseSettings[(int)HouseType.dinoZoo][1].requiredStone;

		// The sign is hidden only when the count has reached the limit and no higher level raises
		// it. Below the limit the sign is buildable, and any other case shows the unlock level.
		if (currZoo == currZooLimit && nextZooLimitLv < 0) {
			// no place to build

			hide();

		} else if (currZoo < currZooLimit) {
			// buildable
			GetComponent<Collider2D>().enabled = true;
			avatar.GetComponent<Renderer>().enabled = true;
			sign.enabled = true;
			isAvailable = true;

			levelRequireLbl.GetComponent<Renderer>().enabled = false;

			curWoodLbl.textEx = dbManager.tribeInfo.wood.ToString("0");
			curStoneLbl.textEx = dbManager.tribeInfo.stone.ToString("0");

			reqWoodLbl.textEx = requireWood.ToString("0");
			// Each requirement turns red when the tribe holds less than it needs; otherwise it
			// takes the currency's own colour.
			reqWoodLbl.color = dbManager.tribeInfo.wood < requireWood ? new Color(0.73f, 0.00f, 0.08f) : dbManager.getCurrencyColor(DatabaseManager.ItemType.wood);
			reqStoneLbl.textEx = requireStone.ToString("0");
			reqStoneLbl.color = dbManager.tribeInfo.stone < requireStone ? new Color(0.73f, 0.00f, 0.08f) : dbManager.getCurrencyColor(DatabaseManager.ItemType.stone);

			resourcePanel.show();

		} else {
			// unbuildable because of lowlevel

			GetComponent<Collider2D>().enabled = true;
			avatar.GetComponent<Renderer>().enabled = true;
			sign.enabled = true;
			isAvailable = false;

			levelRequireLbl.setText(string.Format(dbManager.localeString("dialogs", "tribe", "unlockTribeLevel2"), nextZooLimitLv));
			levelRequireLbl.GetComponent<Renderer>().enabled = true;

			resourcePanel.hide();
		}
	}

	/// <summary>
	/// Walks up from the next tribal level and returns the first level whose zoo limit is above the
	/// current one, or -1 when a level key is missing first. For example, if level 3 allows 2 zoos,
	/// level 4 allows 2 and level 5 allows 3, it returns 5. If 4 is the last key, it returns -1.
	/// </summary>
	private int getNextBuildLimitLevel() {
		var tribalLv = dbManager.tribeInfo.tribalLevel;
		var currZooLimit = dbManager.buildLimit[tribalLv].dinoZoo;

		var nextLv = tribalLv + 1;
		while (true)
		{
			if (!dbManager.buildLimit.ContainsKey(nextLv))
			{
				nextLv = -1;
				break;
			}

			if (dbManager.buildLimit[nextLv].dinoZoo > currZooLimit) break;
			nextLv ++;
		}

		return nextLv;
	}

	/// <summary>
	/// Disabling the collider also stops taps from reaching build.
	/// </summary>
	public void hide() {
		GetComponent<Collider2D>().enabled = false;
		avatar.GetComponent<Renderer>().enabled = false;
		sign.enabled = false;
		titleLbl.GetComponent<Renderer>().enabled = false;
		levelRequireLbl.GetComponent<Renderer>().enabled = false;

		resourcePanel.hide();
	}

	public void build(GameObject go) {
		// Both tap and press-end arrive here, and isAvailable is true only in updateInfo's
		// buildable state.
		if (isAvailable) {
			StartCoroutine(buildZoo());
		}
	}

	IEnumerator buildZoo() {

		float eta = tribalManager.cameraCtrl.moveTo(transform.position);
		// Waits for the camera pan to finish before any dialog appears.
		if (eta > 0) yield return new WaitForSeconds(eta);
		int requiredWood = dbManager.houseSettings[(int)HouseType.dinoZoo][1].requiredWood;
		int requiredStone= dbManager.houseSettings[(int)HouseType.dinoZoo][1].requiredStone;
		int dialogResult = -1;
		// If either resource is short, it offers to open the gathering camp's house dialog instead
		// and then stops without building.
		if (dbManager.tribeInfo.wood < requiredWood || dbManager.tribeInfo.stone < requiredStone) {
			yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "tower", "repair", "notEnough"), (int x) => { dialogResult = x; }));
			if (dialogResult == SystemDialog.SystemDialogButtonID.YES) {
				windowManager.open("houseDialogs", new object[]{tribalManager.houseManager.gatheringCamp});
			}
			yield break;
		}
		yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "tribel", "confirmExpansionZoo"), requiredWood, requiredStone), (int x) => { dialogResult = x; }));
		// Any answer other than yes cancels before anything is built.
		if (dialogResult != SystemDialog.SystemDialogButtonID.YES) yield break;

		yield return StartCoroutine(zooManager.startBuilding());

		// Vector2.right times x keeps only the x value, with y at zero. The camera centres on this
		// sign while more zoos can be added, and otherwise on the x that getPosition returns for
		// the current zoo count.
		if (zooManager.isExpandable()) {
			CameraControl.getRuntime().moveTo(transform.position.x * Vector2.right);
		} else {
			var lastZooPosition = zooManager.getPosition(zooManager.zoos.Count);
			CameraControl.getRuntime().moveTo(lastZooPosition.x * Vector2.right);
		}
	}
}
