/*
 * Pops up a dialog listing the PvP defence logs referenced by the mailbox's defence reports, with
 * the total coin and rank change they caused. getData turns report messages into log IDs, collects
 * the matching raid and rank logs into the public data list, and sums them.
 * PvPNotificationScrollAdder reads that list to build one PvPNotificationDisplay row per log. open
 * either fills everything at once or plays openingAnim, which counts the totals up from zero. The
 * animating flag blocks revenge requests from rows until the animation ends and the OK button
 * appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PvPNotificationDialog : UIDialog {
	private DatabaseManager dbManager;
	private Mailbox mailbox;
	private PvPDialogs pvpDialogs;
	private PvPNotificationScrollAdder pvpNotificationScrollAdder;

	//--- property Inspector ------------------------------------------------------------
	public UILabel loseCoinAmount = null;
	public UILabel loseRankAmount = null;
	private UIButton okBtn = null;
	//-----------------------------------------------------------------------------------
	public bool animating = false;
	public int loseCoin = 0;
	public int loseRank = 0;
	public PvPlogSummaryInfoObject activatedLog = null;
	public List<PvPlogSummaryInfoObject> data = new List<PvPlogSummaryInfoObject> ();
	private Color upColor = new Color (187.0f / 255.0f, 1, 1.0f / 255.0f);
	private Color downColor = new Color (1, 1.0f / 255.0f, 43.0f / 255.0f);

	//-----------------------------------------------------------------------------------
	public override void initialize () {
		// A non-null dbManager marks the dialog as already set up, so repeated calls do not attach
		// the OK button handlers a second time.
		if (dbManager != null) {
			return;
		}

		dbManager = DatabaseManager.getRuntime ();
		mailbox = dbManager.mailbox;
		pvpDialogs = transform.parent.GetComponent<PvPDialogs> ();
		pvpNotificationScrollAdder = transform.Find ("ScrollField").GetComponent<PvPNotificationScrollAdder> ();
		pvpNotificationScrollAdder.initializingAdder ();
		okBtn = transform.Find ("OKButton").GetComponent<UIButton> ();

		transform.Find ("Title").GetComponent<TextMeshEx> ().setText (dbManager.localeString ("dialogs", "pvp", "notification", "title"));
		transform.Find ("Lose").GetComponent<TextMeshEx> ().setText (dbManager.localeString ("dialogs", "pvp", "notification", "lose"));
		transform.Find ("OKButton/Label").GetComponent<TextMeshEx> ().setText (dbManager.localeString ("dialogs", "confirm"));

		//----
		UIEventListener btn = okBtn.GetComponent<UIEventListener> ();
		btn.OnTapDelegateList += pvpDialogs.exit.turnOn;
		btn.OnPressEndDelegateList += pvpDialogs.exit.turnOn;

		// hide also hides okBtn, so okBtn must already be found at this point.
		hide ();
	}
	//-----------------------------------------------------------------------------------
	public void open (bool animated = false) {
		// Data is always refreshed before either path, so both paths show the current mailbox.
		getData ();
		if (animated) {
			animating = true;
			StartCoroutine (openingAnim ());
		} else {
			animating = false;
			updateInfo ();
			show ();
			okBtn.show ();
		}
	}
	//-----------------------------------------------------------------------------------
	private IEnumerator openingAnim () {
		pvpNotificationScrollAdder.clearAllElement ();
		
		loseCoinAmount.text = "+0";
		loseRankAmount.text = "+0";
		loseCoinAmount.color = upColor;
		loseRankAmount.color = upColor;

		pvpNotificationScrollAdder.updateInfo ();
		show ();
		SFXspeaker.play (gameObject, "SE_Fuse", 0.5f);
		gameObject.AddComponent<BouncyEffect> ().begin (0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
		yield return new WaitForSeconds (0.4f);

		string tempSingal = string.Empty;
		float t = 1.0f;
		float point = 0;
		// pointRate is taken while t is still 1, so the count covers the whole amount in about one
		// second. For example, loseCoin = -50 shows roughly -25 after half a second and ends at
		// "-50". A zero amount sets t to 0, which skips the loop and leaves "+0".
		float pointRate = loseCoin / t;
		if (loseCoin == 0) {
			tempSingal = "+";
			t = 0.0f;
		} else {
			loseCoinAmount.color = downColor;
		}

		while (t > 0) {
			loseCoinAmount.text = Mathf.FloorToInt (point).ToString ();

			point += pointRate * Time.deltaTime;
			t -= Time.deltaTime;
			yield return null;
		}
		loseCoinAmount.text = tempSingal + loseCoin.ToString ();
		WindowManager.getRuntime ().statusBar.resNumberAdders [0].showFloatTextAnimation (loseCoin);
		//===
		t = 1.0f;
		point = 0;
		pointRate = loseRank / t;
		// A negative rank already carries its minus sign from ToString, so the prefix is emptied
		// there. A zero rank skips the loop and ends as "+0".
		tempSingal = "+";
		if (loseRank < 0) {
			tempSingal = string.Empty;
			loseRankAmount.color = downColor;
		} else if (loseRank == 0) {
			t = 0.0f;
		}
		
		while (t > 0) {
			loseRankAmount.text = tempSingal + Mathf.FloorToInt (point).ToString ();

			point += pointRate * Time.deltaTime;
			t -= Time.deltaTime;
			yield return null;
		}
		loseRankAmount.text = tempSingal + loseRank.ToString ();

		okBtn.show ();
		animating = false;
	}
	//-----------------------------------------------------------------------------------
	public void close () {
		hide ();
	}

	//-----------------------------------------------------------------------------------
	public override void hide () {
		okBtn.hide ();
		base.hide ();
	}
	//-----------------------------------------------------------------------------------
	public void getData () {
		int[] logIDs = new int[mailbox.defenceReports.Count];
		for (int i=0; i<logIDs.Length; i++) {
			logIDs [i] = System.Convert.ToInt32 (mailbox.defenceReports [i].message);
		}

		data.Clear ();

		// Walks the IDs from last to first, so the list runs in reverse mailbox order. An ID found
		// in both raid and rank logs adds two rows.
		for (int i=logIDs.Length-1; i>=0; i--) {
			PvPlogSummaryInfoObject log = dbManager.pvpDefenderRaidLogs.Find (x => x.pvpID == logIDs [i]);
			if (log != null) {
				data.Add (log);
			}
			log = dbManager.pvpDefenderRankLogs.Find (x => x.pvpID == logIDs [i]);
			if (log != null) {
				data.Add (log);
			}
		}

		//---- update lose coin & rank ---------------------------------------
		loseCoin = 0;
		loseRank = 0;

		foreach (PvPlogSummaryInfoObject log in data) {
			// A log that reports raid mode is counted only for coins, because of the else-if.
			if (log.isRaidMode ()) {
				loseCoin += log.defAddCoin;
			} else if (log.isRankMode ()) {
				loseRank += log.defAddRank;
			}
		}
	}
	//-----------------------------------------------------------------------------------
	public void updateInfo () {
		pvpNotificationScrollAdder.updateInfo ();

		int loseCoin = 0;
		int loseRank = 0;
		foreach (PvPlogSummaryInfoObject log in data) {
			if (log.isRaidMode ()) {
				loseCoin += log.defAddCoin;
			} else if (log.isRankMode ()) {
				loseRank += log.defAddRank;
			}
		}
		loseCoinAmount.text = loseCoin.ToString ();
		loseRankAmount.text = loseRank.ToString ();
	}
	//-----------------------------------------------------------------------------------
	public void startRevenge (PvPlogSummaryInfoObject activatedLog) {
		if (animating) {
			return;
		}

		this.activatedLog = activatedLog;
		pvpDialogs.revenge.turnOn ();
	}
}
