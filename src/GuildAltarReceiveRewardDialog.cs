/*
 * Reward-receiving dialog. open shows it, runs the treasure animation coroutine, and waits until
 * that animation's callback reports 2. It then clears the pending guild reward list, shows a
 * confirmation and hides.
 */
using UnityEngine;
using System.Collections;

public class GuildAltarReceiveRewardDialog : UIDialog
{
	private DatabaseManager dbManager;
	public GuildTreasureControl treasure;
	private int result;

	public override void initialize ()
	{
		dbManager = DatabaseManager.getRuntime ();
		treasure.initialize ();
		hide ();
	}

	public IEnumerator open (bool animated = false)
	{
		show ();
		if (animated) {
			gameObject.AddComponent<BouncyEffect> ().begin (0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play (gameObject, "SE_Fuse", 0.5f);
		}

		// Reset before the animation so that a value left from an earlier opening cannot end the
		// wait at once.
		result = -1;
		yield return StartCoroutine (treasure.receivingRewardsAnimation (r => {
			result = r;
		}));

		while (true) {
			if (result == 2) {
				dbManager.guildReceiveRewardList.Clear();
				yield return StartCoroutine (SystemDialog.confirmDialog (dbManager.localeString ("dialogs", "altarRewardTransmit")));
				break;
			}
			yield return null;
		}
		close ();
	}

	public void updateInfo ()
	{

	}

	private void close ()
	{
		hide ();
	}

	public override void show ()
	{
		updateInfo ();
		base.show ();
	}
}
