/*
 * Lets the tribe collect a daily soul gem by tapping the sculpture. Every frame, Update recomputes
 * canBeCollected from the tribe's plus flag and whether the gem was already received, and feeds
 * the result to the animator. A press starts collectDailySoulgem only while collection is possible
 * and no request is running.
 */
using UnityEngine;
using System.Collections;

public class FortuneSculpture : MonoBehaviour
{
	#region CachedComponents
	private DatabaseManager dbManager;
	public UIGeneralHouse sculpture;
	public TextMeshEx hint;

	public bool canBeCollected { get; private set; }

	private bool isConnecting = false;

	private Animator anim;
	int canBeCollectedHash;
	#endregion

	#region Unity methods

	void Start() {
		dbManager = DatabaseManager.getRuntime();

		sculpture.initialize(onPress);

		hint.setText(dbManager.localeString("dialogs", "hoc", "tapToCollectSoulgem"));

		anim = GetComponent<Animator>();
		canBeCollectedHash = Animator.StringToHash("canBeCollected");
	}

	void Update() {
		canBeCollected = dbManager.tribeInfo.plus && !dbManager.tribeInfo.hocMemberInfo.isReceived;
		anim.SetBool(canBeCollectedHash, canBeCollected);
	}
	#endregion

	public void onPress() {
		// isConnecting blocks a second request while one is still in flight.
		if (!canBeCollected || isConnecting) return;
		StartCoroutine(collectDailySoulgem());
	}

	IEnumerator collectDailySoulgem() {
		SystemDialog.showConnectingSplash();
		isConnecting = true;

		bool isSuccess = false;
		yield return StartCoroutine(dbManager.harvestDailyIncome((bool x) => {
			isSuccess = x;
		}));
		// On success the gems are added locally and the received flag is set, so the next Update
		// clears canBeCollected.
		if (isSuccess) {
			dbManager.tribeInfo.soulGem += dbManager.dailyIncomeSoulgem;
			dbManager.tribeInfo.hocMemberInfo.isReceived = true;
		}
		SystemDialog.hideConnectingSplash();
		isConnecting = false;
	}
}
