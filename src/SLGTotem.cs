/*
 * Attaches to a Totem and keeps its blessing animations in step with tribeInfo.blessings. Each
 * frame it removes expired blessings from the data, with a background server request and a
 * profit-speed refresh for house-profit blessings. It spawns an animation for each active blessing
 * whose component has none, and ends animations whose component no longer appears. Tapping or
 * releasing a press opens the totem's dialog. Update does nothing until initialize has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class SLGTotem : MonoBehaviour {
	private DatabaseManager dbManager;
	private WindowManager windowManager;
	
	public Totem totem = null;
	/// <summary>
	/// Keyed by the blessing's component name, so active blessings that share a component share one
	/// animation.
	/// </summary>
	Dictionary<string, Transform> blessings = new Dictionary<string, Transform>();

	/// ---------- MonoBehaviour ---------- ///
	public void initialize(Totem parent) {
		dbManager = DatabaseManager.getRuntime();
		windowManager = WindowManager.getRuntime();

		transform.parent = parent.transform;
		totem = parent;
		blessings.Clear ();

		this.GetComponent<HouseBumper> ().initialize (totem.avatar);
		var interactiveListener = this.GetComponent<UIEventListener> ();
		// Both tap and press-end open the same dialog.
		interactiveListener.OnTapDelegateList += openTotemDlg;
		interactiveListener.OnPressEndDelegateList += openTotemDlg;
	}

	// Update is called once per frame
	void Update () {
		if (dbManager == null)
			return;

		// activate blessing anim
		BlessingStaticInfoObject blessing;
		// Expired blessings are collected first and removed after the loop, because removing from
		// the list while enumerating it would throw.
		List<BlessingDynamicInfoObject> expiredBlessings = new List<BlessingDynamicInfoObject> ();
		foreach (BlessingDynamicInfoObject b in dbManager.tribeInfo.blessings) {
			blessing = dbManager.blessingSettings[b.id];
			if (b.endTime < DatabaseManager.now) {
				expiredBlessings.Add (b);
			} else if (!blessings.ContainsKey(blessing.component)) {
				addBlessingAnim(b);
			}
		}
		foreach (BlessingDynamicInfoObject b in expiredBlessings) {
			removeBlessing (b);
		}

		// end expired anim
		List<string> toBeRemoveAnimBlessings = new List<string> ();
		// This pass runs after the removals, so a blessing that expired this frame ends its
		// animation in the same frame unless another active blessing uses the same component.
		foreach (KeyValuePair<string, Transform> blessingAnim in blessings) {
			if (dbManager.tribeInfo.blessings.FindIndex ( delegate(BlessingDynamicInfoObject x) {
				return dbManager.blessingSettings[x.id].component == blessingAnim.Key;
			}) < 0) {
				// Animations are collected and removed after the loop, because the dictionary
				// cannot change while it is being enumerated.
				blessingAnim.Value.GetComponent<BlessingAnim>().End();
				toBeRemoveAnimBlessings.Add (blessingAnim.Key);
			}
		}
		foreach (string b in toBeRemoveAnimBlessings) {
			blessings.Remove (b);
		}
	}

	/// ---------- Utility Functions ---------- ///
	private void removeBlessing(BlessingDynamicInfoObject target) {
		BlessingStaticInfoObject blessing = dbManager.blessingSettings[target.id];
		
		// tell SLGHouseManager to update profit speed
		if (blessing.type == DatabaseManager.BlessingEffect.houseProfit) {
			GameObject.Find("Managers").GetComponent<SLGHouseManager>().updateProfitSpeed();
		}
		
		dbManager.tribeInfo.blessings.Remove (target);
		
		// The server removal runs in the background without being awaited.
		StartCoroutine(DBCremoveBlessingExt.removeBlessing(dbManager, target.id));
	}
	
	private void addBlessingAnim(BlessingDynamicInfoObject target) {
		BlessingStaticInfoObject blessing = dbManager.blessingSettings[target.id];
		
		// The component name must match a prefab under Totem/Blessings in Resources.
		Transform blessingAnim = Resources.Load<Transform> ("Totem/Blessings/" + blessing.component);
		Transform blessingAnimInst = Instantiate (blessingAnim, totem.avatar.position, Quaternion.identity) as Transform;
		blessingAnimInst.parent = this.transform;
		blessings.Add (blessing.component, blessingAnimInst);
		blessingAnimInst.GetComponent<BlessingAnim>().initialize(totem.tribalManager);
	}

	/// ---------- UIGeneralHouse Interface ---------- ///
	public void openTotemDlg (GameObject go) {
		windowManager.open("houseDialogs", totem);
	}
}
