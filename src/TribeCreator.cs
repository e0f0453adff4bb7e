/*
 * Builds a tribe scene as a coroutine. It creates a TribalManager, loads the background
 * asynchronously, initializes the managers for the chosen mode, computes the horizontal boundary
 * and passes the manager to the callback. SLG mode sets up zoos and the SLG managers. Scouting
 * places the tribe 100 units higher and shows damaged towers. The PvP modes set up people and
 * houses only, with water only for PvPwithWater.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TribeCreator : MonoBehaviour
{
	public enum InstantiateOption
	{
		SLG,
		Scouting,
		PvP,
		PvPwithWater
	}
	private bool jobDone;
	public delegate void SetTribalManager(TribalManager m);
	public float entrance = 7.8f;

	public IEnumerator create(
		TribalInfoObject tribe,
		GuildSummaryInfoObject guildSummaryInfoObject,
		InstantiateOption option,
		int backgroundOverwrite,
		SetTribalManager setTribalManager)
	{
		Vector3 origin = default(Vector3);
		// The manager lives on its own new object, so the components its initialize adds go there
		// and not onto the creator.
		TribalManager tribalManager = new GameObject().AddComponent<TribalManager>();
		tribalManager.gameObject.name = "Managers";
		tribalManager.initialize(tribe, guildSummaryInfoObject);

		// generating background
		int backgroundID = tribe.photoID_Background;
		if (backgroundID == 4) {	// 4 is beta tribe, it's all random
			backgroundID = backgroundOverwrite;
		}
		
		Background background = null;
		float leftBoundary, rightBoundary;

		if (option == InstantiateOption.SLG) {
				
			// Hint: Tribe has a grid of (17.8, 12.1)
			origin = new Vector3(0, 3.5f, 10);

			// The lines after this use the background as assigned by this callback.
			yield return StartCoroutine(AssetBundleResources.createBackground(backgroundID, origin, (Background b) => {
				background = b;
			}));

			background.initialize(false, 0.1f, 0.1f);	// second float -> legacy water offset for second layer

			tribalManager.ground = origin.y - 3.5f;
			tribalManager.background = background;

			tribalManager.peopleManager.initialize(tribalManager);
			yield return StartCoroutine(tribalManager.zooManager.initialize(tribalManager));
			tribalManager.houseManager.initialize(tribalManager, option);

			// initialize SLG managers
			tribalManager.gameObject.AddComponent<SLGpeopleManager>().initialize(tribalManager);
			tribalManager.gameObject.AddComponent<SLGHouseManager>().initialize(tribalManager);
			tribalManager.gameObject.AddComponent<SLGtribalManager>().initialize(tribalManager);

			// set tribal boundary
			var houseExpandable = tribalManager.houseManager.isExpandable();
			var zooExpandable = tribalManager.zooManager.isExpandable();
			// With the last house at x -10 and room for more houses, the left edge is -10 - 6.8 -
			// 7.8 = -24.6. The right edge is the x for the current zoo count plus 11.8, or 5.9
			// when no zoo can be added, plus 8. These steps match expandSpace and expandZoo in
			// TribalManager.
			leftBoundary = tribalManager.houseManager.getLastHousePosition().x - 3.4f * (houseExpandable ? 2 : 1) - entrance;
			rightBoundary = ZooManager.getPositionX(tribe.dinoZoos.Count) + 11.8f * (zooExpandable ? 1 : 0.5f) + 8f;

		} else if (option == InstantiateOption.Scouting) {
			origin = new Vector3(0, 103.5f, 10);

			yield return StartCoroutine(AssetBundleResources.createBackground(backgroundID, origin, (Background b) => {
				background = b;
			}));
			background.initialize(false, 0.1f, 0.1f);	// second float -> legacy water offset for second layer
			tribalManager.gameObject.name = "ScoutingTribe";
			tribalManager.ground = origin.y - 3.5f;
			tribalManager.background = background;

			tribalManager.peopleManager.initialize(tribalManager);
			tribalManager.houseManager.initialize(tribalManager, option);

			leftBoundary = tribalManager.houseManager.getLastHousePosition().x;
			// Only the left edge is computed here; the right edge stays at 0.
			rightBoundary = 0f;

			// Waits one frame before creating the damaged-tower animations.
			yield return null;
			tribalManager.houseManager.creatAllTowerDamagedAnime();

		} else {
			origin = new Vector3(0, 3.5f, 10);
			yield return StartCoroutine(AssetBundleResources.createBackground(backgroundID, origin, (Background b) => {
				background = b;
			}));
			background.initialize(option == InstantiateOption.PvPwithWater, 0.1f, 0.1f);	// second float -> legacy water offset for second layer
			tribalManager.ground = origin.y - 3.5f;
			tribalManager.background = background;

			tribalManager.peopleManager.initialize(tribalManager); // for one or two cn people now
			tribalManager.houseManager.initialize(tribalManager, option);

			leftBoundary = tribalManager.houseManager.getLastHousePosition().x - 6.8f - entrance;	//  two extra locations + entrance
			rightBoundary = 0f;
		}

		// For SLG and PvP, origin y is 3.5, so the boundary sits at y 2 and the manager's ground
		// at 0. For Scouting these are 102 and 100.
		float ground = origin.y - 1.5f;	// boundary should be allocated to the front ground albeit background trimmed into two
		// Equal min and max y give a zero-height rect.
		tribalManager.tribalBoundary = Rect.MinMaxRect(leftBoundary, ground, rightBoundary, ground);	// see in the debug mode

		// The background's scroll limits reach one screen width beyond the boundary on each side.
		background.tribeLeftBound = leftBoundary - CameraControl.screenBoundary.width;
		background.tribeRightBound = rightBoundary + CameraControl.screenBoundary.width;
		tribalManager.background = background;

		CameraControl.getRuntime().wind = tribalManager.weatherCtrl.GetComponent<Wind>();

		jobDone = true;
		setTribalManager(tribalManager);
	}

	void Update() {
		// Only this component is destroyed; its GameObject stays.
		if (jobDone) Destroy(this);
	}
}
